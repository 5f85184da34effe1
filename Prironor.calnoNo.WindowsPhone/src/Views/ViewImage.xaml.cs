/*
 * Shows one remote image named in the navigation query, lets the user zoom it with a pinch, and
 * saves it to the phone's picture library as a JPEG. OnNavigatedTo runs before Loaded, so the URI
 * it parses is ready when Loaded starts the download. ImageOpened and ImageFailed end the progress
 * display and set application bar buttons 1 and 2 to opposite enabled states. The width recorded
 * when the image opens is the floor for zooming out and the width a double tap restores.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media.Animation;
using Microsoft.Phone.Controls;
using System.Windows.Media.Imaging;
using Microsoft.Xna.Framework.Media;
using System.IO;
using Microsoft.Phone.Shell;

namespace Prironor.calnoNo.WindowsPhone.Views
{
    public partial class ViewImage : PhoneApplicationPage
    {
        String imageuri = String.Empty;

        String imagename = String.Empty;
        public ViewImage()
        {
            InitializeComponent();
            this.Loaded += new RoutedEventHandler(ViewImage_Loaded);
        }

        void ViewImage_Loaded(object sender, RoutedEventArgs e)
        {
            if (!String.IsNullOrEmpty(imageuri))
            {
                // Loading is asynchronous. The result arrives in image_ImageOpened or
                // image_ImageFailed, and both hide the progress bar shown below.
                image.Source = new BitmapImage() { UriSource = new Uri(imageuri, UriKind.Absolute) };
            }
            progress.IsIndeterminate = true;
            progress.Visibility = System.Windows.Visibility.Visible;
        }

        protected override void OnNavigatedTo(System.Windows.Navigation.NavigationEventArgs e)
        {
            string paramString = e.Uri.OriginalString;
            // Everything after the first "?" is the image URI, and the name is the text after the
            // last "/". For a query whose URI ends in "/pics/a.png", imagename becomes "a.png".
            imageuri = paramString.Substring(paramString.IndexOf("?") + 1);
            imagename = paramString.Substring(paramString.LastIndexOf("/") + 1);
        }

        private void Back_Click(object sender, EventArgs e)
        {
            // Does nothing when there is no earlier page in the frame's history.
            if((Application.Current.RootVisual as Frame).CanGoBack)
            {
                (Application.Current.RootVisual as Frame).GoBack();
            }
        }

        private void Save_Click(object sender, EventArgs e)
        {
            // Swaps the extension for "jpg", so "a.png" becomes "a.jpg". With no dot, LastIndexOf
            // returns -1, and the whole name becomes just "jpg".
            imagename = imagename.Substring(0, imagename.LastIndexOf(".") + 1) + "jpg";

            // Re-encodes the displayed bitmap at its full pixel size and quality 100. This relies
            // on the image having finished opening.
            WriteableBitmap img = new WriteableBitmap(image.Source as BitmapImage);

            int imgwidth = img.PixelWidth;
            int imgheight = img.PixelHeight;
            Stream stream = new MemoryStream();
            img.SaveJpeg(stream, imgwidth, imgheight, 0, 100);

            // SaveJpeg leaves the position at the end of the stream. Without the rewind,
            // SavePicture would start reading at the end.
            stream.Seek(0, SeekOrigin.Begin);
            MediaLibrary mlib = new MediaLibrary();
            mlib.SavePicture(imagename, stream);
            MessageBox.Show(imagename + "图片保存成功！");
            (base.ApplicationBar.Buttons[1] as ApplicationBarIconButton).IsEnabled = false;
            (base.ApplicationBar.Buttons[2] as ApplicationBarIconButton).IsEnabled = false;
        }

        private void Refresh_Click(object sender, EventArgs e)
        {
            // Assigning a new BitmapImage restarts the download from the same URI. The outcome
            // again comes through image_ImageOpened or image_ImageFailed.
            image.Source = new BitmapImage() { UriSource = new Uri(imageuri, UriKind.Absolute) };
            progress.IsIndeterminate = true;
            progress.Visibility = System.Windows.Visibility.Visible;
            Faild.Visibility = Visibility.Collapsed;
        }

        private void image_ImageOpened(object sender, RoutedEventArgs e)
        {
            (base.ApplicationBar.Buttons[1] as ApplicationBarIconButton).IsEnabled = true;
            (base.ApplicationBar.Buttons[2] as ApplicationBarIconButton).IsEnabled = false;
            Faild.Visibility = Visibility.Collapsed;
            progress.IsIndeterminate = false;
            progress.Visibility = System.Windows.Visibility.Collapsed;
            image_opened.Begin();
            // The width as first laid out becomes the floor for zooming out and the width a double
            // tap restores. It is set only here.
            imgWidth = image.ActualWidth;
        }

        private void image_ImageFailed(object sender, ExceptionRoutedEventArgs e)
        {
            (base.ApplicationBar.Buttons[1] as ApplicationBarIconButton).IsEnabled = false;
            (base.ApplicationBar.Buttons[2] as ApplicationBarIconButton).IsEnabled = true;
            progress.IsIndeterminate = false;
            progress.Visibility = System.Windows.Visibility.Collapsed;
            // Failure shows the Faild element and sets the two bar buttons opposite to their state
            // after a successful open. Refresh_Click hides Faild again and restarts loading.
            Faild.Visibility = Visibility.Visible;
        }
        
        double imgWidth;
        private void image_ManipulationDelta(object sender, ManipulationDeltaEventArgs e)
        {
            // A scale of exactly 1 on either axis is treated as no pinch, and the event is
            // ignored.
            if (e.DeltaManipulation.Scale.X == 1 || e.DeltaManipulation.Scale.Y == 1)
            {
                return;
            }

            if ((e.DeltaManipulation.Scale.X > 1 && e.DeltaManipulation.Scale.Y > 1) || e.DeltaManipulation.Scale.Y > 3)
            {
                // Each qualifying event changes the width by a fixed 40 pixels, whatever the pinch
                // factor. Width is NaN until first set, so ActualWidth seeds it.
                image.Width = (double.IsNaN(image.Width) ? image.ActualWidth : image.Width) + 40;
            }
            else if (e.DeltaManipulation.Scale.X < 1 && e.DeltaManipulation.Scale.Y < 1)
            {
                int widthStep = 40;
                // Shrinking stops before the width would drop to imgWidth or below. With imgWidth
                // 480 and Width 540, one step gives 500; the next would give 460, which is not
                // above 480, so the width stays at 500.
                if (image.Width - widthStep > imgWidth)
                {
                    image.Width -= widthStep;
                }
                
            }
        }

        int deltaCount = 0;
        private void ContentPanel_DoubleTap(object sender, GestureEventArgs e)
        {
            // Restores the width captured in image_ImageOpened, undoing any pinch zoom.
            image.Width = imgWidth;
        }
    }
}
