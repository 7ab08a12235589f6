/*
 * Avalonia user control that builds its markup, then takes its view model from the app's service
 * container.
 */
using Avalonia.Controls;
using NORMEMEX.ViewModels.IDALI;
using Microsoft.Extensions.DependencyInjection;

namespace NORMEMEX.Views;

public partial class DALIInterfaceControlView : UserControl
{
    public DALIInterfaceControlView()
    {
        InitializeComponent();
        // GetService returns null for an unregistered view model, leaving the control's bindings
        // without data.
        DataContext = App.ServiceProvider.GetService<DALIInterfaceViewModel>();
    }
}
