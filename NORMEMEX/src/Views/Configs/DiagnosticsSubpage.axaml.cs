/*
 * Code-behind that loads its markup through InitializeComponent and nothing more.
 */
using Avalonia.Controls;

namespace NORMEMEX.Views.Configs;

public partial class DiagnosticsSubpage : UserControl
{
    public DiagnosticsSubpage()
    {
        InitializeComponent();
    }
}
