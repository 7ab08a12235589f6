/*
 * Backs the log window. Refresh reloads LogItems from LogService's list, and selecting a row by
 * index copies that entry into LogSelectedItem.
 */
using System.Collections.ObjectModel;
using System.ComponentModel.Design.Serialization;
using Avalonia.Controls;
using NORMEMEX.Common.Protocols;
using NORMEMEX.Common.Protocols.TwoWire;
using NORMEMEX.Settings;
using DynamicData;
using NORMEMEX.Common.Traces;
using MsBox.Avalonia;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using Application = Avalonia.Application;

namespace NORMEMEX.ViewModels;

public class LogWindowViewModel:ViewModelBase
{
    private int _SelectedIdx = 0;
        
    public int SelectedIdx
    {
        get => _SelectedIdx;
        set
        {
            // -1 means nothing is selected, as after Refresh clears the list. Any other index must
            // fall inside LogItems or the indexer throws.
            this.RaiseAndSetIfChanged(ref _SelectedIdx, value);  // 属性名发生了改变
            if (SelectedIdx is not -1)
            {
                LogSelectedItem = LogItems[SelectedIdx];
            }
        }
    }
    
    public ObservableCollection<LogService.LogItem> LogItems { get; set; } = new ObservableCollection<LogService.LogItem>();
    
    [Reactive]
    public LogService.LogItem LogSelectedItem { get; set; }
    
    public void Refresh()
    {
        LogItems.Clear();
        // DynamicData's Add extension appends every entry of LogService.LogItems, so each refresh
        // rebuilds the whole list.
        LogItems.Add(LogService.LogItems);
    }

    public WindowIcon AppIco { get; } = ApplicationInfo.GetCustomizeInfo().AppIco;
}
