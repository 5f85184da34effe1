// Stand-in for Windows Phone: Microsoft.Phone.Controls.WebBrowser (fetches pages over HTTP, records scripts sent to them).
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;

namespace Microsoft.Phone.Controls
{
    public class NotifyEventArgs : EventArgs
    {
        public NotifyEventArgs(string value)
        {
            Value = value;
        }

        public string Value { get; private set; }
    }

    public class WebBrowser : Control
    {
        private readonly Border border = new Border();

        public WebBrowser()
        {
            border.Parent = this;
        }

        public bool IsScriptEnabled { get; set; }

        public Uri Source { get; private set; }

        public List<string> InvokedScripts { get; } = new List<string>();

        public event LoadCompletedEventHandler LoadCompleted;

        public event NavigationFailedEventHandler NavigationFailed;

        public event EventHandler<NotifyEventArgs> ScriptNotify;

        internal override IEnumerable<FrameworkElement> Kids
        {
            get { return new[] { border }; }
        }

        public void Navigate(Uri uri)
        {
            Task.Run(async () =>
            {
                Exception error = null;
                try
                {
                    if (Environment.GetEnvironmentVariable("PHONE_NO_NETWORK") == "1")
                    {
                        throw new WebException("No network");
                    }
                    string proxy = Environment.GetEnvironmentVariable("http_proxy") ?? Environment.GetEnvironmentVariable("HTTP_PROXY");
                    var handler = new HttpClientHandler { UseProxy = !string.IsNullOrEmpty(proxy), Proxy = string.IsNullOrEmpty(proxy) ? null : new WebProxy(proxy) };
                    using (var http = new HttpClient(handler))
                    {
                        (await http.GetAsync(uri)).EnsureSuccessStatusCode();
                    }
                }
                catch (Exception e)
                {
                    error = e;
                }
                Dispatcher.BeginInvoke(() =>
                {
                    if (error != null)
                    {
                        NavigationFailed?.Invoke(this, new NavigationFailedEventArgs(uri, error));
                        return;
                    }
                    Source = uri;
                    LoadCompleted?.Invoke(this, new NavigationEventArgs(null, uri));
                });
            });
        }

        public object InvokeScript(string scriptName, params string[] args)
        {
            // The script is only recorded as "name(args)" and null is returned, unlike the real
            // control, which runs it in the loaded page and returns its result.
            InvokedScripts.Add(scriptName + "(" + string.Join(", ", args) + ")");
            return null;
        }

        public void RaiseScriptNotify(string value)
        {
            ScriptNotify?.Invoke(this, new NotifyEventArgs(value));
        }
    }
}
