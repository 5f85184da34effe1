/*
 * Keeps an in-memory debug log and a few counters shared across the SDK. Messages are kept only
 * while debug mode is on, which CalnoNoView.EnabledDebug switches.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using System.Text;
using Prironor.calnoNo.WindowsPhone.Models;

namespace Prironor.calnoNo.WindowsPhone.Tools
{
    public class LogTools
    {
        public static StringBuilder DebugMsgText = new StringBuilder();
        private static int LogCount = 0;
        public static DebugMode ISDebugMode { get; set; }
        public static int BannerShowCount=0;
        public static int BannerRequestCount = 0;
        public static int ADShowCount=0;

        public static void Log(string _msg)
        {
            if (ISDebugMode == DebugMode.DeBug_ON)
            {
                // The buffer holds at most 13 lines. Calls 1 to 13 append; the 14th finds LogCount
                // at 13, clears the buffer and starts again with one line.
                if (LogCount > 12)
                {
                    DebugMsgText.Clear();
                    LogCount = 0;
                }
                DebugMsgText.AppendLine(_msg);
                LogCount++;
            }
        }

        public static void AddLine()
        { 
        }
    }
}
