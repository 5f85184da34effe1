/*
 * Runs the ad SDK's network flow through static state. WorkFlowStart checks connectivity and
 * starts the online handshake. OnlineComplate stores the resource host, downloads or reloads the
 * skin images and can request the first ad. GetAdListComplate navigates the banner WebBrowser to
 * the returned ad and reports a banner show once the page loads, while CalnoNo_NextAD requests
 * later ads at most once every 15 seconds. Each request passes through EnDnManger.Entry with
 * RequestStart as the sender and a completion method, and failures feed ReTryOnline, which retries
 * after growing delays and finally raises SDKExit.
 */
using Microsoft.Phone.Controls;
using Microsoft.Phone.Net.NetworkInformation;
using Prironor.calnoNo.WindowsPhone.Models;
using Prironor.calnoNo.WindowsPhone.Models.RequestDataObjects;
using Prironor.calnoNo.WindowsPhone.Models.ResponseDataObjects;
using Prironor.calnoNo.WindowsPhone.Tools.JSInterActions;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Windows;
using System.Windows.Media.Imaging;
using System.Windows.Navigation;
using System.Windows.Threading;

namespace Prironor.calnoNo.WindowsPhone.Tools
{
    /// <summary>
    /// All members are static, so the state below is shared by the whole process.
    /// </summary>
    public sealed class RequestController
    {
        #region 属性

        #region 静态属性

        /// <summary>
        /// Time of the last ads request, used by the 15-second throttle in CalnoNo_NextAD. It stays
        /// null until sign-in requests the first ad or CalnoNo_NextAD runs.
        /// </summary>
        private static DateTime? PreviousRequest;
        /// <summary>
        /// Retry delays in seconds, taken from the front. WorkFlowStart and ReTryOnline each remove
        /// the head, and nothing refills the list, so after one WorkFlowStart the retries wait 30,
        /// 60, 90 and 120 s, and the next failure ends the SDK.
        /// </summary>
        private static List<Int32> ReTryInterval = new List<Int32> { 1, 30, 60, 90, 120 };
        /// <summary>
        /// One shared timer for delayed handshake attempts; its tick runs InitializeOnline once and
        /// stops the timer.
        /// </summary>
        private static DispatcherTimer ReTryOnlineTimer = new DispatcherTimer();
        /// <summary>
        /// 在线状态，默认离线状态
        /// </summary>
        public static OnlineState IsOnline = OnlineState.Online_Disabled;

        /// <summary>
        /// GPS状态，默认开启
        /// </summary>
        public static GPSState GPS = GPSState.GPS_ON;

        /// <summary>
        /// 当前广告Id,用于统计
        /// </summary>
        public static String CurrentADID = String.Empty;

        /// <summary>
        /// Set false when CalnoNo_NextAD sends an ads request. It becomes true when the banner
        /// loads, when navigation fails, or when the server reports no ad.
        /// </summary>
        public static Boolean RequestCompleted = false;

        /// <summary>
        /// HN from the online reply. RL file names are appended by plain string concatenation, so
        /// any separator must be part of HN or of the names.
        /// </summary>
        private static String _ResourceHost = string.Empty;

        /// <summary>
        /// Banner page address from the last ads reply that contained BU. If a reply lacks BU, the
        /// previous address stays and is navigated to again.
        /// </summary>
        private static String _CurrentBannerUri = String.Empty;
        /// <summary>
        /// Click target built from the ads host plus the first ad's ADDR.
        /// </summary>
        public static String _CurrentADUri = string.Empty;
        /// <summary>
        /// HN from the latest ads reply, used as the prefix for BU and ADDR.
        /// </summary>
        private static String _BannerHost = String.Empty;

        #endregion

        #endregion
        #region 启动

