/*
 * Lists the reasons an ad request can fail; each member carries its own Description attribute, and
 * the members take the default values 0 through 5 in declaration order.
 */
using System.ComponentModel;

namespace Prironor.calnoNo.WindowsPhone
{
    /// <summary>
    /// 广告请求失败Code枚举
    /// </summary>
    [Description("CalnoNo 广告请求失败Code枚举")]
    public enum ErrorCode
    {
        [Description("如果设置没有正确的appId,会发送此错误")]
        kAErrorInvalidRequest,

        [Description("如果请求广告的位置处于国外,会发送此错误")]
        kAErrorIPIllegal,

        [Description("请求正常,但无广告")]
        kAErrorNoAdFill,

        [Description("网络加载错误")]
        kAErrorNetworkError,

        [Description("服务器加载错误")]
        kAErrorServerError,

        [Description("发出的请求无效")]
        kAErrorFrequent
    }
}
