/*
 * Code-behind for an Avalonia user control; its only logic is the constructor loading the paired
 * XAML layout.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Controls.Templates;
using Avalonia.Data;
using Avalonia.Data.Converters;
using Avalonia.Media;
using Avalonia.Threading;
using NORMEMEX.ViewModels.Common;

namespace NORMEMEX.Views.Configs;

public partial class ConfigAccessControlSubpage : UserControl
{
    public ConfigAccessControlSubpage()
    {
        // Builds the control's visual tree from its XAML, so this call must come before any access
        // to the control's children.
        InitializeComponent();
    }
}
