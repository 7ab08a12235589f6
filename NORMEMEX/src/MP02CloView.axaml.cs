/*
 * Avalonia user control that builds its XAML layout, then takes its bound view model from a static
 * service container.
 */
using Avalonia.Controls;
using Microsoft.Extensions.DependencyInjection;
using NORMEMEX.ViewModels.NFCMP02;

namespace NORMEMEX
{
    public partial class MP02CloView : UserControl
    {
        public MP02CloView()
        {
            InitializeComponent();
            // GetService returns null for an unregistered view model, which leaves DataContext
            // null and the bindings empty.
            this.DataContext = App.NFCMP02ServiceProvider.GetService<MP02CloViewModel>();
        }
    }
}
