/*
 * Window that loads its markup, then binds to a PasswordProtectionViewModel taken from the app's
 * service provider.
 */
using Avalonia.Controls;
using NORMEMEX.ViewModels.Controls.Configs;
using Microsoft.Extensions.DependencyInjection;

namespace NORMEMEX;

public  partial class IsLockedFunctionsView : Window
{
    public IsLockedFunctionsView()
    {
        InitializeComponent();
        // GetService returns null when the view model is unregistered, leaving the window without
        // bindings.
        DataContext = App.ServiceProvider.GetService<PasswordProtectionViewModel>();
    }
}
