/*
 * Code-behind for a ReactiveUI window typed to ReadWriteWindowViewModel, which loads its XAML when
 * constructed.
 */
using System.CodeDom.Compiler;
using System.Diagnostics.CodeAnalysis;
using Avalonia.ReactiveUI;
using Avalonia; 
using Avalonia.Controls;
using Avalonia.Markup.Xaml;
using Avalonia.Media.Transformation;
using ReactiveUI;
using NORMEMEX.ViewModels; 

namespace NORMEMEX.Views;

public partial class DataProgressWindow : ReactiveWindow<ReadWriteWindowViewModel>
{
    public DataProgressWindow()
    {
        // Even empty, this registration hooks the view into ReactiveUI activation, which activates
        // the view model.
        this.WhenActivated((disaposable) => {});

        AvaloniaXamlLoader.Load(this);
    }
}
