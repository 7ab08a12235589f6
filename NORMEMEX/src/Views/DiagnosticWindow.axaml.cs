/*
 * Code-behind that loads a window's layout from its XAML and sets where it opens on screen.
 */
using System.CodeDom.Compiler;
using System.Diagnostics.CodeAnalysis;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Markup.Xaml;
using NORMEMEX.ViewModels.Tools;

namespace NORMEMEX.Views;

public partial class DiagnosticWindow : Window
{
    public DiagnosticWindow()
    {
        InitializeComponent();

        // Centring needs an owner, so open it with one, e.g. ShowDialog(owner).
        this.WindowStartupLocation = WindowStartupLocation.CenterOwner;
    }
}
