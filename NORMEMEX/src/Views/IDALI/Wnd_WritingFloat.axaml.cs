using Avalonia.Controls;
using NORMEMEX.ViewModels.IDALI;

namespace NORMEMEX.Views.IDALI;

/// <summary>
/// Small modal progress window shown while a DALI function is read or written; the caller sets
/// ViewModel.Title and ViewModel.Value and closes the window when the work ends.
/// </summary>
public partial class Wnd_WritingFloat : Window
{
    public Wnd_WritingFloatViewModel ViewModel { get; } = new Wnd_WritingFloatViewModel();

    /// <summary>
    /// The window that opened this one, kept so follow-up dialogs can return to it.
    /// </summary>
    public Window? _MainWindow { get; set; }

    public Wnd_WritingFloat()
    {
        InitializeComponent();
        DataContext = ViewModel;
    }

    /// <summary>
    /// Centres the window on the screen; shown as a dialog of owner, that is the owner's screen.
    /// </summary>
    public void ShowOnScreenCenter(Window owner)
    {
        WindowStartupLocation = WindowStartupLocation.CenterScreen;
    }
}
