/*
 * Drives a progress indicator in the system tray of the page the root frame is showing, through
 * one shared instance. Each get or set looks that page up again and attaches a new indicator on
 * first use, so a page shown later starts without the earlier text or busy state.
 */
using System.Windows;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;

namespace PanoramaApp2
{
    /// <summary>
    /// 当前页面系统托盘上的进度提示
    /// </summary>
    public class GlobalIndicator
    {
        public static GlobalIndicator Instance = new GlobalIndicator();

        private ProgressIndicator Indicator
        {
            get
            {
                var page = (Application.Current.RootVisual as PhoneApplicationFrame).Content as PhoneApplicationPage;
                var indicator = SystemTray.GetProgressIndicator(page);
                if (indicator == null)
                {
                    indicator = new ProgressIndicator();
                    SystemTray.SetProgressIndicator(page, indicator);
                }
                return indicator;
            }
        }

        public string Text
        {
            get { return Indicator.Text; }
            set { Indicator.Text = value; }
        }

        public bool IsBusy
        {
            get { return Indicator.IsVisible; }
            // Sets both, so busy means a visible, animated bar.
            set { Indicator.IsVisible = value; Indicator.IsIndeterminate = value; }
        }
    }
}
