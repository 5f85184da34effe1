/*
 * Banner control that puts one shared WebBrowser, ConstDataController.WBBanner, into its
 * BannerHost and drives ad refresh. Loaded subscribes to RequestController and browser events,
 * starts the request workflow, moves the browser here, starts a timer in auto mode and records the
 * app frame. Unloaded removes those handlers and detaches the browser. Script messages from the
 * banner are split and passed to JSInterActionManager.CallSDK. The browser and RequestController
 * are static, so the load and exit handlers act only in the view that currently hosts the browser,
 * which ISCurrent checks.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Navigation;
using Prironor.calnoNo.WindowsPhone.Tools;
using Microsoft.Phone.Controls;
using Prironor.calnoNo.WindowsPhone.Models;
using System.ComponentModel;
using System.Windows.Threading;
using Prironor.calnoNo.WindowsPhone.Tools.JSInterActions;

namespace Prironor.calnoNo.WindowsPhone.Views
{
    public partial class CalnoNoView : UserControl
    {
        [Category("Prironor.CalnoNo")]
        [Description("应用程序唯一标识编号(应用程序ProductID,必须设置)")]
        /// <summary>
        /// 应用程序唯一标识编号(应用程序ProductID
        /// </summary>
        public string AppCode
        {
            get
            {
                return RequestDataController.AppID;
            }
            // Only the first non-empty value takes effect. Once AppID is set, later values, even
            // from another view, are ignored. An empty value leaves the slot open.
            set
            {
                if (string.IsNullOrEmpty(RequestDataController.AppID))
                {
                    RequestDataController.AppID = value;
                }
            }
        }

        /// <summary>
        /// Defaults to 15 seconds.
        /// </summary>
        private TimeSpan _ADRefreshInterval= TimeSpan.FromSeconds(15);
        [Category("Prironor.CalnoNo")]
        [Description("广告刷新间隔,自动刷新模式下有效")]
        /// <summary>
        /// 广告刷新间隔,单位(秒)
        /// </summary>
        public double CalnoNoRefreshInterval
        {
            get { return _ADRefreshInterval.TotalSeconds; }
            // Values below 15 are ignored, and accepted values get one second added: setting 20
            // stores 21 s, and the getter then returns 21. The timer picks up the new value only
            // when CalnoNoRefreshMode is set to auto again, or when Loaded creates the timer.
            set { if(value>=15) _ADRefreshInterval = TimeSpan.FromSeconds(value+1); }
        }

        private RefreshMode _CalnoNoRefreshMode;
        [Category("Prironor.CalnoNo")]
        [Description("广告刷新模式，自动/手动")]
        /// <summary>
        /// 广告刷新模式
        /// </summary>
        public RefreshMode CalnoNoRefreshMode
        {
            get
            {
                return _CalnoNoRefreshMode;
            }
            // Before Loaded, _ADTimer is null, so this only records the mode. After a load in
            // manual mode no timer exists either, so switching to auto starts nothing.
            set
            {
                if (value==RefreshMode.REFRESH_MODE_AUTO)
                {
                    if(_ADTimer!=null)
                    {
                        _ADTimer.Interval = _ADRefreshInterval;
                        _ADTimer.Start();
                    }
                }
                else
                {
                    if (_ADTimer != null) { _ADTimer.Stop(); }
                }
                _CalnoNoRefreshMode = value;
            }
        }

        [Category("Prironor.CalnoNo")]
        [Description("CalnoNoView背景，显示/关闭")]
        [DefaultValue(CalnoNoViewBGState.BG_OFF)]
        /// <summary>
        /// 广告窗口背景状态
        /// </summary>
        public CalnoNoViewBGState BackgroundMode
        {
            get
            {
                // Reads the state back from bd_bg's visibility, not from a field, so any other
                // change to that element's visibility changes this value too.
                if (bd_bg.Visibility == Visibility.Visible)
                {
                    return CalnoNoViewBGState.BG_ON;
                }
                else
                {
                    return CalnoNoViewBGState.BG_OFF;
                }
            }
            set
            {
                if (value == CalnoNoViewBGState.BG_ON)
                {
                    bd_bg.Visibility = Visibility.Visible;
                }
                else
                {
                    bd_bg.Visibility = Visibility.Collapsed;
                }
            }
        }


        [Category("Prironor.CalnoNo")]
        [Description("CalnoNo—SDK调试模式，启用/禁用")]
        /// <summary>
        /// CalnoNo—SDK调试模式，启用/禁用
        /// </summary>
        public bool EnabledDebug
        {
            get
            {
                // Maps onto the static LogTools.ISDebugMode, so the setting is shared by every
                // view.
                return LogTools.ISDebugMode == DebugMode.DeBug_ON ? true : false;
            }
            set
            {
                LogTools.ISDebugMode = value ? DebugMode.DeBug_ON : DebugMode.DeBug_OFF;
            }

        }

        [Category("Prironor.CalnoNo")]
        [Description("GPS，启用/禁用")]
        /// <summary>
        /// GPS定位，启用/禁用
        /// </summary>
        public bool EnabledGPS
        {
            get
            {
                // Stored in the static RequestDataController.GPSMode, which is shared by every
                // instance.
                return RequestDataController.GPSMode == GPSState.GPS_ON ? true : false;
            }
            set
            {
                RequestDataController.GPSMode = value ? GPSState.GPS_ON : GPSState.GPS_OFF;
            }
        }


        public CalnoNoView()
        {
            InitializeComponent();
        }

        #region Events

            /// <summary>
            /// Every tick asks for the next ad. NewAD handles the case where the SDK is not yet
            /// online.
            /// </summary>
            void ADTimer_Tick(object sender, EventArgs e)
            {
                LogTools.AddLine();
                NewAD();
            }

            private void CalnoNoView_Loaded(object sender, RoutedEventArgs e)
            {
                //设计器
                if (DesignerProperties.IsInDesignTool) { return; }


                // Each handler is kept in a field so that Unloaded can remove that exact delegate.
                // Only a resource flagged banner_bg is used, as the background image, and results
                // with an error are ignored.
                RequestController.ResourceComplated += _tempResource = (resourceo, resourcee) =>
                {
                    if (resourcee.Error == null)
                    {
                        switch (resourcee.ResourceFlag)
                        {
                            case "banner_bg":
                                {
                                    this.bd_bg.Background = new ImageBrush() { ImageSource = resourcee.Result }; break;
                                }
                            case "banner_fg":
                                {
                                    break;
                                }
                        }
                    }
                };



                // Every view logs the exit. Only the view hosting the browser stops its timer,
                // hides itself and removes itself from its parent Panel.
                RequestController.SDKExit += _tempExitHandler = (_, __) =>
                    {
                        if (ISCurrent())
                        {
                            if (_ADTimer != null)
                            {
                                _ADTimer.Tick -= ADTimer_Tick;
                                _ADTimer.Stop();
                            }
                            this.Visibility = Visibility.Collapsed;
                            (this.Parent as Panel).Children.Remove(this);
                        }
                        LogTools.Log("calnoNo 已退出");
                    };

            

                // After each banner load the hosting view shows the browser if it is collapsed. It
                // then plays New_AD1, New_AD2 or New_AD3, because Random.Next(1, 4) returns 1, 2
                // or 3.
                ConstDataController.WBBanner.LoadCompleted += _tempLoadHandler = (oo, ee) =>
                    {
                        if (ISCurrent())
                        {
                            if (ConstDataController.WBBanner.Visibility == Visibility.Collapsed)
                                ConstDataController.WBBanner.Visibility = Visibility.Visible;
                            Random ran = new Random();
                            SBFlag = ran.Next(1, 4);
                            BannerSwitch();
                        }
                    };

                // Expected form is "action;urlEncodedJson;callbackId". A message with fewer than
                // three parts is dropped, and parts after the third are ignored. For
                // "vibrator;%7B%7D;cb1", CallSDK gets "vibrator", "{}" and "cb1". An empty action
                // name also skips the call.
                ConstDataController.WBBanner.ScriptNotify += _tempScriptHandler = (oo, ee) =>
                    {
                        string[] str = ee.Value.Split(new char[] { ';' });
                        if (str.Length < 3) { return; }
                        string jsonData = System.Net.HttpUtility.UrlDecode(str[1]);
                        if (!string.IsNullOrEmpty(str[0]))
                        {
                            JSInterActionManager.CallSDK(str[0], jsonData, ConstDataController.WBBanner, str[2]);
                        }
                    };


                // The handlers above are subscribed first, so nothing raised while the workflow
                // starts is missed.
                RequestController.WorkFlowStart();

                // A WebBrowser can have only one parent, so the panel that held it is emptied, all
                // its children included. This makes ISCurrent false in the view that held it
                // before.
                if (ConstDataController.WBBanner.Parent != null)
                {
                    (ConstDataController.WBBanner.Parent as Panel).Children.Clear();
                }
                this.BannerHost.Children.Add(ConstDataController.WBBanner);
                
                //timer Auto
                if (CalnoNoRefreshMode == RefreshMode.REFRESH_MODE_AUTO)
                {
                    // A new timer is made on every load in auto mode, using the interval in effect
                    // at that moment.
                    _ADTimer = new DispatcherTimer();
                    _ADTimer.Interval = _ADRefreshInterval;
                    _ADTimer.Tick -= ADTimer_Tick;
                    _ADTimer.Tick += ADTimer_Tick;
                    _ADTimer.Start();
                }

                //获取应用主页面
                if (ConstDataController.AppFrame == null)
                {
                    Frame appF = Application.Current.RootVisual as Frame;
                    if (appF != null)
                    {
                        ConstDataController.AppFrame = appF;
                    }
                }
            }

            /// <summary>
            /// True only while this view's BannerHost contains the shared browser, which Loaded
            /// moves into the most recently loaded view.
            /// </summary>
            bool ISCurrent()
            {
                if (BannerHost.Children.Contains(ConstDataController.WBBanner))
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }

            private void CalnoNoView_Unloaded(object sender, RoutedEventArgs e)
            {
                // Undoes Loaded: stops the timer, removes each saved handler so static events no
                // longer reach this view, and frees the browser for another view.
                if (_ADTimer != null)
                {
                    _ADTimer.Tick -= ADTimer_Tick;
                    _ADTimer.Stop();
                }
                RequestController.ResourceComplated -= _tempResource;
                RequestController.SDKExit -= _tempExitHandler;
                ConstDataController.WBBanner.LoadCompleted -= _tempLoadHandler;
                ConstDataController.WBBanner.ScriptNotify -= _tempScriptHandler;
                this.BannerHost.Children.Remove(ConstDataController.WBBanner);
            }

            #endregion




            #region Methods

            private void CalnoNoStart()
            { 
                RequestController.WorkFlowStart();
            }

            public void NewAD()
            {
                // Before RequestController reports Online_Finished this only logs.
                if (RequestController.IsOnline == OnlineState.Online_Finished)
                {
                    bool result=RequestController.CalnoNo_NextAD();
                    // Stopping and starting the DispatcherTimer restarts its full interval. So
                    // after a failed CalnoNo_NextAD, the next try comes one whole interval later,
                    // not at the old schedule.
                    if (!result && _ADTimer != null)
                    {
                        _ADTimer.Stop(); _ADTimer.Start();
                    }
                    if (LogTools.BannerShowCount >= 1)
                    {
                        return;
                    }
                }
                else
                {
                    LogTools.Log("calnoNo 尚未完成上线，请稍候再试");
                }
            }

            #endregion

            #region Animations

            /// <summary>
            /// _ADTimer stays null unless Loaded ran in auto mode. The handler fields are null
            /// until Loaded subscribes them.
            /// </summary>
            DispatcherTimer _ADTimer;
            EventHandler<ResourceEventArgs> _tempResource;
            EventHandler _tempExitHandler;
            LoadCompletedEventHandler _tempLoadHandler;
            EventHandler<NotifyEventArgs> _tempScriptHandler;
            /// <summary>
            /// 1 to 3, set in the browser's load handler, and it selects the storyboard key New_AD1
            /// to New_AD3.
            /// </summary>
            int SBFlag;

            /// <summary>
            /// Stop followed by Begin restarts the storyboard from its start, even while it is
            /// running. The resource key must exist in this control's Resources.
            /// </summary>
            private void BannerSwitch()
            {
                (this.Resources[String.Concat("New_AD", SBFlag)] as Storyboard).Stop();
                (this.Resources[String.Concat("New_AD", SBFlag)] as Storyboard).Begin();
            }
            #endregion

    }

    
}
