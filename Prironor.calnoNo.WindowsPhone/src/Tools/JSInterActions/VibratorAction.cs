/*
 * Vibrates the phone for the number of milliseconds given as text in ADDR, using the platform's
 * default vibration controller cached on JSInterActionManager.
 */
using System;

namespace Prironor.calnoNo.WindowsPhone.Tools.JSInterActions
{
    public class VibratorAction : JSInterActionBase
    {
        public override void DoAction(Microsoft.Phone.Controls.WebBrowser browser, JSBodyBase jsBodyBase, string callBackID = "")
        {
            var jsBody = jsBodyBase as JSBody;
            // The default controller is fetched once and shared by later calls.
            if (JSInterActionManager.vibrate == null)
                JSInterActionManager.vibrate = Microsoft.Devices.VibrateController.Default;

            JSInterActionManager.vibrate.Start(TimeSpan.FromMilliseconds(double.Parse(jsBody.ADDR)));
        }
    }
}
