// Stand-in for Windows Phone: the phone itself (starts an app, runs its UI thread, takes typed commands).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Loader;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Xml.Linq;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;

namespace Phone
{
    public class PhoneHost
    {
        private readonly string appAssemblyName;
        private readonly System.Windows.Threading.Dispatcher ui = Deployment.Current.Dispatcher;
        private PhoneApplicationFrame frame;

        public PhoneHost(string appAssemblyName)
        {
            this.appAssemblyName = appAssemblyName;
        }

        public void Start()
        {
            ui.Start();
            ui.Invoke(() =>
            {
                var app = AssemblyLoadContext.GetLoadContext(typeof(PhoneHost).Assembly).LoadFromAssemblyName(new AssemblyName(appAssemblyName));
                var appType = app.GetTypes().First(t => typeof(Application).IsAssignableFrom(t) && !t.IsAbstract);
                Activator.CreateInstance(appType);
                frame = (PhoneApplicationFrame)Application.Current.RootVisual;
                var manifest = XDocument.Load(Path.Combine(Path.GetDirectoryName(app.Location), "WMAppManifest.xml"));
                string page = (string)manifest.Descendants("DefaultTask").First().Attribute("NavigationPage");
                frame.Navigate(new Uri("/" + appAssemblyName + ";component/" + page, UriKind.Relative));
            });
            ui.WaitIdle();
        }

        public string Command(string line)
        {
            var words = line.Trim().Split(new[] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0)
            {
                return "";
            }
            var output = new StringBuilder();
            string arg = words.Length > 1 ? words[1] : "";
            string rest = words.Length > 2 ? words[2] : "";
            switch (words[0])
            {
                case "wait":
                    Thread.Sleep(TimeSpan.FromSeconds(double.Parse(arg, CultureInfo.InvariantCulture)));
                    break;
                case "quit":
                    ui.Stop();
                    return "";
                default:
                    ui.Invoke(() => Run(words[0], arg, rest, output));
                    break;
            }
            ui.WaitIdle();
            return output.ToString();
        }

        private void Run(string command, string arg, string rest, StringBuilder output)
        {
            var page = frame.Content as PhoneApplicationPage;
            switch (command)
            {
                case "tap":
                case "doubletap":
                case "pinch":
                    object target = (object)Elements(page).FirstOrDefault(e => e.Name == arg) ?? (object)AppBarButtons(page).FirstOrDefault(b => b.Name == arg)
                        ?? Elements(page).FirstOrDefault(e => arg.Equals(e.Tag));
                    if (target == null)
                    {
                        output.AppendLine("no element " + arg);
                    }
                    else if (command == "pinch")
                    {
                        double scale = double.Parse(rest, CultureInfo.InvariantCulture);
                        var e = new ManipulationDeltaEventArgs();
                        // Pinch raises a single ManipulationDelta with only
                        // DeltaManipulation.Scale set, unlike the phone, which sends a series of
                        // delta events with cumulative values and ends with ManipulationCompleted.
                        e.DeltaManipulation.Scale = new Point(scale, scale);
                        ((UIElement)target).RaiseManipulation(e);
                    }
                    else if (command == "doubletap")
                    {
                        ((UIElement)target).RaiseTap(new GestureEventArgs(), true);
                    }
                    else if (target is ApplicationBarIconButton button)
                    {
                        if (button.IsEnabled)
                        {
                            button.RaiseClick();
                        }
                        else
                        {
                            output.AppendLine(arg + " is disabled");
                        }
                    }
                    else if (target is Button b)
                    {
                        if (b.IsEnabled)
                        {
                            b.RaiseClick();
                        }
                        else
                        {
                            output.AppendLine(arg + " is disabled");
                        }
                    }
                    else
                    {
                        ((UIElement)target).RaiseTap(new GestureEventArgs(), false);
                    }
                    break;
                case "notify":
                    var browser = Elements(page).OfType<WebBrowser>().ElementAtOrDefault(int.Parse(arg));
                    if (browser == null)
                    {
                        output.AppendLine("no web browser " + arg);
                    }
                    else
                    {
                        browser.RaiseScriptNotify(rest);
                    }
                    break;
                case "go":
                    frame.Navigate(new Uri(arg, UriKind.RelativeOrAbsolute));
                    break;
                case "back":
                    frame.PressBackKey();
                    break;
                case "screen":
                    Screen(page, output);
                    break;
                default:
                    output.AppendLine("unknown command " + command);
                    break;
            }
        }

        private static IEnumerable<FrameworkElement> Elements(FrameworkElement root)
        {
            if (root == null)
            {
                yield break;
            }
            foreach (var kid in root.Kids)
            {
                yield return kid;
                foreach (var e in Elements(kid))
                {
                    yield return e;
                }
            }
        }

        private static IEnumerable<ApplicationBarIconButton> AppBarButtons(PhoneApplicationPage page)
        {
            return page?.ApplicationBar?.Buttons.OfType<ApplicationBarIconButton>() ?? Enumerable.Empty<ApplicationBarIconButton>();
        }

        private static void Screen(PhoneApplicationPage page, StringBuilder output)
        {
            output.AppendLine("page: " + page?.GetType().FullName);
            if (page == null)
            {
                return;
            }
            Print(page, 0, output);
            var tray = SystemTray.GetProgressIndicator(page);
            if (tray != null)
            {
                output.AppendLine("tray: text=\"" + tray.Text + "\" visible=" + tray.IsVisible);
            }
            foreach (var b in AppBarButtons(page))
            {
                output.AppendLine("appbar: button " + b.Name + " \"" + b.Text + "\" enabled=" + b.IsEnabled);
            }
        }

        private static void Print(FrameworkElement parent, int depth, StringBuilder output)
        {
            foreach (var e in parent.Kids)
            {
                var line = new StringBuilder(new string(' ', depth * 2) + e.GetType().Name);
                if (!string.IsNullOrEmpty(e.Name))
                {
                    line.Append(" name=" + e.Name);
                }
                string text = e is TextBlock t ? t.Text : (e as Button)?.Content?.ToString();
                if (!string.IsNullOrEmpty(text))
                {
                    line.Append(" text=\"" + text + "\"");
                }
                if (e.Visibility == Visibility.Collapsed)
                {
                    line.Append(" visibility=Collapsed");
                }
                if (e is Control c && !c.IsEnabled)
                {
                    line.Append(" enabled=False");
                }
                if (!double.IsNaN(e.Width))
                {
                    line.Append(" width=" + e.Width.ToString(CultureInfo.InvariantCulture));
                }
                if (e.Tag != null)
                {
                    line.Append(" tag=" + e.Tag);
                }
                if (e is Image image && image.Source != null)
                {
                    line.Append(" source=" + ((image.Source as BitmapImage)?.UriSource?.ToString() ?? "stream"));
                }
                var background = (e as Border)?.Background ?? (e as Panel)?.Background;
                if ((background as ImageBrush)?.ImageSource != null)
                {
                    line.Append(" background=image");
                }
                var browser = e as WebBrowser;
                if (browser?.Source != null)
                {
                    line.Append(" source=" + browser.Source);
                }
                output.AppendLine(line.ToString());
                foreach (string script in browser?.InvokedScripts ?? new List<string>())
                {
                    output.AppendLine(new string(' ', depth * 2 + 2) + "script: " + script);
                }
                Print(e, depth + 1, output);
            }
        }
    }
}
