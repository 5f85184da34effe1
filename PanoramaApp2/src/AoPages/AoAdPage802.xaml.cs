/*
 * Phone page code-behind whose only work is loading its XAML layout when the page is constructed.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using Microsoft.Phone.Controls;

namespace PanoramaApp2.AoPages
{
    public partial class AoAdPage802 : PhoneApplicationPage
    {
        public AoAdPage802()
        {
            InitializeComponent();
        }
    }
}
