using System.Diagnostics.CodeAnalysis;
using Avalonia.Controls;
using Avalonia.Markup.Xaml;

namespace NORMEMEX.Views.Settings;

public partial class InterfaceSubpage : UserControl
{

    public InterfaceSubpage()
    {
        // Loads the paired AXAML markup into this control, so its child controls exist only after
        // this call.
        InitializeComponent();
    }
}
