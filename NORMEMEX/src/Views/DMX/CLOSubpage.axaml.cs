/*
 * Code-behind whose constructor just calls InitializeComponent to load its markup.
 */
using Avalonia.Controls;

namespace NORMEMEX.Views.DMX;

public partial class CLOSubpage : UserControl
{
    public CLOSubpage()
    {
        InitializeComponent();
    }
}
