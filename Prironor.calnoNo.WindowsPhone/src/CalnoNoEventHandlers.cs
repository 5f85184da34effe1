/*
 * Exposes the SDK's notifications as static events that any page can subscribe to. Each event has
 * a static raise method that other SDK code calls when that stage is reached. Every raise method
 * copies the event field into a local before the null test, so a handler removed between the test
 * and the call cannot cause a null invocation. The sender passed is a fixed string, not an object,
 * and only the error event carries data, through ReceivedErrorEventArgs.
 */
using System;

namespace Prironor.calnoNo.WindowsPhone
{
    public class CalnoNoEventHandlers
    {
        [System.ComponentModel.DescriptionAttribute("CalnoNo 接收到一条新广告")]
        public static event EventHandler CalnoNoReceived;

        public static void CalnoNoNow()
        {
            EventHandler handler = CalnoNoReceived;
            if (handler != null)
            {
                // Invokes the delegates.
                handler("new AD", new EventArgs());
            }
        }

        [System.ComponentModel.DescriptionAttribute("CalnoNo 请求广告失败")]
        public static event EventHandler<ReceivedErrorEventArgs> CalnoNoReceivedError;

        /// <summary>
        /// Wraps the given code in a new ReceivedErrorEventArgs. With no subscribers the code is
        /// dropped without any other effect.
        /// </summary>
        public static void CalnoNoError(ErrorCode errorCode)
        {
            EventHandler<ReceivedErrorEventArgs> handler = CalnoNoReceivedError;
            if (handler != null)
            {
                // Invokes the delegates.
                handler("ReceivedError", new ReceivedErrorEventArgs(errorCode));
            }
        }

        [System.ComponentModel.DescriptionAttribute("CalnoNo Banner载入完成")]
        public static event EventHandler CalnoNoLoadCompleted;

        public static void LoadCompleted()
        {
            EventHandler handler = CalnoNoLoadCompleted;
            if (handler != null)
            {
                // Invokes the delegates.
                handler("ADLoadCompleted", new EventArgs());
            }
        }

        [System.ComponentModel.DescriptionAttribute("CalnoNo 点击计数成功")]
        public static event EventHandler CalnoNoClicked;

        public static void CalnoNoClick()
        {
            EventHandler handler = CalnoNoClicked;
            if (handler != null)
            {
                // Invokes the delegates.
                handler("ADClicked", new EventArgs());
            }
        }


        [System.ComponentModel.DescriptionAttribute("CalnoNo 广告富内容页载入完成")]
        public static event EventHandler CalnoNoContentLoaded;

        /// <summary>
        /// ContentLoad, ContentUnloading and ContentUnloaded only raise their events; nothing here
        /// makes sure Unloading comes before Unloaded.
        /// </summary>
        public static void ContentLoad()
        {
            EventHandler handler = CalnoNoContentLoaded;
            if (handler != null)
            {
                // Invokes the delegates.
                handler("ContentLoaded", new EventArgs());
            }
        }

        [System.ComponentModel.DescriptionAttribute("CalnoNo 广告富内容页将被卸载")]
        public static event EventHandler CalnoNoContentUnloading;

        public static void ContentUnloading()
        {
            EventHandler handler = CalnoNoContentUnloading;
            if (handler != null)
            {
                // Invokes the delegates.
                handler("ContentUnloading", new EventArgs());
            }
        }

        [System.ComponentModel.DescriptionAttribute("CalnoNo 广告富内容页卸载")]
        public static event EventHandler CalnoNoContentUnloaded;

        public static void ContentUnloaded()
        {
            EventHandler handler = CalnoNoContentUnloaded;
            if (handler != null)
            {
                // Invokes the delegates.
                handler("ContentUnloaded", new EventArgs());
            }
        }
    }

    [System.ComponentModel.DescriptionAttribute("CalnoNo 广告请求失败事件参数")]
    public class ReceivedErrorEventArgs : EventArgs
    {
        /// <summary>
        /// All handlers in the invocation list get the same instance, and Result is settable, so a
        /// handler that changes it affects the handlers after it.
        /// </summary>
        public ErrorCode Result { get; set; }

        public ReceivedErrorEventArgs(ErrorCode result)
        {
            this.Result = result;
        }
    }
}
