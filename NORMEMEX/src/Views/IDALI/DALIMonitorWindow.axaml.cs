/*
 * Code-behind for a monitor window that hides instead of closing; once the window is loaded, it
 * gives its view model the owner window and a callback that scrolls the data grid to its last row.
 */
using Avalonia.Controls;
using Avalonia.Interactivity;
using NORMEMEX.ViewModels.IDALI;

namespace NORMEMEX.Views.IDALI
{
    public partial class DALIMonitorWindow : Window
    {
        public DALIMonitorWindow()
        {
            InitializeComponent();
            Closing += (sender, e) =>
            {
                // Cancelling the close and hiding keeps this window instance and its view model
                // alive so it can be shown again.
                e.Cancel = true;
                (sender as Window)?.Hide();
            };  
        }

        private void OnWindowLoaded(object sender, RoutedEventArgs e)
        {
            // With any other DataContext, nothing is wired and the scroll callback stays unset.
            if (DataContext is DALIMonitorWindowViewModel viewModel)
            {
                // Dialogs and file pickers of the monitor open over this window.
                viewModel.OwnerWindow = this;
                viewModel.ScrollToBottomAction = () =>
                {
                    // Keeps the horizontal position and moves the vertical offset to the full
                    // content height.
                    DaliDataTreeDataGrid.Scroll.Offset = new Avalonia.Vector(
                        DaliDataTreeDataGrid.Scroll.Offset.X,
                        DaliDataTreeDataGrid.Scroll.Extent.Height);
                };

                // 如果初始有数据，检查并滚动
                if (viewModel.DaliDataItemSource.Count > 0)
                {
                    viewModel.ScrollToBottomAction?.Invoke();
                }
            }
        }
    }
}
