/*
 * Code-behind for a phone page that does nothing beyond loading its XAML layout in the
 * constructor.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using Microsoft.Phone.Controls;

namespace PanoramaApp2.GoldPages
{
    public partial class GoldAdPage809 : PhoneApplicationPage
    {
        public GoldAdPage809()
        {
            InitializeComponent();
        }
    }
}
