using Avalonia.Controls;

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
    }
}
