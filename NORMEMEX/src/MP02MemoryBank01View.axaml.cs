/*
 * Avalonia user control that loads its XAML layout, then takes its view model from the
 * application's service provider.
 */
using Avalonia.Controls;
using Microsoft.Extensions.DependencyInjection;

namespace NORMEMEX;

public partial class MP02MemoryBank01View : UserControl
{
    public MP02MemoryBank01View()
    {
        InitializeComponent();
        // GetService returns null when this view model is not registered, leaving DataContext
        // null.
        DataContext = App.NFCMP02ServiceProvider.GetService<ViewModels.NFCMP02.MP02MemoryBank01ViewModel>();
    }
}
