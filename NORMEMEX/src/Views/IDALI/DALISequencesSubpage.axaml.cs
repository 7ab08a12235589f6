/*
 * Avalonia user control code-behind; its constructor loads the layout declared in the paired XAML
 * markup.
 */
using Avalonia.Controls;

namespace NORMEMEX.Views.IDALI;

public partial class DALISequencesSubpage : UserControl
{
    public DALISequencesSubpage()
    {
        InitializeComponent();
    }
}
