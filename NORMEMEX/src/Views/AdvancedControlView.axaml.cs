/*
 * Avalonia user control whose constructor only loads its XAML-defined layout.
 */
using Avalonia.Controls;

namespace NORMEMEX.Views;

public partial class AdvancedControlView : UserControl
{
    public AdvancedControlView()
    {
        InitializeComponent();
    }
}
