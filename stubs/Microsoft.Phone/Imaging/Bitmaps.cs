// Stand-in for Windows Phone: System.Windows.Media.Imaging (BitmapImage, WriteableBitmap, SaveJpeg), decoding with StbImageSharp.
using System;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;
using StbImageSharp;
using StbImageWriteSharp;

namespace System.Windows.Media.Imaging
{
    public class BitmapSource : ImageSource
    {
        internal int[] pixels = new int[0];

        public int PixelWidth { get; internal set; }

        public int PixelHeight { get; internal set; }

        public void SetSource(Stream streamSource)
        {
            var buffer = new MemoryStream();
            streamSource.CopyTo(buffer);
            Load(Decode(buffer.ToArray()));
        }

        internal static ImageResult Decode(byte[] data)
        {
            return ImageResult.FromMemory(data, StbImageSharp.ColorComponents.RedGreenBlueAlpha);
        }

        internal void Load(ImageResult image)
        {
            byte[] rgba = image.Data;
            var argb = new int[image.Width * image.Height];
            for (int i = 0; i < argb.Length; i++)
            {
                // Alpha is kept unpremultiplied here, unlike Silverlight's WriteableBitmap.Pixels,
                // which holds premultiplied ARGB.
                argb[i] = rgba[i * 4 + 3] << 24 | rgba[i * 4] << 16 | rgba[i * 4 + 1] << 8 | rgba[i * 4 + 2];
            }
            pixels = argb;
            PixelWidth = image.Width;
            PixelHeight = image.Height;
        }
    }

    public class BitmapImage : BitmapSource
    {
        private Uri uriSource;

        public event EventHandler<RoutedEventArgs> ImageOpened;

        public event EventHandler<ExceptionRoutedEventArgs> ImageFailed;

        public Uri UriSource
        {
            get { return uriSource; }
            set
            {
                uriSource = value;
                if (value != null)
                {
                    Task.Run(() => Download(value));
                }
            }
        }

        private async Task Download(Uri uri)
        {
            ImageResult image = null;
            Exception error = null;
            try
            {
                using (var http = new HttpClient())
                {
                    image = Decode(await http.GetByteArrayAsync(uri));
                }
            }
            catch (Exception e)
            {
                error = e;
            }
            Deployment.Current.Dispatcher.BeginInvoke(() =>
            {
                if ((object)uri != uriSource)
                {
                    return;
                }
                if (error == null)
                {
                    Load(image);
                    ImageOpened?.Invoke(this, new RoutedEventArgs());
                }
                else
                {
                    ImageFailed?.Invoke(this, new ExceptionRoutedEventArgs(error));
                }
            });
        }
    }

    public class WriteableBitmap : BitmapSource
    {
        public WriteableBitmap(BitmapSource source)
        {
            pixels = (int[])source.pixels.Clone();
            PixelWidth = source.PixelWidth;
            PixelHeight = source.PixelHeight;
        }

        public int[] Pixels
        {
            get { return pixels; }
        }
    }

    public static class Extensions
    {
        public static void SaveJpeg(this WriteableBitmap bitmap, Stream targetStream, int targetWidth, int targetHeight, int orientation, int quality)
        {
            var rgb = new byte[targetWidth * targetHeight * 3];
            for (int y = 0; y < targetHeight; y++)
            {
                for (int x = 0; x < targetWidth; x++)
                {
                    int pixel = bitmap.Pixels[y * bitmap.PixelHeight / targetHeight * bitmap.PixelWidth + x * bitmap.PixelWidth / targetWidth];
                    int i = (y * targetWidth + x) * 3;
                    rgb[i] = (byte)(pixel >> 16);
                    rgb[i + 1] = (byte)(pixel >> 8);
                    rgb[i + 2] = (byte)pixel;
                }
            }
            new ImageWriter().WriteJpg(rgb, targetWidth, targetHeight, StbImageWriteSharp.ColorComponents.RedGreenBlue, targetStream, quality);
        }
    }
}
