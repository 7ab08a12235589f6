/*
 * Reads the memory of the first NFC tag found on the connected reader into a byte list and lets
 * the user save that list as a .dump file. DumpCommand fills the shared dumpBytes list four bytes
 * at a time. While it runs it updates DumpProgress, DumpTag and CanExport for the view.
 * ExportCommand later writes the same list out. SetWindow must be called before either command
 * runs, because every dialog and the save picker are anchored to MainWindow.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reactive;
using System.Threading.Tasks;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Platform.Storage;
using MsBox.Avalonia;
using MsBox.Avalonia.Enums;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using NORMEMEX.Common.Devices;
using NORMEMEX.Common.Reader;
using NORMEMEX.Common.Utils;
using NORMEMEX.Helpers;

namespace NORMEMEX.ViewModels.Diagnostic;

public class NFCMemorySubpageViewModel: ViewModelBase
{
    #region Private Properties

    /// <summary>
    /// Holds the bytes of the latest dump. It is cleared at the start of each dump and after a
    /// short block read, and ExportCommand reads it.
    /// </summary>
    private List<byte> dumpBytes;
    /// <summary>
    /// Selectable dump sizes in bytes, indexed by SizeIndex.
    /// </summary>
    private static readonly int[] SizeList = [0x04, 0x08, 0x10, 0x20, 0x30, 0X34, 0X40, 0x80, 0x100, 0x200, 0x300, 0x400, 0x800];

    private Window MainWindow { get; set; }

    #endregion //Private Properties

    #region Public Properties

    /// <summary>
    /// Default index 9 selects 0x200, a 512-byte dump. The value must stay within the bounds of
    /// SizeList or the lookup in DumpCommand throws.
    /// </summary>
    [Reactive] public int SizeIndex { get; set; } = 9;
    [Reactive] public int DumpProgress { get; set; } = 0;
    [Reactive] public string DumpTag { get; set; } = "---";
    [Reactive] public bool CanExport { get; set; } = false;

    public void SetWindow(Window window)
    {
        MainWindow = window;
    }

    public ReactiveCommand<Unit, Unit> DumpCommand { get; set; }

    public ReactiveCommand<Unit, Unit> ExportCommand { get; set; }
    #endregion //Public Properties

    #region Public Methods

    public NFCMemorySubpageViewModel()
    {
        dumpBytes = new List<byte>();

        DumpCommand = ReactiveCommand.CreateFromTask(async () =>
        {
            // State is reset first so that a failed or aborted dump does not leave the previous
            // result marked as exportable.
            dumpBytes.Clear();
            CanExport = false;
            DumpProgress = 0;

            if (!NativeReader.IsConnected(NFCDevice.Instance.CurrentReaderPtr)) {
                await MessageBoxManager.GetMessageBoxStandard("Error", "Please connect to NFC Reader.", ButtonEnum.Ok, Icon.Error).ShowWindowDialogAsync(MainWindow);
                return;
            }

            var tagUIDs = NativeReader.ScanTags(NFCDevice.Instance.CurrentReaderPtr);
            // GetTag is only called when at least one UID was returned, so tagUIDs[0] is never
            // read from an empty list. Only the first tag is dumped.
            var pTag = tagUIDs.Count > 0 ? NativeReader.GetTag(NFCDevice.Instance.CurrentReaderPtr, tagUIDs[0]) : IntPtr.Zero;
            if (tagUIDs.Count <= 0 || pTag == IntPtr.Zero)
            {
                await UIHelper.ShowDialogAsyncInUI("Error", "Please place the device on the NFC reader", MainWindow, Icon.Error);
                return;
            }

            DumpTag = tagUIDs[0];

            int dumpSize = SizeList[SizeIndex];
            int startAddress = 0x00;
            int dumpBlockSize = 0x04;

            var dumpBlocks = CommonUtils.NormalizeByteCountToBlockCount(dumpSize);
            for (var blk = 0; blk < dumpBlocks; blk++)
            {
                // Each pass reads at address blk * 4, so pass blk covers bytes blk*4 through
                // blk*4+3.
                var bytes = NativeReader.ReadMultipleBlocks(NFCDevice.Instance.CurrentReaderPtr, pTag, startAddress + (blk * dumpBlockSize), CommonUtils.NormalizeByteCountToBlockCount(dumpBlockSize));
                // A read that returns anything other than four bytes discards everything read so
                // far, which makes the count check below fail.
                if (bytes.Length == dumpBlockSize)
                {
                    dumpBytes.AddRange(bytes);
                }
                else
                {
                    dumpBytes.Clear();
                    break;
                }

                // Percentage of blocks done. For example, with 128 blocks the first pass gives
                // 1/128*100 = 0.78, which rounds to 1.
                DumpProgress = Convert.ToInt32((((blk + 1) * 1.0) / dumpBlocks) * 100);

                await Task.Delay(10);
            }

            // Success needs exactly dumpSize bytes. That means every block was read in full and
            // dumpBlocks * 4 equals dumpSize.
            if (dumpBytes.Count != dumpSize)
            {
                await UIHelper.ShowDialogAsyncInUI("Error", "Dump error!", MainWindow, Icon.Error);
                DumpProgress = 0;
                DumpTag = "---";
                CanExport = false;
                return;
            }
            else
            {
                CanExport = true;
            }

            await UIHelper.ShowDialogAsyncInUI("Tips", "Dump Successfully!", MainWindow, Icon.Success);
        });

        ExportCommand = ReactiveCommand.CreateFromTask(
            async () => {
                // Exports the current contents of dumpBytes as raw bytes to a file the user picks.
                TopLevel topLevel = TopLevel.GetTopLevel(MainWindow);
                FilePickerFileType WriteConfigAllFileFilter = new("All Dumps")   {
                    Patterns = ["*.dump"]
                };

                IStorageFile? file = await topLevel.StorageProvider.SaveFilePickerAsync(
                    new() {
                        Title = "Export Dump File",
                        FileTypeChoices = [ WriteConfigAllFileFilter ]
                    }
                );

                // Cancelling the picker gives null, and then nothing is written.
                if (file is not null) {
                    await using var stream = await file.OpenWriteAsync();
                    using var streamWriter = new StreamWriter(stream);
                    try
                    {
                        // The bytes go straight to the base stream and skip the writer's text
                        // encoding, so the file is a byte-for-byte copy of the dump.
                        await streamWriter.BaseStream.WriteAsync(dumpBytes.ToArray());
                        await MessageBoxManager.GetMessageBoxStandard("Tips","Export dump file successfully!",ButtonEnum.Ok, Icon.Success).ShowWindowDialogAsync(MainWindow);
                    }
                    catch(Exception ex)
                    {
                        await MessageBoxManager.GetMessageBoxStandard("Error","Export dump file failure!",ButtonEnum.Ok, Icon.Error).ShowWindowDialogAsync(MainWindow);
                    }
                }
            }
        );
    }
    #endregion //Public Methods
}
