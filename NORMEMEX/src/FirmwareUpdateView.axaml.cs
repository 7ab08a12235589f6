/*
 * Shows a window bound to a new firmware-update view model that keeps a reference back to it;
 * closing stops the model's loop and hides the window rather than destroying it.
 */
using Avalonia.Controls;
using Avalonia.Interactivity;
using Avalonia.Threading;
using NORMEMEX.Common;
using NORMEMEX.ViewModels;



namespace NORMEMEX;

public partial class FirmwareUpdateView : Window
{
    public FirmwareUpdateView()
    {
        InitializeComponent();

        FirmwareUpdateViewModel firmwareUpdateVM = new();
        firmwareUpdateVM.View = this;
        DataContext = firmwareUpdateVM;

        btn_ignore.Click += Btn_ignore_Click;
        Closing += FirmwareUpdateView_Closing;
    }



    private void FirmwareUpdateView_Closing(object? sender, WindowClosingEventArgs e)
    {
        var firmwareUpdateVM = DataContext as FirmwareUpdateViewModel;

        if (firmwareUpdateVM != null)
        {
            firmwareUpdateVM.StopLoopTask();
            IsVisible = false;
            // Cancelling keeps this window reusable, so it can be shown again; the close goes
            // through only when DataContext is not the view model.
            e.Cancel = true;

        }
    }

   

   private  void Btn_ignore_Click(object? sender, RoutedEventArgs e)
    {
        // Unlike closing, this leaves the loop task running.
        IsVisible = false;
    }
}
