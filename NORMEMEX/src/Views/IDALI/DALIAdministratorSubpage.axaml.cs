/*
 * Code-behind for an Avalonia user control that only loads its XAML-defined layout.
 */
using Avalonia.Controls;
using Avalonia.Markup.Xaml;

namespace NORMEMEX.Views.IDALI
{
    public partial class DALIAdministratorSubpage : UserControl
    {
        public DALIAdministratorSubpage()
        {
            // Builds the controls declared in the paired XAML; they don't exist before this call.
            InitializeComponent();
        }
    }
}
