/*
 * Shows a live log of DALI bus frames reported by the DALI device, decodes each frame into a grid
 * row, and lets the user pause, clear, import and save that log. Incoming byte arrays go from the
 * shared subscriber to _DataCallback, which parses them into a frame package and passes it to
 * _AttachFramePackageToDataGrid. That method pairs a reply with the request just before it,
 * decides whether the frame gets a row, and on the UI thread appends it to the static frame list
 * and the row collection. The frame list feeds both the reference lookup and the .edm export,
 * while the text export uses only the displayed rows. Importing pauses, clears, and replays saved
 * frames through the same path.
 */
using Avalonia.Controls;
using Avalonia.Controls.Models.TreeDataGrid;
using NORMEMEX.Common.Devices;
using Avalonia.Platform.Storage;
using NORMEMEX.Common.Config;
using NORMEMEX.Common.Core;
using NORMEMEX.Common.Devices.DALI;
using NORMEMEX.Helpers;
using NORMEMEX.ViewModels.IDALI.DataModels;
using NORMEMEX.Views.IDALI;
using NORMEMEX.Common.Helpers;
using Microsoft.Extensions.DependencyInjection;
using MsBox.Avalonia.Enums;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using System.Text;
using System.Threading.Tasks;
using Avalonia.Threading;

namespace NORMEMEX.ViewModels.IDALI
{
    public class DALIMonitorWindowViewModel : ViewModelBase
    {
        /// <summary>
        /// Every frame accepted while not paused is kept here, including those that get no row,
        /// because the reference lookup and the .edm export both need them; being static, it is
        /// shared by all instances of this view model.
        /// </summary>
        private static List<DaliFrame.FramePackage> gFramePackages = new List<DaliFrame.FramePackage>();
        /// <summary>
        /// Counts displayed rows only, so the Index column numbers visible rows 1, 2, 3… even when
        /// hidden frames are recorded in between.
        /// </summary>
        private static int FrameDataIndex =  0;

        private static Subscriber<byte[]>? _DataSubscriber = new Subscriber<byte[]>();
        /// <summary>
        /// Runs for each data event raised through _DataSubscriber; Paused is read when the frame
        /// arrives, so frames that come in while paused are dropped, not queued.
        /// </summary>
        private void _DataCallback(byte[] data)
        {
            DaliFrame.FramePackage frame = DaliFrame.GetResponseCommandFrame(data);
            
            _AttachFramePackageToDataGrid(frame, Paused);
        }

        /// <summary>
        /// Rows shown by the grid; Source wraps this collection, so adding or clearing rows here
        /// updates the view.
        /// </summary>
        public ObservableCollection<DaliMonitorItem> DaliDataItemSource { get; set; }
        
        public ReactiveCommand<Unit, Unit> ImportFromFileCommand { get; set; }
        public ReactiveCommand<Unit, Unit> SaveToLogCommand { get; set; }
        public ReactiveCommand<Unit, Unit> ResumeRecordCommand { get; set; }
        public ReactiveCommand<Unit, Unit> PauseRecordCommand { get; set; }
        public ReactiveCommand<Unit, Unit> ClearBufferCommand { get; set; }
        public ReactiveCommand<Unit, Unit> DALIInterfaceCommand { get; set; }
        public ReactiveCommand<Unit, Unit> SettingCommand { get; set; }
        public ReactiveCommand<Unit, Unit> HelpCommand { get; set; }

        [Reactive]
        public bool Paused { get; set; } = false;

        [Reactive]
        public string RowBackgroundColor { get; set; } = "#FFFFFFFF";
        
        [Reactive]
        public string PlayBackgroundColor { get; set; } = "Transparent";
        
        [Reactive]
        public string PauseBackgroundColor { get; set; } = "#330A59F7";

        public FlatTreeDataGridSource<DaliMonitorItem> Source { get; }

        /// <summary>
        /// Set by the view and invoked after each appended row.
        /// </summary>
        public Action? ScrollToBottomAction { get; set; }

        /// <summary>
        /// Used as the parent for the file pickers and message dialogs, and to find the storage
        /// provider through TopLevel.GetTopLevel.
        /// </summary>
        public Window? OwnerWindow { get; set; }

