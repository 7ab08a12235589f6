/*
 * Code-behind that only loads this user control's Avalonia markup.
 */
using Avalonia.Controls;

namespace NORMEMEX.Views.Configs;

public partial class IntelligentCLOSubpage : UserControl
{
    public IntelligentCLOSubpage()
    {
        InitializeComponent();
    }
}
