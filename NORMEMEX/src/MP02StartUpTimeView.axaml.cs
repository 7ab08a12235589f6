/*
 * Builds the start-up time user control from its markup, then binds it to a view model resolved
 * from the shared NFC MP02 service provider.
 */
using Avalonia.Controls;
using NORMEMEX.ViewModels.NFCMP02;
using Microsoft.Extensions.DependencyInjection;

namespace NORMEMEX;

public partial class MP02StartUpTimeView : UserControl
{
    public MP02StartUpTimeView()
    {
        InitializeComponent();

        // The service provider is read at construction, so it must already be built.
        DataContext = App.NFCMP02ServiceProvider.GetService<MP02StartUpTimeViewModel>();
    }
}
