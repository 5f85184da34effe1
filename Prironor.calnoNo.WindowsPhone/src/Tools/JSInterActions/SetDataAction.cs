/*
 * Stores the BODY string supplied by the page in isolated storage settings under the key given by
 * SUB, and sends no reply to the page.
 */
namespace Prironor.calnoNo.WindowsPhone.Tools.JSInterActions
{
    /// <summary>
    /// 设置用户数据，存储相关信息至移动终端
    /// </summary>
    public class SetDataAction : JSInterActionBase
    {
        public override void DoAction(Microsoft.Phone.Controls.WebBrowser browser, JSBodyBase jsBodyBase, string callBackID = "")
        {
            var jsBody = jsBodyBase as JSBody;
            IsolatedStorageTools.SetIsolatedSetting<string>(jsBody.SUB, jsBody.BODY);
        }
    }
}
