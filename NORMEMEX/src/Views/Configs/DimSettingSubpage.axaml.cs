/*
 * Defines a user control whose constructor only loads its markup-defined content.
 */
using Avalonia.Controls;
using NORMEMEX.ViewModels;

namespace NORMEMEX.Views.Configs;

public partial class DimSettingSubpage : UserControl
{
    public DimSettingSubpage()
    {
        // Passing true has the generated initializer load the XAML markup.
        InitializeComponent(true);
    }
}
