using Avalonia.Controls;

namespace NORMEMEX.Views.IDALI;

/// <summary>
/// Names the generated bin/hex profile file; its DataContext is a GenConfigSetWindowViewModel
/// whose SaveCommand writes the files and closes this window.
/// </summary>
public partial class GenConfigSetWindow : Window
{
    public GenConfigSetWindow()
    {
        InitializeComponent();
    }
}
