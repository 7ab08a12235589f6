/*
 * Avalonia control that loads its XAML layout, then takes its view model from the app's service
 * container.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Markup.Xaml;
using Microsoft.Extensions.DependencyInjection;
using NORMEMEX.ViewModels.ICOM;

namespace NORMEMEX.Views;

public partial class COMInterfaceControlView : UserControl
{
    public COMInterfaceControlView()
    {
        InitializeComponent();
        // Runs after InitializeComponent; GetService yields null if the view model is
        // unregistered, leaving bindings without a source.
        DataContext = App.ServiceProvider.GetService<COMInterfaceViewModel>();
    }
}
