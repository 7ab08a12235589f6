/*
 * Code-behind whose constructor loads the control's markup and does nothing else.
 */
using Avalonia.Controls;

namespace NORMEMEX.Views.Configs;

public partial class MemoryBank207Subpage : UserControl
{
    public MemoryBank207Subpage()
    {
        InitializeComponent();
    }
}
