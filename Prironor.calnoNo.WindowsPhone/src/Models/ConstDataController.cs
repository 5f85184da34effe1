/*
 * Process-wide static state shared by the ad views: the service base address, the current banner
 * and ad identifiers, and two script-enabled WebBrowser instances that start collapsed. GetBorder
 * reaches into the banner browser's visual tree and swallows pan and zoom gestures on it, and
 * ResetADView swaps in a fresh ad browser. Because everything is static, any code that reads these
 * fields sees the latest assignment.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media.Animation;
using Microsoft.Phone.Controls;
using System.ComponentModel;
using Prironor.calnoNo.WindowsPhone.Tools;

namespace Prironor.calnoNo.WindowsPhone.Models
{
    /// <summary>
    /// Const object data
    /// </summary>
    public class ConstDataController
    {
        [Description("calnoNo 服务地址")]
        public static Uri BaseUri = new Uri("http://ad.adservice.example/rest/");

        [Description("当前BannerURI")]
        public static string CurrentBannerUri = string.Empty;

        [Description("当前ADURI")]
        public static string CurrentADUri = string.Empty;

        [Description("当前ADID")]
        public static string CurrentADID = string.Empty;

        [Description("BannerHostURI")]
        public static string BannerHost = string.Empty;

        [Description("BannerWB")]
        public static System.Windows.Controls.Border ManipulationBorder = null;

        [Description("App Frame")]
        public static System.Windows.Controls.Frame AppFrame { get; set; }     

        public static WebBrowser WBBanner = new WebBrowser() { IsScriptEnabled = true, Visibility = Visibility.Collapsed };

        [Description("WebBrowser ADView")]
        public static WebBrowser WBADView = new WebBrowser() { IsScriptEnabled = true, Visibility = Visibility.Collapsed };

        [Description("获取操控Border")]
        public static void GetBorder()
        {
            // Takes the last Border found under WBBanner, which exists only once the browser's
            // template has been applied; if none is found, nothing is hooked.
            Border border = WBBanner.Descendants<Border>().LastOrDefault() as Border;
            if (border != null)
            {
                border.ManipulationDelta += new EventHandler<ManipulationDeltaEventArgs>(ManipulationBorder_ManipulationDelta);
                border.ManipulationCompleted += new EventHandler<ManipulationCompletedEventArgs>(ManipulationBorder_ManipulationCompleted);
            }
        }

        [Description("屏蔽BannerView Border操控完成事件")]
        private static void ManipulationBorder_ManipulationCompleted(object sender, ManipulationCompletedEventArgs e)
        {
            // Marking the routed manipulation events handled stops them from reaching further
            // handlers, so touch gestures on the banner neither scroll nor zoom it.
            e.Handled = true;
        }

        [Description("屏蔽BannerView Border操控事件")]
        private static void ManipulationBorder_ManipulationDelta(object sender, ManipulationDeltaEventArgs e)
        {
            e.Handled = true;
        }

        [Description("重置ADView")]
        public static void ResetADView()
        {
            // Assigns a new instance instead of clearing the old one, so anything still holding
            // the previous WBADView, such as a parent panel, keeps that browser.
            WBADView = new WebBrowser()
            {
                IsScriptEnabled = true,
                Visibility = Visibility.Collapsed
            };
        } 
    }
}
