/*
 * Opens the phone's SMS composer with the address and body sent from the page script, then, the
 * first time this happens for the current ad ID, posts an ad/show request whose reply is handled
 * by ADShowCompleted. The last billed ad ID is held in a static field, so the check spans every
 * SMSAction instance.
 */
using System;
using System.Windows;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Tasks;
using Prironor.calnoNo.WindowsPhone.Tools.JSInterActions;
using Prironor.calnoNo.WindowsPhone.Models.RequestDataObjects;
using Prironor.calnoNo.WindowsPhone.Models.ResponseDataObjects;
using Prironor.calnoNo.WindowsPhone.Models;

namespace Prironor.calnoNo.WindowsPhone.Tools.JSInterActions
{
    public class SMSAction : JSInterActionBase
    {
        public static string RequestID = string.Empty;
        public override void DoAction(WebBrowser browser, JSBodyBase jsBodyBase, string callBackID = "")
        {
            JSBody jsBody = jsBodyBase as JSBody;
            SmsComposeTask smsComposeTask = new SmsComposeTask();
            smsComposeTask.To = jsBody.ADDR;
            smsComposeTask.Body = jsBody.BODY;
            smsComposeTask.Show();
            // Example: two SMS taps on ad 12 send one ad/show; a tap after the current ad becomes
            // 13 sends another.
            if (SMSAction.RequestID != RequestController.CurrentADID)//判断点击操作计费过程是否处于同一个广告
            {
                SMSAction.RequestID = RequestController.CurrentADID;
                RequestADShow requestADShow = new RequestADShow(RequestController.CurrentADID);
                string data = JsonTools.Serialization<RequestADShow>(requestADShow);
                EnDnManger.Entry(data, RequestController.RequestStart, ADShowCompleted, "ad/show");
            }
        }


        /// <summary>
        /// 广告点击计费回调
        /// </summary>
        /// <param name="_obj"></param>
        private void ADShowCompleted(object _obj)
        {
            ResponseData responseData = JsonTools.DeSerialize<ResponseData>(_obj.ToString());

            // CF values other than 1, 2 and 4 fall through with no action; with CF 1, only STEP 4
            // raises the click event.
            switch (responseData.CF)
            {

                case "1":
                    if (responseData.STEP.Equals("4"))
                    {
                        CalnoNoEventHandlers.CalnoNoClick();
                    }
                    break;


                case "2":
                    // Marks the session offline and asks RequestController to go online again,
                    // passing the server's MSG.
                    RequestController.IsOnline = OnlineState.Online_Disabled;
                    RequestController.ReTryOnline(responseData.MSG);

                    LogTools.Log("您的Session ID 已经失效.即将重新上线.");
                    CalnoNoEventHandlers.CalnoNoError(ErrorCode.kAErrorServerError);
                    break;

                case "4":
                    LogTools.Log("您的参数可能设置有问题.");
                    CalnoNoEventHandlers.CalnoNoError(ErrorCode.kAErrorServerError);
                    break;

            }
        }
    }

}
