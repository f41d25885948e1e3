// Stand-in for Microsoft.Phone (.Controls, .Shell, .Tasks, .Marketplace), the toolkit's TransitionFrame,
// the phone's navigation, isolated storage settings and HttpUtility, as far as the app uses them.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;

namespace System.Net
{
    public static class HttpUtility
    {
        public static string UrlEncode(string url)
        {
            return WebUtility.UrlEncode(url);
        }

        public static string UrlDecode(string url)
        {
            return WebUtility.UrlDecode(url);
        }
    }
}

namespace System.IO.IsolatedStorage
{
    // Kept as a file in the app's isolated store, as the phone keeps them: a line a value, with its type.
    public class IsolatedStorageSettings
    {
        const string FileName = "__ApplicationSettings";
        static IsolatedStorageSettings applicationSettings;
        readonly Dictionary<string, object> values = new Dictionary<string, object>();

        public static IsolatedStorageSettings ApplicationSettings
        {
            get
            {
                if (applicationSettings == null)
                {
                    applicationSettings = new IsolatedStorageSettings();
                    var store = IsolatedStorageFile.GetUserStoreForApplication();
                    if (store.FileExists(FileName))
                    {
                        using (var reader = new StreamReader(store.OpenFile(FileName, FileMode.Open, FileAccess.Read)))
                        {
                            string line;
                            while ((line = reader.ReadLine()) != null)
                            {
                                var parts = line.Split('\t');
                                // Only Boolean and DateTime values get their type back, and any
                                // other comes back as its text. An int 3, saved as key, Int32 and
                                // 3, reads back as the string "3", unlike the phone's settings,
                                // which keep each value's type.
                                object value = parts[2];
                                if (parts[1] == "Boolean") value = bool.Parse(parts[2]);
                                if (parts[1] == "DateTime") value = DateTime.Parse(parts[2], CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
                                applicationSettings.values[parts[0]] = value;
                            }
                        }
                    }
                }
                return applicationSettings;
            }
        }

        internal static bool Loaded { get { return applicationSettings != null; } }

        public object this[string key]
        {
            get { return values[key]; }
            set { values[key] = value; }
        }

        public bool Contains(string key)
        {
            return values.ContainsKey(key);
        }

        public void Save()
        {
            var store = IsolatedStorageFile.GetUserStoreForApplication();
            using (var writer = new StreamWriter(store.OpenFile(FileName, FileMode.Create, FileAccess.Write)))
            {
                foreach (var pair in values)
                {
                    var text = pair.Value is DateTime ? ((DateTime)pair.Value).ToString("o") : Convert.ToString(pair.Value, CultureInfo.InvariantCulture);
                    writer.WriteLine(pair.Key + "\t" + pair.Value.GetType().Name + "\t" + text);
                }
            }
        }
    }
}

namespace System.Windows.Navigation
{
    public class NavigationEventArgs : EventArgs
    {
        public NavigationEventArgs(Uri uri)
        {
            Uri = uri;
        }

        public Uri Uri { get; private set; }
    }

    public class NavigationFailedEventArgs : EventArgs { }

    public class NavigationContext
    {
        public IDictionary<string, string> QueryString { get; } = new Dictionary<string, string>();
    }

    public class NavigationService
    {
        readonly PhoneApplicationFrame frame;

        internal NavigationService(PhoneApplicationFrame frame)
        {
            this.frame = frame;
        }

        public Uri CurrentSource { get { return frame.CurrentSource; } }
        public bool CanGoBack { get { return frame.CanGoBack; } }

        public event EventHandler<NavigationEventArgs> Navigated
        {
            add { frame.Navigated += value; }
            remove { frame.Navigated -= value; }
        }

        public bool Navigate(Uri source)
        {
            return frame.Navigate(source);
        }

        public void GoBack()
        {
            frame.GoBack();
        }

        public void RemoveBackEntry()
        {
            frame.RemoveBackEntry();
        }
    }
}

namespace Microsoft.Phone.Controls
{
    public class GestureEventArgs : RoutedEventArgs
    {
        public bool Handled { get; set; }
    }

    public class NavigatingEventArgs : EventArgs
    {
        public NavigatingEventArgs(Uri uri)
        {
            Uri = uri;
        }

        public Uri Uri { get; private set; }
    }

    public class PhoneApplicationPage : UserControl
    {
        public NavigationService NavigationService { get; internal set; }
        public NavigationContext NavigationContext { get; internal set; } = new NavigationContext();
        public Microsoft.Phone.Shell.ApplicationBar ApplicationBar { get; set; }
        internal string XamlName { get; set; }
    }

