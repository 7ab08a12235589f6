/*
 * Avalonia control whose bindings read an AocViewModel taken from the app's service container.
 */
using Avalonia.Controls;
using Microsoft.Extensions.DependencyInjection;
using NORMEMEX.ViewModels.TwoWire;

namespace NORMEMEX;

public partial class AocView : UserControl
{
    public AocView()
    {
        InitializeComponent();
        // GetService returns null when AocViewModel is unregistered, leaving bindings without
        // data.
        DataContext = App.ServiceProvider.GetService<AocViewModel>();
    }
}
