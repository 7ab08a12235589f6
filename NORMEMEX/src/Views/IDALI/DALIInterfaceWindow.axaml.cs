using Avalonia.Controls;

namespace NORMEMEX.Views.IDALI;

/// <summary>
/// Lists the DALI bus interfaces and connects or disconnects the selected one; its DataContext is
/// the DALIInterfaceViewModel, which parents its dialogs to this window while it is open.
/// </summary>
public partial class DALIInterfaceWindow : Window
{
    public DALIInterfaceWindow()
    {
        InitializeComponent();
    }
}
