/*
 * Edits, stores and runs an ordered list of DALI command items against the shared DALIDevice
 * instance. The constructor builds every command and gates most of them with observables over
 * IsRunning, the selected item and the list's item count, so editing stays disabled while a run is
 * active. Open and Save move the list and one device-type byte through DaliSequenceSerializer and
 * ".cot" files. A run walks the list, sends each item's two-byte frame, stores any answer byte,
 * flags failures and waits the item's delay, stopping when StopCommand cancels _ExecutionCts.
 * SetWindow must be called first, because every command that opens a dialog or file picker returns
 * without effect while no owner window is set.
 */
using Avalonia.Controls;
using Avalonia.Platform.Storage;
using NORMEMEX.Common.Devices;
using NORMEMEX.Common.Devices.DALI;
using NORMEMEX.Helpers;
using NORMEMEX.Views.IDALI;
using MsBox.Avalonia.Enums;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace NORMEMEX.ViewModels.IDALI
{
    public class DALISequencesSubpageViewModel : ViewModelBase
    {
        /// <summary>
        /// Owner for every message box, dialog and file picker this view model opens; while it is
        /// null, New, Open, Save, Add and Change do nothing, and even the "please click Stop"
        /// warning is skipped.
        /// </summary>
        private Avalonia.Controls.Window? _OwnerWnd;
        /// <summary>
        /// Created anew at the start of each run in ExecuteSequenceAsync and cancelled only by
        /// StopCommand; it stays null until the first run, which is why StopCommand uses a
        /// null-conditional call.
        /// </summary>
        private CancellationTokenSource? _ExecutionCts;

        /// <summary>
        /// List of DALI sequence items.
        /// </summary>
        [ReactiveAttribute]
        public ObservableCollection<DaliSequenceItem> SequenceItems { get; set; } = new ObservableCollection<DaliSequenceItem>();

        /// <summary>
        /// Currently selected sequence item in the list.
        /// </summary>
        [ReactiveAttribute]
        public DaliSequenceItem SelectedItem { get; set; } = null!;

        /// <summary>
        /// Indicator if the sequence is currently being executed.
        /// </summary>
        [ReactiveAttribute]
        public bool IsRunning { get; set; } = false;

        /// <summary>
        /// True to repeat execution of the sequence.
        /// </summary>
        [ReactiveAttribute]
        public bool IsRepeat { get; set; } = false;

        /// <summary>
        /// Path of the currently open file.
        /// </summary>
        [ReactiveAttribute]
        public string CurrentFilePath { get; set; } = string.Empty;

        /// <summary>
        /// True if there are unsaved changes.
        /// </summary>
        [ReactiveAttribute]
        public bool HasUnsavedChanges { get; set; } = false;

        /// <summary>
        /// Selected Device Type for new commands.
        /// </summary>
        [ReactiveAttribute]
        public DaliDevTypeItem SelectedDevType { get; set; } = new DaliDevTypeItem { Type = DaliDevType.DevTypeEnumeration.LED_LAMP, Name = "LED Lamp", Index = 6 };

        // Commands
        public ReactiveCommand<Unit, Unit> NewCommand { get; set; }
        public ReactiveCommand<Unit, Unit> OpenCommand { get; set; }
        public ReactiveCommand<Unit, Unit> SaveCommand { get; set; }
        public ReactiveCommand<Unit, Unit> AddCommand { get; set; }
        public ReactiveCommand<Unit, Unit> ChangeCommand { get; set; }
        public ReactiveCommand<Unit, Unit> UpCommand { get; set; }
        public ReactiveCommand<Unit, Unit> DownCommand { get; set; }
        public ReactiveCommand<Unit, Unit> RemoveCommand { get; set; }
        public ReactiveCommand<Unit, Unit> StartCommand { get; set; }
        public ReactiveCommand<Unit, Unit> StopCommand { get; set; }
        public ReactiveCommand<Unit, Unit> SingleStepCommand { get; set; }

        /// <summary>
        /// Supplies the owner window; call this before any command is invoked, or the commands that
        /// open dialogs return immediately.
        /// </summary>
        public void SetWindow(Avalonia.Controls.Window window)
        {
            _OwnerWnd = window;
        }

        public DALISequencesSubpageViewModel()
        {
            SequenceItems = new ObservableCollection<DaliSequenceItem>();
            IsRunning = false;
            IsRepeat = false;
            CurrentFilePath = string.Empty;
            HasUnsavedChanges = false;
            SelectedDevType = new DaliDevTypeItem { Type = DaliDevType.DevTypeEnumeration.LED_LAMP, Name = "LED Lamp", Index = 6 };

            // Enables StartCommand only when no run is active and the list holds at least one
            // item; ObservableCollection raises PropertyChanged for Count, so adding or removing
            // items updates this gate.
            var canModifyOrRun = System.Reactive.Linq.Observable
                .CombineLatest(this.WhenAnyValue(x => x.IsRunning), this.WhenAnyValue(x => x.SequenceItems.Count),
                    (isRunning, count) => !isRunning && count > 0);

            // Gates StopCommand, so Stop can be clicked only during a run.
            var isRunningObs = this.WhenAnyValue(x => x.IsRunning);
            // Gates AddCommand: adding needs no selection, only an idle state.
            var notRunningObs = this.WhenAnyValue(x => x.IsRunning).Select(x => !x);
            // Gates Change, Up, Down, Remove and SingleStep, which all need a selected item and an
            // idle state.
            var itemCanModify = System.Reactive.Linq.Observable
                .CombineLatest(this.WhenAnyValue(x => x.IsRunning), this.WhenAnyValue(x => x.SelectedItem),
                    (isRunning, item) => !isRunning && item != null);

            // New, Open and Save have no canExecute gate, so they stay clickable during a run; the
            // IsRunning check in the body shows a warning instead of acting.
            NewCommand = ReactiveCommand.CreateFromTask(async () =>
            {
                if (IsRunning)
                {
                    if (_OwnerWnd == null) return;
                    await UIHelper.ShowDialogAsyncInUI(
                        "Warning",
                        "Command is running, please click Stop first.",
                        _OwnerWnd, MsBox.Avalonia.Enums.Icon.Warning, MsBox.Avalonia.Enums.ButtonEnum.Ok);
                    return;
                }

                if (_OwnerWnd == null) return;
                await UIHelper.ShowDialogAsyncInUI(
                    "Confirm",
                    "Clear all sequence items?",
                    _OwnerWnd, MsBox.Avalonia.Enums.Icon.Warning, MsBox.Avalonia.Enums.ButtonEnum.OkCancel,
                    (res) =>
                    {
                        // Only Ok clears the list; Cancel leaves the items, the file path and the
                        // unsaved flag untouched.
                        if (res == MsBox.Avalonia.Enums.ButtonResult.Ok)
                        {
                            SequenceItems.Clear();
                            CurrentFilePath = string.Empty;
                            HasUnsavedChanges = false;
                        }
                    });
            });

            // Lets the user pick one ".cot" file and replaces the list with its contents, along
            // with the stored device type.
            OpenCommand = ReactiveCommand.CreateFromTask(async () =>
            {
                if (IsRunning)
                {
                    if (_OwnerWnd == null) return;
                    await UIHelper.ShowDialogAsyncInUI(
                        "Warning",
                        "Command is running, please click Stop first.",
                        _OwnerWnd, MsBox.Avalonia.Enums.Icon.Warning, MsBox.Avalonia.Enums.ButtonEnum.Ok);
                    return;
                }

                if (_OwnerWnd == null) return;

                var topLevel = TopLevel.GetTopLevel(_OwnerWnd);
                if (topLevel == null) return;

                var storageProvider = topLevel.StorageProvider;
                var options = new FilePickerOpenOptions
                {
                    Title = "Open Sequence File",
                    FileTypeFilter = new[] { new FilePickerFileType("COT Files") { Patterns = new[] { "*.cot" } } },
                    AllowMultiple = false
                };
                var files = await storageProvider.OpenFilePickerAsync(options);
                // A cancelled picker returns an empty list, so nothing changes.
                if (files.Count > 0)
                {
                    var file = files[0];
                    try
                    {
                        // The file is parsed before the list is cleared, so a load that throws
                        // leaves the current items in place.
                        var (items, devType) = DaliSequenceSerializer.LoadFromCotFile(file.Path.LocalPath);
                        // The existing collection is cleared and refilled rather than replaced, so
                        // the view and the Count-based gate keep observing the same instance.
                        SequenceItems.Clear();
                        foreach (var item in items)
                        {
                            SequenceItems.Add(item);
                        }

                        CurrentFilePath = file.Path.LocalPath;
                        HasUnsavedChanges = false;

                        // Any device-type byte other than 1 or 8 maps to LED Lamp.
                        SelectedDevType = MapDevTypeByteToItem(devType);
                    }
                    catch (Exception ex)
                    {
                        // Load errors are written only to the debug output; no dialog is shown and
                        // the previous list stays as it was.
                        System.Diagnostics.Debug.WriteLine($"Failed to load file: {ex.Message}");
                    }
                }
            });

            // Save runs through four steps in order: a save dialog, a bookmarks window, a file
            // picker, and then the serializer. Declining the first dialog or the picker ends the
            // save without writing.
            SaveCommand = ReactiveCommand.CreateFromTask(async () =>
            {
                if (IsRunning)
                {
                    if (_OwnerWnd == null) return;
                    await UIHelper.ShowDialogAsyncInUI(
                        "Warning",
                        "Command is running, please click Stop first.",
                        _OwnerWnd, MsBox.Avalonia.Enums.Icon.Warning, MsBox.Avalonia.Enums.ButtonEnum.Ok);
                    return;
                }

                if (_OwnerWnd == null) return;

                var topLevel = TopLevel.GetTopLevel(_OwnerWnd);
                if (topLevel == null) return;

                var storageProvider = topLevel.StorageProvider;

                string suggestName = "sequence.cot";

                // Builds the default identifier that the save dialog shows. It joins the
                // device-type byte, the address byte for short address 1, and the value 64, each
                // as two hex digits, then appends "1". For a type byte of 0x06 the result is "06"
                // + "03" + "40" + "1" = "0603401".
                string dtHex = ((byte)SelectedDevType.Type).ToString("X2");
                string addrHex = GetDaliAddressByte(1).ToString("X2");
                string instHex = ((byte)64).ToString("X2");
                string defaultNextInstFormatId = dtHex + addrHex + instHex + "1";

                var dialog = new DaliSaveSequenceDialog(defaultNextInstFormatId);
                await dialog.ShowDialog(_OwnerWnd);

                if (dialog.IsConfirmed)
                {
                    var bookmarkWnd = new DaliSaveBookmarksWindow();
                    await bookmarkWnd.ShowDialog(_OwnerWnd);
                    // Cancelling the bookmarks window does not stop the save; it falls back to 0.
                    byte bookmark = bookmarkWnd.IsConfirmed ? bookmarkWnd.SelectedValue : (byte)0;

                    var options = new FilePickerSaveOptions
                    {
                        Title = "Save Sequence File",
                        FileTypeChoices = new[] { new FilePickerFileType("COT Files") { Patterns = new[] { "*.cot" } } },
                        SuggestedFileName = suggestName
                    };

                    // Returns null when the user cancels the picker, in which case nothing is
                    // written.
                    var file = await storageProvider.SaveFilePickerAsync(options);
                    if (file != null)
                    {
                        try
                        {
                            // The serializer gets a snapshot of the items and the selected device
                            // type as a single byte; the path and the unsaved flag are updated
                            // only if this call returns without throwing.
                            DaliSequenceSerializer.SaveToCotFile(file.Path.LocalPath, SequenceItems.ToList(), (byte)SelectedDevType.Type);
                            CurrentFilePath = file.Path.LocalPath;
                            HasUnsavedChanges = false;
                        }
                        catch (Exception ex)
                        {
                            // Unlike Open, a failed save is also reported to the user in an error
                            // dialog.
                            System.Diagnostics.Debug.WriteLine($"Failed to save file: {ex.Message}");
                            await UIHelper.ShowDialogAsyncInUI(
                                "Error",
                                $"Failed to save file: {ex.Message}",
                                _OwnerWnd, MsBox.Avalonia.Enums.Icon.Error, MsBox.Avalonia.Enums.ButtonEnum.Ok);
                        }
                    }
                }
            });

            AddCommand = ReactiveCommand.CreateFromTask(async () =>
            {
                if (IsRunning)
                {
                    if (_OwnerWnd == null) return;
                    await UIHelper.ShowDialogAsyncInUI(
                        "Warning",
                        "Command is running, please click Stop first.",
                        _OwnerWnd, MsBox.Avalonia.Enums.Icon.Warning, MsBox.Avalonia.Enums.ButtonEnum.Ok);
                    return;
                }

                // Opens the item dialog in add mode; any new item is appended through the dialog's
                // ItemAdded event.
                await ShowAddCommandDialog();
            }, notRunningObs);

            ChangeCommand = ReactiveCommand.CreateFromTask(async () =>
            {
                if (IsRunning)
                {
                    if (_OwnerWnd == null) return;
                    await UIHelper.ShowDialogAsyncInUI(
                        "Warning",
                        "Command is running, please click Stop first.",
                        _OwnerWnd, MsBox.Avalonia.Enums.Icon.Warning, MsBox.Avalonia.Enums.ButtonEnum.Ok);
                    return;
                }

                // Opens the same dialog in edit mode for the selected item; the replacement
                // arrives through ItemUpdated.
                if (SelectedItem != null)
                {
                    await ShowAddCommandDialog(SelectedItem);
                }
            }, itemCanModify);

            UpCommand = ReactiveCommand.CreateFromTask(async () =>
            {
                if (IsRunning)
                {
                    if (_OwnerWnd == null) return;
                    await UIHelper.ShowDialogAsyncInUI(
                        "Warning",
                        "Command is running, please click Stop first.",
                        _OwnerWnd, MsBox.Avalonia.Enums.Icon.Warning, MsBox.Avalonia.Enums.ButtonEnum.Ok);
                    return;
                }

                // Moves the selected item one place up; at index 0 nothing happens and the unsaved
                // flag is not set.
                if (SelectedItem == null || SequenceItems.Count == 0) return;
                int index = SequenceItems.IndexOf(SelectedItem);
                if (index > 0)
                {
                    SwapItems(index, index - 1);
                    // Selects the moved item again at its new index, so the selection follows it.
                    // For example, the item at index 2 moves to 1 and SequenceItems[1] is that
                    // same item.
                    SelectedItem = SequenceItems[index - 1];
                    HasUnsavedChanges = true;
                }
            }, itemCanModify);

            DownCommand = ReactiveCommand.CreateFromTask(async () =>
            {
                if (IsRunning)
                {
                    if (_OwnerWnd == null) return;
                    await UIHelper.ShowDialogAsyncInUI(
                        "Warning",
                        "Command is running, please click Stop first.",
                        _OwnerWnd, MsBox.Avalonia.Enums.Icon.Warning, MsBox.Avalonia.Enums.ButtonEnum.Ok);
                    return;
                }

                if (SelectedItem == null || SequenceItems.Count == 0) return;
                int index = SequenceItems.IndexOf(SelectedItem);
                // Moves the selected item one place down; on the last item the condition is false
                // and nothing changes.
                if (index < SequenceItems.Count - 1)
                {
                    SwapItems(index, index + 1);
                    SelectedItem = SequenceItems[index + 1];
                    HasUnsavedChanges = true;
                }
            }, itemCanModify);

            RemoveCommand = ReactiveCommand.CreateFromTask(async () =>
            {
                if (IsRunning)
                {
                    if (_OwnerWnd == null) return;
                    await UIHelper.ShowDialogAsyncInUI(
                        "Warning",
                        "Command is running, please click Stop first.",
                        _OwnerWnd, MsBox.Avalonia.Enums.Icon.Warning, MsBox.Avalonia.Enums.ButtonEnum.Ok);
                    return;
                }

                if (SelectedItem != null)
                {
                    // Removes only the selected item; the list keeps the order of the remaining
                    // items.
                    SequenceItems.Remove(SelectedItem);
                    HasUnsavedChanges = true;
                }
            }, itemCanModify);

            // Runs the whole sequence; the gate keeps Start disabled during a run and while the
            // list is empty.
            StartCommand = ReactiveCommand.CreateFromTask(async () =>
            {
                await ExecuteSequenceAsync();
            }, canModifyOrRun);

            // Only signals cancellation. The run ends at the next per-item check or straight away
            // if it is waiting in Task.Delay; a frame that is already being sent is allowed to
            // finish.
            StopCommand = ReactiveCommand.Create(() =>
            {
                _ExecutionCts?.Cancel();
            }, isRunningObs);

            // Sends just the selected item once, without setting IsRunning, so the editing
            // commands stay enabled during the send.
            SingleStepCommand = ReactiveCommand.CreateFromTask(async () =>
            {
                await ExecuteSingleStepAsync();
            }, itemCanModify);
        }

        /// <summary>
        /// ObservableCollection.Move removes the item and reinserts it at the new index, which for
        /// neighbouring indices equals a swap. Out-of-range or equal indices are ignored rather
        /// than thrown on.
        /// </summary>
        private void SwapItems(int oldIndex, int newIndex)
        {
            if (oldIndex >= 0 && newIndex >= 0 && oldIndex < SequenceItems.Count && newIndex < SequenceItems.Count && oldIndex != newIndex)
            {
                SequenceItems.Move(oldIndex, newIndex);
            }
        }

        /// <summary>
        /// Opens the item dialog in add or edit mode. In edit mode the dialog is prefilled from
        /// existingItem; otherwise it gets the current default device type. Results come back
        /// through the dialog's events, not from ShowDialog's return value.
        /// </summary>
        private async Task ShowAddCommandDialog(DaliSequenceItem? existingItem = null)
        {
            if (_OwnerWnd == null) return;

            var dialog = new DaliSequenceAddDialog();
            if (existingItem != null)
            {
                dialog.SetEditMode(existingItem);
            }
            else if (SelectedDevType != null)
            {
                dialog.SetDefaultDevType(SelectedDevType);
            }

            if (existingItem == null)
            {
                dialog.ItemAdded += (item) =>
                {
                    SequenceItems.Add(item);
                    HasUnsavedChanges = true;
                };
                await dialog.ShowDialog<DaliSequenceItem>(_OwnerWnd);
            }
            else
            {
                dialog.ItemUpdated += (item) =>
                {
                    // The index is looked up when the event fires, so the replacement lands in the
                    // item's current slot. If the item has since left the list, nothing is
                    // replaced, but the unsaved flag is still set.
                    int index = SequenceItems.IndexOf(existingItem!);
                    if (index >= 0)
                    {
                        SequenceItems[index] = item;
                    }
                    HasUnsavedChanges = true;
                };
                await dialog.ShowDialog<DaliSequenceItem>(_OwnerWnd);
            }
        }

        /// <summary>
        /// Runs the sequence in list order, once or repeatedly, until it completes or is cancelled;
        /// IsRunning is true for the whole run.
        /// </summary>
        private async Task ExecuteSequenceAsync()
        {
            if (SequenceItems.Count == 0) return;

            // A fresh token source for each run means a Stop from an earlier run cannot cancel
            // this one.
            _ExecutionCts = new CancellationTokenSource();
            IsRunning = true;

            try
            {
                // The body always runs at least once. IsRepeat is read only after a full pass, so
                // switching it off mid-run ends the run after the current pass.
                do
                {
                    // The editing commands are disabled while IsRunning is true, which keeps the
                    // collection unchanged during this enumeration.
                    foreach (var item in SequenceItems)
                    {
                        // break leaves only the foreach; the while condition then sees the same
                        // cancellation and ends the run.
                        if (_ExecutionCts.Token.IsCancellationRequested)
                        {
                            break;
                        }

                        // Selecting the current item lets the view show which step is executing.
                        SelectedItem = item;
                        item.HasError = false;

                        bool hasError = await ExecuteDaliCommandAsync(item);
                        if (hasError)
                        {
                            item.HasError = true;
                        }

                        // Delay is treated as milliseconds. Cancelling during the wait throws
                        // OperationCanceledException, which the catch below absorbs, ending the
                        // run straight away.
                        if (item.Delay > 0)
                        {
                            await Task.Delay((int)item.Delay, _ExecutionCts.Token);
                        }
                    }
                } while (IsRepeat && !_ExecutionCts.Token.IsCancellationRequested);
            }
            catch (OperationCanceledException)
            {
                // Ignored
            }
            finally
            {
                // Runs on every exit path, so the gated commands are re-enabled after completion,
                // cancellation or an unexpected exception.
                IsRunning = false;
            }
        }

        private async Task ExecuteSingleStepAsync()
        {
            // Unlike a full run, a single step does nothing when the device is not connected, and
            // it leaves the item's error flag untouched.
            if (SelectedItem == null || !DALIDevice.Instance.IsConnected) return;
            var item = SelectedItem;
            item.HasError = false;
            bool hasError = await ExecuteDaliCommandAsync(item);
            if (hasError)
            {
                item.HasError = true;
            }
        }

        /// <summary>
        /// Executes a single DALI command from a sequence item by sending its DisplayFrame value to the DALI device.
        /// A returned backward frame is stored as the item's read response.
        /// </summary>
        /// <param name="item">The sequence item containing the command frame to execute.</param>
        /// <returns>True if an error occurred during communication or execution, false otherwise.</returns>
        private async Task<bool> ExecuteDaliCommandAsync(DaliSequenceItem item, DaliCommand? daliCmd = null)
        {
            // DisplayFrame must hold at least four hex digits, optionally with a "0x" prefix. For
            // example, "0xFF05" becomes "FF05" and then the bytes 0xFF and 0x05. "0x12" passes the
            // length check, but Substring(2, 2) then throws, and the catch reports an error.
            string frameStr = item.DisplayFrame;
            if (string.IsNullOrEmpty(frameStr) || frameStr.Length < 4) return true;

            try
            {
                string hexPart = frameStr.Replace("0x", "").Replace("0X", "");
                byte[] cmdFrame = new byte[2];
                cmdFrame[0] = Convert.ToByte(hexPart.Substring(0, 2), 16);
                cmdFrame[1] = Convert.ToByte(hexPart.Substring(2, 2), 16);

                // Sends the forward frame once (ONE_TIME), with no repeat.
                var finalRet = await DALIDevice.Instance.SendData(cmdFrame, DaliCommand.CommandRepeatOptions.ONE_TIME);
                if (finalRet.success && finalRet.frames != null && finalRet.frames.Count > 0)
                {
                    foreach (DaliFrame.FramePackage frame in finalRet.frames)
                    {
                        // Only the first answer frame that carries data is used, and only its
                        // first byte is stored; if no such frame arrives, ReadResponse keeps its
                        // earlier value.
                        if (frame.PayloadType == DaliFrame.FramePayloadType.RESPONSE_BITS_ANSWER && frame.DataBytes != null && frame.DataBytes.Count > 0)
                        {
                            item.ReadResponse = (int)frame.DataBytes[0];
                            break;
                        }
                    }
                }
                // A successful send that returns no answer counts as success, not as an error.
                return !finalRet.success;
            }
            catch
            {
                // Any parse or communication exception counts as an error for the item.
                return true;
            }
        }

        /// <summary>
        /// Converts a DALI address (short 0-63, group 64-79 or broadcast 255) to the 8-bit address byte
        /// of a command frame, with the selector bit set.
        /// </summary>
        private byte GetDaliAddressByte(byte address)
        {
            // Worked values: 1 → 0x03, 64 → 0x81, 79 → 0x9F, 255 → 0xFF. Inputs from 80 to 254
            // fall through to the short-address formula and are truncated to a byte, so 100
            // becomes 201 (0xC9).
            if (address == 255) return 255;
            if (address >= 64 && address <= 79) return (byte)(0x80 | ((address - 64) << 1) | 1);
            return (byte)((address << 1) | 1);
        }

        /// <summary>
        /// Determines the address type of the given DALI address byte.
        /// </summary>
        private DaliAddressType GetDaliAddressType(byte address)
        {
            // Uses the same ranges as GetDaliAddressByte: 255 means all devices, 64–79 a group,
            // and any other value a short address.
            if (address == 255) return DaliAddressType.ALL;
            if (address >= 64 && address <= 79) return DaliAddressType.GROUP;
            return DaliAddressType.SHORT_ADDRESS;
        }

        /// <summary>
        /// Maps a raw device type byte from-bus to a fully populated DaliDevTypeItem with display name and index.
        /// </summary>
        /// <param name="devType">The raw device type byte read from the bus or file.</param>
        /// <returns>A matching DaliDevTypeItem with proper name and index.</returns>
        private static DaliDevTypeItem MapDevTypeByteToItem(byte devType)
        {
            // Only device-type bytes 1 and 8 have their own entries; every other value, 0
            // included, maps to LED Lamp with index 6.
            return devType switch
            {
                1 => new DaliDevTypeItem
                {
                    Type = DaliDevType.DevTypeEnumeration.SELF_CONTAINED_EMERGENCY,
                    Name = "Emergency Lighting",
                    Index = 1
                },
                8 => new DaliDevTypeItem
                {
                    Type = DaliDevType.DevTypeEnumeration.COLOUR,
                    Name = "Colour",
                    Index = 8
                },
                _ => new DaliDevTypeItem
                {
                    Type = DaliDevType.DevTypeEnumeration.LED_LAMP,
                    Name = "LED Lamp",
                    Index = 6
                }
            };
        }
    }
}
