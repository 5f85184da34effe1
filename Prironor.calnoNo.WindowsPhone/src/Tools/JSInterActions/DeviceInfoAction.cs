/*
 * Answers a JavaScript request with one JSON object of device details and a session ID, read from
 * the stored cookie string, and sends it back through CallBack.
 */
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
            int _index = RequestDataController.Cookies.LastIndexOf("req=");
            // Takes the text after the last "req=" up to the next ';': "a=1;req=abc;b=2" gives
            // "abc". Without "req=", the empty string is split instead and still yields one
            // element, so the session ID is empty.
            string[] _nameValueArr = (_index < 0 ? string.Empty : RequestDataController.Cookies.Substring(_index + 4)).Split(';');

            string _sessionID = _nameValueArr[0];
            // simState is always reported as "false".
            string returnValue = "[{\"sid\":\"" + DeviceDataController.DeviceID +
                "\",\"sdkVersion\":\"" + DeviceDataController.SDKVersion +
                "\",\"os\":\"" + DeviceDataController.SystemName +
                "\",\"osVersion\":\"" + DeviceDataController.SystemVersion +
                "\",\"simState\":\"" + "false" +
                "\",\"sessionId\":\"" + _sessionID + "\"}]";
            // The reply goes out with whatever callBackID was passed, including the empty default.
            CallBack(browser, callBackID, returnValue);
        }
    }
}
