/*
 * Avalonia user control whose constructor only loads its markup-defined layout.
 */
using Avalonia.Controls;

namespace NORMEMEX.Views.DMX;

public partial class GeneralSettingSubpage : UserControl
{
    public GeneralSettingSubpage()
    {
        InitializeComponent();

    }
}