    // Navigation as on the phone: it happens on a later dispatcher pass, over a back stack.
    public class PhoneApplicationFrame : ContentControl
    {
        internal static PhoneApplicationFrame Root;
        readonly Stack<Tuple<PhoneApplicationPage, Uri>> backStack = new Stack<Tuple<PhoneApplicationPage, Uri>>();
        readonly NavigationService service;

        public PhoneApplicationFrame()
        {
            Root = this;
            service = new NavigationService(this);
        }

        public Brush Background { get; set; }
        public Uri CurrentSource { get; private set; }
        public bool CanGoBack { get { return backStack.Count > 0; } }
        public event EventHandler<NavigationEventArgs> Navigated;
        public event EventHandler<NavigationFailedEventArgs> NavigationFailed;

        public bool Navigate(Uri source)
        {
            Dispatcher.BeginInvoke(() => Open(source));
            return true;
        }

        public void GoBack()
        {
            Dispatcher.BeginInvoke(() =>
            {
                var entry = backStack.Pop();
                Show(entry.Item1, entry.Item2);
            });
        }

        public void RemoveBackEntry()
        {
            if (backStack.Count == 0) throw new InvalidOperationException("The back stack is empty.");
            backStack.Pop();
        }

        void Open(Uri source)
        {
            var parts = source.OriginalString.Split('?');
            var app = Application.Current.GetType().Assembly;
            var resource = "/" + app.GetName().Name + ";component" + parts[0];
            if (!app.GetManifestResourceNames().Contains(resource))
            {
                if (NavigationFailed != null) NavigationFailed(this, new NavigationFailedEventArgs());
                return;
            }
            var className = XamlReader.ClassOf(app, resource);
            var page = (PhoneApplicationPage)app.GetType(className).GetConstructor(Type.EmptyTypes)
                .Invoke(BindingFlags.DoNotWrapExceptions, null, null, null);
            page.XamlName = parts[0].TrimStart('/');
            if (parts.Length > 1)
            {
                foreach (var pair in parts[1].Split('&'))
                {
                    var keyValue = pair.Split(new[] { '=' }, 2);
                    page.NavigationContext.QueryString[WebUtility.UrlDecode(keyValue[0])] = keyValue.Length > 1 ? WebUtility.UrlDecode(keyValue[1]) : "";
                }
            }
            if (Content != null) backStack.Push(Tuple.Create((PhoneApplicationPage)Content, CurrentSource));
            Show(page, source);
        }

        void Show(PhoneApplicationPage page, Uri source)
        {
            Content = page;
            CurrentSource = source;
            page.NavigationService = service;
            if (Navigated != null) Navigated(this, new NavigationEventArgs(source));
            page.RaiseLoaded();
        }
    }

    /// <summary>
    /// Pages switch at once, with no page transitions played, unlike the toolkit's TransitionFrame.
    /// </summary>
    public class TransitionFrame : PhoneApplicationFrame { }

    public class PivotItem : ContentControl
    {
        public object Header { get; set; }
    }

    public class Pivot : FrameworkElement
    {
        public object Title { get; set; }
        /// <summary>
        /// Setting SelectedIndex raises no SelectionChanged event here, unlike the phone's Pivot.
        /// </summary>
        public int SelectedIndex { get; set; }
        public List<object> Items { get; } = new List<object>();
    }

    // What the phone's browser reaches: the page at an address (null where there is none), and for a page
    // that waits on the user, where ok (true) or cancel (false) sends the browser.
    public delegate string WebSite(Uri address, out Func<bool, Uri> answer);

    public class WebBrowser : FrameworkElement
    {
        string html;

        public static WebSite Network { get; set; }
        public bool IsScriptEnabled { get; set; }
        public Uri Source { get; private set; }
        internal Func<bool, Uri> Waiting { get; private set; }
        public event EventHandler<NavigatingEventArgs> Navigating;
        public event EventHandler<NavigationEventArgs> Navigated;
        public event EventHandler<NavigationFailedEventArgs> NavigationFailed;

        public void Navigate(Uri uri)
        {
            // Navigating is raised before the page is fetched and can't cancel it, as these event
            // arguments have no Cancel, unlike the phone's browser.
            if (Navigating != null) Navigating(this, new NavigatingEventArgs(uri));
            Dispatcher.BeginInvoke(() =>
            {
                Func<bool, Uri> answer = null;
                var page = Network == null ? null : Network(uri, out answer);
                Source = uri;
                html = page;
                Waiting = answer;
                if (page == null)
                {
                    if (NavigationFailed != null) NavigationFailed(this, new NavigationFailedEventArgs());
                }
                else if (Navigated != null) Navigated(this, new NavigationEventArgs(uri));
            });
        }

