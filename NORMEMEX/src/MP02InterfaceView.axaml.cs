/*
 * Builds the control's markup-defined UI, then binds it to a view model resolved from
 * App.NFCMP02ServiceProvider.
 */
using Avalonia.Controls;
using NORMEMEX.ViewModels.NFCMP02;
using Microsoft.Extensions.DependencyInjection;

namespace NORMEMEX
{
    public partial class MP02InterfaceView : UserControl
    {
        public MP02InterfaceView()
        {
            InitializeComponent();
            // GetService returns null if the view model isn't registered, leaving DataContext
            // empty.
            this.DataContext = App.NFCMP02ServiceProvider.GetService<MP02InterfaceViewModel>();
        }
    }
}
