/*
 * Avalonia user control whose entire layout comes from its XAML markup.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Markup.Xaml;
using Avalonia.Media;

namespace NORMEMEX.Views.Configs;

public partial class DimSettingFor010VSubpage : UserControl
{
    public DimSettingFor010VSubpage()
    {
        // Builds the XAML-defined children; without this the control stays empty.
        InitializeComponent();
    }
}
