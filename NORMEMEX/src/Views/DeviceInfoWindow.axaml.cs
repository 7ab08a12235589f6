/*
 * Loads the window's markup, then fixes its size at 640 by 380 and centers it on its owner.
 */
using Avalonia.Controls;

namespace NORMEMEX.Views
{
    public partial class DeviceInfoWindow : Window
    {
        public DeviceInfoWindow()
        {
            InitializeComponent();

            // These values are set after InitializeComponent, so they override any set in the
            // markup.
            WindowStartupLocation = WindowStartupLocation.CenterOwner;
            CanResize = false;
            Width = 640;
            Height = 380;
        }
    }
}
