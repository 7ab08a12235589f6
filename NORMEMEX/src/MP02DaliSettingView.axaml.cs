/*
 * Avalonia view that gets its view model from the app's NFCMP02 service provider.
 */
using Avalonia.Controls;
using NORMEMEX.ViewModels.NFCMP02;
using Microsoft.Extensions.DependencyInjection;

namespace NORMEMEX;

public partial class MP02DaliSettingView : UserControl
{
    public MP02DaliSettingView()
    {
        InitializeComponent();

        // GetService returns null if this view model is unregistered, leaving bindings without a
        // source.
        DataContext = App.NFCMP02ServiceProvider.GetService<MP02DaliSettingViewModel>();
    }
}
