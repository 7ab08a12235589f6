/*
 * Avalonia user control whose constructor just builds its declared layout.
 */
using Avalonia;
using Avalonia.Controls;

namespace NORMEMEX.Views.INFC
{
    public partial class FloorLampControl : UserControl
    {
        public FloorLampControl()
        {
            InitializeComponent();
        }
    }
}
