/*
 * View model for a dialog that builds or edits one step of a DALI command sequence. The chosen
 * device type filters the command table, and a command can be picked from the list or found by
 * typing its numeric ID. A value is entered as hex or decimal text, and a delay and broadcast,
 * group or short addressing are set. GetResult packs these into a DaliSequenceItem, and
 * LoadFromItem fills the dialog back from one. LoadFromItem only finds commands under the current
 * device-type filter, so the matching type should be selected first.
 */
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using NORMEMEX.Common.Devices.DALI;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using System;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;

namespace NORMEMEX.ViewModels.IDALI;

public class DaliSequenceAddDialogViewModel : ReactiveObject
{
    // 广播
    [Reactive] public bool IsBroadcast { get; set; }
    // 单控
    [Reactive] public bool IsShortAddress { get; set; }
    // 组控
    [Reactive] public bool IsGroupAddress { get; set; }
    // 设备号 (0-63)
    [Reactive] public byte ShortAddress { get; set; }
    // 设备组号 (0-15)
    [Reactive] public int GroupIndex { get; set; }

    // 选中的命令
    [Reactive] public DaliCommand? SelectedCommand { get; set; }
    // 可用命令表
    [Reactive] public ObservableCollection<DaliCommand> AvailableCommands { get; set; }
    // 命令搜索ID
    [Reactive] public string CommandSearchText { get; set; }

    // 设备类型下拉（用于命令表过滤）
    [Reactive] public DaliDevTypeItem? SelectedDevType { get; set; }
    [Reactive] public ObservableCollection<DaliDevTypeItem> AvailableDevTypes { get; set; }

    // DAPC的值 (0-255)
    [Reactive] public ushort Value { get; set; }
    // 数值输入框（Hex）
    [Reactive] public string ValueHex { get; set; }
    // 数值输入框（Dec）
    [Reactive] public string ValueDec { get; set; }
    // 延时 (ms)
    [Reactive] public ushort Delay { get; set; }
    // 是否需要输入level
    [Reactive]
    public bool IsValueEnabled { get; set; }

    // 是否为编辑模式（修改已有条目）
    [Reactive]
    public bool IsEditMode { get; set; }

    // 是否允许选择设备地址（广播/单控/组控）— 特殊命令时禁止
    [Reactive]
    public bool CanSelectAddress { get; set; }

    // 确认命令
    public ReactiveCommand<Unit, Unit> ConfirmCommand { get; set; }
    // 取消命令
    public ReactiveCommand<Unit, Unit> CancelCommand { get; set; }

    // 默认构造函数
    public DaliSequenceAddDialogViewModel()
    {
        // Code in this class never clears the three address flags. GetResult checks IsBroadcast
        // first, then IsGroupAddress, then falls back to short addressing.
        IsBroadcast = true;  // 默认广播模式
        IsShortAddress = false;
        IsGroupAddress = false;
        ShortAddress = 0;
        GroupIndex = 0;
        AvailableCommands = [];
        CommandSearchText = string.Empty;
        AvailableDevTypes = [];
        Value = 0;
        Delay = 20;
        IsValueEnabled = false;
        IsEditMode = false;
        CanSelectAddress = true;

        // InitDevTypes sets SelectedDevType before any subscription exists, so the command list is
        // filled here explicitly. The subscription further down runs RefreshCommands again when it
        // first emits the current value.
        InitDevTypes();
        RefreshCommands();

        // 仅在选中命令时允许确认
        var commandObservable = this.WhenAnyValue(x => x.SelectedCommand)
            .Select(cmd => cmd != null);

        // Confirm is enabled only while a command is selected. Both command bodies are empty, so
        // running them only emits a Unit on the command.
        ConfirmCommand = ReactiveCommand.Create(() => { }, commandObservable);
        CancelCommand = ReactiveCommand.Create(() => { });

        // Hex ↔ Dec 双向同步
        this.WhenAnyValue(x => x.ValueHex).Subscribe(_ => UpdateValueFromHex());
        // Each handler writes the other box only when Value actually changes, which ends the loop.
        // Typing "A0" in hex sets Value to 160 and ValueDec to "160". The decimal handler then
        // sees Value is already 160 and stops.
        this.WhenAnyValue(x => x.ValueDec).Subscribe(_ => UpdateValueFromDec());

        // 监听命令变化，同步搜索文本和WithValue
        this.WhenAnyValue(x => x.SelectedCommand).Subscribe(cmd =>
        {
            // Writing the SystemId into the search text starts the throttled ID search, which
            // resolves back to this same command.
            CommandSearchText = cmd?.SystemId.ToString() ?? string.Empty;
            IsValueEnabled = cmd?.WithValue ?? false;

            // 特殊命令自动切换为广播模式，并禁止选择设备地址
            if (cmd != null && cmd.TypeName == "SPECIAL")
            {
                CanSelectAddress = false;
                // The short and group flags are left as they are; broadcast still wins because
                // GetResult tests it first.
                IsBroadcast = true;
            }
            else
            {
                CanSelectAddress = true;
            }
        });

        // 监听设备类型变化，刷新可用命令
        this.WhenAnyValue(x => x.SelectedDevType).Subscribe(_ => RefreshCommands());

        // 监听搜索文本变化，自动查找（防抖300ms）
        this.WhenAnyValue(x => x.CommandSearchText)
            .Throttle(TimeSpan.FromMilliseconds(300))
            .ObserveOn(RxApp.MainThreadScheduler)
            .Subscribe(_ => SearchCommandById());
    }

