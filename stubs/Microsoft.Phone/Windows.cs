// Stand-in for Windows Phone: System.Windows core (elements, values, Application, MessageBox) and input events.
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Windows.Input;
using System.Windows.Resources;

namespace System.Windows
{
    public enum Visibility
    {
        Visible,
        Collapsed
    }

    public enum HorizontalAlignment
    {
        Left,
        Center,
        Right,
        Stretch
    }

    public enum VerticalAlignment
    {
        Top,
        Center,
        Bottom,
        Stretch
    }

    public enum MessageBoxResult
    {
        None = 0,
        OK = 1,
        Cancel = 2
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

    public struct Thickness
    {
        public Thickness(double uniform) : this(uniform, uniform, uniform, uniform)
        {
        }

        public Thickness(double left, double top, double right, double bottom)
        {
            Left = left;
            Top = top;
            Right = right;
            Bottom = bottom;
        }

        public double Left { get; set; }

        public double Top { get; set; }

        public double Right { get; set; }

        public double Bottom { get; set; }
    }

    public enum GridUnitType
    {
        Auto,
        Pixel,
        Star
    }

    public struct GridLength
    {
        public GridLength(double value, GridUnitType type)
        {
            Value = value;
            GridUnitType = type;
        }

        public static GridLength Auto
        {
            get { return new GridLength(1, GridUnitType.Auto); }
        }

        public double Value { get; private set; }

        public GridUnitType GridUnitType { get; private set; }
    }

    public struct Duration
    {
        public Duration(TimeSpan timeSpan)
        {
            TimeSpan = timeSpan;
            HasTimeSpan = true;
        }

        public bool HasTimeSpan { get; private set; }

        public TimeSpan TimeSpan { get; private set; }
    }

    public class ResourceDictionary : Dictionary<object, object>
    {
        public new object this[object key]
        {
            get
            {
                object value;
                return TryGetValue(key, out value) ? value : null;
            }
            set { base[key] = value; }
        }
    }

    public class UIElement : DependencyObject
    {
        public Visibility Visibility { get; set; }

        public double Opacity { get; set; } = 1;

        public bool IsHitTestVisible { get; set; } = true;

        public event EventHandler<GestureEventArgs> Tap;

        public event EventHandler<GestureEventArgs> DoubleTap;

        public event EventHandler<ManipulationDeltaEventArgs> ManipulationDelta;

        public event EventHandler<ManipulationCompletedEventArgs> ManipulationCompleted;

        internal void RaiseTap(GestureEventArgs e, bool twice)
        {
            e.OriginalSource = this;
            for (var x = this; x != null && !e.Handled; x = (x as FrameworkElement)?.Parent as UIElement)
            {
                (twice ? x.DoubleTap : x.Tap)?.Invoke(x, e);
            }
        }

        internal void RaiseManipulation(ManipulationDeltaEventArgs e)
        {
            e.OriginalSource = this;
            for (var x = this; x != null && !e.Handled; x = (x as FrameworkElement)?.Parent as UIElement)
            {
                x.ManipulationDelta?.Invoke(x, e);
            }
            var done = new ManipulationCompletedEventArgs { OriginalSource = this };
            for (var x = this; x != null && !done.Handled; x = (x as FrameworkElement)?.Parent as UIElement)
            {
                x.ManipulationCompleted?.Invoke(x, done);
            }
        }
    }

    public class FrameworkElement : UIElement
    {
        private static readonly FrameworkElement[] none = new FrameworkElement[0];
        internal Dictionary<string, object> NameScope;
        internal bool IsLoaded;

        public string Name { get; set; }

        public object Tag { get; set; }

        public double Width { get; set; } = double.NaN;

        public double Height { get; set; } = double.NaN;

        public double ActualWidth
        {
            // No layout pass runs here, so ActualWidth is the set Width, or NaturalWidth (0 unless
            // a subclass overrides it) while Width is NaN, whereas the platform reports the width
            // found by its last layout.
            get { return double.IsNaN(Width) ? NaturalWidth : Width; }
        }

        internal virtual double NaturalWidth
        {
            get { return 0; }
        }

        public Thickness Margin { get; set; }

        public HorizontalAlignment HorizontalAlignment { get; set; } = HorizontalAlignment.Stretch;

        public VerticalAlignment VerticalAlignment { get; set; } = VerticalAlignment.Stretch;

        public DependencyObject Parent { get; internal set; }

