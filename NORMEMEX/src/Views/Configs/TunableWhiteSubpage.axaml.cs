/*
 * Code-behind whose only work is building this user control from its XAML.
 */
using Avalonia.Controls;

namespace NORMEMEX.Views.Configs
{
    public partial class TunableWhiteSubpage : UserControl
    {
        public TunableWhiteSubpage()
        {
            // Without this call the control would show none of its declared children.
            InitializeComponent();
        }
    }
}
