/*
 * Backs an editor over a grid of 256 four-byte rows that mirrors tag memory. Read fills rows from
 * the native reader's buffer, and Write sends rows back one block at a time. Selecting a row
 * copies its bytes into SelectedDataList for editing, and SaveChangesCMD replaces that row with a
 * record built from the edited bytes. Both tag operations take the start address and size from
 * bound properties, so those must be set first.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using NORMEMEX.Common.Devices;
using NORMEMEX.Common.Reader;
using DynamicData;
using ReactiveUI;

namespace NORMEMEX.ViewModels.Controls;

public class AdvancedControlViewModel:ViewModelBase,Interfaces.IIOControl
{
    private enum ReadUnit {
        BLOCKS,
        BYTES
    }

    public ObservableCollection<RowData> RowDataList { get; }
    private int _StartAddress = 0;
    public int StartAddress {
        get=>_StartAddress;
        set=>this.RaiseAndSetIfChanged(ref _StartAddress,value);
    }
    
    private int _ReadSize = 0;
    public int ReadSize {
        get=>_ReadSize;
        set=>this.RaiseAndSetIfChanged(ref _ReadSize,value);
    }
    
    private int _ReadUnitIndex=0;
    public int ReadUnitIndex {
        get=>_ReadUnitIndex;
        set=>this.RaiseAndSetIfChanged(ref _ReadUnitIndex,value);
    }

    public ObservableCollection<byte> SelectedDataList { get; }

    /// <summary>
    /// -1 means no row is selected; a value of 0 or more must be below 256 or the row lookup
    /// throws. The bytes are copied in before the index changes.
    /// </summary>
    private int _SelectBlockIndex = -1;
    public int SelectBlockIndex {
        get=>_SelectBlockIndex;
        set {
            if(value>=0)
            {
                SelectedDataList[0] = RowDataList[value].bytes[0];
                SelectedDataList[1] = RowDataList[value].bytes[1];
                SelectedDataList[2] = RowDataList[value].bytes[2];
                SelectedDataList[3] = RowDataList[value].bytes[3];
            }
            this.RaiseAndSetIfChanged(ref _SelectBlockIndex, value);
        }
    }


    public ReactiveCommand<System.Reactive.Unit,System.Reactive.Unit> SaveChangesCMD{get;}

    public AdvancedControlViewModel()
    {
        SaveChangesCMD = ReactiveCommand.Create(() => {
            // Copies the edited bytes into a fresh array so the new row shares no storage with
            // SelectedDataList.
            var changedBytes = new[] { SelectedDataList[0], 
                                       SelectedDataList[1], 
                                       SelectedDataList[2],
                                       SelectedDataList[3]
            };
            var selectedIndex = SelectBlockIndex;
            
            if (SelectBlockIndex >= 0)
            {
                RowDataList[SelectBlockIndex] = new RowData(changedBytes, SelectBlockIndex,
                    $"#{SelectBlockIndex}");
                
                // Restores the index captured before the replace, so if a binding changed it
                // during the replace, the edited row is selected again and its bytes are recopied.
                SelectBlockIndex = selectedIndex;
            }
        });
        
        SelectedDataList= new  ObservableCollection<byte>();
        SelectedDataList.AddRange(new byte[] { 0, 0, 0, 0 });
        RowDataList = new ObservableCollection<RowData>();
        // Every row starts as four zero bytes, so all 256 rows exist before any read.
        for(var i = 0; i < 256; i++)
        {
            var bytes = new byte[4];
            RowDataList.Add(new RowData(bytes,i,$"#{i}"));
        }
    }
    
    public OptStatus Read(nint pTag,OptAsyncProgressDelegate progress)
    {
        // Only index 0 fetches; any other unit, or a null tag pointer, leaves the rows unchanged
        // but still reports success.
        if (ReadUnitIndex == 0)
        {
            if (pTag != IntPtr.Zero)
            {
                var bytes = NativeReader.ReadMultipleBlocks(NFCDevice.Instance.CurrentReaderPtr, pTag, StartAddress,
                    ReadSize);
                // For a 12-byte buffer, i takes 0, 4 and 8, filling rows 0, 1 and 2.
                for (var i = 0; i < bytes.Length && i/4 < RowDataList.Count; i+=4)
                {
                    var blockBytes=bytes.Take(new Range(i,i+4)).ToArray();
                    // Each four-byte chunk lands in the row of the same ordinal as its position in
                    // the returned buffer; Write puts row n back at StartAddress + n * 4. Chunks
                    // that would fall past the last of the 256 rows are not shown.
                    RowDataList[i/4]=new RowData(blockBytes,i/4,$"#{i/4}");
                }
            }
        }
        
        progress(100);

        return new OptStatus()
        {
            message = null,
            status = OptStatusEnum.OPT_SUCCESS
        };
    }

    /// <summary>
    /// Writes rows 0 to ReadSize - 1, at most the 256 rows, back to the blocks they were read from,
    /// starting at StartAddress.
    /// </summary>
    public OptStatus Write(IntPtr pInTag,OptAsyncProgressDelegate progress)
    {
        for (var i = 0; i < ReadSize && i < RowDataList.Count; i++)
        {
            // Each row is its own one-block write; the first non-OK status ends the loop, leaving
            // earlier rows written and progress unreported.
            if (NativeReader.WriteMultipleBlocks(NFCDevice.Instance.CurrentReaderPtr, pInTag, StartAddress + i * 4, 1, RowDataList[i].bytes) != NativeReader.StatusCode.OK)
                return new OptStatus() { status = OptStatusEnum.OPT_FAILURE, message = $"Write {RowDataList[i].name} failed." };
        }
        progress(100);
        return new OptStatus()
        {
            message = null,
            status = OptStatusEnum.OPT_SUCCESS
        };
    }

    public record RowData(byte[] bytes, int row,string name);
    
}
