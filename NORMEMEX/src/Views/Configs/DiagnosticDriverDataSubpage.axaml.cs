/*
 * Avalonia user control whose entire visual content comes from its paired XAML markup.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Markup.Xaml;

namespace NORMEMEX.Views.Configs;

public partial class DiagnosticDriverDataSubpage : UserControl
{
    public DiagnosticDriverDataSubpage()
    {
        // Loads the paired XAML to build the child controls; skipping it leaves the control empty.
        InitializeComponent();
    }
}
