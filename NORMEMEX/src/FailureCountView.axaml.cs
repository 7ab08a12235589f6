/*
 * Loads this control's layout, then binds it to a FailureCountViewModel taken from the
 * application-wide service provider.
 */
using Avalonia.Controls;
using NORMEMEX.ViewModels.TwoWire;
using Microsoft.Extensions.DependencyInjection;

namespace NORMEMEX;

public partial class FailureCountView : UserControl
{
    public FailureCountView()
    {
        InitializeComponent();

        // GetService returns null, not an exception, when no such view model is registered.
        DataContext = App.ServiceProvider.GetService<FailureCountViewModel>();
    }
}
