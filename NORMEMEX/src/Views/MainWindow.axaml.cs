/*
 * Code-behind for the main window. The constructor sizes and centres the window, hooks the closing
 * handler, and hands this window to a view model resolved from the service container. Closing
 * happens in two passes: the first close attempt is cancelled and a Minimize/Close/Cancel dialog
 * is shown. Choosing Close sets a flag and posts a broadcast message, so the next Closing event
 * passes through. The remaining handlers serve menu actions: exit, about box, log viewer, the
 * English and Chinese help PDFs, and the news popup.
 */
using System;
using System.Collections.Generic;
using Avalonia.Controls;
using Avalonia.Interactivity;
using Avalonia.ReactiveUI;
using System.Diagnostics;
using NORMEMEX.ViewModels;
using MsBox.Avalonia;
using NORMEMEX.Common.Core;
using NORMEMEX.Views.Popup;
using NORMEMEX.Common.Programs;
using NORMEMEX.Settings;
using Microsoft.Extensions.DependencyInjection;

namespace NORMEMEX.Views;

public partial class MainWindow : ReactiveWindow<MainWindowViewModel>
{
    /// <summary>
    /// Set only after the user picks Close; while false, every close attempt is cancelled and the
    /// prompt is shown.
    /// </summary>
    private bool _closed = false;

    public MainWindow()
    {
        InitializeComponent();

        WindowStartupLocation = WindowStartupLocation.CenterScreen;
        Width = 1108;
        Height = 640;

        Closing += OnWndClosing;

        // The view model comes from the container rather than DataContext, which is not assigned
        // here; OnNewsClick reads DataContext instead.
        var vm = App.ServiceProvider.GetService<MainWindowViewModel>();
        vm.SetWindow(this);
    }

    private async void OnWndClosing(object? sender, WindowClosingEventArgs e)
    {
        if (!_closed)
        {
            // This must be set before the first await, because the window reads Cancel as soon as
            // the handler yields.
            e.Cancel = true;

            var messageBoxCustom = MessageBoxManager.GetMessageBoxCustom(new()
            {
                ButtonDefinitions = new List<MsBox.Avalonia.Models.ButtonDefinition>()
                {
                    new MsBox.Avalonia.Models.ButtonDefinition(){ Name = "Minimize"},
                    new MsBox.Avalonia.Models.ButtonDefinition(){ Name = "Close"},
                    new MsBox.Avalonia.Models.ButtonDefinition(){ Name = "Cancel"},
                },
                ContentTitle = "Warning",
                ContentMessage = "Do you want to?",
                Icon = MsBox.Avalonia.Enums.Icon.Warning,
                WindowStartupLocation = WindowStartupLocation.CenterOwner,
                CanResize = false,
                MaxWidth = 400,
                MaxHeight = 180,
                SizeToContent = SizeToContent.WidthAndHeight,
                ShowInCenter = true,
                Topmost = false
            });

            // The result is the Name of the clicked button; Cancel or dismissing the dialog
            // matches neither branch, so the window stays open.
            var result = await messageBoxCustom.ShowWindowDialogAsync(this);
            // Minimize hides the window rather than minimizing it to the taskbar.
            if (result == "Minimize")
            {
                (sender as Window)?.Hide();
            }
            else if (result == "Close")
            {
                // The flag is set before posting, so the Closing event that follows is not
                // cancelled again.
                _closed = true;
                // The custom message goes to every top-level window via HWND_BROADCAST; this
                // handler does not close the window directly.
                Win32NativeAPI.PostMessage((IntPtr)Win32NativeAPI.HWND_BROADCAST,
                    Win32NativeAPI.WM_CLOSE_MAIN_WINDOW, IntPtr.Zero, IntPtr.Zero);
            }
        }
    }

    private void onExit(object? sender, RoutedEventArgs e)
    {
        // Ends the process at once with code 0, without going through the Closing prompt.
        Environment.Exit(0);
    }

    private void onAbout(object? sender, RoutedEventArgs e)
    {
        var box = MessageBoxManager.GetMessageBoxStandard
            ("About",
             ApplicationInfo.GetCustomizeInfo().AppAboutTips,
             MsBox.Avalonia.Enums.ButtonEnum.Ok,
             MsBox.Avalonia.Enums.Icon.Setting,
             WindowStartupLocation.CenterScreen);
        // Not awaited, so the handler returns while the About dialog is still open.
        box.ShowWindowDialogAsync(this);
    }

    private void onLog(object? sender, RoutedEventArgs e)
    {
        var view = new LogView
        {
            DataContext = App.ServiceProvider.GetService<LogWindowViewModel>()
        };
        App.ServiceProvider.GetService<LogWindowViewModel>().Refresh();
        view.ShowDialog(this);
    }

    private void OnENHelp(object? sender, RoutedEventArgs e)
    {
        // An empty path means the PDF was not found, and the click then does nothing.
        string pdfHelp = ProgramHelper.FindResourcesPath("IXRENO Toolbox Help(EN).pdf");
        if (pdfHelp != "")
        {
            // UseShellExecute opens the PDF in the system's default viewer for that file type.
            var process = new Process
            {
                StartInfo = new ProcessStartInfo(pdfHelp)
                {
                    UseShellExecute = true
                }
            };
            process.Start();
        }
    }

    private void OnCNHelp(object? sender, RoutedEventArgs e)
    {
        string pdfHelp = ProgramHelper.FindResourcesPath("IXRENO Toolbox Help(CN).pdf");
        if (pdfHelp != "")
        {
            var process = new Process
            {
                StartInfo = new ProcessStartInfo(pdfHelp)
                {
                    UseShellExecute = true
                }
            };
            process.Start();
        }
    }

    private async void OnNewsClick(object? sender, RoutedEventArgs e)
    {
        var vm = DataContext as MainWindowViewModel;
        // A null or mistyped DataContext also falls through to the "No special news" box.
        if (vm?.HasNews == true)
        {
            var popup = new UpdatePopupWindow(
                vm.CurrentVersion,
                vm.LatestVersion,
                vm.UpdateContent,
                vm.HolidayImagePath,
                vm.HolidayGreeting,
                vm.NewsTitle);

            await popup.ShowDialog(this);
        }
        else
        {
            await MessageBoxManager.GetMessageBoxStandard(
                "Info",
                "No special news",
                MsBox.Avalonia.Enums.ButtonEnum.Ok,
                MsBox.Avalonia.Enums.Icon.Info,
                WindowStartupLocation.CenterScreen).ShowAsync();
        }
    }
}
