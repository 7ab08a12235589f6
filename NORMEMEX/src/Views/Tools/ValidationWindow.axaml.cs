using Avalonia.Controls;
using Avalonia.Interactivity;
using Avalonia.Markup.Xaml;

namespace NORMEMEX.Views.Tools;

public partial class ValidationWindow : Window
{
    public ValidationWindow()
    {
        // Set the window to open centered on its owner
        WindowStartupLocation = WindowStartupLocation.CenterOwner;
        
        // Set appropriate size
        Width = 1024;
        // Size is set before InitializeComponent, so values set in the XAML would replace it.
        Height = 560;
        
        InitializeComponent();
    }
}
