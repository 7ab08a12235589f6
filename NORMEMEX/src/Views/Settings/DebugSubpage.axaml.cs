/*
 * Code-behind whose only job is loading this control's markup.
 */
using Avalonia.Controls;

namespace NORMEMEX.Views.Settings;

public partial class DebugSubpage : UserControl
{
    public DebugSubpage()
    {
        InitializeComponent();
    }
}
