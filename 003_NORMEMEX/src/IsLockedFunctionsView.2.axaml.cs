using Avalonia.Controls;
using NORMEMEX.ViewModels.Controls.Configs;
using Microsoft.Extensions.DependencyInjection;

namespace NORMEMEX;

public  partial class IsLockedFunctionsView : Window
{
    public IsLockedFunctionsView()
    {
        InitializeComponent();
        // The compiled bindings expect a PasswordProtectionViewModel; if none is registered,
        // GetService returns null and nothing is listed.
        DataContext = App.ServiceProvider.GetService<PasswordProtectionViewModel>();
    }
}
