// Stand-in for Silverlight for Windows Phone: System.Windows and its .Controls, .Media, .Navigation,
// .Threading, .Data, with only what the app uses. Bindings are kept and read by the console phone.
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Threading;
using Microsoft.Phone;

namespace System.Windows
{
    public enum Visibility { Visible, Collapsed }
    public enum TextWrapping { NoWrap, Wrap }
    public enum HorizontalAlignment { Left, Center, Right, Stretch }
    public enum VerticalAlignment { Top, Center, Bottom, Stretch }
    public enum MessageBoxButton { OK, OKCancel }
    public enum MessageBoxResult { None, OK, Cancel }

    public class RoutedEventArgs : EventArgs { }

    public class ApplicationUnhandledExceptionEventArgs : EventArgs
    {
        public Exception ExceptionObject { get; internal set; }
        public bool Handled { get; set; }
    }

    public class DependencyObject
    {
        internal readonly Dictionary<string, Binding> Bindings = new Dictionary<string, Binding>();

        public Dispatcher Dispatcher { get { return Dispatcher.Ui; } }
    }

    public class UIElement : DependencyObject
    {
        public Visibility Visibility { get; set; }
        public event EventHandler<Microsoft.Phone.Controls.GestureEventArgs> Tap;

        internal bool HasTap { get { return Tap != null; } }

        internal void RaiseTap()
        {
            Tap(this, new Microsoft.Phone.Controls.GestureEventArgs());
        }
    }

    public class FrameworkElement : UIElement
    {
        internal readonly Dictionary<string, object> Names = new Dictionary<string, object>();

        public string Name { get; set; }
        public object Tag { get; set; }
        public object DataContext { get; set; }
        public double Width { get; set; }
        public double Height { get; set; }
        internal FrameworkElement Parent { get; set; }
        public event EventHandler<RoutedEventArgs> Loaded;

        public object FindName(string name)
        {
            object found;
            return Names.TryGetValue(name, out found) ? found : null;
        }

        internal void RaiseLoaded()
        {
            if (Loaded != null) Loaded(this, new RoutedEventArgs());
        }
    }

    public class DataTemplate
    {
        internal System.Xml.Linq.XElement Content { get; set; }
        internal object Component { get; set; }
    }

    public class SilverlightHost
    {
        public HostSettings Settings { get; } = new HostSettings();
    }

    public class HostSettings
    {
        /// <summary>
        /// Setting this has no effect in this stub, unlike Silverlight for Windows Phone, where
        /// true shows the frame rate counters on screen.
        /// </summary>
        public bool EnableFrameRateCounter { get; set; }
    }

    public class Application
    {
        public Application()
        {
            Current = this;
        }

        public static Application Current { get; private set; }
        public SilverlightHost Host { get; } = new SilverlightHost();
        public UIElement RootVisual { get; set; }
        public Dictionary<string, object> Resources { get; } = new Dictionary<string, object>();
        public List<object> ApplicationLifetimeObjects { get; } = new List<object>();
        public event EventHandler<ApplicationUnhandledExceptionEventArgs> UnhandledException;

        public static void LoadComponent(object component, Uri resourceLocator)
        {
            XamlReader.Load(component, resourceLocator);
        }

        // True where the app handled the exception.
        internal bool RaiseUnhandled(Exception e)
        {
            var args = new ApplicationUnhandledExceptionEventArgs { ExceptionObject = e };
            if (UnhandledException != null) UnhandledException(this, args);
            return args.Handled;
        }
    }

    public static class MessageBox
    {
        public static MessageBoxResult Show(string messageBoxText)
        {
            return Show(messageBoxText, "", MessageBoxButton.OK);
        }

        // Modal, as on the phone: shown over the page, it waits on the console for ok or cancel.
        public static MessageBoxResult Show(string messageBoxText, string caption, MessageBoxButton button)
        {
            ConsolePhone.PrintScreen();
            ConsolePhone.Out.WriteLine("message: " + (caption == "" ? "" : caption + ": ") + messageBoxText + " (ok" + (button == MessageBoxButton.OKCancel ? ", cancel)" : ")"));
            string line;
            while ((line = ConsolePhone.ReadLine()) != null && line != "ok" && line != "cancel") { }
            return line == "ok" ? MessageBoxResult.OK : MessageBoxResult.Cancel;
        }
    }
}

