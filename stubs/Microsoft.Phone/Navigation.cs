// Stand-in for Windows Phone: page navigation (System.Windows.Navigation, Frame, Page, PhoneApplicationPage/Frame).
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Runtime.Loader;
using System.Windows.Navigation;
using Microsoft.Phone.Shell;

namespace System.Windows.Navigation
{
    public class NavigationEventArgs : EventArgs
    {
        public NavigationEventArgs(object content, Uri uri)
        {
            Content = content;
            Uri = uri;
        }

        public object Content { get; private set; }

        public Uri Uri { get; private set; }
    }

    public class NavigatingCancelEventArgs : CancelEventArgs
    {
        public NavigatingCancelEventArgs(Uri uri)
        {
            Uri = uri;
        }

        public Uri Uri { get; private set; }
    }

    public class NavigationFailedEventArgs : EventArgs
    {
        public NavigationFailedEventArgs(Uri uri, Exception exception)
        {
            Uri = uri;
            Exception = exception;
        }

        public Uri Uri { get; private set; }

        public Exception Exception { get; private set; }

        public bool Handled { get; set; }
    }

    public delegate void LoadCompletedEventHandler(object sender, NavigationEventArgs e);

    public delegate void NavigationFailedEventHandler(object sender, NavigationFailedEventArgs e);

    public sealed class NavigationService
    {
        private readonly System.Windows.Controls.Frame frame;

        internal NavigationService(System.Windows.Controls.Frame frame)
        {
            this.frame = frame;
        }

        public bool CanGoBack
        {
            get { return frame.CanGoBack; }
        }

        public bool Navigate(Uri source)
        {
            return frame.Navigate(source);
        }

        public void GoBack()
        {
            frame.GoBack();
        }
    }

    public sealed class NavigationContext
    {
        internal NavigationContext(string query)
        {
            foreach (var pair in query.Split('&').Where(p => p.Length > 0))
            {
                int eq = pair.IndexOf('=');
                string key = eq < 0 ? pair : pair.Substring(0, eq);
                QueryString[Uri.UnescapeDataString(key)] = eq < 0 ? "" : Uri.UnescapeDataString(pair.Substring(eq + 1));
            }
        }

        public IDictionary<string, string> QueryString { get; } = new Dictionary<string, string>();
    }
}

namespace System.Windows.Controls
{
    public class Page : UserControl
    {
        public NavigationService NavigationService { get; internal set; }

        public NavigationContext NavigationContext { get; internal set; }

        protected internal virtual void OnNavigatedTo(NavigationEventArgs e)
        {
        }

        protected internal virtual void OnNavigatedFrom(NavigationEventArgs e)
        {
        }

        protected internal virtual void OnNavigatingFrom(NavigatingCancelEventArgs e)
        {
        }
    }

    public class Frame : ContentControl
    {
        private readonly Stack<KeyValuePair<Page, Uri>> backStack = new Stack<KeyValuePair<Page, Uri>>();

        public bool CanGoBack
        {
            get { return backStack.Count > 0; }
        }

        public bool Navigate(Uri source)
        {
            Dispatcher.BeginInvoke(() => Show(source, null));
            return true;
        }

        public void GoBack()
        {
            Dispatcher.BeginInvoke(() =>
            {
                // When the back stack is empty this does nothing, while Silverlight's Frame.GoBack
                // throws InvalidOperationException if CanGoBack is false.
                if (CanGoBack)
                {
                    var entry = backStack.Peek();
                    Show(entry.Value, entry.Key);
                }
            });
        }

        private void Show(Uri uri, Page back)
        {
            var old = Content as Page;
            if (old != null)
            {
                var leaving = new NavigatingCancelEventArgs(uri);
                old.OnNavigatingFrom(leaving);
                if (leaving.Cancel)
                {
                    return;
                }
            }
            string text = uri.OriginalString;
            int q = text.IndexOf('?');
            var page = back ?? CreatePage(q < 0 ? text : text.Substring(0, q));
            if (back != null)
            {
                backStack.Pop();
            }
            if (old != null)
            {
                old.RaiseUnloaded();
                old.OnNavigatedFrom(new NavigationEventArgs(page, uri));
                Content = null;
                if (back == null)
                {
                    backStack.Push(new KeyValuePair<Page, Uri>(old, CurrentSource));
                }
            }
            CurrentSource = uri;
            page.NavigationService = new NavigationService(this);
            page.NavigationContext = new NavigationContext(q < 0 ? "" : text.Substring(q + 1));
            Content = page;
            page.OnNavigatedTo(new NavigationEventArgs(page, uri));
            page.RaiseLoaded();
        }

        internal Uri CurrentSource { get; private set; }

        private static Page CreatePage(string path)
        {
            var app = Application.Current.GetType().Assembly;
            int c = path.IndexOf(";component/");
            var assembly = c < 0 ? app : AssemblyLoadContext.GetLoadContext(app).LoadFromAssemblyName(new AssemblyName(path.Substring(1, c - 1)));
            string component = c < 0 ? path.TrimStart('/') : path.Substring(c + 11);
            var root = Xaml.XamlLoader.Read(assembly, component)?.Root;
            if (root == null)
            {
                // This throws inside the queued action, so the Dispatcher loop logs it, and the
                // frame raises no NavigationFailed event as the platform's frame does.
                throw new InvalidOperationException("No XAML for " + path);
            }
            var type = assembly.GetType((string)root.Attribute(Xaml.XamlLoader.X + "Class"), true);
            return (Page)Activator.CreateInstance(type);
        }
    }
}

namespace Microsoft.Phone.Controls
{
    public enum SupportedPageOrientation
    {
        Portrait = 1,
        Landscape = 2,
        PortraitOrLandscape = 3
    }

    public enum PageOrientation
    {
        None = 0,
        Portrait = 1,
        Landscape = 2
    }

    public class PhoneApplicationPage : System.Windows.Controls.Page
    {
        public IApplicationBar ApplicationBar { get; set; }

        public SupportedPageOrientation SupportedOrientations { get; set; }

        public PageOrientation Orientation { get; set; }

        protected internal virtual void OnBackKeyPress(CancelEventArgs e)
        {
        }
    }

    public class PhoneApplicationFrame : System.Windows.Controls.Frame
    {
        public void PressBackKey()
        {
            var e = new CancelEventArgs();
            (Content as PhoneApplicationPage)?.OnBackKeyPress(e);
            // With an empty back stack and no cancel, nothing happens, whereas on the phone the
            // back key on the first page closes the app.
            if (!e.Cancel && CanGoBack)
            {
                GoBack();
            }
        }
    }
}
