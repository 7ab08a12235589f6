/*
 * Code-behind for a user control whose content comes entirely from its XAML, loaded when
 * constructed.
 */
using System.CodeDom.Compiler;
using System.Diagnostics.CodeAnalysis;
using Avalonia.Controls;
using Avalonia.Interactivity;
using Avalonia.Markup.Xaml;

namespace NORMEMEX.Views;

public partial class StartupTipsControlView : UserControl
{
    public StartupTipsControlView()
    {
        InitializeComponent();
    }
}