        /// <summary>
        /// Does nothing offline, because ISNetwork has already reported the error and the exit. It
        /// also does nothing once the handshake has begun or finished; from Online_Disabled it
        /// starts the handshake.
        /// </summary>
        public static void WorkFlowStart()
        {
            if (!ISNetwork())
            {
                return;
            }
            switch (IsOnline)
            {
                case OnlineState.Online_Begin:
                case OnlineState.Online_Finished:
                    return;
                case OnlineState.Online_Disabled:
                    String identityJson = String.Empty;

                    if (String.IsNullOrEmpty(identityJson))
                    {
                        InitializeOnline();
                    }
                    else
                    {
                        CalnoNo_NextAD();
                    }
                    break;
            }
            // Removing before adding keeps exactly one Tick handler even when this method runs
            // more than once.
            ReTryOnlineTimer.Tick -= new EventHandler(ReTryOnlineTimer_Tick);
            ReTryOnlineTimer.Tick += new EventHandler(ReTryOnlineTimer_Tick);
            if (ReTryInterval.Count > 0)
            {
                // On the first call this takes the 1 s entry and drops it from the list.
                ReTryOnlineTimer.Interval = TimeSpan.FromSeconds(ReTryInterval[0]);
                ReTryInterval.RemoveAt(0);
            }
        }
        #endregion

        #region 方法
        #region 缓存
        /// <summary>
        /// Fires once per started retry. Stopping the timer means each further attempt needs a new
        /// ReTryOnline call.
        /// </summary>
        private static void ReTryOnlineTimer_Tick(Object sender, EventArgs e)
        {
            InitializeOnline();
            ReTryOnlineTimer.Stop();
        }

        /// <summary>
        /// Failure path for the handshake, ads and banner-show requests. Each call schedules one
        /// delayed InitializeOnline using the next delay; with the list empty it logs the network
        /// message and raises SDKExit instead.
        /// </summary>
        public static void ReTryOnline(Object _msg)
        {
            if (!ISNetwork())
            {
                return;
            }
            if (ReTryInterval.Count > 0)
            {
                ReTryOnlineTimer.Interval = TimeSpan.FromSeconds(ReTryInterval[0]);
                ReTryOnlineTimer.Start();
                ReTryInterval.RemoveAt(0);
            }
            else
            {
                LogTools.Log("暂时无法链接网络.请检查您的网络设置.");
                NotificationSDKExit();
            }
        }
        #endregion

        #region 获得资源
        /// <summary>
        /// Connectivity gate used before every request. When no network is available it logs,
        /// raises kAErrorNetworkError and SDKExit and returns false, so each offline call repeats
        /// these notifications.
        /// </summary>
        private static Boolean ISNetwork()
        {
            if (!DeviceNetworkInformation.IsNetworkAvailable)
            {
                LogTools.Log("暂时无法链接网络.请检查您的网络设置.");
                CalnoNoEventHandlers.CalnoNoError(ErrorCode.kAErrorNetworkError);
                NotificationSDKExit();
                return false;
            }
            return true;
        }

        #endregion

        #region 上线
        /// <summary>
        /// 上线方法
        /// </summary>
        private static void InitializeOnline()
        {
            if (!ISNetwork())
            {
                return;
            }
            // Without an AppID no handshake is sent; the AppCode error is logged and the SDK
            // exits.
            if (!String.IsNullOrEmpty(RequestDataController.AppID))
            {
                // Arguments are positional and must follow RequestOnline's constructor order;
                // AppName appears twice, and MA and AS are fixed literals.
                RequestOnline onlineObj = new RequestOnline
                    (
                        RequestDataController.AppID,
                        DeviceDataController.DeviceID,
                        DeviceDataController.SDKVersion,
                        DeviceDataController.SDKState,
                        DeviceDataController.FileVersion,
                        DeviceDataController.Channel,
                        "MA",
                        DeviceDataController.AppName,
                        "AS",
                        DeviceDataController.ScreenWidth,
                        DeviceDataController.ScreenHeight,
                        DeviceDataController.AppName,
                        DeviceDataController.AppVersion,
                        DeviceDataController.DeviceName,
                        DeviceDataController.SIM,
                        DeviceDataController.Operators,
                        DeviceDataController.SystemName,
                        DeviceDataController.SystemVersion,
                        DeviceDataController.PhoneNumber
                    );
                String reqTemp = JsonTools.Serialization<RequestOnline>(onlineObj);
                // The third argument, online, has the same shape as RequestStart's requesturi
                // parameter, and OnlineComplate receives the decoded reply.
                EnDnManger.Entry(reqTemp, RequestStart, OnlineComplate, "online");
            }
            else
            {
                LogTools.Log("您的AppCode设置错误.");
                NotificationSDKExit();
            }
        }