        public ResourceDictionary Resources { get; } = new ResourceDictionary();

        public event RoutedEventHandler Loaded;

        public event RoutedEventHandler Unloaded;

        internal virtual IEnumerable<FrameworkElement> Kids
        {
            get { return none; }
        }

        public object FindName(string name)
        {
            for (DependencyObject x = this; x is FrameworkElement e; x = e.Parent)
            {
                object found;
                if (e.NameScope != null)
                {
                    return e.NameScope.TryGetValue(name, out found) ? found : null;
                }
            }
            return null;
        }

        internal void Adopt(FrameworkElement child, Action attach)
        {
            if (child != null && child.Parent != null)
            {
                throw new InvalidOperationException("Element is already the child of another element.");
            }
            attach();
            if (child == null)
            {
                return;
            }
            child.Parent = this;
            if (IsLoaded)
            {
                child.RaiseLoaded();
            }
        }

        internal void Orphan(FrameworkElement child)
        {
            if (child != null && child.Parent == this)
            {
                child.Parent = null;
                child.RaiseUnloaded();
            }
        }

        internal void RaiseLoaded()
        {
            if (!IsLoaded)
            {
                IsLoaded = true;
                Loaded?.Invoke(this, new RoutedEventArgs { OriginalSource = this });
            }
            foreach (var kid in new List<FrameworkElement>(Kids))
            {
                if (kid.Parent == this)
                {
                    kid.RaiseLoaded();
                }
            }
        }

        internal void RaiseUnloaded()
        {
            if (IsLoaded)
            {
                IsLoaded = false;
                Unloaded?.Invoke(this, new RoutedEventArgs { OriginalSource = this });
            }
            foreach (var kid in new List<FrameworkElement>(Kids))
            {
                kid.RaiseUnloaded();
            }
        }
    }

    public class Application
    {
        public Application()
        {
            Current = this;
        }

        public static Application Current { get; private set; }

        public UIElement RootVisual { get; set; }

        public static void LoadComponent(object component, Uri resourceLocator)
        {
            Xaml.XamlLoader.Load(component, resourceLocator);
        }

        public static StreamResourceInfo GetResourceStream(Uri uriResource)
        {
            string dir = Path.GetDirectoryName(Current.GetType().Assembly.Location);
            // The resource is read as a loose file beside the application assembly, with leading
            // slashes trimmed from the URI, rather than from the app package, and a missing file
            // gives null.
            string path = Path.Combine(dir, uriResource.OriginalString.TrimStart('/'));
            return File.Exists(path) ? new StreamResourceInfo(File.OpenRead(path)) : null;
        }
    }

    public static class MessageBox
    {
        public static MessageBoxResult Show(string messageBoxText)
        {
            // The text goes to the console and OK comes back at once, while the phone blocks until
            // the user dismisses the box.
            Console.WriteLine("[phone] MessageBox: " + messageBoxText);
            return MessageBoxResult.OK;
        }
    }
}

namespace System.Windows.Resources
{
    public class StreamResourceInfo
    {
        public StreamResourceInfo(Stream stream)
        {
            Stream = stream;
        }

        public Stream Stream { get; private set; }
    }
}

namespace System.Windows.Input
{
    public class GestureEventArgs : RoutedEventArgs
    {
        public bool Handled { get; set; }
    }

    public class ManipulationDelta
    {
        public Point Scale { get; internal set; }
    }

    public class ManipulationDeltaEventArgs : RoutedEventArgs
    {
        public ManipulationDelta DeltaManipulation { get; } = new ManipulationDelta();

        public bool Handled { get; set; }
    }

    public class ManipulationCompletedEventArgs : RoutedEventArgs
    {
        public bool Handled { get; set; }
    }
}

namespace System.ComponentModel
{
    public static class DesignerProperties
    {
        public static bool IsInDesignTool
        {
            get { return false; }
        }
    }
}

namespace System.Windows.Ink
{
    internal class Placeholder
    {
    }
}

namespace System.Windows.Documents
{
    internal class Placeholder
    {
    }
}

namespace System.Windows.Media.Effects
{
    internal class Placeholder
    {
    }
}

namespace Microsoft.Phone
{
    internal class Placeholder
    {
    }
}

namespace System.Net
{
    public static class HttpUtility
    {
        public static string UrlDecode(string url)
        {
            return System.Web.HttpUtility.UrlDecode(url);
        }
    }
}