    // 初始化设备类型列表
    private void InitDevTypes()
    {
        AvailableDevTypes.Add(new DaliDevTypeItem
        {
            Type = DaliDevType.DevTypeEnumeration.LED_LAMP,
            Name = "LED Lamp",
            Index = 6,
        });
        AvailableDevTypes.Add(new DaliDevTypeItem
        {
            Type = DaliDevType.DevTypeEnumeration.SELF_CONTAINED_EMERGENCY,
            Name = "Emergency Lighting",
            Index = 1,
        });
        AvailableDevTypes.Add(new DaliDevTypeItem
        {
            Type = DaliDevType.DevTypeEnumeration.COLOUR,
            Name = "Colour",
            Index = 8,
        });

        // 默认选中LED Lamp
        SelectedDevType = AvailableDevTypes.First();
    }

    // 设置默认设备类型（供添加按钮使用）
    public void SetDefaultDevType(DaliDevTypeItem devType)
    {
        // Matching is by Type, not by reference, so the list's own item is selected. A type not in
        // the list leaves the selection unchanged.
        var match = AvailableDevTypes.FirstOrDefault(d => d.Type == devType.Type);
        if (match != null)
        {
            SelectedDevType = match;
        }
    }

    // 根据选中设备类型过滤可用命令
    private void RefreshCommands()
    {
        // The same collection instance is emptied and refilled, so bindings to AvailableCommands
        // keep working. SelectedCommand is not cleared here.
        AvailableCommands.Clear();

        var allCommands = DaliCommandIDs.DataList;

        // A null or UNKNOWN device type shows the whole table. For example, with COLOUR selected,
        // only commands whose GearType is COLOUR or UNKNOWN remain.
        if (SelectedDevType != null && SelectedDevType.Type != DaliDevType.DevTypeEnumeration.UNKNOWN)
        {
            // 过滤：匹配当前设备类型 或 通用命令(Unknown)
            var targetType = SelectedDevType.Type;
            allCommands = allCommands.Where(c =>
                c.GearType == targetType ||
                c.GearType == DaliDevType.DevTypeEnumeration.UNKNOWN).ToList();
        }

        foreach (var cmd in allCommands)
        {
            AvailableCommands.Add(cmd);
        }
    }

    // 根据ID查找命令
    private void SearchCommandById()
    {
        // Blank text, non-numeric text and IDs missing from the filtered list are all ignored, so
        // the previous selection stays.
        if (string.IsNullOrWhiteSpace(CommandSearchText)) return;

        if (int.TryParse(CommandSearchText.Trim(), out int searchId))
        {
            var foundCmd = AvailableCommands.FirstOrDefault(c => c.SystemId == searchId);
            if (foundCmd != null)
            {
                SelectedCommand = foundCmd;
            }
        }
    }

    // 从 Hex 输入框更新 Dec 和 Value
    private void UpdateValueFromHex()
    {
        if (string.IsNullOrWhiteSpace(ValueHex)) return;
        try
        {
            string hex = ValueHex.Trim().ToUpper();
            // HexNumber does not accept a "0x" prefix, so such input fails to parse and is
            // ignored.
            if (int.TryParse(hex, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out int decimalValue))
            {
                decimalValue = Math.Clamp(decimalValue, 0, 255);
                if (Value != (ushort)decimalValue)
                {
                    Value = (ushort)decimalValue;
                    ValueDec = decimalValue.ToString();
                }
            }
        }
        catch { }
    }

