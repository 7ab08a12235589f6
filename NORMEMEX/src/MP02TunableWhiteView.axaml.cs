/*
 * Loads the control's markup, then binds it to a view model taken from a shared service provider.
 */
using Avalonia.Controls;
using Microsoft.Extensions.DependencyInjection;
using NORMEMEX.ViewModels.NFCMP02;

namespace NORMEMEX;

public partial class MP02TunableWhiteView : UserControl
{
    public MP02TunableWhiteView()
    {
        InitializeComponent();
        // GetService returns null if the view model is unregistered, leaving the view unbound.
        DataContext = App.NFCMP02ServiceProvider.GetService<MP02TunableWhiteViewModel>();
    }
}
