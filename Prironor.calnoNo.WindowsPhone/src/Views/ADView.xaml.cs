/*
 * Shows an ad page in a shared WebBrowser held by ConstDataController, bills the showing once per
 * ad, and animates out before going back. On first load it detaches the browser from any earlier
 * parent, wires load, failure and script handlers, navigates to CurrentADUri and decides from the
 * ADID query value whether this visit may send ad/show. A confirmed show sets ShowCompleted, which
 * makes leaving send ad/finish; leaving goes through ADUnloadedAnimation, whose storyboard
 * completion removes the browser and navigates back. Server replies are sorted by CF: 1 success, 2
 * an expired session that triggers going online again, 4 a parameter problem.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using System.Net;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using System.Windows.Media.Animation;
using Microsoft.Phone.Net.NetworkInformation;
using Prironor.calnoNo.WindowsPhone.Tools;
using Prironor.calnoNo.WindowsPhone.Tools.JSInterActions;
using Prironor.calnoNo.WindowsPhone.Models.RequestDataObjects;
using Prironor.calnoNo.WindowsPhone.Models;
using Prironor.calnoNo.WindowsPhone.Models.ResponseDataObjects;

namespace Prironor.calnoNo.WindowsPhone.Views
{
    public partial class ADView : PhoneApplicationPage
    {

        public ADView()
        {
            InitializeComponent();
            Loaded += new RoutedEventHandler(ADView_Loaded);
        }

        /// <summary>
        /// 移除广告页面切换的刷新问题，动画播放只播放一次
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        bool ISFirst = true;
        /// <summary>
        /// Loaded can fire again when the page is returned to, so ISFirst limits the animation,
        /// handler wiring and navigation to the first time.
        /// </summary>
        private void ADView_Loaded(object sender, RoutedEventArgs e)
        {
            if (ISFirst)
            {
                ISFirst = false;
                SB_Loaded.Stop();
                SB_Loaded.Begin();
                //将当前的广告打开页面 移除
                if (ConstDataController.WBADView.Parent != null)
                {
                    (ConstDataController.WBADView.Parent as Panel).Children.Clear();
                }
                ConstDataController.ResetADView();
                // With no ad address there is nothing to show, so the page goes back at once when
                // it can, before any handler is attached.
                if (string.IsNullOrEmpty(ConstDataController.CurrentADUri))
                {
                    if (this.NavigationService.CanGoBack)
                    {
                        NavigationService.GoBack();
                    }
                    return;
                }
                ConstDataController.WBADView.LoadCompleted += (_, __) =>
                {

                    progressBar.IsIndeterminate = false;
                    progressBar.Visibility = System.Windows.Visibility.Collapsed;
                    CalnoNoEventHandlers.ContentLoad();
                    // CanShowCompleted is cleared on the first successful load, so a refresh that
                    // fires LoadCompleted again sends no second ad/show.
                    if (CanShowCompleted)
                    {
                        CanShowCompleted = false;
                        RequestADShow requestADShow = new RequestADShow(CurrentADID);
                        string data = JsonTools.Serialization<RequestADShow>(requestADShow);
                        EnDnManger.Entry(data, RequestController.RequestStart, ADShowCompleted, "ad/show");
                    }
                };
                // A failed navigation only stops the progress bar; no ad/show is sent and
                // CanShowCompleted keeps its value.
                ConstDataController.WBADView.NavigationFailed += (_, __) =>
                {
                    progressBar.IsIndeterminate = false;
                    progressBar.Visibility = System.Windows.Visibility.Collapsed;
                };

                ConstDataController.WBADView.ScriptNotify += (_, __) =>
                {
                    // Script messages have the form name;url-encoded JSON;callback ID, e.g.
                    // act;%7B%7D;7 calls CallSDK("act", "{}", browser, "7"); fewer than three
                    // parts or an empty name are dropped.
                    string[] res = __.Value.Split(new char[] { ';' });
                    if (res.Length < 3) { return; }
                    string jsonData = HttpUtility.UrlDecode(res[1]);
                    if (!String.IsNullOrEmpty(res[0]))
                    {
                        JSInterActionManager.CallSDK(res[0], jsonData, ConstDataController.WBADView, res[2]);
                    }
                };
                currentUri = new Uri(ConstDataController.CurrentADUri);
                // If ADID is missing, TryGetValue leaves CurrentADID null.
                NavigationContext.QueryString.TryGetValue("ADID", out CurrentADID);
                // Opening the same ad ID as last time does not bill it again; a different ID
                // allows one ad/show after the page loads.
                if (ConstDataController.CurrentADID != CurrentADID)
                {
                    CanShowCompleted = true;
                }
                else
                {
                    CanShowCompleted = false;
                }
                ConstDataController.CurrentADID = CurrentADID;
                ConstDataController.WBADView.Navigate(currentUri);
                progressBar.Visibility = System.Windows.Visibility.Visible;
                progressBar.IsIndeterminate = true;
                ContentPanel.Children.Add(ConstDataController.WBADView);
                ConstDataController.WBADView.Visibility = System.Windows.Visibility.Visible;
            }
        }


        /// <summary>
        /// 检测设备网络
        /// </summary>
        /// <returns></returns>
        private static bool ISNetwork()
        {
            // Reports a network error and returns false when no network is available.
            if (!DeviceNetworkInformation.IsNetworkAvailable)
            {
                LogTools.Log("暂时无法链接网络.请检查您的网络设置.");
                CalnoNoEventHandlers.CalnoNoError(ErrorCode.kAErrorNetworkError);
                return false;
            }
            return true;
        }




        /// <summary>
        /// 广告展示计费回调
        /// </summary>
        /// <param name="_obj"></param>
        private void ADShowCompleted(object _obj)
        {
            ResponseData responseData = JsonTools.DeSerialize<ResponseData>(_obj.ToString());

            // On CF 1 only STEP 4 counts the showing, raises the click event and sets
            // ShowCompleted, which later allows ad/finish; other CF values do nothing.
            switch (responseData.CF)
            {

                case "1":
                    if (responseData.STEP.Equals("4"))
                    {
                        LogTools.ADShowCount += 1;//广告真实到达页面及展示计费成功
                        CalnoNoEventHandlers.CalnoNoClick();
                        LogTools.Log("本轮广告展示计费成功，广告ID：" + CurrentADID + "当前时间：" + DateTime.Now.ToLongTimeString());
                        ShowCompleted = true;
                    }
                    break;


                case "2":
                    RequestController.IsOnline = OnlineState.Online_Disabled;
                    RequestController.ReTryOnline(responseData.MSG);
                    CalnoNoEventHandlers.CalnoNoError(ErrorCode.kAErrorServerError);
                    LogTools.Log("您的Session ID 已经失效.即将重新上线.");
                    break;

                case "4":
                    LogTools.Log("您的参数可能设置有问题.");
                    CalnoNoEventHandlers.CalnoNoError(ErrorCode.kAErrorServerError);
                    break;

            }
        }

        /// <summary>
        /// 广告显示结束回调
        /// </summary>
        /// <param name="_obj"></param>
        private void ADShowFinishedCompleted(object _obj)
        {
            ResponseData responseData = JsonTools.DeSerialize<ResponseData>(_obj.ToString());

            // STEP 5 only logs; CF 2 and 4 are handled as in ADShowCompleted.
            switch (responseData.CF)
            {

                case "1":
                    if (responseData.STEP.Equals("5"))//完成真是广告展示结束
                    {
                        LogTools.Log("本轮广告展示结束，广告ID：" + CurrentADID + "当前时间：" + DateTime.Now.ToLongTimeString());
                    }
                    break;


                case "2":
                    RequestController.IsOnline = OnlineState.Online_Disabled;
                    RequestController.ReTryOnline(responseData.MSG);
                    LogTools.Log("您的Session ID 已经失效.即将重新上线.");
                    CalnoNoEventHandlers.CalnoNoError(ErrorCode.kAErrorServerError);
                    break;

                case "4":
                    LogTools.Log("您的参数可能设置有问题.");
                    CalnoNoEventHandlers.CalnoNoError(ErrorCode.kAErrorServerError);
                    break;

            }

        }

        protected override void OnNavigatedTo(NavigationEventArgs e)
        {


        }

        protected override void OnNavigatingFrom(NavigatingCancelEventArgs e)
        {

            // Raised on every navigation away from the page, including the GoBack issued once the
            // unload storyboard completes.
            CalnoNoEventHandlers.ContentUnloading();

        }

        protected override void OnBackKeyPress(CancelEventArgs e)
        {
            // Cancelling the back key keeps the page until ADUnloadedAnimation has sent ad/finish
            // if due and removed the browser; its completion handler performs the actual GoBack.
            e.Cancel = true;
            ADUnloadedAnimation();
        }

        /// <summary>
        /// Set when this visit may send ad/show, and cleared once it is sent.
        /// </summary>
        private bool CanShowCompleted = false;
        /// <summary>
        /// Set only after the server confirms the show with CF 1 and STEP 4.
        /// </summary>
        bool ShowCompleted = false;
        /// <summary>
        /// Guards ADUnloadedAnimation so the back key and the app bar button cannot start the
        /// unload twice.
        /// </summary>
        bool ISUnloading = false;

        string CurrentADID = string.Empty;

        /// <summary>
        /// 当前页面的动画返回
        /// </summary>

        private void ADUnloadedAnimation()
        {
            if (ISUnloading) { return; }
            ISUnloading = true;
            // ad/finish is sent only for a showing the server has confirmed, and its reply goes to
            // ADShowFinishedCompleted.
            if (ShowCompleted)
            {
                RequestADShowFinished requestADShowFinished = new RequestADShowFinished(CurrentADID);
                string data = JsonTools.Serialization<RequestADShowFinished>(requestADShowFinished);
                EnDnManger.Entry(data, RequestController.RequestStart, ADShowFinishedCompleted, "ad/finish");
            }
            SB_UnLoaded.Stop();
            SB_UnLoaded.Begin();

            // The handler is declared before it is assigned so that it can refer to itself and
            // unsubscribe, running once per storyboard run.
            EventHandler _temp = null;
            _temp = (_, __) =>
            {
                SB_UnLoaded.Completed -= _temp;

                ContentPanel.Children.Remove(ConstDataController.WBADView);
                ConstDataController.WBADView.Visibility = System.Windows.Visibility.Collapsed;
                ConstDataController.ResetADView();
                CalnoNoEventHandlers.ContentUnloaded();
                SB_UnLoaded.Stop();
                if (this.NavigationService.CanGoBack)
                {
                    NavigationService.GoBack();
                }
            };
            SB_UnLoaded.Completed += _temp;
        }



        /// <summary>
        /// Holds the ad address read on first load; refresh falls back to
        /// ConstDataController.CurrentADUri while it is null.
        /// </summary>
        private Uri currentUri;
        private void AppBarBack_Click(object sender, EventArgs e)
        {
            ADUnloadedAnimation();
        }

        private void AppBarRefresh_Click(object sender, EventArgs e)
        {
            if (currentUri != null)
            {
                ConstDataController.WBADView.Navigate(currentUri);
            }
            else
            {
                ConstDataController.WBADView.Navigate(new Uri(ConstDataController.CurrentADUri));
            }
            // Reloading shows the progress bar again until LoadCompleted or NavigationFailed hides
            // it.
            progressBar.Visibility = System.Windows.Visibility.Visible;
            progressBar.IsIndeterminate = true;
        }
    }
}