        /// <summary>
        /// Sends the encoded payload as the field named data through a new MtRequestClient. A
        /// non-empty reply goes to EnDnManger.Dntry together with the completion action, a
        /// transport error goes to ReTryOnline, and an empty reply is dropped with no callback.
        /// </summary>
        public static void RequestStart(String EnDnStr, Action<String> _action, String requesturi)
        {
            if (!ISNetwork())
            {
                return;
            }
            Object[] _objs = new object[2] { "data", EnDnStr };
            MtRequestClient requestMC = new MtRequestClient();
            requestMC.SetData(_objs);

            DownloadStringCompletedHandler _downloadHandler = null;
            _downloadHandler = delegate(Object obj, DownloadStringCompletedEventArgs e)
            {
                // Detaching first makes the handler run at most once for this client.
                requestMC.DownloadStringCompleted -= _downloadHandler;
                if (e.Error != null)
                {
                    ReTryOnline(e.Error);
                    return;
                }
                if (!String.IsNullOrEmpty(e.Result))
                {
                    EnDnManger.Dntry(e.Result, _action);
                }
            };

            requestMC.DownloadStringCompleted += _downloadHandler;
            // The Uri(Uri, string) rule applies: a BaseUri ending in /api/ plus ads gives
            // /api/ads, but /api without the trailing slash gives /ads.
            requestMC.DownloadStringAsync(new Uri(ConstDataController.BaseUri, requesturi));
        }

        /// <summary>
        /// Branches on the online reply's CF. 1 marks the SDK online and may fetch the first ad, 3
        /// and 5 end the SDK, and 4 only reports. Any other value returns to Online_Disabled and
        /// uses the retry schedule.
        /// </summary>
        private static void OnlineComplate(String onlineJson)
        {
            ResponseOnline obj = JsonTools.DeSerialize<ResponseOnline>(onlineJson);
            // HN is stored before the CF check, so UpdateResource below downloads from this
            // reply's host.
            _ResourceHost = obj.HN;
            RL res = obj.RList;
            switch (obj.CF)
            {
                case "1":
                    LogTools.Log("上线成功.");
                    // Online_Finished makes later WorkFlowStart calls return at once.
                    IsOnline = OnlineState.Online_Finished;
                    RequestDataController.GPSRefreshInterval_Start();
                    if (res != null)
                    {
                        // FV is saved only when a resource list came back.
                        IsolatedStorageTools.SetIsolatedSetting<String>("FV", obj.FV);
                    }
                    // Also runs when RList is null; the images already in storage are then
                    // announced instead.
                    UpdateResource(res);
                    // STEP "1" asks for the first ad at once. Setting PreviousRequest makes
                    // CalnoNo_NextAD refuse for the next 15 s.
                    if (obj.STEP.Equals("1"))
                    {
                        String reqAdStr = String.Empty;
                        RequestAD adobj = new RequestAD();
                        reqAdStr = JsonTools.Serialization<RequestAD>(adobj);
                        PreviousRequest = DateTime.Now;

                        EnDnManger.Entry(reqAdStr, RequestStart, GetAdListComplate, "ads");
                    }
                    break;
                case "3":
                    LogTools.Log("您的AppCode设置错误.");
                    NotificationSDKExit();
                    CalnoNoEventHandlers.CalnoNoError(ErrorCode.kAErrorInvalidRequest);
                    break;
                case "4":
                    LogTools.Log("您的参数可能设置有问题.");
                    CalnoNoEventHandlers.CalnoNoError(ErrorCode.kAErrorServerError);
                    break;
                case "5":
                    IsOnline = OnlineState.Online_Disabled;
                    LogTools.Log("您的位置目前不在国内.您可以切换Admob继续使用广告服务.");
                    CalnoNoEventHandlers.CalnoNoError(ErrorCode.kAErrorIPIllegal);
                    NotificationSDKExit();
                    break;
                default:
                    IsOnline = OnlineState.Online_Disabled;
                    ReTryOnline(obj.MSG);
                    break;
            }
        }
        #endregion

