/*
 * An Avalonia user control that only loads its markup-defined layout when constructed.
 */
using Avalonia.Controls;
using Avalonia.Interactivity;
using Avalonia.Markup.Xaml;

namespace NORMEMEX.Views.DMX
{
    public partial class NTCSubpage : UserControl
    {
        public NTCSubpage()
        {
            // Builds the child controls from markup, so they exist only after this call.
            InitializeComponent();
        }
    }
}
