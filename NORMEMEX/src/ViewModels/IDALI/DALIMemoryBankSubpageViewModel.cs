/*
 * Backs a page that reads and writes the memory bank of one DALI device, chosen by short address
 * and bank number. ReadBankCommand fetches a whole bank location by location into MemoryBankItems
 * and attaches a single-location read and write command to each item. WriteBankCommand sends every
 * editable value back in one block. IsWriting, CanWrite and WriteProgress are shared by all the
 * commands to drive the view while a transfer runs. SetWindow should be called first, since every
 * dialog uses that window as its owner.
 */
using System.Collections.ObjectModel;
using System.Linq;
using System.Reactive;
using System.Threading.Tasks;
using Avalonia.Controls;
using Avalonia.Threading;
using NORMEMEX.Common.Devices.DALI;
using NORMEMEX.Helpers;
using NORMEMEX.ViewModels.Controls.Models;
using MsBox.Avalonia;
using MsBox.Avalonia.Enums;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using static NORMEMEX.Common.Devices.DALI.MemoryBankDesriptions;

namespace NORMEMEX.ViewModels.IDALI;

public class DALIMemoryBankSubpageViewModel : ViewModelBase
{
    /// <summary>
    /// Owner window for every message box shown by the commands and by SendDataFailureAsync.
    /// </summary>
    private Window _MainWindow { get; set; }
    public void SetWindow(Window window)
    {
        _MainWindow = window;
    }

    public ObservableCollection<MemoryBankItem> MemoryBankItems { get; set; }

    private int? _ShortAddress;
    public int? ShortAddress
    {
        get =>  _ShortAddress;
        set
        {
            // A null input (such as a cleared box) is turned into 0. When the value is already 0,
            // it is first set to 64 so that setting 0 counts as a change and raises a
            // notification, which lets a bound control show 0 again.
            if (value == null)
            {
                if(_ShortAddress == 0)
                    this.RaiseAndSetIfChanged(ref _ShortAddress,  64);
                this.RaiseAndSetIfChanged(ref _ShortAddress,  0);
            }
            else
            {
                this.RaiseAndSetIfChanged(ref _ShortAddress,  value);
            }
        }
    }
    
    private int? _Bank;
    public int? Bank
    {
        get =>  _Bank;
        set
        {
            // Same null handling as ShortAddress, but with 1 as the temporary value before falling
            // back to bank 0.
            if (value == null)
            {
                if(_Bank == 0)
                    this.RaiseAndSetIfChanged(ref _Bank,  1);
                this.RaiseAndSetIfChanged(ref _Bank,  0);
            }
            else
            {
                this.RaiseAndSetIfChanged(ref _Bank,  value);
            }
        }
    }
    
    public ReactiveCommand<Unit, Unit> ReadBankCommand { get;  set; }
    
    public ReactiveCommand<Unit, Unit> WriteBankCommand { get;  set; }

    [Reactive] public bool CanWrite { get;  set; } = false;
    [Reactive] public bool IsWriting { get;  set; } = false;
    [Reactive] public string WriteProgress { get;  set; } = string.Empty;

