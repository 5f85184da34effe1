/*
 * Starts a phone call to the number in the body's ADDR field; like MailToAction, it sends no reply
 * to the page.
 */
using Microsoft.Phone.Controls;
using Microsoft.Phone.Tasks;

namespace Prironor.calnoNo.WindowsPhone.Tools.JSInterActions
{
    /// <summary>
    /// 拨打电话
    /// </summary>
    public class TELAction : JSInterActionBase
    {
        public override void DoAction(WebBrowser browser, JSBodyBase jsBodyBase, string callBackID = "")
        {
            JSBody jsBody = jsBodyBase as JSBody;
            PhoneCallTask phoneCallTask = new PhoneCallTask();
            phoneCallTask.PhoneNumber = jsBody.ADDR;
            phoneCallTask.Show();
        }
    }
}
