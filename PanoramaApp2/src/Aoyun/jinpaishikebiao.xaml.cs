/*
 * Page whose tappable text blocks each open a page in GoldPages, with the tapped block's Tag
 * supplying the number in that page's name.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using Microsoft.Phone.Controls;
using System.IO.IsolatedStorage;
namespace PanoramaApp2.Aoyun
{
    public partial class jinpaishikebiao : PhoneApplicationPage
    {
        public jinpaishikebiao()
        {
            InitializeComponent();
        }
        private void MainPage_TextBlock_Tap(object sender, RoutedEventArgs e)
        {
            var clickedTextBlock = (sender as TextBlock);

            // The sender must be a TextBlock with a non-null Tag, or this line throws.
            var index = clickedTextBlock.Tag.ToString();

            // For a Tag of 728 the target is /PanoramaApp2;component/GoldPages/GoldAdPage728.xaml.
            this.NavigationService.Navigate(new Uri("/PanoramaApp2;component/GoldPages/GoldAdPage" + index + ".xaml", UriKind.Relative));
        }
            
    }
}
