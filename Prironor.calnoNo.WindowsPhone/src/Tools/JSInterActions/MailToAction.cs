/*
 * Opens the email composer prefilled from the request body: ADDR as recipient, SUB as subject and
 * BODY as text; the page gets no reply.
 */
using Microsoft.Phone.Controls;
using Microsoft.Phone.Tasks;

namespace Prironor.calnoNo.WindowsPhone.Tools.JSInterActions
{
    /// <summary>
    /// 发送邮件
    /// </summary>
    public class MailToAction : JSInterActionBase
    {
        public override void DoAction(WebBrowser browser, JSBodyBase jsBodyBase, string callBackID = "")
        {
            JSBody jsBody = jsBodyBase as JSBody;
            EmailComposeTask emailComposeTask = new EmailComposeTask();
            emailComposeTask.To = jsBody.ADDR;
            emailComposeTask.Subject = jsBody.SUB;
            emailComposeTask.Body = jsBody.BODY;
            emailComposeTask.Show();
        }
    }
}
