/*
 * Downloads a list of remote files into isolated storage one after another and reports progress
 * through the shared GlobalIndicator. A click on button1 checks the network, then DownloadNext
 * requests the URL at downloadIndex; the completion handler saves the text as UTF-8 under the
 * matching local name, advances the index and calls DownloadNext again until the list is used up.
 * Finishing, failing or finding no network each set a status text and start a static five-second
 * timer that hides the indicator. Tapping a text block opens a page named by its Tag and stores
 * that Tag in SelectKey.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using Microsoft.Phone.Controls;
using System.IO.IsolatedStorage;
using System.IO;
using System.Windows.Threading;
using System.Text;
using Microsoft.Phone.Tasks;
using System.Net.NetworkInformation;
using Microsoft.Phone.Net.NetworkInformation;
using Microsoft.Phone;
using NetworkInterfaceType = Microsoft.Phone.Net.NetworkInformation.NetworkInterfaceType;
namespace PanoramaApp2
{
    public partial class MainPage : PhoneApplicationPage
    {
        public MainPage()
        {
            // ListUrl and ListUrlRes are parallel lists: the URL at an index is saved under the
            // file name at that same index, so both must keep the same length.
            ListUrl = new List<string>();
            ListUrl.Add("http://data.example/aoyun/aoyun.xml");

            ListUrlRes = new List<string>();
            ListUrlRes.Add(@"aoyun.xml");
            
            client = new WebClient();
            InitializeComponent();
            
            // The handler is attached once, so every completed download runs
            // webClient_DownloadStringCompleted exactly once.
            client.DownloadStringCompleted += new DownloadStringCompletedEventHandler(webClient_DownloadStringCompleted);
        }
        private bool networkIsAvailable;
        private NetworkInterfaceType _currentNetworkType;

        private void MainPage_Loaded(object sender, RoutedEventArgs e)
        { 
        }
        /// <summary>
        /// Static, so the last tapped Tag outlives this page instance and can be read after
        /// navigation.
        /// </summary>
        public static string SelectKey = string.Empty;

        private void MainPage_TextBlock_Tap(object sender, RoutedEventArgs e)
        {
            var clickedTextBlock = (sender as TextBlock);

            var index = clickedTextBlock.Tag.ToString();
            SelectKey = index;

            // A Tag of jinpaishikebiao leads to
            // /PanoramaApp2;component/Aoyun/jinpaishikebiao.xaml.
            this.NavigationService.Navigate(new Uri("/PanoramaApp2;component/Aoyun/" + index + ".xaml", UriKind.Relative));
        }
       
        /// <summary>
        /// Stopping the timer on its first tick makes it one-shot: the indicator is hidden five
        /// seconds after StartSystemTrayTimer.
        /// </summary>
        public static void OnTimerTick(Object sender, EventArgs e)
        { 
            GlobalIndicator.Instance.IsBusy = false;
            dispatchertimer.Stop();
        }

        // Start a timer that fires after five seconds
        //
        public static void StartSystemTrayTimer()
        {
            
            dispatchertimer.Interval = new TimeSpan(0, 0, 5);
            // Removing before adding keeps exactly one OnTimerTick subscription, since delegates
            // to the same static method compare equal, so repeated starts don't stack handlers.
            dispatchertimer.Tick -= new EventHandler(OnTimerTick);
            dispatchertimer.Tick += new EventHandler(OnTimerTick);
            dispatchertimer.Start();
        }
        /// <summary>
        /// One static timer is shared by every caller of StartSystemTrayTimer.
        /// </summary>
        public static   DispatcherTimer dispatchertimer = new DispatcherTimer();
        private void HideSystemTray(object sender, RoutedEventArgs e)
        {
            GlobalIndicator.Instance.IsBusy = false;

        }
        public void DownloadNext()

        {
            // The button stays disabled for the whole chain so a second chain cannot start on the
            // same WebClient; it is re-enabled only at the end or on failure.
            this.button1.IsEnabled = false;
            Random r = new Random();
            //如果小于资源索引 那么继续下载小于
            if (downloadIndex < ListUrl.Count)
            {

                // The random number makes each request URL differ, e.g. aoyun.xml?fucking=12345,
                // so a cached response is not reused.
                client.DownloadStringAsync(new Uri(ListUrl[downloadIndex] +"?fucking="+ r.Next().ToString()));

                 
            }
            else {
                GlobalIndicator.Instance.Text = "数据更新完成";
                StartSystemTrayTimer();
                this.button1.IsEnabled = true;
                // Resetting to 0 lets the next click download the whole list again.
                downloadIndex=0;
            }

        }
        private int downloadIndex;

        private List<string> ListUrl;
        private List<string> ListUrlRes;
        private WebClient client;
        public void webClient_DownloadStringCompleted(object s, DownloadStringCompletedEventArgs e)
        {
            try
            {
                // e.Result throws if the download failed or was cancelled, sending control to the
                // catch block before any file is written.
                string result = e.Result;
                
                using (IsolatedStorageFile store = IsolatedStorageFile.GetUserStoreForApplication())
                {

                    // FileMode.Create replaces any earlier copy of the file.
                    using (IsolatedStorageFileStream _File= new IsolatedStorageFileStream(ListUrlRes[downloadIndex], FileMode.Create, store))
                    {
              
                        byte[] buff = Encoding.GetEncoding("UTF-8").GetBytes(result);

                        _File.Write(buff, 0, buff.Length);

                        _File.Close();

                        // Advance before DownloadNext, which starts the next download or ends the
                        // chain.
                        downloadIndex++;

                        // With the single URL here, index 0 is saved as aoyun.xml, the index
                        // becomes 1, and DownloadNext sees 1 equal to Count and finishes.
                        DownloadNext();
                    }
                }
            }
            catch (Exception se)
            {
                // Any failure resets the chain to its start, so a retry fetches every file again;
                // files already written stay as they are.
                UmengSDK.UmengAnalytics.reportError(se);
                GlobalIndicator.Instance.Text = "数据更新失败,请重试";
                this.button1.IsEnabled = true;
                downloadIndex = 0;
                StartSystemTrayTimer();
            }
            
        }
        private void button1_Click(object sender, RoutedEventArgs e)
        {

            UmengSDK.UmengAnalytics.onEvent("dataupdate");
            // Nothing downloads unless NetState_Check returns 1; in the other case it has already
            // shown its warning.
            if (NetState_Check() == 1)
            {
                DownloadNext();
            }
        }
        public void webClient_OpenReadCompleted(object s, OpenReadCompletedEventArgs e)
        {
            var result = e.Result;
        }

        private void messagetoshow(object sender, RoutedEventArgs e)
        {

            // Turns the indicator on and leaves it on; messagetohide, HideSystemTray or the timer
            // tick turn it off.
            GlobalIndicator.Instance.Text = "正在获取中...";
            GlobalIndicator.Instance.IsBusy = true;
        }

        private void messagetohide(object sender, RoutedEventArgs e)
        {
            GlobalIndicator.Instance.Text = "";
            GlobalIndicator.Instance.IsBusy = false;
        }

        private int NetState_Check()
        {

            networkIsAvailable = System.Net.NetworkInformation.NetworkInterface.GetIsNetworkAvailable();
            _currentNetworkType = Microsoft.Phone.Net.NetworkInformation.NetworkInterface.NetworkInterfaceType;
            // Both a reachable network and an interface type other than None are required; in the
            // failure branch the warning is shown busy and the timer hides it after five seconds.
            if (networkIsAvailable && _currentNetworkType != NetworkInterfaceType.None)
            {
                GlobalIndicator.Instance.Text = "正在更新数据...";
                GlobalIndicator.Instance.IsBusy = true;
                return 1;
            }
            else
            {
                GlobalIndicator.Instance.Text = "请检查网络连接";
                GlobalIndicator.Instance.IsBusy = true;
                StartSystemTrayTimer();


                return 0;
            }

            
        }
    }
}
