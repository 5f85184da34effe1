// Stand-in for Windows Phone: launchers and choosers (Microsoft.Phone.Tasks) and the media library, each printing a [phone] line.
using System;
using System.IO;
using System.Windows;

namespace Microsoft.Phone.Tasks
{
    public sealed class SmsComposeTask
    {
        public string To { get; set; }

        public string Body { get; set; }

        public void Show()
        {
            Console.WriteLine("[phone] sms to " + To + ": " + Body);
        }
    }

    public sealed class EmailComposeTask
    {
        public string To { get; set; }

        public string Subject { get; set; }

        public string Body { get; set; }

        /// <summary>
        /// Show only prints a line here and returns, as do the other launchers in this file; on a
        /// phone it opens the matching app.
        /// </summary>
        public void Show()
        {
            Console.WriteLine("[phone] email to " + To + " subject " + Subject + ": " + Body);
        }
    }

    public sealed class PhoneCallTask
    {
        public string PhoneNumber { get; set; }

        public void Show()
        {
            Console.WriteLine("[phone] call " + PhoneNumber);
        }
    }

    public sealed class WebBrowserTask
    {
        public Uri Uri { get; set; }

        public void Show()
        {
            Console.WriteLine("[phone] browser " + Uri);
        }
    }

    public sealed class MarketplaceDetailTask
    {
        public string ContentIdentifier { get; set; }

        public void Show()
        {
            Console.WriteLine("[phone] marketplace " + ContentIdentifier);
        }
    }

    public enum TaskResult
    {
        None,
        OK,
        Cancel
    }

    public class TaskEventArgs : EventArgs
    {
        public TaskResult TaskResult { get; set; }
    }

    public class PhotoResult : TaskEventArgs
    {
        public Stream ChosenPhoto { get; set; }
    }

    public sealed class CameraCaptureTask
    {
        public event EventHandler<PhotoResult> Completed;

        /// <summary>
        /// The photo comes from the file named by PHONE_CAMERA_PHOTO, or the result is Cancel when
        /// that is unset; on a phone, the user takes it.
        /// </summary>
        public void Show()
        {
            string path = System.Environment.GetEnvironmentVariable("PHONE_CAMERA_PHOTO");
            Console.WriteLine("[phone] camera " + (string.IsNullOrEmpty(path) ? "cancelled" : path));
            var result = new PhotoResult { TaskResult = TaskResult.Cancel };
            if (!string.IsNullOrEmpty(path))
            {
                result.TaskResult = TaskResult.OK;
                result.ChosenPhoto = new MemoryStream(File.ReadAllBytes(path));
            }
            Deployment.Current.Dispatcher.BeginInvoke(() => Completed?.Invoke(this, result));
        }
    }
}

namespace Microsoft.Xna.Framework.Media
{
    public sealed class MediaLibrary
    {
        public void SavePicture(string name, Stream source)
        {
            string folder = System.Environment.GetEnvironmentVariable("PHONE_MEDIA_LIBRARY");
            folder = string.IsNullOrEmpty(folder) ? Path.Combine(Directory.GetCurrentDirectory(), "MediaLibrary") : folder;
            Directory.CreateDirectory(folder);
            string path = Path.Combine(folder, name);
            using (FileStream file = File.Create(path))
            {
                source.CopyTo(file);
            }
            Console.WriteLine("[phone] MediaLibrary.SavePicture " + path);
        }
    }
}
