/*
 * Code-behind for an Avalonia user control whose layout comes from markup.
 */
using Avalonia.Controls;
using Avalonia.Markup.Xaml;

namespace NORMEMEX.Views.Configs;

public partial class MemoryBank01Subpage : UserControl
{
    public MemoryBank01Subpage()
    {
        // Loads the markup; named child controls are only usable after this runs.
        InitializeComponent();
    }
}
