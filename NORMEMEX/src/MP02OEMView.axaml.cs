/*
 * Builds the OEM user control and binds it to a view model from the shared NFC MP02 container.
 */
using Avalonia.Controls;
using NORMEMEX.ViewModels.NFCMP02;
using Microsoft.Extensions.DependencyInjection;

namespace NORMEMEX;

public partial class MP02OEMView : UserControl
{
    public MP02OEMView()
    {
        InitializeComponent();

        // GetService returns null when the view model is not registered, leaving bindings empty.
        DataContext = App.NFCMP02ServiceProvider.GetService<MP02OEMViewModel>();
    }
}
