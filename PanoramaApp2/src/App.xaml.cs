/*
 * Builds the phone frame at startup and makes it the root visual, so pages are shown inside
 * RootFrame.
 */
using System.Windows;
using Microsoft.Phone.Controls;

namespace PanoramaApp2
{
    public partial class App : Application
    {
        /// <summary>
        /// 应用程序的根框架
        /// </summary>
        public PhoneApplicationFrame RootFrame { get; private set; }

        public App()
        {
            RootFrame = new PhoneApplicationFrame();
            RootVisual = RootFrame;
        }
    }
}
