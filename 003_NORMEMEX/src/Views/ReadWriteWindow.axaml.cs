using System.CodeDom.Compiler;
using System.Diagnostics.CodeAnalysis;
using Avalonia.ReactiveUI;
using Avalonia; 
using Avalonia.Controls;
using Avalonia.Markup.Xaml;
using Avalonia.Media.Transformation;
using ReactiveUI;
using NORMEMEX.ViewModels; 
using NORMEMEX.ViewModels.Dialogs; 

namespace NORMEMEX.Views;

public class DataProgressWindow : ReactiveWindow<ReadWriteWindowViewModel>
{
    public DataProgressWindow()
    {
        this.WhenActivated((disaposable) => {});

        AvaloniaXamlLoader.Load(this);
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
