/*
 * Code-behind whose constructor only loads this control's Avalonia markup.
 */
using Avalonia.Controls;

namespace NORMEMEX.Views.Configs;

public partial class DimmingLimitSubpage : UserControl
{
    public DimmingLimitSubpage()
    {
        InitializeComponent();
    }
}
