using Avalonia.Controls;

namespace NORMEMEX.Views.Tools
{
    public partial class FirmwareBurningWindow : Window
    {
        public FirmwareBurningWindow()
        {
            // CenterOwner only takes effect when the window is shown with an owner window.
            WindowStartupLocation = WindowStartupLocation.CenterOwner;
            Width = 1024;
            Height = 560;

            InitializeComponent();
        }
    }
}
