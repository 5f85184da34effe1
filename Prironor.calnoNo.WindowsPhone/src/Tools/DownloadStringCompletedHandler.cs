/**
  * 自定义类型DownloadStringCompletedHandler，
  * 该类型是一种事件类型，用来对应平台的下载成功事件类型
  */
#region USING NameSpace
using System.Net;
#endregion
namespace Prironor.calnoNo.WindowsPhone.Tools
{
    /// <summary>
    /// Handlers get the sender and the event args; reading e.Result throws if e.Error is set or the
    /// download was cancelled.
    /// </summary>
    public delegate void DownloadStringCompletedHandler(object sender, DownloadStringCompletedEventArgs e);

}
