using System.CodeDom.Compiler;
using System.Diagnostics.CodeAnalysis;
using Avalonia.Controls;
using Avalonia.Interactivity;
using Avalonia.Markup.Xaml;

namespace NORMEMEX.Views;

public class StartupTipsControlView : UserControl
{
    public StartupTipsControlView()
    {
        InitializeComponent();
    }

    [GeneratedCode("Avalonia.Generators.NameGenerator.InitializeComponentCodeGenerator", "11.3.5.0"), ExcludeFromCodeCoverage]
    public void InitializeComponent(bool loadXaml = true)
    {
        if (loadXaml) {
            AvaloniaXamlLoader.Load(this);
        }
    }
}
