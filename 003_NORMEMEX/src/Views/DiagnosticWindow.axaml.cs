using System.CodeDom.Compiler;
using System.Diagnostics.CodeAnalysis;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Markup.Xaml;
using NORMEMEX.ViewModels.Tools;

namespace NORMEMEX.Views;

public class DiagnosticWindow : Window
{
    public DiagnosticWindow()
    {
        InitializeComponent();

        this.WindowStartupLocation = WindowStartupLocation.CenterOwner;
    }
    
    [GeneratedCode("Avalonia.Generators.NameGenerator.InitializeComponentCodeGenerator", "11.3.5.0"), ExcludeFromCodeCoverage]
    public void InitializeComponent(bool loadXaml = true, bool attachDevTools = true)
    {
        if (loadXaml) {
            AvaloniaXamlLoader.Load(this);
        }
        if (attachDevTools) {
            global::Avalonia.DevToolsExtensions.AttachDevTools(this);
        }
    }
}
