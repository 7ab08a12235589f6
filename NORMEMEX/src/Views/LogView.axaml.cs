/*
 * Code-behind for a log window with two actions: clearing the log and saving it to a .log file.
 * Delete empties the LogService collection and resets the view model taken from
 * App.ServiceProvider. Export asks the user where to save, writes the text from
 * LogService.Export() to that file, and then shows a success or error dialog owned by this window.
 */
using Avalonia.Controls;
using Avalonia.Interactivity;
using Avalonia.Platform.Storage;
using Microsoft.Extensions.DependencyInjection;
using NORMEMEX.ViewModels;
using System;
using System.Collections.Generic;
using System.IO;
using NORMEMEX.Common.Traces;
using MsBox.Avalonia;
using MsBox.Avalonia.Enums;
using MsBox.Avalonia.Dto;

namespace NORMEMEX.Views
{
    public partial class LogView : Window
    {
        public LogView()
        {
            InitializeComponent();
        }
        private void onDelete(object sender, RoutedEventArgs e)
        {
            LogService.LogItems.Clear();
            // Clears the view model's list as well as LogService's, then sets the selection index
            // to -1 and replaces the selected item with a new empty one.
            App.ServiceProvider.GetService<LogWindowViewModel>().LogItems.Clear();
            App.ServiceProvider.GetService<LogWindowViewModel>().SelectedIdx = -1;
            App.ServiceProvider.GetService<LogWindowViewModel>().LogSelectedItem = new();
        }
        private async void onExportAsync(object sender, RoutedEventArgs e)
        {
            var WriteConfigAllFileFilter = new FilePickerFileType("All logs")
            {
                Patterns = new[] { "*.log" }
            };
            var topLevel = TopLevel.GetTopLevel(this);
            var file = await topLevel.StorageProvider.SaveFilePickerAsync(new FilePickerSaveOptions
            {
                Title = "Export Log File",
                FileTypeChoices = new List<FilePickerFileType> { WriteConfigAllFileFilter },
            });
            // The picker returns null when the user cancels, and in that case nothing is written.
            if (file != null)
            {
                await using (var stream = await file.OpenWriteAsync())
                {
                    using (StreamWriter writer = new(stream))
                    {
                        string content = LogService.Export();
                        // If the write throws, the error dialog is shown instead of the success
                        // dialog.
                        try
                        {
                            await writer.WriteAsync(content);
                            var box = MessageBoxManager.GetMessageBoxStandard("Success", $@"Export log successfully!", ButtonEnum.Ok, MsBox.Avalonia.Enums.Icon.Success, WindowStartupLocation.CenterScreen);
                            // The dialog is awaited and opens modal to this log window.
                            await box.ShowWindowDialogAsync(this);
                        }
                        catch (Exception ex)
                        {
                            var box = MessageBoxManager.GetMessageBoxStandard("Error", $@"Export log file failure!", ButtonEnum.Ok, MsBox.Avalonia.Enums.Icon.Error, WindowStartupLocation.CenterScreen);
                            await box.ShowWindowDialogAsync(this);
                        }
                    }
                }
            }
        }
    }
}
