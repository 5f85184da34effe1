/*
 * Sends a form-encoded POST and reports the response body, or an error, through
 * DownloadStringCompleted. The body is built by a constructor or SetData and written once the
 * request stream opens, after which the response is read; the chain runs DownloadStringAsync,
 * RequestReady and ResponseReady, each starting the next asynchronously. Cookies saved in
 * RequestDataController.Cookies are attached to each request, and the first response seen while
 * none are saved supplies them from its Set-Cookie header.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.IO;
using System.Text;
using Prironor.calnoNo.WindowsPhone.Models;

namespace Prironor.calnoNo.WindowsPhone.Tools
{
    public class MtRequestClient
    {
        /// <summary>
        /// Raised on the UI dispatcher with a null sender, carrying either the body text or an
        /// exception naming the stage that failed.
        /// </summary>
        public event DownloadStringCompletedHandler DownloadStringCompleted;

        private StringBuilder _postData = new StringBuilder();

        public MtRequestClient()
        {

        }

        /// <summary>
        /// Each entry is appended as given, without escaping, followed by &amp;, so ["a=1", "b=2"]
        /// gives a=1&amp;b=2&amp;.
        /// </summary>
        public MtRequestClient(IList<string> parameters)
        {
            foreach (string param in parameters)
            {
                _postData.Append(string.Format("{0}&", param));
            }
        }

        /// <summary>
        /// Values are converted to strings and URL-escaped while keys are not; {"q": "a b"} gives
        /// q=a%20b&amp;.
        /// </summary>
        public MtRequestClient(IDictionary<string, object> parameters)
        {
            foreach (KeyValuePair<string, object> param in parameters)
            {
                _postData.Append(string.Format("{0}={1}&", param.Key, Uri.EscapeDataString(Convert.ToString(param.Value))));
            }
        }

        private void ClearData()
        {
            _postData.Clear();
        }

        /// <summary>
        /// Replaces the whole body with one pair taken from the first two array elements, with no
        /// trailing &amp;; the array needs at least two entries.
        /// </summary>
        public void SetData(object[] _objData)
        {
            _postData.Clear();
            _postData.Append(string.Format("{0}={1}", _objData[0], Uri.EscapeDataString(Convert.ToString(_objData[1]))));
        }


        HttpWebRequest request;
        public void DownloadStringAsync(Uri address)
        {
            try
            {
                request = WebRequest.Create(address) as HttpWebRequest;
                request.Method = "POST";
                request.ContentType = "application/x-www-form-urlencoded";
                request.UserAgent = "calnono-1.0/silverlight/windowsphone";

                // A fresh container is made for each request, so the only cookies sent are the
                // saved string applied to this address.
                request.CookieContainer = new CookieContainer();
                if (!string.IsNullOrEmpty(RequestDataController.Cookies))
                {
                    request.CookieContainer.SetCookies(address, RequestDataController.Cookies);
                }

                request.BeginGetRequestStream(RequestReady, request);
            }
            catch
            {
                // A failure while creating or configuring the request is reported through the
                // event rather than thrown to the caller.
                if (DownloadStringCompleted != null)
                {

                    System.Windows.Deployment.Current.Dispatcher.BeginInvoke(() => DownloadStringCompleted(null, new DownloadStringCompletedEventArgs(new Exception("Error creating HTTP web request."))));
                }
            }
        }

        private void RequestReady(IAsyncResult asyncResult)
        {
            HttpWebRequest request = asyncResult.AsyncState as HttpWebRequest;
            try
            {
                using (Stream reqStream = request.EndGetRequestStream(asyncResult))
                {
                    using (StreamWriter streamWriter = new StreamWriter(reqStream))
                    {
                        streamWriter.Write(_postData.ToString());
                        streamWriter.Flush();
                    }
                }
                // The response is requested only after the body has been written and the stream
                // disposed.
                request.BeginGetResponse(ResponseReady, request);
            }
            catch
            {
                if (DownloadStringCompleted != null)
                {
                    System.Windows.Deployment.Current.Dispatcher.BeginInvoke(() => DownloadStringCompleted(null, new DownloadStringCompletedEventArgs(new Exception("Error writing HTTP web request."))));
                }
            }
        }

        // Invoked when a response to the HTTP web request is received.
        private void ResponseReady(IAsyncResult asyncResult)
        {
            HttpWebRequest request = asyncResult.AsyncState as HttpWebRequest;
            HttpWebResponse response = null;
            try
            {
                response = request.EndGetResponse(asyncResult) as HttpWebResponse;
                // Cookies are captured only while none are saved, and are persisted together with
                // the current time under the key ADCookie.
                if (string.IsNullOrEmpty(RequestDataController.Cookies))
                {
                    RequestDataController.Cookies = response.Headers["Set-Cookie"];
                    ADCookie adCookie = new ADCookie()
                    {
                        CookieValue = RequestDataController.Cookies,
                        CookieTime = DateTime.Now
                    };
                    IsolatedStorageTools.SetIsolatedSetting<ADCookie>("ADCookie", adCookie);
                }

                string result = string.Empty;
                using (Stream streamResult = response.GetResponseStream())
                using (StreamReader streamReader = new StreamReader(streamResult))
                {
                    result = streamReader.ReadToEnd();
                }
                if (DownloadStringCompleted != null)
                {
                    System.Windows.Deployment.Current.Dispatcher.BeginInvoke(() => DownloadStringCompleted(null, new DownloadStringCompletedEventArgs(result)));
                }
            }
            catch
            {
                if (DownloadStringCompleted != null)
                {
                    System.Windows.Deployment.Current.Dispatcher.BeginInvoke(() => DownloadStringCompleted(null, new DownloadStringCompletedEventArgs(new Exception("Error getting HTTP web response."))));
                }
            }
        }


    }


}
