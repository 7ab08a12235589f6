/*
 * Builds a fixed-size, non-resizable window centred on its owner, then hands itself to the DALI
 * interface view model taken from the app's service provider.
 */
using Avalonia.Controls;
using NORMEMEX.ViewModels.IDALI;
using Microsoft.Extensions.DependencyInjection;

namespace NORMEMEX.View.IDALI;

public partial class DALIAddressingWindow : Window
{
    public DALIAddressingWindow()
    {
        InitializeComponent();
        
        this.WindowStartupLocation = WindowStartupLocation.CenterOwner;
        this.CanResize = false;
        this.CanMinimize = false;
        
        this.Width = 768;
        this.Height = 480;

        // Gives the view model a reference to this window as soon as it is built.
        App.ServiceProvider.GetService<DALIInterfaceViewModel>().SetAddressingWindow(this);
    }
}
