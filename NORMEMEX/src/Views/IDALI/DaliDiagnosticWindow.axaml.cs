/*
 * Code-behind for a diagnostic window that hands itself to its view model, keeps the log list
 * scrolled to its newest entry and guards closing during a run. A close attempt while the view
 * model reports running is cancelled and a Yes/No warning is shown; on Yes a flag is set, the stop
 * command runs and Close is called again, which the flag lets through.
 */
using Avalonia.Controls;
using Avalonia.VisualTree;
using NORMEMEX.ViewModels.IDALI;
using MsBox.Avalonia;
using MsBox.Avalonia.Enums;
using System.Reactive;

namespace NORMEMEX.Views.IDALI
{
    public partial class DaliDiagnosticWindow : Window
    {
        private bool _isClosingConfirmed = false;

        public DaliDiagnosticWindow()
        {
            InitializeComponent();

            // The view model gets the window reference only if DataContext is already set when the
            // constructor runs.
            if (DataContext is DaliDiagnosticWindowViewModel viewModel)
            {
                viewModel.OwnerWindow = this;
            }

            LogListBox.PropertyChanged += LogListBox_PropertyChanged;
            this.Closing += OnClosing;
        }

        private async void OnClosing(object? sender, WindowClosingEventArgs e)
        {
            if (_isClosingConfirmed)
            {
                return; // 用户已经确认关闭，直接返回
            }

            if (DataContext is DaliDiagnosticWindowViewModel viewModel && viewModel.IsRunning)
            {
                // Cancelling must happen before the await, because the closing event finishes as
                // soon as the handler first yields.
                e.Cancel = true; // 总是取消关闭事件，以便我们可以显示弹窗

                var box = MessageBoxManager
                    .GetMessageBoxStandard("Warning",
                                           "Closing the window will cause diagnostic data to be lost. Are you sure you want to close?",
                                           ButtonEnum.YesNo,
                                           MsBox.Avalonia.Enums.Icon.Warning);

                var result = await box.ShowWindowDialogAsync(this);

                if (result == ButtonResult.Yes)
                {
                    _isClosingConfirmed = true; // 设置标志，防止再次弹窗
                    viewModel.StopDiagnosticCommand.Execute().Subscribe();
                    this.Close(); // 再次调用 Close() 将会关闭窗口
                }
            }
        }

        private void LogListBox_PropertyChanged(object? sender, Avalonia.AvaloniaPropertyChangedEventArgs e)
        {
            // Each change of the item count to a non-zero value scrolls the list's inner viewer to
            // its end.
            if (e.Property.Name == "ItemCount" && LogListBox.ItemCount > 0)
            {
                var scrollViewer = LogListBox.FindDescendantOfType<ScrollViewer>();
                scrollViewer?.ScrollToEnd();
            }
        }
    }
}
