/*
 * Code-behind for an Avalonia user control with no logic beyond loading its markup.
 */
using Avalonia.Controls;

namespace NORMEMEX.Views.Configs;

public partial class ProductInfoSubpage : UserControl
{
    public ProductInfoSubpage()
    {
        // Builds the controls declared in the paired .axaml markup.
        InitializeComponent();
    }
}
