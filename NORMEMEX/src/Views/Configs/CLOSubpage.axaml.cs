/*
 * Code-behind that only loads this user control's markup at construction.
 */
using Avalonia.Controls;

namespace NORMEMEX.Views.Configs;

public partial class CLOSubpage : UserControl
{
    public CLOSubpage()
    {
        InitializeComponent();
    }
}
