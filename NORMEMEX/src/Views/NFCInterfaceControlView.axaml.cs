/*
 * Avalonia user control that loads its markup, then takes its view model from the application's
 * service container.
 */
using Avalonia.Controls;
using NORMEMEX.ViewModels.INFC;
using Microsoft.Extensions.DependencyInjection;

namespace NORMEMEX.Views
{
    public partial class NFCInterfaceControlView : UserControl
    {
        public NFCInterfaceControlView()
        {
            InitializeComponent();
            // GetService returns null when the view model is not registered, which leaves the
            // control without a data context.
            DataContext = App.ServiceProvider.GetService<NFCInterfaceViewModel>();
        }
    }
}
