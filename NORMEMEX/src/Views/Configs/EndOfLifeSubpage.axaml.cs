/*
 * Code-behind that just loads the control's markup when it is constructed.
 */
using Avalonia.Controls;

namespace NORMEMEX.Views.Configs;

public partial class EndOfLifeSubpage : UserControl
{
    public EndOfLifeSubpage()
    {
        InitializeComponent();
    }
}
