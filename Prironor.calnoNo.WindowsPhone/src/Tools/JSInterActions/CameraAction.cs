/*
 * Lets the page take a photo with the camera, scales it to the width and height in the request
 * body, and returns it to the page as a JPEG data URL inside a JSON array. The reply is sent from
 * the Completed handler, after Show has returned.
 */
using System;
using System.IO;
using System.Windows.Media.Imaging;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Tasks;

namespace Prironor.calnoNo.WindowsPhone.Tools.JSInterActions
{
    /// <summary>
    /// 拍照, 按BODY的宽高缩放后以JPEG data URL回调
    /// </summary>
    public class CameraAction : JSInterActionBase
    {
        public override void DoAction(WebBrowser browser, JSBodyBase jsBodyBase, string callBackID = "")
        {
            JSBody2 jsBody = jsBodyBase as JSBody2;
            CameraCaptureTask cameraTask = new CameraCaptureTask();
            cameraTask.Completed += (_, _photo) =>
            {
                // A cancelled or failed capture sends no reply, so the page's callback never runs.
                if (_photo.TaskResult != TaskResult.OK)
                {
                    return;
                }
                BitmapImage image = new BitmapImage();
                image.SetSource(_photo.ChosenPhoto);
                MemoryStream stream = new MemoryStream();
                new WriteableBitmap(image).SaveJpeg(stream, (int)jsBody.BODY.Width, (int)jsBody.BODY.Height, 0, 85);
                CallBack(browser, callBackID, "[{\"camera\":\"data:image/jpeg;base64," + Convert.ToBase64String(stream.ToArray()) + "\"}]");
            };
            cameraTask.Show();
        }
    }
}
