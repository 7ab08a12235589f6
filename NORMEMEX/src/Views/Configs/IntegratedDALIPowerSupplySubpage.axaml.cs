/*
 * Code-behind whose only work is InitializeComponent, which loads its markup.
 */
using Avalonia.Controls;

namespace NORMEMEX.Views.Configs;

public partial class IntegratedDALIPowerSupplySubpage : UserControl
{
    public IntegratedDALIPowerSupplySubpage()
    {
        InitializeComponent();
    }
}