        /// <summary>
        /// The columns follow the text export's header. Every frame the DALI master reports is
        /// fed to the grid through the shared data subscriber.
        /// </summary>
        public DALIMonitorWindowViewModel()
        {
            DaliDataItemSource = new ObservableCollection<DaliMonitorItem>();
            Source = new FlatTreeDataGridSource<DaliMonitorItem>(DaliDataItemSource)
            {
                Columns =
                {
                    new TextColumn<DaliMonitorItem, string>("Index", x => x.DataIndex),
                    new TextColumn<DaliMonitorItem, string>("Type", x => x.CommandType),
                    new TextColumn<DaliMonitorItem, string>("Hex Data", x => x.HexData),
                    new TextColumn<DaliMonitorItem, string>("Address", x => x.Address),
                    new TextColumn<DaliMonitorItem, string>("Command", x => x.CommandName),
                    new TextColumn<DaliMonitorItem, string>("Time", x => x.TimeString),
                    new TextColumn<DaliMonitorItem, string>("Date", x => x.DateString),
                }
            };
            ImportFromFileCommand = ReactiveCommand.CreateFromTask(_ClickedImportFromFile);
            SaveToLogCommand = ReactiveCommand.CreateFromTask(_ClickedSaveToLog);
            ResumeRecordCommand = ReactiveCommand.CreateFromTask(_ClickedResumeMonitor);
            PauseRecordCommand = ReactiveCommand.CreateFromTask(_ClickedPauseMonitor);
            ClearBufferCommand = ReactiveCommand.CreateFromTask(_ClickedClearBuffer);
            DALIInterfaceCommand = ReactiveCommand.CreateFromTask(_ClickedDALIInterface);

            // Routes the device's data events to this instance's _DataCallback through the static
            // subscriber.
            _DataSubscriber!.SetAction(_DataCallback);
            DALIDevice.Instance.SubscribeDataEvent(_DataSubscriber);
        }
        
        /// <summary>
        /// Sets Paused and switches the highlight from the play button to the pause button, also
        /// changing the row background.
        /// </summary>
        private void _PauseMonitor()
        {
            Paused = true;
            PauseBackgroundColor = "#330A59F7";
            PlayBackgroundColor = "Transparent";
            RowBackgroundColor = "#20E84026";
        }

        /// <summary>
        /// Mirror of _PauseMonitor: clears Paused and moves the highlight back to the play button.
        /// </summary>
        private void _ResumeMonitor()
        {
            Paused = false;
            PlayBackgroundColor = "#330A59F7";
            PauseBackgroundColor = "Transparent";
            RowBackgroundColor = "#20808080";
        }

        private void _AttachFramePackageToDataGrid(DaliFrame.FramePackage frame, bool paused = false)
        {
            // The reference frame is the last request still recorded, and it is used only when it
            // is the newest entry or is followed by exactly one entry that is neither a request
            // nor a no-answer response; a framing error also qualifies. Two or more entries after
            // the request leave the reference null, so a reply is matched only to the request
            // directly before it. So only the last two entries matter, and as the list changes
            // only on the UI thread, the lookup reads a copy of them taken there.
            var recorded = Dispatcher.UIThread.Invoke(() => gFramePackages.TakeLast(2).ToList());
            // RESPONSE_BITS_16 frames are the ones labelled as requests below, so this picks the
            // newer request among the two copied entries, if any.
            DaliFrame.FramePackage? exResp = recorded.LastOrDefault(x => x.PayloadType == DaliFrame.FramePayloadType.RESPONSE_BITS_16);

            List<byte>? referenceFrame = null;
            var _paused = paused;
            var displayItem = true;
            if (exResp != null)
            {
                var exRespIdx = recorded.IndexOf(exResp);
                if (exRespIdx == recorded.Count - 1)
                {
                    referenceFrame = exResp.DataBytes;
                }
                else if (recorded.Count - exRespIdx - 1 == 1)
                {
                    // && binds tighter than ||, so this reads as (neither a 16-bit request nor a
                    // no-answer) or a framing error.
                    if (recorded.Last().PayloadType != DaliFrame.FramePayloadType.RESPONSE_BITS_16 &&
                             recorded.Last().PayloadType != DaliFrame.FramePayloadType.RESPONSE_BITS_NO_ANSWER ||
                             recorded.Last().PayloadType == DaliFrame.FramePayloadType.RESPONSE_BITS_FRAME_ERROR)
                    {
                        referenceFrame = exResp.DataBytes;
                    }
                    else
                    {
                        referenceFrame = null;
                    }
                }
            }

            // The row is decoded from the frame bytes with the reference request's bytes
            // alongside; a frame with null bytes is decoded from an empty array, and a missing
            // reference is passed as null.
            DaliMonitorItem package = DaliUtils.GetDaliDaliMonitorItem(frame.DataBytes?.ToArray() ?? Array.Empty<byte>(), referenceFrame?.ToArray());

            if (frame.PayloadType == DaliFrame.FramePayloadType.RESPONSE_BITS_16 ||
                frame.PayloadType == DaliFrame.FramePayloadType.RESPONSE_BITS_24_ED ||
                frame.PayloadType == DaliFrame.FramePayloadType.RESPONSE_BITS_24_DA24 ||
                frame.PayloadType == DaliFrame.FramePayloadType.RESPONSE_BITS_32)
            {
                package.Description = "REQUEST COMMAND";
                // Of the four request payload types, only the 24-bit ED one overrides the type
                // that GetDaliDaliMonitorItem set.
                if (frame.PayloadType == DaliFrame.FramePayloadType.RESPONSE_BITS_24_ED)
                {
                    package.CommandType = DaliCommand.DALI_COMMAND_TYPE_EXTENDED_DALI;
                }
            }
            else if (frame.PayloadType == DaliFrame.FramePayloadType.RESPONSE_BITS_ANSWER)
            {
                package.Description = "RESPONSE WITH ANSWER";
                package.CommandType = "ANSWER";
                // The answer byte replaces the decoded hex and command text; for a value of 254,
                // HexData becomes "FE" and CommandName "= 254 (0xFE)".
                int value = DaliFrame.ParseResponseWithAnswerFrameToGetValue(frame);
                package.HexData = value.ToString("X2");
                package.CommandName = $"= {value} (0x{value:X2})";
            }
            else if (frame.PayloadType == DaliFrame.FramePayloadType.RESPONSE_BITS_NO_ANSWER)
            {
                package.Description = "RESPONSE WITH NO ANSWER";
                // No-answer frames are still recorded in gFramePackages, so they still affect the
                // next reference lookup, but they get no row and no index.
                displayItem = false;
            }
            else if (frame.PayloadType == DaliFrame.FramePayloadType.RESPONSE_BITS_FRAME_ERROR)
            {
                package.Description = "RESPONSE WITH FRAMING ERROR";
                package.CommandType = "Frame Error";
            }
            else
            {
                // Any other payload type is recorded in the same way without a row.
                displayItem = false;
            }

            package.TimeString = frame.Timestamp.ToString("HH:mm:ss.fff");
            package.DateString = frame.Timestamp.ToString("yyyy.MM.dd");

            // The list and the row collection are changed only on the UI thread; when paused, the
            // frame is neither recorded nor shown.
            Dispatcher.UIThread.Invoke(() =>
            {
                if (_paused == false)
                {
                    gFramePackages.Add(frame);
                    if (displayItem == true)
                    {
                        // The counter advances only for displayed frames, and DataIndex is set
                        // only here, right before the row is added.
                        FrameDataIndex++;
                        package.DataIndex = FrameDataIndex.ToString();
                        DaliDataItemSource.Add(package);
                        ScrollToBottomAction?.Invoke();   
                    }
                }
            });
        }

