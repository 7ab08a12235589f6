/*
 * Loads this control's layout, then binds it to a LampOnTimeViewModel taken from the
 * application-wide service provider.
 */
using Avalonia.Controls;
using NORMEMEX.ViewModels.TwoWire;
using Microsoft.Extensions.DependencyInjection;

namespace NORMEMEX;

public partial class LampOnTimeView : UserControl
{
    public LampOnTimeView()
    {
        InitializeComponent();

        // The view model's registered lifetime decides whether each view instance gets its own
        // copy.
        DataContext = App.ServiceProvider.GetService<LampOnTimeViewModel>();
    }
}
