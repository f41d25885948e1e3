// Stand-in for the phone itself: it starts the app as the phone does, runs its one UI thread, takes a
// user's taps and typing a line at a time, and prints the screen as text once the app is idle.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using System.Xml.Linq;
using Microsoft.Advertising.Mobile.UI;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;

namespace Microsoft.Phone
{
    // What is open on top of the page: its text, and what it does with a command (true: it closes).
    internal class ConsoleDialog
    {
        public ConsoleDialog(string text, Func<string, string, bool> answer) : this(() => text, answer) { }

        public ConsoleDialog(Func<string> text, Func<string, string, bool> answer)
        {
            Text = text;
            Answer = answer;
        }

        public Func<string> Text { get; private set; }
        public Func<string, string, bool> Answer { get; private set; }
    }

    public static class ConsolePhone
    {
        static int requests;
        static int poolThreadsAtStart;
        static bool crashed;
        static TextReader input;

        internal static TextWriter Out { get; private set; }
        internal static ConsoleDialog Dialog { get; set; }

        static PhoneApplicationPage Page
        {
            get { return (PhoneApplicationPage)PhoneApplicationFrame.Root.Content; }
        }

        // A request to the network: the phone is not idle until it is answered.
        public static void BeginRequest()
        {
            Interlocked.Increment(ref requests);
        }

        public static void EndRequest()
        {
            Interlocked.Decrement(ref requests);
        }

        // An exception that a worker thread leaves unhandled reaches the app on its UI thread.
        public static void Fail(Exception e)
        {
            Dispatcher.Ui.BeginInvoke(() => ExceptionDispatchInfo.Capture(e).Throw());
        }

        internal static string ReadLine()
        {
            var line = input.ReadLine();
            if (line != null) Out.WriteLine("> " + line);
            return line;
        }

        // Starts the app at the manifest's page, or at the start address given, as a tile or a toast does.
        public static int Run(Type appType, string start, TextReader commands, TextWriter screen)
        {
            input = commands;
            Out = screen;
            poolThreadsAtStart = BusyPoolThreads();
            Guard(() =>
            {
                appType.GetConstructor(Type.EmptyTypes).Invoke(BindingFlags.DoNotWrapExceptions, null, null, null);
                PhoneApplicationService.Current.Launch();
                var manifest = XElement.Load(appType.Assembly.GetManifestResourceStream("WMAppManifest.xml"));
                start = start ?? "/" + (string)manifest.Descendants("DefaultTask").First().Attribute("NavigationPage");
                PhoneApplicationFrame.Root.Navigate(new Uri(start, UriKind.Relative));
            });
            while (!crashed)
            {
                RunUntilIdle();
                if (crashed) break;
                PrintScreen();
                var line = ReadLine();
                if (line == null || line == "back" && !PhoneApplicationFrame.Root.CanGoBack)
                {
                    // Ending input or going back from the first page only closes the app.
                    // Deactivated and Activated are never raised, so leaving for a task or being
                    // tombstoned, as on the phone, never happens here.
                    Guard(() => PhoneApplicationService.Current.Close());
                    if (IsolatedStorageSettings.Loaded) IsolatedStorageSettings.ApplicationSettings.Save();
                    return crashed ? 1 : 0;
                }
                Guard(() => Command(line));
            }
            return 1;
        }

        static void Guard(Action a)
        {
            try
            {
                a();
            }
            catch (Exception e)
            {
                if (!Application.Current.RaiseUnhandled(e))
                {
                    Out.WriteLine("unhandled: " + e);
                    crashed = true;
                }
            }
        }

        static int BusyPoolThreads()
        {
            int max, available, io;
            ThreadPool.GetMaxThreads(out max, out io);
            ThreadPool.GetAvailableThreads(out available, out io);
            return max - available;
        }

        // Idle: nothing queued on the dispatcher or the thread pool, or running there, and no request in flight, for a while.
        static void RunUntilIdle()
        {
            int quiet = 0;
            long completed = ThreadPool.CompletedWorkItemCount;
            while (quiet < 5 && !crashed)
            {
                Action a;
                if (Dispatcher.Ui.Queue.TryDequeue(out a))
                {
                    Guard(a);
                    quiet = 0;
                    continue;
                }
                bool busy = requests > 0 || ThreadPool.PendingWorkItemCount > 0 || BusyPoolThreads() > poolThreadsAtStart
                    || ThreadPool.CompletedWorkItemCount != completed;
                completed = ThreadPool.CompletedWorkItemCount;
                quiet = busy ? 0 : quiet + 1;
                Thread.Sleep(10);
            }
        }

        // The elements shown, in order, with their bindings read: a collapsed one is left out with what it holds.
        static IEnumerable<FrameworkElement> Visible(FrameworkElement e)
        {
            XamlReader.ApplyBindings(e);
            if (e.Visibility == Visibility.Collapsed) yield break;
            yield return e;
            IEnumerable children = null;
            if (e is Panel) children = ((Panel)e).Children;
            if (e is ContentControl) children = new[] { ((ContentControl)e).Content };
            var pivot = e as Pivot;
            if (pivot != null) children = pivot.Items.Skip(pivot.SelectedIndex).Take(1);
            foreach (var child in (children ?? new object[0]).OfType<FrameworkElement>())
            {
                foreach (var shown in Visible(child)) yield return shown;
            }
        }

