/*
 * Code-behind whose only step is loading this control's Avalonia markup.
 */
using Avalonia.Controls;

namespace NORMEMEX.Views.Configs;

public partial class StartUpTimeSubpage : UserControl
{
    public StartUpTimeSubpage()
    {
        InitializeComponent();
    }
}
