// Stand-in for the Windows Phone SDK (Silverlight's System.Windows): the members that DragonFive
// calls, with the phone's behaviour where the app relies on it, and the hooks that the phone's part
// (example/) and the tests use to act as the phone: Tap and RaiseUnhandledException.
// No rendering, layout, brushes, styles or hit-testing.
using System.Collections;
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Threading;

namespace System.Windows
{
    public class Application
    {
        public Application()
        {
            Current = this;
        }

        public static Application Current { get; private set; }

        public SilverlightHost Host { get; } = new SilverlightHost();

        public UIElement RootVisual { get; set; }

        public IList ApplicationLifetimeObjects { get; } = new List<object>();

        public event EventHandler<ApplicationUnhandledExceptionEventArgs> UnhandledException;

        /// <summary>
        /// Builds the tree of the XAML resource "/Assembly;component/Path.xaml" into the component.
        /// </summary>
        public static void LoadComponent(object component, Uri resourceLocator)
        {
            XamlLoader.Load(component, resourceLocator);
        }

        /// <summary>
        /// The phone's part: an exception escaped a handler. Returns whether the app handled it.
        /// </summary>
        public bool RaiseUnhandledException(Exception exception)
        {
            ApplicationUnhandledExceptionEventArgs args = new ApplicationUnhandledExceptionEventArgs(exception);
            if (UnhandledException != null)
            {
                UnhandledException(this, args);
            }
            return args.Handled;
        }
    }

    public class ApplicationUnhandledExceptionEventArgs : EventArgs
    {
        public ApplicationUnhandledExceptionEventArgs(Exception exception)
        {
            ExceptionObject = exception;
        }

        public Exception ExceptionObject { get; private set; }

        public bool Handled { get; set; }
    }

    public class DependencyProperty
    {
    }

    public class DependencyObject
    {
        // The phone has one UI thread, so every object shares its dispatcher.
        private static readonly Dispatcher uiDispatcher = new Dispatcher();
        private readonly Dictionary<DependencyProperty, object> values = new Dictionary<DependencyProperty, object>();

        public Dispatcher Dispatcher { get { return uiDispatcher; } }

        public void SetValue(DependencyProperty property, object value)
        {
            values[property] = value;
        }

        public object GetValue(DependencyProperty property)
        {
            object value;
            values.TryGetValue(property, out value);
            return value;
        }
    }

    public class UIElement : DependencyObject
    {
        public Visibility Visibility { get; set; }

        public bool IsHitTestVisible { get; set; } = true;

        public event EventHandler<MouseButtonEventArgs> MouseLeftButtonDown;

        public event EventHandler<MouseButtonEventArgs> MouseLeftButtonUp;

        /// <summary>
        /// The phone's touch at a point of this element. Nothing happens where the element, or one
        /// it is inside, is disabled, collapsed or not hit-testable.
        /// </summary>
        public void Tap(Point position)
        {
            for (DependencyObject o = this; o != null; o = (o as FrameworkElement).Parent)
            {
                UIElement element = o as UIElement;
                Control control = o as Control;
                if (element.Visibility == Visibility.Collapsed || !element.IsHitTestVisible
                    || (control != null && !control.IsEnabled))
                {
                    return;
                }
            }
            OnTap(position);
        }

        internal virtual void OnTap(Point position)
        {
            MouseButtonEventArgs args = new MouseButtonEventArgs(position);
            if (MouseLeftButtonDown != null)
            {
                MouseLeftButtonDown(this, args);
            }
            if (MouseLeftButtonUp != null)
            {
                MouseLeftButtonUp(this, args);
            }
        }
    }

    public class FrameworkElement : UIElement
    {
        // The x:Names of the XAML file loaded into this element.
        internal Dictionary<string, object> NameScope;

        public string Name { get; set; }

        public DependencyObject Parent { get; private set; }

        public Dictionary<object, object> Resources { get; } = new Dictionary<object, object>();

        public object FindName(string name)
        {
            object found = null;
            if (NameScope != null)
            {
                NameScope.TryGetValue(name, out found);
            }
            return found;
        }

        internal static void Adopt(object child, DependencyObject parent)
        {
            FrameworkElement element = child as FrameworkElement;
            if (element != null)
            {
                element.Parent = parent;
            }
        }
    }

    public enum Visibility
    {
        Visible,
        Collapsed
    }

    public struct Point
    {
        public Point(double x, double y)
        {
            X = x;
            Y = y;
        }

        public double X { get; set; }

        public double Y { get; set; }
    }

    public class RoutedEventArgs : EventArgs
    {
    }

    public class PropertyPath
    {
        public PropertyPath(string path)
        {
            Path = path;
        }

        public string Path { get; private set; }
    }

    public struct Duration
    {
        public Duration(TimeSpan timeSpan)
        {
            TimeSpan = timeSpan;
        }

        public TimeSpan TimeSpan { get; private set; }
    }
}

namespace System.Windows.Interop
{
    public class SilverlightHost
    {
        public Settings Settings { get; } = new Settings();
    }

    public class Settings
    {
        public bool EnableFrameRateCounter { get; set; }
    }
}