        static IEnumerable<object> Items(ListBox list)
        {
            return (list.ItemsSource ?? new object[0]).Cast<object>().ToList();
        }

        static string Show(FrameworkElement e)
        {
            if (e is TextBlock) return ((TextBlock)e).Text;
            if (e is TextBox) return "[" + ((TextBox)e).Text + "]";
            if (e is CheckBox) return (((CheckBox)e).IsChecked == true ? "[x] " : "[ ] ") + ((CheckBox)e).Content;
            if (e is Button) return "[" + ((Button)e).Content + "]";
            if (e is Image) return ((Image)e).Source == null ? null : "image: " + ((Image)e).Source;
            if (e is WebBrowser) return ((WebBrowser)e).Source == null ? null : "browser: " + ((WebBrowser)e).Source;
            if (e is AdControl) return "[ad]";
            if (e is ProgressBar) return "[loading]";
            var pivot = e as Pivot;
            if (pivot != null)
            {
                return pivot.Title + "\n" + string.Join(" | ", pivot.Items.Cast<PivotItem>().Select((item, i) => i == pivot.SelectedIndex ? "*" + item.Header + "*" : item.Header));
            }
            var list = e as ListBox;
            if (list != null)
            {
                return string.Join("\n", Items(list).Select((item, i) => "  " + list.Name + " " + i + ": " + (list.ItemTemplate == null ? item.ToString()
                    : string.Join(" | ", Visible(XamlReader.Instantiate(list.ItemTemplate, item, list)).Select(Show).Where(s => !string.IsNullOrEmpty(s))))));
            }
            return null;
        }

        internal static void PrintScreen()
        {
            if (Page == null) return;
            Out.WriteLine("== " + Page.XamlName);
            foreach (var text in Visible(Page).Select(Show).Where(s => !string.IsNullOrEmpty(s))) Out.WriteLine(text);
            // The bar is printed whatever its IsVisible says, unlike the phone, which hides the
            // bar when IsVisible is false.
            if (Page.ApplicationBar != null)
            {
                Out.WriteLine("bar: " + string.Join(" ", Page.ApplicationBar.Buttons.Cast<ApplicationBarIconButton>().Select(b => "[" + b.Text + "]")));
            }
            var browser = WaitingBrowser();
            if (Dialog != null) Out.WriteLine("dialog: " + Dialog.Text());
            else if (browser != null) Out.WriteLine("dialog: " + browser.PageText + " (ok, cancel)");
        }

        static WebBrowser WaitingBrowser()
        {
            return Visible(Page).OfType<WebBrowser>().FirstOrDefault(b => b.Waiting != null);
        }

        // Finds what the command acts on; a command that names nothing shown is refused before the app runs.
        static void Command(string line)
        {
            var words = line.Split(new[] { ' ' }, 2);
            var argument = words.Length > 1 ? words[1] : "";
            Action act;
            try
            {
                act = Resolve(words[0], argument);
            }
            catch (Exception)
            {
                act = null;
            }
            if (act == null) Out.WriteLine("? tap NAME [I [TYPE]], bar TEXT, pivot I, type TEXT, ok, cancel, photo PATH, back: on what is shown");
            else act();
        }

        static Action Resolve(string command, string argument)
        {
            var browser = WaitingBrowser();
            if (Dialog != null) return () => { if (Dialog.Answer(command, argument)) Dialog = null; };
            if (browser != null && (command == "ok" || command == "cancel")) return () => browser.Answer(command == "ok");
            if (command == "back") return () => PhoneApplicationFrame.Root.GoBack();
            if (command == "bar") return Page.ApplicationBar.Buttons.Cast<ApplicationBarIconButton>().First(b => b.Text == argument).RaiseClick;
            if (command == "pivot")
            {
                var pivot = Visible(Page).OfType<Pivot>().First();
                var index = int.Parse(argument);
                return index < pivot.Items.Count ? () => pivot.SelectedIndex = index : (Action)null;
            }
            if (command != "tap") return null;
            var args = argument.Split(' ');
            var element = Visible(Page).FirstOrDefault(e => (e is Button || e is CheckBox) && Equals(((ContentControl)e).Content, argument))
                ?? Visible(Page).First(e => e.Name == args[0]);
            var list = element as ListBox;
            if (list != null && args.Length > 1)
            {
                var item = Items(list).ElementAt(int.Parse(args[1]));
                var container = XamlReader.Instantiate(list.ItemTemplate, item, list);
                if (args.Length > 2) return Visible(container).First(e => e.GetType().Name == args[2] && e.HasTap).RaiseTap;
                return () => list.TapItem(item, container);
            }
            var checkBox = element as CheckBox;
            if (checkBox != null) return () => checkBox.IsChecked = checkBox.IsChecked != true;
            if (element is Button) return ((Button)element).RaiseClick;
            return element.RaiseTap;
        }
    }
}
