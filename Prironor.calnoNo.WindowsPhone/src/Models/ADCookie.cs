/*
 * Holds a cookie string together with the time it was recorded.
 */
using System;

namespace Prironor.calnoNo.WindowsPhone.Models
{
    public class ADCookie
    {
        public DateTime CookieTime { get; set; }

        public string CookieValue { get; set; }
    }
}
