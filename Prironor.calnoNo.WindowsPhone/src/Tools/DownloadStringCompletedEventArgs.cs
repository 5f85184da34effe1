/*
 * Event data that carries either a downloaded string or the exception that ended the download.
 * Each constructor sets only one of the two, so a handler can tell which outcome occurred.
 */
using System;

namespace Prironor.calnoNo.WindowsPhone.Tools
{
    public class DownloadStringCompletedEventArgs : EventArgs
    {
        public string Result
        {
            get;
            private set;
        }

        public Exception Error
        {
            get;
            private set;
        }

        public DownloadStringCompletedEventArgs(string result)
        {
            Result = result;
        }

        public DownloadStringCompletedEventArgs(Exception ex)
        {
            Error = ex;
        }
    }
}
