/*
 * Navigates the app's root frame to the ViewImage page, passing the request's ADDR text as the
 * query string. ViewImage treats everything after the "?" as an absolute image URI.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Phone.Controls;

namespace Prironor.calnoNo.WindowsPhone.Tools.JSInterActions
{
    public class SaveImgAction : JSInterActionBase
    {
        public override void DoAction(WebBrowser browser, JSBodyBase jsBodyBase, string callBackID = "")
        {
            JSBody _sbBody = jsBodyBase as JSBody;
            (Application.Current.RootVisual as Frame).Navigate(new System.Uri("/Prironor.calnoNo.WindowsPhone;component/Views/ViewImage.xaml" + "?" + _sbBody.ADDR, UriKind.Relative));
        }
    }
}
