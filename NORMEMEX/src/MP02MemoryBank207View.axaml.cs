/*
 * Avalonia user control that loads its XAML layout, then takes its data context from the app's
 * service container.
 */
using Avalonia.Controls;
using Microsoft.Extensions.DependencyInjection;

namespace NORMEMEX;

public partial class MP02MemoryBank207View : UserControl
{
    public MP02MemoryBank207View()
    {
        InitializeComponent();
        // GetService returns null when this view model type is not registered, leaving the
        // bindings without a source.
        DataContext = App.NFCMP02ServiceProvider.GetService<ViewModels.NFCMP02.MP02MemoryBank207ViewModel>();
    }
}