        /// <summary>
        /// Resets the counter so the next row is numbered 1, and empties the recorded frames as
        /// well as the rows, so later replies find no stale request and a later .edm save holds
        /// only new frames.
        /// </summary>
        private void _ResetObsoleteData()
        {
            FrameDataIndex = 0;
            gFramePackages.Clear();
            DaliDataItemSource.Clear();
        }
        
        private async Task _ClickedImportFromFile()
        {
            // Cancelling the picker returns an empty list, and the method then does nothing.
            var topLevel = TopLevel.GetTopLevel(OwnerWindow);

            FilePickerFileType ReadConfigAllFileFilter = new FilePickerFileType("DALI Monitor file") { Patterns = new[] { "*.edm" } };

            var files = await topLevel.StorageProvider.OpenFilePickerAsync(new FilePickerOpenOptions()
            {
                Title = "Open DALI Monitor file",
                FileTypeFilter = new FilePickerFileType[] { ReadConfigAllFileFilter },
                AllowMultiple = false
            });

            if (files.Count >= 1)
            {
                using var stream = await files[0].OpenReadAsync();
                // The whole file is read, then decrypted; a null result, or a null from
                // deserialising it, shows an error dialog and returns before anything is cleared,
                // so a bad file leaves the current log intact.
                byte[] readBytes = DataHelper.ReadFromStream(stream);
                
                var content = EncryptTextHelper.DecryptEncryptedContent(readBytes, 0);
                if (content == null)
                {
                    await UIHelper.ShowDialogAsyncInUI("Error", "Load DALI Monitor file failed!", OwnerWindow,
                                                           MsBox.Avalonia.Enums.Icon.Error);
                    return;
                }

                DaliMonitorConfig? dmFile = DaliMonitorConfigHelper.Deserialize(content);
                if (dmFile == null)
                {
                    await UIHelper.ShowDialogAsyncInUI("Error", "Load DALI Monitor file failed!", OwnerWindow,
                                                           MsBox.Avalonia.Enums.Icon.Error);
                    return;
                }

                // Pausing before replaying keeps live frames from mixing into the imported log,
                // since the callback passes Paused = true while the replay below uses the default
                // false, so the imported frames are still added.
                _PauseMonitor();
                _ResetObsoleteData();

                // Replaying raw frames re-applies request matching and the display rules, and
                // numbers the rows again from 1.
                dmFile.FramePackages.ForEach((DaliFrame.FramePackage frame) =>
                {
                    _AttachFramePackageToDataGrid(frame);
                });
            }
        }

