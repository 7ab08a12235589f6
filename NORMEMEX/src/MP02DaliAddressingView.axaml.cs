/*
 * Avalonia user control that loads its XAML layout, then takes its view model from the
 * application's NFCMP02 service provider.
 */
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Markup.Xaml;
using NORMEMEX.ViewModels;
using NORMEMEX.ViewModels.NFCMP02;
using NORMEMEX.Views.Configs;
using Avalonia;
using NORMEMEX.Configs;
using Microsoft.Extensions.DependencyInjection;


namespace NORMEMEX;

public partial class MP02DaliAddressingView : UserControl
{
    public MP02DaliAddressingView()
    {
        InitializeComponent();
        // GetService returns null if the view model type isn't registered, leaving the control
        // without a binding source.
        DataContext = App.NFCMP02ServiceProvider.GetService<MP02DaliAddressingViewModel>();
    }
}
