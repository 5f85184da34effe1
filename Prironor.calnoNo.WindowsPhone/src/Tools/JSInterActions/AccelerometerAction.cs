/*
 * Handles accelerometer commands from web content, chosen by the ADDR value of the JSBody.
 * "prepare" reports whether the sensor is supported. "open" replaces the shared sensor in
 * JSInterActionManager and streams readings back to the page through CallBack. "close" stops and
 * releases the sensor, and any other ADDR does nothing.
 */
using System;
using System.Globalization;
using Microsoft.Devices.Sensors;

namespace Prironor.calnoNo.WindowsPhone.Tools.JSInterActions
{
    /// <summary>
    /// 加速仪传感器数据开启
    /// </summary>
    public class AccelerometerAction : JSInterActionBase
    {
        private string returnValue = string.Empty;

        public override void DoAction(Microsoft.Phone.Controls.WebBrowser browser, JSBodyBase jsBodyBase, string callBackID = "")
        {
            var jsBody = jsBodyBase as JSBody;

            switch (jsBody.ADDR)
            {
                case "prepare":
                    returnValue = "[{\"prepare\":\"" + (Accelerometer.IsSupported ? "true" : "false") + "\"}]";
                    // The support reply is sent only when a callback ID was given.
                    if (!string.IsNullOrEmpty(callBackID))
                        CallBack(browser, callBackID, returnValue);
                    break;
                case "open":
                    // Any existing sensor is disposed first, so JSInterActionManager holds at most
                    // one streaming sensor.
                    if (JSInterActionManager.accelerometer != null)
                    {
                        JSInterActionManager.accelerometer.Dispose();
                    }
                    JSInterActionManager.accelerometer = new Accelerometer()
                    {
                        TimeBetweenUpdates = TimeSpan.FromMilliseconds(150)
                    };

                    JSInterActionManager.accelerometer.CurrentValueChanged += ((_obj,_accelerometerEvent)=>
                        {
                            // Each axis is truncated toward zero to one decimal and formatted with
                            // a dot; for example, 0.987 becomes 9 and then 0.9, and -0.45 becomes
                            // -4 and then -0.4.
                            string _value = "[{\"x\":\"" + ((int)(_accelerometerEvent.SensorReading.Acceleration.X * 10) / 10f).ToString(CultureInfo.InvariantCulture) +
                                "\",\"y\":\"" + ((int)(_accelerometerEvent.SensorReading.Acceleration.Y * 10) / 10f).ToString(CultureInfo.InvariantCulture) +
                                "\",\"z\":\"" + ((int)(_accelerometerEvent.SensorReading.Acceleration.Z * 10) / 10f).ToString(CultureInfo.InvariantCulture) + "\"}]";

                            // Sensor events fire off the UI thread, so the callback into the
                            // browser goes through its Dispatcher.
                            browser.Dispatcher.BeginInvoke(() => CallBack(browser, callBackID, _value));
                        });
                    JSInterActionManager.accelerometer.Start();

                    // State is checked right after Start, and Initializing counts as a successful
                    // open.
                    if (JSInterActionManager.accelerometer.State == SensorState.Initializing || JSInterActionManager.accelerometer.State == SensorState.Ready)
                        returnValue = "[{\"open\":\"true\"}]";
                    else
                        returnValue = "[{\"open\":\"false\"}]";

                    // This reply is sent even when callBackID is empty.
                    CallBack(browser, callBackID, returnValue);
                    break;
                case "close":
                    // Closing sends no reply and does nothing when no sensor is open.
                    if (JSInterActionManager.accelerometer != null)
                    {
                        JSInterActionManager.accelerometer.Stop();
                        JSInterActionManager.accelerometer.Dispose();
                        JSInterActionManager.accelerometer = null;
                    }
                    break;
            }
        }
    }
}
