/*
 * Code-behind whose only job is loading the control's Avalonia markup.
 */
using Avalonia.Controls;

namespace NORMEMEX.Views.Configs;

public partial class DALIAddressingSubpage : UserControl
{
    public DALIAddressingSubpage()
    {
        InitializeComponent();
    }
}
