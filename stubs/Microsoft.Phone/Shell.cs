// Stand-in for Windows Phone: Microsoft.Phone.Shell (system tray progress indicator, application bar).
using System;
using System.Collections;
using System.Windows;

namespace Microsoft.Phone.Shell
{
    public static class SystemTray
    {
        public static void SetIsVisible(DependencyObject element, bool isVisible)
        {
            // The flag is only stored with the element, and no tray is shown or hidden.
            element.Attached["SystemTray.IsVisible"] = isVisible;
        }

        public static ProgressIndicator GetProgressIndicator(DependencyObject element)
        {
            return element.GetAttached<ProgressIndicator>("SystemTray.ProgressIndicator");
        }

        public static void SetProgressIndicator(DependencyObject element, ProgressIndicator progressIndicator)
        {
            element.Attached["SystemTray.ProgressIndicator"] = progressIndicator;
        }
    }

    public class ProgressIndicator : DependencyObject
    {
        public string Text { get; set; }

        public bool IsVisible { get; set; }

        public bool IsIndeterminate { get; set; }

        public double Value { get; set; }
    }

    public interface IApplicationBar
    {
        IList Buttons { get; }

        bool IsVisible { get; set; }

        bool IsMenuEnabled { get; set; }
    }

    public class ApplicationBar : IApplicationBar
    {
        public IList Buttons { get; } = new ArrayList();

        public bool IsVisible { get; set; } = true;

        public bool IsMenuEnabled { get; set; } = true;
    }

    public class ApplicationBarIconButton
    {
        internal string Name { get; set; }

        public Uri IconUri { get; set; }

        public string Text { get; set; }

        public bool IsEnabled { get; set; } = true;

        public event EventHandler Click;

        internal void RaiseClick()
        {
            Click?.Invoke(this, EventArgs.Empty);
        }
    }
}
