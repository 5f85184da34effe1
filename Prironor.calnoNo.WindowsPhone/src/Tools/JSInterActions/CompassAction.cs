/*
 * Handles compass requests sent from page script. The JSBody ADDR value selects prepare, open or
 * close, and replies go back through CallBack as JSON array strings. The sensor lives in the
 * static JSInterActionManager.compass, so a later close or another open finds the instance started
 * earlier. Open takes readings every 150 ms and pushes each heading to the page under the same
 * callback ID. These pushes go through the browser's dispatcher.
 */
using System;
using System.Globalization;
using System.Windows.Controls;
using Microsoft.Devices.Sensors;
using Prironor.calnoNo.WindowsPhone.Tools.JSInterActions;
using Microsoft.Phone.Controls;

namespace Prironor.calnoNo.WindowsPhone.Tools.JSInterActions
{
    public class CompassAction : JSInterActionBase
    {
        /// <summary>
        /// Holds the latest reply text. The open case and the reading handlers it registers all
        /// overwrite this field.
        /// </summary>
        string returnValue = string.Empty;

        /// <summary>
        /// 需要额外处理回调行为
        /// </summary>
        /// <param name="jsBodyBase"></param>
        /// <returns>格式：[{"heading":"234"}]</returns>
        public override void DoAction(WebBrowser browser, JSBodyBase jsBodyBase, string callBackID = "")
        {
            JSBody _compassBody = jsBodyBase as JSBody;

            // ADDR values other than these three do nothing and send no reply.
            switch (_compassBody.ADDR)
            {
                case "prepare":
                    // Replies [{"prepare":"true"}] when the device has a compass and
                    // [{"prepare":"false"}] otherwise. No callback is made when callBackID is
                    // empty.
                    returnValue = "[{\"prepare\":\"" + (Compass.IsSupported ? "true\"}]" : "false\"}]");
                    if (!string.IsNullOrEmpty(callBackID))
                    {
                        CallBack(browser, callBackID, returnValue);
                    }
                    break;
                case "open":
                    // The compass from an earlier open is disposed before a new one replaces it in
                    // the shared field.
                    if (JSInterActionManager.compass != null)
                    {
                        JSInterActionManager.compass.Dispose();
                    }
                    Compass _compass = new Compass();
                    _compass.TimeBetweenUpdates = TimeSpan.FromMilliseconds(150);
                    JSInterActionManager.compass = _compass;
                    // Captured by the handler below. Each reading overwrites it before the
                    // UI-thread reply is queued.
                    double compassValue = double.NaN;
                    
                    // Each "open" replaces the shared compass, so only this call's handler gets
                    // its readings.
                    JSInterActionManager.compass.CurrentValueChanged += new EventHandler<SensorReadingEventArgs<CompassReading>>(delegate(object _, SensorReadingEventArgs<CompassReading> __)
                    {
                        compassValue = __.SensorReading.TrueHeading;
                        // Sensor readings are raised away from the UI thread, so the reply to the
                        // browser goes through its dispatcher. A heading of 234.5 is sent as
                        // [{"heading":"234.5"}]; invariant culture keeps the decimal separator a
                        // dot.
                        browser.Dispatcher.BeginInvoke(() =>
                        {
                            returnValue = "[{\"heading\":\"" + compassValue.ToString(CultureInfo.InvariantCulture) + "\"}]";
                            this.CallBack(browser, callBackID, returnValue);
                        });
                    });
                    JSInterActionManager.compass.Start();
                    // The open acknowledgement [{"open":"true"}] is sent right after Start, before
                    // any heading arrives.
                    returnValue = "[{\"open\":\"true\"}]";
                    CallBack(browser, callBackID, returnValue);
                    break;
                case "close":
                    // Close sends no reply and does nothing when no compass is open.
                    if (JSInterActionManager.compass != null)
                    {
                        JSInterActionManager.compass.Stop();
                        JSInterActionManager.compass.Dispose();
                        JSInterActionManager.compass = null;
                    }
                    break;
            }
        }

    }
}