namespace System.Windows.Threading
{
    public class Dispatcher
    {
        internal static readonly Dispatcher Ui = new Dispatcher();
        internal readonly ConcurrentQueue<Action> Queue = new ConcurrentQueue<Action>();

        public void BeginInvoke(Action a)
        {
            Queue.Enqueue(a);
        }
    }
}

namespace System.Windows.Data
{
    public interface IValueConverter
    {
        object Convert(object value, Type targetType, object parameter, CultureInfo culture);
        object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture);
    }

    public class Binding
    {
        public string Path { get; set; }
        public IValueConverter Converter { get; set; }
    }
}

namespace System.Windows.Media
{
    public class Brush { }
    public class ImageSource { }

    public class ImageBrush : Brush
    {
        public ImageSource ImageSource { get; set; }
    }
}

namespace System.Windows.Media.Imaging
{
    public class BitmapImage : Media.ImageSource
    {
        /// <summary>
        /// The URI is ignored and no image is loaded here, unlike Silverlight, whose BitmapImage
        /// loads the picture from that URI.
        /// </summary>
        public BitmapImage(Uri uriSource) { }
    }
}

namespace System.Windows.Media.Animation
{
    public class Storyboard { }
}

namespace System.Windows.Ink
{
    public class Stroke { }
}

namespace System.Windows.Input
{
    public class InputScope { }
}

namespace System.Windows.Controls
{
    public class Panel : FrameworkElement
    {
        public List<UIElement> Children { get; } = new List<UIElement>();
    }

    public class Grid : Panel { }
    public class StackPanel : Panel { }

    public class ContentControl : FrameworkElement
    {
        public object Content { get; set; }
    }

    public class UserControl : ContentControl { }

    public class TextBlock : FrameworkElement
    {
        public string Text { get; set; }
        public TextWrapping TextWrapping { get; set; }
    }

    public class TextBox : FrameworkElement
    {
        public string Text { get; set; } = "";
        public TextWrapping TextWrapping { get; set; }
        public bool AcceptsReturn { get; set; }

        /// <summary>
        /// Select does nothing in this stub, unlike Silverlight, where it selects the given range
        /// of the text.
        /// </summary>
        public void Select(int start, int length) { }
    }

    public class Image : FrameworkElement
    {
        public object Source { get; set; }
    }

    public class ProgressBar : FrameworkElement { }

    public class Button : ContentControl
    {
        public event EventHandler<RoutedEventArgs> Click;

        internal void RaiseClick()
        {
            if (Click != null) Click(this, new RoutedEventArgs());
        }
    }

    public class CheckBox : ContentControl
    {
        bool? isChecked = false;
        public event EventHandler<RoutedEventArgs> Checked;
        public event EventHandler<RoutedEventArgs> Unchecked;

        // As in Silverlight, a change from code raises Checked or Unchecked too.
        public bool? IsChecked
        {
            get { return isChecked; }
            set
            {
                if (isChecked == value) return;
                isChecked = value;
                // A null value raises Unchecked here, unlike Silverlight, whose CheckBox raises
                // Indeterminate when IsChecked becomes null.
                var handler = value == true ? Checked : Unchecked;
                if (handler != null) handler(this, new RoutedEventArgs());
            }
        }
    }

    public class SelectionChangedEventArgs : RoutedEventArgs { }

    public class ListBox : FrameworkElement
    {
        object selectedItem;
        public IEnumerable ItemsSource { get; set; }
        public DataTemplate ItemTemplate { get; set; }
        public event EventHandler<SelectionChangedEventArgs> SelectionChanged;

        public object SelectedItem
        {
            get { return selectedItem; }
            set
            {
                if (Equals(selectedItem, value)) return;
                selectedItem = value;
                if (SelectionChanged != null) SelectionChanged(this, new SelectionChangedEventArgs());
            }
        }

        public object SelectedValue { get { return selectedItem; } }

        // The console's tap on item I.
        internal virtual void TapItem(object item, FrameworkElement container)
        {
            SelectedItem = item;
        }
    }
}