        /// <summary>
        /// The chosen extension selects the format: .txt writes the displayed rows as text, and any
        /// other extension writes all recorded frames encrypted.
        /// </summary>
        private async Task _ClickedSaveToLog()
        {
            var topLevel = TopLevel.GetTopLevel(OwnerWindow);

            FilePickerFileType edmAllFileFilter = new FilePickerFileType("DALI Monitor File") { Patterns = new[] { "*.edm" } };
            FilePickerFileType textAllFileFilter = new FilePickerFileType("DALI Monitor File (Text Format)") { Patterns = new[] { "*.txt" } };

            var file = await topLevel.StorageProvider.SaveFilePickerAsync(new FilePickerSaveOptions
            {
                Title = "Save DALI Monitor File",
                FileTypeChoices = new FilePickerFileType[] { edmAllFileFilter, textAllFileFilter }
            });

            if (file != null)
            {
                // Compared in upper case, so ".TXT" and ".txt" both select the text format.
                if (Path.GetExtension(file.Name).ToUpper() == ".txt".ToUpper())
                {
                    StringBuilder sb = new StringBuilder();
                    string header = "Index;Type;Hex Data;Address;Command;Time;Date\n";
                    sb.Append(header);
                    // Only displayed rows are written, so no-answer and other hidden frames are
                    // absent from the text export, and it cannot be imported back.
                    foreach (var item in DaliDataItemSource)
                    {
                        var line = $"{item.ToLine()}\n";
                        sb.Append(line);
                    }
                    
                    try
                    {
                        File.WriteAllText(file.Path.LocalPath, sb.ToString());
                        await UIHelper.ShowDialogAsyncInUI("Success", "Save DALI monitor file successfully!", OwnerWindow, MsBox.Avalonia.Enums.Icon.Success);      
                    }
                    catch (Exception)
                    {
                        await UIHelper.ShowDialogAsyncInUI("Error", "Save DALI monitor file failure!", OwnerWindow, MsBox.Avalonia.Enums.Icon.Error);
                    }
                }
                else
                {
                    // Serialises gFramePackages, hidden frames included, so an import can rebuild
                    // the same rows; serialising happens outside the try, so only write failures
                    // show the error dialog.
                    var pkgsJson = DaliMonitorConfigHelper.Serialize(gFramePackages);
                    try
                    {
                        EncryptTextHelper.SavePlainTextToEncryptedFile(file.Path.LocalPath, pkgsJson);
                        await UIHelper.ShowDialogAsyncInUI("Success", "Save DALI monitor file successfully!", OwnerWindow, MsBox.Avalonia.Enums.Icon.Success);      
                    }
                    catch (Exception)
                    {
                        await UIHelper.ShowDialogAsyncInUI("Error", "Save DALI monitor file failure!", OwnerWindow, MsBox.Avalonia.Enums.Icon.Error);
                    }
                }
            }
        }

        /// <summary>
        /// Contains no await, so the command completes synchronously once the state has changed.
        /// </summary>
        private async Task _ClickedResumeMonitor()
        {
            _ResumeMonitor();
        }

        private async Task _ClickedPauseMonitor()
        {
            _PauseMonitor();
        }

        /// <summary>
        /// The buffer is cleared only when the user confirms with Ok; Cancel leaves rows and
        /// recorded frames unchanged.
        /// </summary>
        private async Task _ClickedClearBuffer()
        {
            await UIHelper.ShowDialogAsyncInUI("Warning", "Clear buffer?", OwnerWindow,
                                                          MsBox.Avalonia.Enums.Icon.Warning, ButtonEnum.OkCancel, (res) =>
                                                          {
                                                              if (res == ButtonResult.Ok)
                                                              {
                                                                  _ResetObsoleteData();
                                                              }
                                                          });
        }

        /// <summary>
        /// Opens the DALI interface window modally over OwnerWindow, using a view model resolved
        /// from the application's service provider as its DataContext.
        /// </summary>
        private async Task _ClickedDALIInterface()
        {
            var wnd = new DALIInterfaceWindow()
            {
                DataContext = App.ServiceProvider.GetService<DALIInterfaceViewModel>()
            };
            // While the dialog is open, _InterfaceWindow on the resolved view model points to it;
            // after ShowDialog returns, it is set back to that view model's _MainWindow.
            App.ServiceProvider.GetService<DALIInterfaceViewModel>()._InterfaceWindow = wnd;

            await wnd.ShowDialog(OwnerWindow);
            App.ServiceProvider.GetService<DALIInterfaceViewModel>()._InterfaceWindow = App.ServiceProvider.GetService<DALIInterfaceViewModel>()._MainWindow;
        }
    }
}