        // The page's answer to ok or cancel redirects the browser, which ends on that address.
        internal void Answer(bool ok)
        {
            var to = Waiting(ok);
            Waiting = null;
            if (Navigating != null) Navigating(this, new NavigatingEventArgs(to));
            // The redirect address is not fetched from Network, so the browser stays there with an
            // empty page, where the phone's browser would load it.
            Source = to;
            html = "";
            if (Navigated != null) Navigated(this, new NavigationEventArgs(to));
        }

        internal string PageText { get { return Regex.Replace(html ?? "", "<[^>]*>", " ").Trim(); } }

        public string SaveToString()
        {
            return html;
        }

        // No scripts run on the console phone.
        public object InvokeScript(string scriptName, params string[] args)
        {
            return null;
        }
    }
}

namespace Microsoft.Phone.Shell
{
    public enum IdleDetectionMode { Enabled, Disabled }
    public class LaunchingEventArgs : EventArgs { }
    public class ActivatedEventArgs : EventArgs { }
    public class DeactivatedEventArgs : EventArgs { }
    public class ClosingEventArgs : EventArgs { }

    public class PhoneApplicationService
    {
        public PhoneApplicationService()
        {
            Current = this;
        }

        public static PhoneApplicationService Current { get; private set; }
        public IdleDetectionMode UserIdleDetectionMode { get; set; }
        public event EventHandler<LaunchingEventArgs> Launching;
        public event EventHandler<ClosingEventArgs> Closing;
        /// <summary>
        /// Activated and Deactivated are never raised by this stub, while the phone raises them
        /// when the app is left and resumed.
        /// </summary>
        public event EventHandler<ActivatedEventArgs> Activated;
        public event EventHandler<DeactivatedEventArgs> Deactivated;

        internal void Launch()
        {
            if (Launching != null) Launching(this, new LaunchingEventArgs());
        }

        internal void Close()
        {
            if (Closing != null) Closing(this, new ClosingEventArgs());
        }
    }

    public class ApplicationBar
    {
        public bool IsVisible { get; set; }
        public bool IsMenuEnabled { get; set; }
        public List<object> Buttons { get; } = new List<object>();
    }

    public class ApplicationBarIconButton
    {
        public string Text { get; set; }
        public event EventHandler Click;

        internal void RaiseClick()
        {
            if (Click != null) Click(this, EventArgs.Empty);
        }
    }
}

namespace Microsoft.Phone.Tasks
{
    public enum MarketplaceContentType { Applications }
    public enum TaskResult { None, OK, Cancel }

    public class MarketplaceDetailTask
    {
        public MarketplaceContentType ContentType { get; set; }
        public string ContentIdentifier { get; set; }

        /// <summary>
        /// Only prints the request. The phone would open the Marketplace and the app would be left,
        /// which never happens here.
        /// </summary>
        public void Show()
        {
            ConsolePhone.Out.WriteLine("marketplace: " + ContentIdentifier);
        }
    }

    public class WebBrowserTask
    {
        public Uri Uri { get; set; }

        public void Show()
        {
            ConsolePhone.Out.WriteLine("browser: " + Uri);
        }
    }

    public class TaskEventArgs : EventArgs
    {
        public TaskResult TaskResult { get; internal set; }
    }

    public class PhotoResult : TaskEventArgs
    {
        public Stream ChosenPhoto { get; internal set; }
    }

    // The chooser waits on the console for "photo PATH" or "cancel".
    public class PhotoChooserTask
    {
        /// <summary>
        /// ShowCamera is ignored, so the console chooser offers no camera, unlike the phone's,
        /// which shows a camera button when it is true.
        /// </summary>
        public bool ShowCamera { get; set; }
        public event EventHandler<PhotoResult> Completed;

        public void Show()
        {
            ConsolePhone.Dialog = new ConsoleDialog("photo chooser (photo PATH, cancel)", (command, argument) =>
            {
                if (command != "photo" && command != "cancel" || command == "photo" && !File.Exists(argument)) return false;
                var result = new PhotoResult { TaskResult = command == "photo" ? TaskResult.OK : TaskResult.Cancel };
                if (command == "photo") result.ChosenPhoto = new MemoryStream(File.ReadAllBytes(argument));
                if (Completed != null) Completed(this, result);
                return true;
            });
        }
    }
}

namespace Microsoft.Phone.Marketplace
{
    public class LicenseInformation
    {
        // The app is unpaid; only a test's own call sets it otherwise.
        static bool trial = true;

        internal static void SetTrial(bool isTrial)
        {
            trial = isTrial;
        }

        /// <summary>
        /// Reads only the static flag, where the phone's call checks the app's store license.
        /// </summary>
        public bool IsTrial()
        {
            return trial;
        }
    }
}
