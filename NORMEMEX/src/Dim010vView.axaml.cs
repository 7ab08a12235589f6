/*
 * Avalonia user control that builds its XAML layout, then takes its view model from the
 * application's service container.
 */
using Avalonia.Controls;
using NORMEMEX.ViewModels.TwoWire;
using Microsoft.Extensions.DependencyInjection;

namespace NORMEMEX;

public partial class Dim010vView : UserControl
{
    public Dim010vView()
    {
        InitializeComponent();
        // GetService returns null if the view model type is not registered, leaving the bindings
        // with no data.
        DataContext = App.ServiceProvider.GetService<Dim010vViewModel>();
    }
}
