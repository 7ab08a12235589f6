/*
 * Code-behind for an Avalonia user control whose layout comes from paired markup.
 */
using Avalonia.Controls;

namespace NORMEMEX.Views.IDALI
{
    public partial class DALIQuickTestSubpage : UserControl
    {
        public DALIQuickTestSubpage()
        {
            // Loads the controls declared in the markup; otherwise nothing renders.
            InitializeComponent();
        }
    }
}
