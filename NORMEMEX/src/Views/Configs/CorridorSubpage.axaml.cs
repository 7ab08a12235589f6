/*
 * Avalonia user control whose content is declared in its XAML markup.
 */
using Avalonia.Controls;

namespace NORMEMEX.Views.Configs;

public partial class CorridorSubpage : UserControl
{
    public CorridorSubpage()
    {
        // Loads the XAML-declared content into this control.
        InitializeComponent();
    }
}
