// Stand-in for Windows Phone: base types shared with the device and imaging stand-ins.
using System.Collections.Generic;
using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("Phone")]

namespace System.Windows
{
    /// <summary>
    /// Attached values live in a plain string-keyed dictionary in this stub, whereas the real
    /// DependencyObject stores them through registered dependency properties.
    /// </summary>
    public class DependencyObject
    {
        internal readonly Dictionary<string, object> Attached = new Dictionary<string, object>();

        public System.Windows.Threading.Dispatcher Dispatcher
        {
            get { return Deployment.Current.Dispatcher; }
        }

        internal T GetAttached<T>(string key)
        {
            object value;
            return Attached.TryGetValue(key, out value) ? (T)value : default(T);
        }
    }

    public class RoutedEventArgs : EventArgs
    {
        public object OriginalSource { get; internal set; }
    }

    public class ExceptionRoutedEventArgs : RoutedEventArgs
    {
        public ExceptionRoutedEventArgs(Exception errorException)
        {
            ErrorException = errorException;
        }

        public Exception ErrorException { get; private set; }
    }

    public delegate void RoutedEventHandler(object sender, RoutedEventArgs e);

    public class Deployment
    {
        private static readonly Deployment current = new Deployment();
        private readonly System.Windows.Threading.Dispatcher dispatcher = new System.Windows.Threading.Dispatcher();

        public static Deployment Current
        {
            get { return current; }
        }

        public System.Windows.Threading.Dispatcher Dispatcher
        {
            get { return dispatcher; }
        }
    }
}

namespace System.Windows.Media
{
    public class ImageSource : DependencyObject
    {
    }
}
