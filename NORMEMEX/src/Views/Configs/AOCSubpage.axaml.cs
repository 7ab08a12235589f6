/*
 * Code-behind whose constructor just loads the control's markup via InitializeComponent.
 */
using Avalonia.Controls;

namespace NORMEMEX.Views.Configs;

public partial class AOCSubpage : UserControl
{
    public AOCSubpage()
    {
        InitializeComponent();
    }
}
