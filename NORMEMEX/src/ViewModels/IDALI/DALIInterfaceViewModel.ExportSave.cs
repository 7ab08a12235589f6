/*
 * Exports the DALI commands the user ticked in the export dialog as an encrypted .edc config file.
 * The selected function enums are turned into commands, numbered in order, and packed with the
 * device GTIN, a new id and timestamps into a DALICommandConfig. That config is serialized to JSON
 * and the user picks a save path. The JSON is written to that path encrypted, and a success or
 * error dialog is shown. Failures before the file write are only logged.
 */
using Avalonia.Controls;
using Avalonia.Platform.Storage;
using Avalonia.Threading;
using NORMEMEX.Common.Config;
using NORMEMEX.Common.Devices.DALI;
using NORMEMEX.Helpers;
using NORMEMEX.ViewModels.Controls.Models;
using NORMEMEX.ViewModels.IDALI;
using LiveChartsCore;
using LiveChartsCore.Defaults;
using LiveChartsCore.Kernel.Events;
using LiveChartsCore.Measure;
using LiveChartsCore.SkiaSharpView;
using LiveChartsCore.SkiaSharpView.Drawing.Geometries;
using MsBox.Avalonia.Enums;
using OxyPlot;
using OxyPlot.Axes;
using OxyPlot.Avalonia;
using OxyPlot.Series;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using SkiaSharp;
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reactive;
using System.Text.Json;
using System.Threading.Tasks;
using Convert = System.Convert;

namespace NORMEMEX.ViewModels.IDALI
{
    public partial class DALIInterfaceViewModel : ViewModelBase, IInterfaceView
    {
        public async Task OnExportConfigCommandClicked(DALIExportConfigWindowViewModel vm, Window wnd)
        {
            try
            {
                var config = new DALICommandConfig();
                // VersionName records local time as text, while Timestamp below holds the UTC
                // instant.
                config.VersionName = DateTime.Now.ToString();

                config.GTIN = Convert.ToUInt64(DALIBasicInfoSubpageViewModel.GTIN);
                config.Id = Guid.NewGuid();
                config.Timestamp = DateTime.UtcNow;
                // Only checked items pass, in list order, and each item's Value is cast to a
                // DALIFunctionIndexEnums value.
                var commands = _OnExportCommands(vm.DALIExportConfigItems.Where(x => x.IsChecked).Select(x => (DALIFunctionIndexEnums)x.Value).ToList());
                // Indexes are assigned by position in the returned list, so three commands get 0,
                // 1 and 2 whatever the enum values are.
                for (var i = 0; i < commands.Count; i++)
                {
                    commands[i].Index = i;
                }

                config.Commands = commands;

                var json = DALICommandConfigHelper.Serialize(config);

                var jsonFile = new FilePickerFileType("DALI Config File")
                {
                    Patterns = ["*.edc"]
                };
                var topLevel = TopLevel.GetTopLevel(wnd);
                var file = await topLevel.StorageProvider
                    .SaveFilePickerAsync(new FilePickerSaveOptions
                    {
                        Title = "Export DALI Config File",
                        FileTypeChoices = [jsonFile]
                    });
                // A null file means the picker was cancelled, so nothing is written and no dialog
                // appears.
                if (file is not null)
                {
                    try
                    {
                        // The JSON is stored encrypted at the chosen local path rather than as
                        // plain text.
                        EncryptTextHelper.SavePlainTextToEncryptedFile(file.Path.LocalPath, json);

                        await UIHelper.ShowDialogAsyncInUI("Success",
                                                           "Export config successfully!",
                                                           wnd,
                                                           MsBox.Avalonia.Enums.Icon.Success);
                    }
                    catch (Exception ex)
                    {
                        // Write failures surface to the user here and never reach the outer log.
                        await UIHelper.ShowDialogAsyncInUI("Error",
                                                           "Export config file failure!",
                                                           wnd,
                                                           MsBox.Avalonia.Enums.Icon.Error);
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors from config building or the picker end here, with the message and stack
                // trace logged but no dialog shown.
                NORMEMEX.Common.Utils.LogHelper.PrintError(ex.Message + ex.StackTrace);
            }
        }
    }
}