    // 从 Dec 输入框更新 Hex 和 Value
    private void UpdateValueFromDec()
    {
        if (string.IsNullOrWhiteSpace(ValueDec)) return;
        try
        {
            // This parse uses the current culture. For example, "300" clamps to 255 and the hex
            // box becomes "FF", and "-5" becomes 0 and "00".
            if (int.TryParse(ValueDec, out int decimalValue))
            {
                decimalValue = Math.Clamp(decimalValue, 0, 255);
                if (Value != (ushort)decimalValue)
                {
                    Value = (ushort)decimalValue;
                    ValueHex = decimalValue.ToString("X2");
                }
            }
        }
        catch { }
    }

    // 获取添加的项目
    public DaliSequenceItem GetResult()
    {
        byte address = 0x00;
        AddressMode addressMode = AddressMode.ShortAddress;

        // 确定地址
        if (IsBroadcast)
        {
            // Broadcast always produces address 0xFF.
            address = 0xFF;  // 广播地址 (1111 1111)
            addressMode = AddressMode.Broadcast;
        }
        else if (IsGroupAddress)
        {
            // Group N is encoded as (N << 1) | 0x81; for example, group 5 gives 0x0A | 0x81 =
            // 0x8B. The short address is stored unshifted.
            address = (byte)((GroupIndex << 1) | 0x81);  // 组地址
            addressMode = AddressMode.Group;
        }
        else
        {
            address = ShortAddress;  // 单控地址
            addressMode = AddressMode.ShortAddress;
        }

        // 特殊命令强制使用Special地址模式
        if (SelectedCommand?.TypeName == "SPECIAL")
        {
            // Only the mode is overridden. Because a special command forces broadcast, the address
            // is 0xFF here.
            addressMode = AddressMode.Special;
        }

        // The fallbacks for a missing command apply only if GetResult is called without a
        // selection, since Confirm is disabled in that case.
        var item = new DaliSequenceItem
        {
            Address = address,
            Command = SelectedCommand?.CommandData ?? 0,
            CommandName = SelectedCommand?.Name ?? string.Empty,
            Level = Value,
            Delay = Delay,
            WithDTR0 = SelectedCommand?.WithDTR0 ?? false,
            WithDTR1 = SelectedCommand?.WithDTR1 ?? false,
            AddressMode = addressMode,
            GearType = SelectedCommand?.GearType ?? DaliDevType.DevTypeEnumeration.UNKNOWN,
        };

        item.UpdateAddressTypeDisplay();
        return item;
    }
    
    // 从已有的序列项加载数据
    public void LoadFromItem(DaliSequenceItem item)
    {
        IsEditMode = true;

        // 恢复地址
        if (item.AddressMode == AddressMode.Broadcast)
        {
            IsBroadcast = true;
        }
        else if (item.AddressMode == AddressMode.Group)
        {
            IsGroupAddress = true;
            // This reverses the group encoding: 0x8B >> 1 = 0x45, and & 0xF gives group 5.
            GroupIndex = (item.Address >> 1) & 0xF;
        }
        else
        {
            // A Special item also lands here first and gets its address as ShortAddress before the
            // broadcast flag is set below.
            IsShortAddress = true;
            ShortAddress = item.Address;
        }
        
        // 特殊命令：锁定为广播
        if (item.AddressMode == AddressMode.Special)
        {
            IsBroadcast = true;
            // Setting SelectedCommand triggers its subscription, which updates the search text,
            // IsValueEnabled and CanSelectAddress. If nothing matches, SelectedCommand is null and
            // Confirm stays disabled.
            SelectedCommand = AvailableCommands.FirstOrDefault(c =>
                c.CommandData == item.Command && c.TypeName == "SPECIAL");
        }
        // DAPC特殊处理：按命令名称查找
        else if (item.CommandName == "DAPC")
        {
            // DAPC is matched by its Name instead of by CommandData.
            SelectedCommand = AvailableCommands.FirstOrDefault(c => c.Name == "DAPC");
        }
        else
        {
            SelectedCommand = AvailableCommands.FirstOrDefault(c => c.CommandData == item.Command);
        }
        
        // 恢复值和延时
        Value = item.Level;
        // Value is set first, so the hex and decimal handlers triggered by these two lines find it
        // unchanged and do not rewrite the text. For example, 26 shows as "1A" and "26".
        ValueHex = Value.ToString("X2");
        ValueDec = Value.ToString();
        Delay = item.Delay;
    }
    
    // 用于连续添加（保持当前设置）
    public void ResetForNextEntry()
    {
    }
}
