/*
 * Reads the string stored in isolated storage under the script's SUB key and returns it as
 * one-object JSON, e.g. SUB k holding v gives [{"k": "v"}], passed both to the page's
 * resultForCallback and to CallBack.
 */
using System.Windows;
using Microsoft.Phone.Controls;
using System.Windows.Threading;
using Prironor.calnoNo.WindowsPhone.Views;



namespace Prironor.calnoNo.WindowsPhone.Tools.JSInterActions
{
    public class GetDataAction : JSInterActionBase
    {
        public override void DoAction(WebBrowser browser, JSBodyBase jsBodyBase, string callBackID = "")
        {
            JSBody jsBody = jsBodyBase as JSBody;

            string isoData = IsolatedStorageTools.GetIsolatedSetting<string>(jsBody.SUB);

            string jsonStr = "[{\"" + jsBody.SUB + "\": \"" + isoData + "\"}]";
            browser.InvokeScript("resultForCallback", new string[] { callBackID, jsonStr });
            CallBack(browser, callBackID, jsonStr);
        }
    }
}
