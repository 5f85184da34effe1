using System;
using System.Windows.Controls;
using Prironor.calnoNo.WindowsPhone.Models.RequestDataObjects;
using Prironor.calnoNo.WindowsPhone.Models;
using Microsoft.Phone.Net.NetworkInformation;
using Microsoft.Phone.Controls;

namespace Prironor.calnoNo.WindowsPhone.Tools.JSInterActions
{
    public class DeviceInfoAction : JSInterActionBase
    {
        /// <summary>
        /// 需要额外处理回调行为
        /// </summary>
        /// <param name="jsBodyBase"></param>
        /// <returns>
        /// 格式：[{"sid":"sdfasdfas","sdkVersion":"v1231","os":"android","osVersion":"1.0","simState":"true","sessionId":"324234213"}]
        /// </returns>
        public override void DoAction(WebBrowser browser, JSBodyBase jsBodyBase, string callBackID = "")
        {
            //从/api/deviceinfo?req=xxxxx中解析出sessionID的value
            string[] _nameValueArr = RequestDataController.Cookies.Substring(RequestDataController.Cookies.LastIndexOf("req=") + 4).Split(';');

            // If "req=" is absent, LastIndexOf gives -1, and the slice starts at index 3 of the
            // cookie string.
            string _sessionID = _nameValueArr[0];
            // simState is always reported as "false".
            string returnValue = "[{\"sid\":\"" + DeviceDataController.DeviceID +
                "\",\"sdkVersion\":\"" + DeviceDataController.SDKVersion +
                "\",\"os\":\"" + DeviceDataController.SystemName +
                "\",\"osVersion\":\"" + DeviceDataController.SystemVersion +
                "\",\"simState\":\"" + "false" +
                "\",\"sessionId\":\"" + _sessionID + "\"}]";
            CallBack(browser, callBackID, returnValue);
        }
    }
}