        #region 资源文件
        /// <summary>
        /// 有RL时从资源服务器(HN)下载资源并存储, 否则读取已存储的资源, 逐个发送资源请求完成事件
        /// </summary>
        private static void UpdateResource(RL res)
        {
            // Fixes both the order and the stored names of the five images. _files lists RL's
            // entries in the same order, so the nth download is saved under the nth name.
            List<String> _names = new List<String> { "ad_conner", "banner_fg", "banner_bg", "img_close", "close" };
            if (res == null)
            {
                NotificationResources(_names);
                return;
            }
            List<String> _files = new List<String> { res.ad_conner, res.banner_fg, res.banner_bg, res.img_close, res.close };
            List<Stream> _streams = new List<Stream>();
            OpenReadCompletedEventHandler _handler = null;
            // Downloads run one after another on the shared DownLoadTool, and the next file is
            // chosen by how many streams are already collected. For example, with two streams
            // stored, _files[2] (banner_bg) is requested next.
            _handler = delegate(Object obj, OpenReadCompletedEventArgs e)
            {
                // On any error the handler detaches and stops; streams fetched so far are neither
                // saved nor announced.
                if (e.Error != null)
                {
                    RequestDataController.DownLoadTool.OpenReadCompleted -= _handler;
                    return;
                }
                _streams.Add(e.Result);
                if (_streams.Count < _files.Count)
                {
                    RequestDataController.DownLoadTool.OpenReadAsync(new Uri(_ResourceHost + _files[_streams.Count]));
                    return;
                }
                RequestDataController.DownLoadTool.OpenReadCompleted -= _handler;
                // A copy of _names is handed over, so the list used for the notifications below
                // does not depend on SaveResourceFiles.
                IsolatedStorageTools.SaveResourceFiles(_streams, new List<String>(_names));
                NotificationResources(_names);
            };
            RequestDataController.DownLoadTool.OpenReadCompleted += _handler;
            RequestDataController.DownLoadTool.OpenReadAsync(new Uri(_ResourceHost + _files[0]));
        }

        /// <summary>
        /// Reads each name from isolated storage separately and raises ResourceComplated for each
        /// one found. Missing names are skipped, so subscribers can receive fewer than five events.
        /// </summary>
        private static void NotificationResources(List<String> _names)
        {
            foreach (String _name in _names)
            {
                List<Stream> _files = IsolatedStorageTools.ReadResourceFiles(new List<String> { _name });
                if (_files.Count > 0)
                {
                    BitmapImage _bitmap = new BitmapImage();
                    _bitmap.SetSource(_files[0]);
                    NotificationResource(_bitmap, _name);
                }
            }
        }
        #endregion

