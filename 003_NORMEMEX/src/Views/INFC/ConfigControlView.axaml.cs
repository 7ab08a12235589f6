using Avalonia.Controls;
using Avalonia.Interactivity;
using Avalonia.Markup.Xaml;
using NORMEMEX.ViewModels.INFC;
using System.CodeDom.Compiler;
using System.Diagnostics.CodeAnalysis;

namespace NORMEMEX.Views.INFC;

public partial class ConfigControlView : UserControl
{
    public ConfigControlView()
    {
        InitializeComponent();
    }

    [GeneratedCode("Avalonia.Generators.NameGenerator.InitializeComponentCodeGenerator", "11.3.5.0")]
    [ExcludeFromCodeCoverage]
    public void InitializeComponent(bool loadXaml = true)
    {
        if (loadXaml)
        {
            AvaloniaXamlLoader.Load(this);
        }
    }
}
