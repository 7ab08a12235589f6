/*
 * Avalonia user control whose content comes from its paired XAML markup.
 */
using Avalonia.Controls;

namespace NORMEMEX
{
    public partial class FloorLampProductInfoView : UserControl
    {
        public FloorLampProductInfoView()
        {
            // Builds the markup-defined children; named controls exist only after this call.
            InitializeComponent();
        }
    }
}
