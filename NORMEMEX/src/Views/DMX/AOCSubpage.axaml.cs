/*
 * Code-behind that only loads this control's markup when it is constructed.
 */
using Avalonia.Controls;

namespace NORMEMEX.Views.DMX;

public partial class AOCSubpage : UserControl
{
    public AOCSubpage()
    {
        InitializeComponent();
    }
}
