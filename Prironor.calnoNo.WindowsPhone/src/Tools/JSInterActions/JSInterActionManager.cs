/*
 * Bridges calls from a banner web page's script into native phone features. CallSDK takes an
 * action name, a JSON parameter string, the browser and a callback ID. It deserializes the
 * parameters, builds the action object that matches the name and runs it, and it does nothing for
 * an unknown name. Sensor and vibration controllers sit in public static fields so that one
 * DisposeResource call can stop and release them. LoadAdAction stores an ad address and navigates
 * the app frame to the ad view, and MarketAction opens a store listing.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using Prironor.calnoNo.WindowsPhone.Models;
using System.Net.NetworkInformation;
using Microsoft.Phone.Controls;
using Prironor.calnoNo.WindowsPhone;
using Microsoft.Phone.Tasks;
using Microsoft.Devices;
using Microsoft.Devices.Sensors;
using Microsoft.Phone.Shell;
using System.Device.Location;
using System.Windows.Resources;
using System.IO.IsolatedStorage;

namespace Prironor.calnoNo.WindowsPhone.Tools.JSInterActions
{
    public class JSInterActionManager
    {
        /// <summary>
        /// Null means no instance is held. DisposeResource sets each one back to null.
        /// </summary>
        public static Accelerometer accelerometer;
        public static Compass compass;
        public static VibrateController vibrate;
        public static void CallSDK(string actionType, string jsonParams, WebBrowser browser, string callBackID)
        {
            // Stays null for an unmatched action name, and then the final check skips the call.
            JSInterActionBase action = null;
            JSBodyBase jsBody = null;
            // Camera parameters are read as JSBody2 and all others as JSBody, both held as
            // JSBodyBase. The two actions below cast back to JSBody.
            if (actionType.Equals("camera"))
            {
                jsBody = JsonTools.DeSerialize<JSBody2>(jsonParams);
            }
            else
            {
                jsBody = JsonTools.DeSerialize<JSBody>(jsonParams);
            }


            // Matching is exact and case-sensitive. For example, "Camera" matches no case and
            // leaves action null.
            switch (actionType)
            {

                case "accelerometer":
                    {
                        action = new AccelerometerAction(); break;
                    }
                case "camera":
                    {
                        action = new CameraAction(); break;
                    }
                case "compass":
                    {
                        action = new CompassAction(); break;
                    }
                case "deviceInfo":
                    {
                        action = new DeviceInfoAction(); break;
                    }
                case "getData":
                    {
                        action = new GetDataAction(); break;
                    }
                case "href":
                    {
                        action = new HrefAction(); break;
                    }
                case "loadAd":
                    {
                        action = new LoadAdAction(); break;
                    }
                case "location":
                    {
                        action = new LocationAction(); break;
                    }
                case "mailto":
                    {
                        action = new MailToAction(); break;
                    }
                case "market":
                    {
                        action = new MarketAction(); break;
                    }
                case "saveImg":
                    {
                        action = new SaveImgAction(); break;
                    }
                case "setData":
                    {
                        action = new SetDataAction(); break;
                    }
                case "sms":
                    {
                        action = new SMSAction(); break;
                    }
                case "tel":
                    {
                        action = new TELAction(); break;
                    }
                case "version":
                    {
                        action = new VersionAction(); break;
                    }
                case "vibrator":
                    {
                        action = new VibratorAction(); break;
                    }
                // Shares SaveImgAction with "saveImg", so it receives the same JSBody shape.
                case "wallpaper":
                    {
                        action = new SaveImgAction(); break;
                    }
            }
            if (action != null)
            {
                // callBackID is passed through untouched, and this method itself never writes back
                // to the page.
                action.DoAction(browser, jsBody, callBackID);
            }
        }

        /// <summary>
        /// 释放独占资源
        /// </summary>
        public static void DisposeResource()
        {
            // Each sensor is stopped before it is disposed, and then its field is cleared, so a
            // second call finds only nulls and does nothing.
            if (accelerometer != null)
            {
                accelerometer.Stop();
                accelerometer.Dispose();
                accelerometer = null;
            }
            if (compass != null)
            {
                compass.Stop();
                compass.Dispose();
                compass = null;
            }
            if (vibrate != null)
            {
                // The vibration controller is stopped and cleared but not disposed.
                vibrate.Stop();
                vibrate = null;
            }
        }
    }


    /// <summary>
    /// 加载广告
    /// </summary>
    public class LoadAdAction : JSInterActionBase
    {
        /// <summary>
        /// Does nothing when ADDR is null or empty. The navigation uses
        /// ConstDataController.AppFrame, which CalnoNoView_Loaded sets from the application's root
        /// Frame.
        /// </summary>
        public override void DoAction(WebBrowser browser, JSBodyBase jsBodyBase, string callBackID = "")
        {
            //保存URL
            JSBody body = jsBodyBase as JSBody;
            if (!string.IsNullOrEmpty(body.ADDR))
            {
                // Assigns only when the address changes, but the navigation below runs in both
                // cases.
                if (ConstDataController.CurrentADUri != body.ADDR)
                {
                    ConstDataController.CurrentADUri = body.ADDR;
                }
                //导向新页面
                Uri uri = new Uri(string.Format("/Prironor.calnoNo.WindowsPhone;component/Views/ADView.xaml?ADID={0}", RequestController.CurrentADID), UriKind.RelativeOrAbsolute); //当前广告ID
                ConstDataController.AppFrame.Navigate(uri);
            }
        }
    }

    public class MarketAction : JSInterActionBase
    {
        public override void DoAction(WebBrowser browser, JSBodyBase jsBodyBase, string callBackID = "")
        {
            JSBody body = jsBodyBase as JSBody;
            // ADDR is used here as the store content identifier, the same field LoadAdAction
            // treats as an ad address.
            string appId = body.ADDR;
            MarketplaceDetailTask marketPlaceDetailTask = new MarketplaceDetailTask
            {
                ContentIdentifier = appId
            };
           marketPlaceDetailTask.Show();
        }
    }

}
