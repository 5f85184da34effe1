/*
 * Base for actions the web page asks the native side to run; each DoAction reads its own body
 * type, and CallBack hands a JSON string back to the page.
 */
using Microsoft.Phone.Controls;

namespace Prironor.calnoNo.WindowsPhone.Tools.JSInterActions
{
    /// <summary>
    /// js调用SDK方法的基类
    /// </summary>
    public abstract class JSInterActionBase
    {
        public abstract void DoAction(WebBrowser browser, JSBodyBase jsBodyBase, string callBackID = "");

        /// <summary>
        /// 回调页面的 resultForCallback
        /// </summary>
        protected void CallBack(WebBrowser browser, string callBackID, string jsonStr)
        {
            browser.InvokeScript("resultForCallback", new string[] { callBackID, jsonStr });
        }
    }
}