    public DALIMemoryBankSubpageViewModel()
    {
        // Backing fields are set directly, so the null-handling setters and their notifications do
        // not run during construction.
        _ShortAddress = 0;
        _Bank = 0;
        CanWrite = false;
        IsWriting = false;
        WriteProgress = string.Empty;
        MemoryBankItems = [];

        ReadBankCommand = ReactiveCommand.CreateFromTask(async () =>
        {
            MemoryBankItems.Clear();
            CanWrite = false;
            IsWriting = true;
            // The first callback reports progress as a percentage text. The second runs once per
            // location with the location number and its data; a negative data value is treated as
            // "no value".
            var res = await DALIManager.Get102EntireMemoryBankData((byte)ShortAddress.GetValueOrDefault(), (byte)Bank.GetValueOrDefault(), (progress) =>
            {
                WriteProgress = $"{progress}%";
            }, async void (int location, int data) =>
            {
                // Location 0 holding zero or a negative value means the bank has nothing to read.
                // The error is shown and that location is not added.
                if ((data < 0 && location == 0) || (location == 0 && data == 0))
                {
                    await UIHelper.ShowDialogAsyncInUI("Error", "No Memory Bank data to read", _MainWindow, Icon.Error);
                    return;
                }
                var item = new MemoryBankItem();
                item.Index = location;
                // Locations 0 to 2 are never editable, and WriteBankCommand skips them too.
                item.CanEdit = location > 2;
                
                if (Bank == 0)
                {
                    var desitem = GetMemoryBank0Descriptions().Where(x => x.index == location).FirstOrDefault();
                    if (desitem != null)
                    {
                        item.Description = desitem.descrition;
                    }
                }
                else if (Bank == 1)
                {
                    var desitem = GetMemoryBank1Descriptions().Where(x => x.index == location).FirstOrDefault();
                    if (desitem != null)
                    {
                        item.Description = desitem.descrition;
                    }
                }
                else
                {
                    // Banks other than 0 and 1 have no description table, so only locations 0 to 2
                    // get a label.
                    item.Description = location < 3 ? "ReadOnly" : "";
                }
                item.ReadCmd = ReactiveCommand.CreateFromTask<int>(async (index) =>
                {
                    IsWriting = true;
                    CanWrite = false;
                    // Reads one byte at the item's index. A null result is reported as a failure,
                    // and the item is left unchanged.
                    var res = await DALIManager.Get102MemoryBankData((byte)ShortAddress.GetValueOrDefault(), (byte)Bank.GetValueOrDefault(), (byte)index, 1);
                    if (res == null)
                    {
                        await UIHelper.ShowDialogAsyncInUI("Error", $"Read location {index} of Memory Bank failure!", _MainWindow, Icon.Error);
                    }
                    else
                    {
                        var value = res.First();
                        var itemread = MemoryBankItems.Where(x => x.Index == index).First();
                        itemread.Value = value;
                        itemread.WithValue = value >= 0;
                        await UIHelper.ShowDialogAsyncInUI("Tips", $"Read Location {index} of Memory Bank Completed!", _MainWindow, Icon.Success);
                    }
                    IsWriting = false;
                    CanWrite = true;
                });
                item.WriteCmd = ReactiveCommand.CreateFromTask<int>(async (index) =>
                {
                    var itemsend = MemoryBankItems.Where(x => x.Index == index).First();
                    IsWriting = true;
                    CanWrite = false;
                    // The value is unwrapped with .Value, so it must have been read before this
                    // write.
                    var ret = await DALIManager.Set102MemoryBankData((byte)ShortAddress.Value, (byte)Bank.Value, (byte)index, [(byte)itemsend.Value.Value], null);
                    // After writing the chosen location, the last item in the bank is written
                    // again with its current value. The dialog reports success only if both writes
                    // return true.
                    var lastRet = await DALIManager.Set102MemoryBankData((byte)ShortAddress.Value, (byte)Bank.Value, (byte)MemoryBankItems.Last().Index, [(byte)MemoryBankItems.Last().Value.Value], null);
                    if (ret && lastRet)
                    {
                        await UIHelper.ShowDialogAsyncInUI("Tips", $"Write Location {index} Successfully!", _MainWindow, Icon.Success);
                    }
                    else
                    {
                        await SendDataFailureAsync();
                    }
                    IsWriting = false;
                    CanWrite = true;
                });
                item.Value = data;
                item.WithValue = data >= 0;
                MemoryBankItems.Add(item);
            });
            IsWriting = false;
            WriteProgress = string.Empty;
            // The read counts as complete only when the value at location 0 equals the number of
            // locations collected minus one. For example, a first value of 10 needs 11 items
            // (locations 0 to 10); any other count reports failure and leaves CanWrite false.
            if(MemoryBankItems.Count > 0 && MemoryBankItems.First().Value == MemoryBankItems.Count - 1)
            {
                await UIHelper.ShowDialogAsyncInUI("Tips", $"Read Memory Bank {Bank} Completed!", _MainWindow, Icon.Success);
                CanWrite = true;
            }
            else
            {
                await UIHelper.ShowDialogAsyncInUI("Error", $"Read Memory Bank {Bank} Failed!", _MainWindow, Icon.Error);
            }
        });
        
        WriteBankCommand = ReactiveCommand.CreateFromTask(async () =>
        {
            IsWriting = true;
            // Takes the values of editable locations in collection order and sends them as one
            // block starting at location 3. For example, items at indices 3, 4 and 5 become a
            // three-byte write beginning at location 3.
            var data = MemoryBankItems.Where(x => x.Index > 2).Select(x => (byte)x.Value).ToList();
            // With no editable items, nothing is sent and only IsWriting is reset.
            if(data.Count > 0)
            {
                var ret = await DALIManager.Set102MemoryBankData((byte)ShortAddress.Value, (byte)Bank.Value, (byte)3, data.ToArray(), (progress) =>
                {
                    WriteProgress = $"{progress}%";
                });
                if (ret)
                {
                    await UIHelper.ShowDialogAsyncInUI("Tips", $"Write Memory Bank {Bank} Completed!", _MainWindow, Icon.Success);
                }
                else
                {
                    await UIHelper.ShowDialogAsyncInUI("Error", $"Write Memory Bank {Bank} Failed!", _MainWindow, Icon.Error);
                }
                WriteProgress = string.Empty;
            }
            IsWriting = false;
        });
    }
    
    #region Utils

    /// <summary>
    /// Builds and shows a modal error box on the UI thread, owned by _MainWindow. The returned task
    /// completes when the user closes it.
    /// </summary>
    private Task SendDataFailureAsync()
    {
        var task = Dispatcher.UIThread.InvokeAsync(async () =>
        {
            var box = MessageBoxManager
                .GetMessageBoxStandard("Error", "Send data failure",
                    ButtonEnum.Ok, Icon.Error, WindowStartupLocation.CenterScreen);

            var result = await box.ShowWindowDialogAsync(_MainWindow);
            return result;
        });
        return task;
    }

    #endregion
}
