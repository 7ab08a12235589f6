/*
 * Avalonia user control whose layout comes entirely from its paired XAML markup.
 */
using Avalonia.Controls;
using Avalonia.Markup.Xaml;

namespace NORMEMEX.Views.Configs;

public partial class OEMWriteProtectionSubpage : UserControl
{
    public OEMWriteProtectionSubpage()
    {
        // Without this call the XAML-defined child controls are never created.
        InitializeComponent();
    }
}
