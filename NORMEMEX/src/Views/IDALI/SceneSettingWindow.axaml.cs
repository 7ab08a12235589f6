/*
 * Builds a fixed-size 768 by 360 window from its markup and centers it over its owner window.
 */
using Avalonia.Controls;
using NORMEMEX.Views.IDALI;

namespace NORMEMEX.Views.IDALI
{
    public partial class SceneSettingWindow : Window
    {
        public SceneSettingWindow()
        {
            // Runs first, so the size and placement set below replace any values the markup gives.
            this.InitializeComponent();
            this.CanResize = false;
            this.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            this.Width = 768;
            this.Height = 360;
        }
    }
}
