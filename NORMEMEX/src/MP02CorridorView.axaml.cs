/*
 * Loads the control's markup, then sets its data context to a view model taken from the app's
 * service provider.
 */
using Avalonia.Controls;
using NORMEMEX.ViewModels.NFCMP02;
using Microsoft.Extensions.DependencyInjection;

namespace NORMEMEX;

public partial class MP02CorridorView : UserControl
{
    public MP02CorridorView()
    {
        InitializeComponent();
        // GetService yields null when the view model type is not registered, leaving the bindings
        // without a source.
        DataContext = App.NFCMP02ServiceProvider.GetService<MP02CorridorViewModel>();
    }
}
