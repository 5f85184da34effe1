/*
 * Actions run for script in a WebBrowser page, each taking a deserialized body and an optional
 * callback ID. HrefAction opens the body's ADDR in the external browser. VersionAction and
 * LocationAction ignore the body, build a one-element JSON array and hand it to CallBack with the
 * callback ID. JSBody and JSBody2 share the ADDR and SUB member names, but BODY is plain text in
 * JSBody and a nested Body object with height and width in JSBody2.
 */
using Microsoft.Phone.Controls;
using Microsoft.Phone.Tasks;
using Prironor.calnoNo.WindowsPhone.Models;
using System;
using System.Runtime.Serialization;

namespace Prironor.calnoNo.WindowsPhone.Tools.JSInterActions
{
    public class HrefAction : JSInterActionBase
    {
        /// <summary>
        /// 打开外部浏览器.
        /// </summary>
        /// <param name="browser">浏览器控件.</param>
        public override void DoAction(WebBrowser browser, JSBodyBase jsBodyBase, String callBackID = "")
        {
            JSBody body = jsBodyBase as JSBody;
            // An empty or missing ADDR does nothing, so no browser is launched.
            if (!String.IsNullOrEmpty(body.ADDR))
            {
                WebBrowserTask webBTask = new WebBrowserTask();
                // UriBuilder gives a scheme-less string the http scheme, so a bare host and path
                // still becomes an absolute address for WebBrowserTask.
                Uri newUri = new UriBuilder(body.ADDR).Uri;
                webBTask.Uri = newUri;
                webBTask.Show();
            }
        }
    }

    public class VersionAction : JSInterActionBase
    {
        ///<summary>
        ///获取SDK版本.
        /// </summary> 
        /// <param name="browser">浏览器控件.</param>
        public override void DoAction(WebBrowser browser, JSBodyBase jsBodyBase, String callBackID = "")
        {
            //获取SDK版本
            String verJson = "[{\"version\":\"" + DeviceDataController.SDKVersion + "\"}]";

            // For example, an SDKVersion of 2.1 produces [{"version":"2.1"}].
            CallBack(browser, callBackID, verJson);
        }
    }

    public class LocationAction : JSInterActionBase
    {
        #region 获取经纬度
        /// <summary>
        /// 获取经纬度
        /// </summary>
        /// <param name="browser">浏览器控件.</param>
        public override void DoAction(WebBrowser browser, JSBodyBase jsBodyBase, String callBackID = "")
        {
            String lon = RequestDataController.Longitude;
            String lat = RequestDataController.Latitude;
            String lonLatJson = "[{\"lon\":\"" + lon + "\",\"lat\":\"" + lat + "\"}]";

            // For example, a longitude of 116.3 and a latitude of 39.9 produce
            // [{"lon":"116.3","lat":"39.9"}].
            CallBack(browser, callBackID, lonLatJson);
        }
        #endregion
    }

    #region JSInterActions

    #region JSBody
    /// <summary>
    /// JSBody抽象类
    /// </summary>
    [DataContract(Namespace = "")]
    public abstract class JSBodyBase
    {
    }

    /// <summary>
    /// js调用Mt方法时传来的Body.
    /// </summary>
    [DataContract(Namespace = "")]
    public class JSBody : JSBodyBase
    {
        /// <summary>
        /// 点击跳转的HTML地址.
        /// </summary>
        [DataMember(Name = "ADDR")]
        public String ADDR { get; set; }

        /// <summary>
        /// 分享title
        /// </summary>
        [DataMember(Name = "SUB")]
        public String SUB { get; set; }

        /// <summary>
        /// 分享Body
        /// </summary>
        [DataMember(Name = "BODY")]
        public String BODY { get; set; }
    }

    /// <summary>
    /// js调用Mt方法时传来的Body.
    /// </summary>
    [DataContract(Namespace = "")]
    public class JSBody2 : JSBodyBase
    {
        /// <summary>
        /// 点击跳转的HTML地址.
        /// </summary>
        [DataMember(Name = "ADDR")]
        public String ADDR { get; set; }

        /// <summary>
        /// 分享title
        /// </summary>
        [DataMember(Name = "SUB")]
        public String SUB { get; set; }

        /// <summary>
        /// 分享Body
        /// </summary>
        [DataMember(Name = "BODY")]
        public Body BODY { get; set; }
    }

    /// <summary>
    /// Size object carried as JSBody2.BODY, read from members named height and width.
    /// </summary>
    [DataContract(Namespace = "")]
    public class Body
    {
        ///<summary>
        ///高度.
        /// </summary>
        [DataMember(Name = "height")]
        public Double Height { get; set; }
        ///<summary>
        ///宽度.
        /// </summary>
        [DataMember(Name = "width")]
        public Double Width { get; set; }
    }
    #endregion
    #endregion
}