        #region 清求广告
        /// <summary>
        /// Handles the ads reply. Only CF 1 with STEP 2 can show an ad, 2 sends the SDK back
        /// through the retry schedule, and 4 only reports. Any other CF is ignored and
        /// RequestCompleted is left unchanged.
        /// </summary>
        private static void GetAdListComplate(String responseADJson)
        {
            String _showBannerJson = String.Empty;
            ResponseAD obj = JsonTools.DeSerialize<ResponseAD>(responseADJson);
            _BannerHost = obj.HN;
            // Stays a fresh IDL when IDList is empty; otherwise only the first entry is used.
            IDL _ADFirst = new IDL();
            switch (obj.CF)
            {
                case "1":
                    if (obj.STEP.Equals("2"))
                    {
                        // Counted for every STEP 2 reply, whether or not it carries an ad.
                        LogTools.BannerRequestCount++;
                        if (obj.IDList.Length > 0)
                        {
                            _ADFirst = obj.IDList[0];
                        }
                        // These tests look for key names in the raw reply text, not in the parsed
                        // object.
                        if (responseADJson.Contains("BU"))
                        {
                            _CurrentBannerUri = ConstDataController.CurrentBannerUri = _BannerHost + _ADFirst.BU;
                        }
                        if (responseADJson.Contains("ID") && responseADJson.Contains("AA"))
                        {
                            _CurrentADUri = _BannerHost + _ADFirst.ActionURL.ADDR;                          
                            LogTools.Log("取得一条新的广告.");
                            CalnoNoEventHandlers.CalnoNoNow();
                            LoadCompletedEventHandler _tempLoadHandler = null;
                            // The show is reported only after the page has loaded, so a failed
                            // navigation never sends a banner/show request. The report carries the
                            // ad ID and the current coordinates through RequestBannerShow.
                            _tempLoadHandler = delegate(Object oo, NavigationEventArgs ee)
                            {
                                ConstDataController.WBBanner.LoadCompleted -= _tempLoadHandler;
                                RequestCompleted = true;
                                CurrentADID = _ADFirst.ID;
                                ConstDataController.CurrentADID = String.Empty;
                                CalnoNoEventHandlers.LoadCompleted();
                                RequestBannerShow bannerShow = new RequestBannerShow(CurrentADID);

                                _showBannerJson = JsonTools.Serialization<RequestBannerShow>(bannerShow);

                                EnDnManger.Entry(_showBannerJson, RequestStart, ShowBannerComplate, "banner/show");

                                ConstDataController.GetBorder();//广告banner显示方法
                            };
                            ConstDataController.WBBanner.LoadCompleted += _tempLoadHandler;

                            NavigationFailedEventHandler _tempFailed = null;
                            // The load handler is removed as well, so a later successful
                            // navigation of the same control cannot report this ad; the banner is
                            // then hidden.
                            _tempFailed = delegate(Object failedo, NavigationFailedEventArgs failede)
                            {
                                ConstDataController.WBBanner.NavigationFailed -= _tempFailed;
                                ConstDataController.WBBanner.LoadCompleted -= _tempLoadHandler;
                                RequestCompleted = true;
                                ConstDataController.WBBanner.Visibility = Visibility.Collapsed;

                                JSInterActionManager.DisposeResource();
                            };
                            ConstDataController.WBBanner.NavigationFailed += _tempFailed;
                      
                            // Resources from the previous banner page are released before
                            // navigating to the new one.
                            JSInterActionManager.DisposeResource();
                            // RelativeOrAbsolute lets an address without a scheme still produce a
                            // Uri.
                            ConstDataController.WBBanner.Navigate(new Uri(_CurrentBannerUri, UriKind.RelativeOrAbsolute));
                        }
                        else//没有广告 广告请求成功
                        {
                            LogTools.Log("暂时没有广告.");
                            RequestCompleted = true;
                            CalnoNoEventHandlers.CalnoNoError(ErrorCode.kAErrorNoAdFill);
                        }
                    }
                    break;
                // The session has expired: the SDK returns to Online_Disabled and a delayed
                // InitializeOnline is scheduled.
                case "2":
                    IsOnline = OnlineState.Online_Disabled;
                    ReTryOnline(obj.MSG);
                    LogTools.Log("您的Session ID 已经失效.即将重新上线.");
                    CalnoNoEventHandlers.CalnoNoError(ErrorCode.kAErrorServerError);
                    break;
                case "4":
                    LogTools.Log("您的参数可能设置有问题.");
                    CalnoNoEventHandlers.CalnoNoError(ErrorCode.kAErrorServerError);
                    break;                  
            }
        }
        #endregion

        #region 发送广告

