/*
 * Two-state switch for showing or hiding the ad view background; BG_ON is the enum's default value
 * 0.
 */
using System.ComponentModel;

namespace Prironor.calnoNo.WindowsPhone.Models
{
    [Description("是否显示AirADView背景，默认为显示")]
    public enum CalnoNoViewBGState
    {
        [Description("显示")]
        BG_ON,
        [Description("隐藏")]
        BG_OFF
    }
}
