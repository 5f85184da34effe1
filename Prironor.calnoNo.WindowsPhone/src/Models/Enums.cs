using System.ComponentModel;

namespace Prironor.calnoNo.WindowsPhone.Models
{
    /// <summary>
    /// 上线状态
    /// </summary>
    [Description("上线状态")]
    public enum OnlineState
    {
        /// <summary>
        /// Online_Begin is 0, so an unset OnlineState field reads as in progress. Members carry no
        /// explicit numbers, so reordering or inserting one shifts every later integer value.
        /// </summary>
        [Description("正在进行中")]        
        Online_Begin,
        /// <summary>
        /// Online_Finished is 1 and follows Begin. Keep this order if values are stored or compared
        /// as integers.
        /// </summary>
        [Description("已完成上线")]        
        Online_Finished,
        /// <summary>
        /// Online_Disabled is 2 and marks a failed go-live. Its Description text is the only
        /// readable label here.
        /// </summary>
        [Description("上线失败")]        
        Online_Disabled
    }
    /// <summary>
    /// 广告请求模式
    /// </summary>
    [Description("广告请求模式，默认为自动请求模式")]
    public enum RefreshMode
    {
        /// <summary>
        /// 自动请求模式
        /// </summary>
        [Description("自动请求广告模式")]        
        REFRESH_MODE_AUTO,
        /// <summary>
        /// 手动请求模式
        /// </summary>
        [Description("手动请求广告模式")]        
        REFRESH_MODE_MANUAL
    }
    /// <summary>
    /// 是否启用GPS定位
    /// </summary>
    [Description("是否启用GPS定位，默认为开启状态")]
    public enum GPSState
    {
        /// <summary>
        /// GPS 开启
        /// </summary>
        [Description("GPS开启")]        
        GPS_ON,
        /// <summary>
        /// GPS 关闭
        /// </summary>
        [Description("GPS关闭")]        
        GPS_OFF
    }
    /// <summary>
    /// 是否允许模拟器运行
    /// </summary>
    [Description("是否允许模拟器运行，默认允许")]
    public enum EmulatorMode
    {
        /// <summary>
        /// 允许
        /// </summary>
        [Description("允许")]        
        Emulator_Allow,
        /// <summary>
        /// 不允许
        /// </summary>
        [Description("禁止")]        
        Emulator_Ban
    }    
    /// <summary>
    /// 是否启用调试模式
    /// </summary>
    [Description("是否启用调试模式，将会输出 SDK 运行信息，默认关闭")]
    public enum DebugMode
    {
        /// <summary>
        /// 启用
        /// </summary>
        [Description("启用")]        
        DeBug_ON,
        /// <summary>
        /// 关闭
        /// </summary>
        [Description("关闭")]        
        DeBug_OFF
    }
}
