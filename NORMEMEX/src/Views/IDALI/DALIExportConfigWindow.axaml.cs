using Avalonia.Controls;
using NORMEMEX.ViewModels.IDALI;

namespace NORMEMEX.Views.IDALI;

/// <summary>
/// Dialog that picks the DALI functions to export; its DataContext is a DALIExportConfigWindowViewModel.
/// </summary>
public partial class DALIExportConfigWindow : Window
{
    public DALIExportConfigWindow()
    {
        InitializeComponent();
        WindowStartupLocation = WindowStartupLocation.CenterOwner;
        // The view model closes this window itself, so it is told which window it lives in.
        DataContextChanged += (_, _) => (DataContext as DALIExportConfigWindowViewModel)?.SetWindow(this);
    }
}