        /// <summary>
        /// GetBorder runs first whatever the CF. Only CF 1 with STEP 3 increments BannerShowCount,
        /// and 2 and 4 behave as in GetAdListComplate.
        /// </summary>
        private static void ShowBannerComplate(String bannerShowJson)
        {
            ConstDataController.GetBorder();
            ResponseData obj = JsonTools.DeSerialize<ResponseData>(bannerShowJson);
            switch (obj.CF)
            {
                case "1":
                    if (obj.STEP.Equals("3"))
                    {
                        LogTools.BannerShowCount++;
                    }
                    break;
                case "2":
                    IsOnline = OnlineState.Online_Disabled;
                    ReTryOnline(obj.MSG);
                    LogTools.Log("您的Session ID 已经失效.即将重新上线.");
                    CalnoNoEventHandlers.CalnoNoError(ErrorCode.kAErrorServerError);
                    break;
                case "4":
                    LogTools.Log("您的参数可能设置有问题.");
                    CalnoNoEventHandlers.CalnoNoError(ErrorCode.kAErrorServerError);
                    break;
                default:
                    break;
            }
        }
        #endregion

        #region 下条广告
        /// <summary>
        /// Returns true only when an ads request was sent. If the handshake has not set
        /// PreviousRequest, the first call only starts the clock and returns false without an
        /// error.
        /// </summary>
        public static Boolean CalnoNo_NextAD()
        {
            if (!ISNetwork())
            {
                return false;
            }
            if (!PreviousRequest.HasValue)
            {
                PreviousRequest = DateTime.Now;
                return false;
            }
            // For example, with the previous request at t=0, a call at t=12 reports
            // kAErrorFrequent and returns false. A call at t=15 sends the request and resets the
            // clock.
            if ((DateTime.Now - PreviousRequest.Value).TotalSeconds >= 15)
            {
                PreviousRequest = DateTime.Now;

                String reqAdStr = String.Empty;
                RequestAD adobj = new RequestAD();
                reqAdStr = JsonTools.Serialization<RequestAD>(adobj);

                // Cleared before sending. GetAdListComplate sets it true again on load, on
                // navigation failure or when there is no fill.
                RequestCompleted = false;

                EnDnManger.Entry(reqAdStr, RequestStart, GetAdListComplate, "ads");
                return true;
            }
            else
            {
                CalnoNoEventHandlers.CalnoNoError(ErrorCode.kAErrorFrequent);
                LogTools.Log("对不起，广告刷新过快，请稍后再尝试.");
                return false;
            }
        }
        #endregion
        #endregion

        #region 事件
        #region 资源请求完成发送事件
        /// <summary>
        ///  资源请求完成发送事件
        /// </summary>
        public static event EventHandler<ResourceEventArgs> ResourceComplated;
        /// <summary>
        /// Raised with a null sender; handlers read the image and the resource name from the
        /// arguments.
        /// </summary>
        private static void NotificationResource(BitmapImage bitmap, String resourceFlag)
        {
            if (ResourceComplated != null)
                ResourceComplated(null, new ResourceEventArgs(bitmap, resourceFlag));
        }
        #endregion
        #region SDK结束
        /// <summary>
        /// Raised with a null sender when the flow gives up: no network, no AppID, CF 3 or 5 in the
        /// online reply, or no retry delays left.
        /// </summary>
        public static event EventHandler SDKExit;
        private static void NotificationSDKExit()
        {
            if (SDKExit != null)
                SDKExit(null, new EventArgs());
        }
        #endregion
        #endregion
    }

    /// <summary>
    /// Carries either a decoded image with its resource name or an exception; RequestController
    /// uses only the image constructor.
    /// </summary>
    public class ResourceEventArgs : EventArgs
    {
        public BitmapImage Result { get; set; }

        public String ResourceFlag { get; set; }

        /// <summary>
        /// Set only by the exception constructor, and null when an image is carried.
        /// </summary>
        public Exception Error { get; set; }

        public ResourceEventArgs(BitmapImage result, String resourceFlag)
        {
            Result = result;
            ResourceFlag = resourceFlag;
        }

        public ResourceEventArgs(Exception exception)
        {
            Error = exception;
        }
    }

}
