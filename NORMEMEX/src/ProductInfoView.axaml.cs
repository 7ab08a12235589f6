/*
 * Avalonia control that loads its layout, then takes its view model from the app's service
 * provider.
 */
using Avalonia.Controls;
using Microsoft.Extensions.DependencyInjection;
using NORMEMEX.ViewModels.TwoWire;
namespace NORMEMEX;
public partial class ProductInfoView : UserControl
{
    public ProductInfoView()
    {
        InitializeComponent();
        // GetService returns null when the view model is unregistered, leaving bindings without
        // data.
        DataContext = App.ServiceProvider.GetService<ProductInfoViewModel>();
    }
}
