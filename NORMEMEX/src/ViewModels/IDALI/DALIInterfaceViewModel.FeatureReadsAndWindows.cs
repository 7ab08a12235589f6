/*
 * Reads feature parameter blocks from a DALI device, decodes them and loads them into the matching
 * subpage view models, and also handles host windows, the tab contract, bus connection status and
 * group nodes in the device tree. Most readers fetch a whole memory bank with progress reporting,
 * activate the DALI_MB layout in _ProductMappings, skip a fixed number of leading bytes, and ask
 * the native mapping for JSON values by feature name. The JSON is then parsed, turned into
 * parameter items and passed to the subpage's Update. Failed reads either notify the user and
 * clear IsBusy or just return false, depending on the reader. SetWindow must run before the
 * dialogs open, because _MainWindow is their owner.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;
using System.Text.Json;
using System.Threading.Tasks;
using Avalonia.Data;
using Avalonia.Threading;
using AvaloniaEdit.Utils;
using NORMEMEX.Common.Config;
using NORMEMEX.Common.Constants;
using NORMEMEX.Common.Devices;
using NORMEMEX.Common.Devices.DALI;
using NORMEMEX.Common.Mapping;
using NORMEMEX.Common.Products;
using NORMEMEX.Helpers;
using NORMEMEX.Views;
using NORMEMEX.Views.Configs;
using NORMEMEX.Views.IDALI;
using Microsoft.Extensions.DependencyInjection;
using MsBox.Avalonia;
using NORMEMEX.ViewModels.Controls.Configs;
using Avalonia.Collections;
using Avalonia.Controls;
using Avalonia.Controls.Models.TreeDataGrid;
using Avalonia.Controls.Primitives;
using Avalonia.Media;
using ReactiveUI;
using FileMode = System.IO.FileMode;
using Path = System.IO.Path;

namespace NORMEMEX.ViewModels.IDALI;

public partial class DALIInterfaceViewModel : ViewModelBase, IInterfaceView
{
    #region read data

    /// <summary>
    /// 读取DC Emergency参数数据
    /// </summary>
    public async Task<bool> _OnReadDCEmergency(byte shortAddr, Action<int> cb = null)
    {
        // Memory bank 0x45 is read in full, and its progress percentages are passed on to the
        // caller's optional callback.
        byte[] mbData = await DALIManager.Get102EntireMemoryBankData(shortAddr, 0x45, progress =>
        {
            cb?.Invoke(progress);
        });
        // An empty result counts as a failed read: the user is notified, IsBusy is cleared and
        // false is returned.
        if (mbData.Length > 0)
        {
            // The DALI_MB layout is activated before the lookup, so DALIMappingInstancePtr decodes
            // with the memory-bank layout.
            _ProductMappings.Activate(MemoryLayoutMapping.MappingType.DALI_MB);

            // The first three bytes of the bank are dropped, so the named mapping decodes from
            // offset 3 onward.
            string jsonData = NativeMapping.GetJsonValuesFromDataByNameByInstance(_ProductMappings.DALIMappingInstancePtr, NFCDataNames.NFC_DATA_ADDR_FUNC_DC_EMERGENCY_NAME, mbData.Skip(3).ToArray());
            var memoryData = MappingHelper.ParseMemoryData(jsonData);
            var paramItems = Parameters.MappingToParamItem(NFCDataNames.NFC_DATA_ADDR_FUNC_DC_EMERGENCY_NAME, "", memoryData, new List<PropReportItemType>());
            // DCCT support needs a DT8 product with firmware version at least 10.30. For example,
            // 10.30, 10.45 and 11.0 pass, and 10.29 does not.
            bool isDcct = DALIBasicInfoSubpageViewModel.IsDT8Product &&
                          (DALIBasicInfoSubpageViewModel.FirmwareVersionMajor > 10 ||
                           (DALIBasicInfoSubpageViewModel.FirmwareVersionMajor == 10 &&
                            DALIBasicInfoSubpageViewModel.FirmwareVersionMinor >= 30));
            // The flag is set first, so the channel shows the emergency colour temperature control
            // only when the DT8 firmware check passes.
            DCEmergencySubpageViewModel.Channel01VM.IsSupportEmergencyColorTemperature = isDcct;
            if (isDcct)
            {
               // _OnReadColourRange refreshes the tunable-white warmest and coolest values, which
               // become the emergency CT bounds. A null value falls back to 1500 or 6700. For
               // example, warmest 2700 and coolest null give Min 2700 and Max 6700.
               await _OnReadColourRange(shortAddr);
               DCEmergencySubpageViewModel.Channel01VM.EmergencyColorTemperatureVM.Min =
                   TunableWhiteSubpageViewModel.TCWarmestVM.Value ?? 1500; 
               DCEmergencySubpageViewModel.Channel01VM.EmergencyColorTemperatureVM.Max =
                   TunableWhiteSubpageViewModel.TCCoolestVM.Value ?? 6700;
            }
            // Update runs after the bounds are set, so the parameter items are applied against the
            // current CT range.
            DCEmergencySubpageViewModel.Update(paramItems);
            return true;
        }
        else
        {
            await SendOperationFailureAsync();
            IsBusy = false;
            return false;
        }
    }

    /// <summary>
    /// 读取LED走廊参数
    /// </summary>
    public async Task<bool> _OnReadCorridor(byte shortAddr, Action<int> cb = null)
    {
        // The corridor block lives in bank 0x7B, and its mapping starts 14 bytes into the bank
        // rather than 3.
        byte[] mbData = await DALIManager.Get102EntireMemoryBankData(shortAddr, 0x7B, progress =>
        {
            cb?.Invoke(progress);
        });
        if (mbData.Length > 0)
        {
            _ProductMappings.Activate(MemoryLayoutMapping.MappingType.DALI_MB);

            string jsonData = NativeMapping.GetJsonValuesFromDataByNameByInstance(_ProductMappings.DALIMappingInstancePtr, NFCDataNames.NFC_DATA_ADDR_FUNC_CORRIDOR_NAME, mbData.Skip(14).ToArray());
            var memoryData = MappingHelper.ParseMemoryData(jsonData);
            var paramItems = Parameters.MappingToParamItem(NFCDataNames.NFC_DATA_ADDR_FUNC_CORRIDOR_NAME, "", memoryData, new List<PropReportItemType>());
            CorridorSubpageViewModel.Update(paramItems);
            return true;
        }
        else
        {
            await SendOperationFailureAsync();
            IsBusy = false;
            return false;
        }
    }

    /// <summary>
    /// 读取CLO参数数据
    /// </summary>
    public async Task<bool> _OnReadCLO(byte shortAddr, Action<int> cb = null)
    {
        // The CLO block is read from bank 0x0E and decoded from offset 3, the same way as the DC
        // emergency block.
        byte[] mbData = await DALIManager.Get102EntireMemoryBankData(shortAddr, 0x0E, progress =>
        {
            cb?.Invoke(progress);
        });
        if (mbData.Length > 0)
        {
            _ProductMappings.Activate(MemoryLayoutMapping.MappingType.DALI_MB);

            string jsonData = NativeMapping.GetJsonValuesFromDataByNameByInstance(
                _ProductMappings.DALIMappingInstancePtr, NFCDataNames.NFC_DATA_ADDR_FUNC_CLO_NAME,
                mbData.Skip(3).ToArray());
            var memoryData = MappingHelper.ParseMemoryData(jsonData);
            var paramItems = Parameters.MappingToParamItem(NFCDataNames.NFC_DATA_ADDR_FUNC_CLO_NAME, "", memoryData, new List<PropReportItemType>());
            CLOSubpageViewModel.Update(paramItems);
            return true;
        }
        else
        {
            await SendOperationFailureAsync();
            IsBusy = false;
            return false;
        }
    }

    /// <summary>
    /// Only a null bank result counts as failure here. An empty or short array still returns true
    /// and leaves the subpage unchanged.
    /// </summary>
    public async Task<bool> _OnReadIPS(byte shortAddr, Action<int> cb = null)
    {
        byte[] mb201Data = await DALIManager.Get102EntireMemoryBankData(shortAddr, 201, progress =>
        {
            cb?.Invoke(progress);
        });
        if (mb201Data != null)
        {
            // The values are used only when exactly seven bytes came back and the first is 0x06.
            // Byte 4 is shown as the guaranteed current, byte 5 as the maximum current, and byte 6
            // equal to 1 as enabled. For example, bytes 4 to 6 of 50, 100 and 1 give "50mA",
            // "100mA" and IsEnabled true.
            if (mb201Data.Length == 7 && mb201Data[0] == 0x06)
            {
                // All three bound properties are set together on the UI thread through the
                // dispatcher.
                Dispatcher.UIThread.Invoke(() =>
                {
                    IntegratedDALIPowerSupplySubpageViewModel.GuaranteedOutputCurrent =
                        $"{mb201Data[4]}mA";
                    IntegratedDALIPowerSupplySubpageViewModel.MaximumOutputCurrent = $"{mb201Data[5]}mA";
                    IntegratedDALIPowerSupplySubpageViewModel.IsEnabled = mb201Data[6] == 0x01;
                });
            }

            return true;
        }
        else
        {
            await SendOperationFailureAsync();
            IsBusy = false;
            return false;
        }
    }

    public async Task<bool> _OnReadAOC(byte shortAddr, Action<int> cb = null)
    {
        // Bank 0x12, which is 18 in decimal, holds the AOC block, decoded from offset 3.
        byte[] mb18 = await DALIManager.Get102EntireMemoryBankData(shortAddr, 0x12, progress =>
        {
            cb?.Invoke(progress);
        });
        if (mb18.Length > 0)
        {
            _ProductMappings.Activate(MemoryLayoutMapping.MappingType.DALI_MB);

            string jsonData = NativeMapping.GetJsonValuesFromDataByNameByInstance(_ProductMappings.DALIMappingInstancePtr, NFCDataNames.NFC_DATA_ADDR_FUNC_AOC_NAME, mb18.Skip(3).ToArray());
            var memoryData = MappingHelper.ParseMemoryData(jsonData);
            // Each parsed item named channel_01_aoc is renamed aoc_current before the items are
            // mapped for the AOC subpage.
            foreach (var item in memoryData)
            {
                if (item.name == "channel_01_aoc")
                {
                    item.name = "aoc_current";
                }
            }

            Dispatcher.UIThread.Invoke(() =>
            {
                DALIAOCSubpageViewModel.Update(Parameters.MappingToParamItem(NFCDataNames.NFC_DATA_ADDR_FUNC_AOC_NAME, "", memoryData, new List<PropReportItemType>()));
            });
            return true;
        }

        // Unlike the readers above, this failure path neither notifies the user nor clears IsBusy.
        return false;
    }

    public async Task<bool> _OnReadDimmingCurve(byte shortAddr, bool isBlockDA24, Action<int> cb = null)
    {
        // Progress is counted in four steps even when the quiescent-mode commands are skipped, so
        // the callback always receives 25, 50, 75 and 100.
        double cmdCount = 4;
        double sentCount = 0;
        if (isBlockDA24)
            await DALIManager.SendStartQuiescentModeCmd();
        cb?.Invoke(Convert.ToInt32((++sentCount / cmdCount) * 100));
        // In DALI, device-type-specific commands must be preceded by ENABLE DEVICE TYPE, so type 6
        // is enabled right before the 0xEE query.
        await DALIManager.SendEnableDeviceType(6);
        cb?.Invoke(Convert.ToInt32((++sentCount / cmdCount) * 100));
        // The query is sent once to the short address. A null answer means no reply was received.
        var dimCurve = await DALIManager.SendDataWithAnswer(shortAddr, 0xEE, DaliAddressType.SHORT_ADDRESS, DaliCommand.CommandRepeatOptions.ONE_TIME);
        cb?.Invoke(Convert.ToInt32((++sentCount / cmdCount) * 100));
        // Quiescent mode is stopped before the answer is checked, so the bus leaves it even when
        // the query got no reply.
        if (isBlockDA24)
            await DALIManager.SendStopQuiescentModeCmd();
        cb?.Invoke(Convert.ToInt32((++sentCount / cmdCount) * 100));
        if (dimCurve == null)
        {
            await SendOperationFailureAsync();
            IsBusy = false;
            return false;
        }

        Dispatcher.UIThread.Invoke(() =>
        {
            // The raw answer byte is stored as the LED subpage's curve value on the UI thread.
            DALILEDSubpageViewModel.AlogrithmCurve = dimCurve.Value;
        });
        return true;
    }
    
    public async Task<bool> _OnReadLTP(byte shortAddr, Action<int> cb = null)
    {
        // Bank 0x13 holds the temperature protection block. Its mapping starts at offset 4, and
        // only the subpage update is sent to the UI thread.
        byte[] mbData = await DALIManager.Get102EntireMemoryBankData(shortAddr, 0x13, progress =>
        {
            cb?.Invoke(progress);
        });
        if (mbData.Length > 0)
        {
            _ProductMappings.Activate(MemoryLayoutMapping.MappingType.DALI_MB);

            string jsonData = NativeMapping.GetJsonValuesFromDataByNameByInstance(_ProductMappings.DALIMappingInstancePtr, NFCDataNames.NFC_DATA_ADDR_FUNC_LUMINAIRE_TEMPERATURE_PROTECTION_NAME, mbData.Skip(4).ToArray());
            var memoryData = MappingHelper.ParseMemoryData(jsonData);
            Dispatcher.UIThread.Invoke(() =>
            {
                LuminaireTemperatureProtectionSubpageViewModel.Update(Parameters.MappingToParamItem(NFCDataNames.NFC_DATA_ADDR_FUNC_LUMINAIRE_TEMPERATURE_PROTECTION_NAME, "", memoryData, new List<PropReportItemType>()));
            });
            return true;
        }

        return false;
    }
    
    public async Task<bool> _OnReadAMP(byte shortAddr, Action<int> cb = null)
    {
        // Bank 0x14 is decoded at offset 4. Here activation, decoding and the update all run
        // inside the UI-thread dispatch.
        byte[] mbData = await DALIManager.Get102EntireMemoryBankData(shortAddr, 0x14, progress =>
        {
            cb?.Invoke(progress);
        });
        if (mbData.Length > 0)
        {
            Dispatcher.UIThread.Invoke(() =>
            {
                _ProductMappings.Activate(MemoryLayoutMapping.MappingType.DALI_MB);
                string jsonData = NativeMapping.GetJsonValuesFromDataByNameByInstance(_ProductMappings.DALIMappingInstancePtr, NFCDataNames.NFC_DATA_ADDR_FUNC_AC_AMPLITUDE_DIMMING_NAME, mbData.Skip(4).ToArray());
                var memoryData = MappingHelper.ParseMemoryData(jsonData);
                ACAmplitudeDimmingSubpageViewModel.Update(Parameters.MappingToParamItem(NFCDataNames.NFC_DATA_ADDR_FUNC_AC_AMPLITUDE_DIMMING_NAME, "", memoryData, new List<PropReportItemType>()));
            });
            return true;
        }

        return false;
    }
    
    public async Task<bool> _OnReadEOL(byte shortAddr, Action<int> cb = null)
    {
        // The end-of-life block comes from bank 0x15, decoded at offset 4, and is applied on the
        // calling thread.
        byte[] mbData = await DALIManager.Get102EntireMemoryBankData(shortAddr, 0x15, progress =>
        {
            cb?.Invoke(progress);
        });
        if (mbData.Length > 0)
        {
            _ProductMappings.Activate(MemoryLayoutMapping.MappingType.DALI_MB);

            string jsonData = NativeMapping.GetJsonValuesFromDataByNameByInstance(_ProductMappings.DALIMappingInstancePtr, NFCDataNames.NFC_DATA_ADDR_FUNC_END_OF_LIFE_NAME, mbData.Skip(4).ToArray());
            var memoryData = MappingHelper.ParseMemoryData(jsonData);
            EndOfLifeSubpageViewModel.Update(Parameters.MappingToParamItem(NFCDataNames.NFC_DATA_ADDR_FUNC_END_OF_LIFE_NAME, "", memoryData, new List<PropReportItemType>()));
            return true;
        }

        return false;
    }
    
    public async Task<bool> _OnReadNESM(byte shortAddr, Action<int> cb = null)
    {
        // The night energy saving block comes from bank 0x16, decoded at offset 4. A failed read
        // returns false without notifying the user.
        byte[] mbData = await DALIManager.Get102EntireMemoryBankData(shortAddr, 0x16, progress =>
        {
            cb?.Invoke(progress);
        });
        if (mbData.Length > 0)
        {
            _ProductMappings.Activate(MemoryLayoutMapping.MappingType.DALI_MB);

            string jsonData = NativeMapping.GetJsonValuesFromDataByNameByInstance(_ProductMappings.DALIMappingInstancePtr, NFCDataNames.NFC_DATA_ADDR_FUNC_NIGHT_ENERGY_SAVING_MODE_NAME, mbData.Skip(4).ToArray());
            var memoryData = MappingHelper.ParseMemoryData(jsonData);
            NightEnergySavingModeSubpageViewModel.Update(Parameters.MappingToParamItem(NFCDataNames.NFC_DATA_ADDR_FUNC_NIGHT_ENERGY_SAVING_MODE_NAME, "", memoryData, new List<PropReportItemType>()));
            return true;
        }

        return false;
    }

    #endregion

    #region UI settings

    /// <summary>
    /// The host becomes both the main and the interface window, and the quick test, scene and
    /// command view models get the same owner window.
    /// </summary>
    public void SetWindow(Window hostWnd)
    {
        _MainWindow = hostWnd;
        _InterfaceWindow = hostWnd;
        DALIQuickTestSubpageViewModel.SetWindow(_MainWindow);
        SceneSubpageViewModel.SetWindow(_MainWindow);
        DALICommandsViewModel.SetWindow(_MainWindow);
    }

    /// <summary>
    /// The tab contract (IInterfaceView): read, save and write act on the function tab shown.
    /// </summary>
    public Task OnWrite() => OnWrite(null);

    /// <summary>
    /// The tab index is cast to the function enum. The read is started but not awaited, so this
    /// returns at once.
    /// </summary>
    public void OnRead() => OnReadFunctionAsync((DALIFunctionIndexEnums)FunctionTabIndex);

    public void OnSave() => OnSaveFunctionAsync((DALIFunctionIndexEnums)FunctionTabIndex);

    /// <summary>
    /// The DALI tab loads no configuration file.
    /// </summary>
    public void OnLoad()
    {
        // Calling this always throws NotSupportedException.
        throw new NotSupportedException();
    }

    /// <summary>
    /// Builds a fresh snapshot of the model, firmware, device type and current limits from the
    /// basic info subpage each time it is called.
    /// </summary>
    public NORMEMEX.Common.Product.BasicInfo GetBasicInfo()
    {
        return new NORMEMEX.Common.Product.BasicInfo
        {
            ProductModel = DALIBasicInfoSubpageViewModel.ModelName,
            FirmwareVersion = DALIBasicInfoSubpageViewModel.FirmwareVersion,
            DeviceTypeName = DALIBasicInfoSubpageViewModel.DeviceType,
            MinCurrent = DALIBasicInfoSubpageViewModel.MinCurrent,
            MaxCurrent = DALIBasicInfoSubpageViewModel.MaxCurrent
        };
    }

    public void SetAddressingWindow(Window hostWnd)
    {
        _AddressingWindow = hostWnd;
    }

    /// <summary>
    /// The returned task completes without waiting for the started read. The same holds for
    /// DoSaveFunction below.
    /// </summary>
    private async Task DoReadFunction()
    {
        OnReadFunctionAsync((DALIFunctionIndexEnums)FunctionTabIndex);
    }

    private async Task DoSaveFunction()
    {
        OnSaveFunctionAsync((DALIFunctionIndexEnums)FunctionTabIndex);
    }

    private async Task DoExport()
    {
        await _OnExportAsync();
    }

    private async Task ShowCommandsWindowAsync()
    {
        // The selected node is handed over and awaited before the window opens, so the command
        // view model starts with the current target.
        await DALICommandsViewModel.SetSelectedNode(_selectedNode);

        DALICommandsViewModel.EnableAllFunctions();
        DALICommandsWindow commandWnd = new DALICommandsWindow()
        {
            DataContext = DALICommandsViewModel
        };
        // The command view model is pointed at the new window before the dialog is shown modally
        // over the main window.
        DALICommandsViewModel.SetWindow( commandWnd );
        await commandWnd.ShowDialog(_MainWindow);
    }

    /// <summary>
    /// The range is applied only when the selected node has a real short address (not -1) and is
    /// colour-type. It goes to both setting channels and to both quick test view models, the local
    /// one and the one in the command window.
    /// </summary>
    private void ApplyColorTemperatureRange(int warmCT, int coldCT)
    {
        if (SelectedNode != null)
        {
            if (SelectedNode.ShortAddress != -1)
            {
                if (SelectedNode.DevType.TypeID == DaliDevType.DevTypeEnumeration.COLOUR) // tunable white
                {
                    DALISettingSubpageViewModel.Channel01VM.MinimumCT = warmCT;
                    DALISettingSubpageViewModel.Channel01VM.MaximumCT = coldCT;
                    DALISettingSubpageViewModel.Channel02VM.MinimumCT = warmCT;
                    DALISettingSubpageViewModel.Channel02VM.MaximumCT = coldCT;
                    DALICommandsViewModel.DALIQuickTestSubpageViewModel.MinColorTemperature = warmCT;
                    DALICommandsViewModel.DALIQuickTestSubpageViewModel.MaxColorTemperature = coldCT;
                    DALIQuickTestSubpageViewModel.MinColorTemperature = warmCT;
                    DALIQuickTestSubpageViewModel.MaxColorTemperature = coldCT;
                }
            }
        }
    }

    private async Task ShowInterfaceWindowAsync()
    {
        DALIInterfaceWindow wnd = new DALIInterfaceWindow()
        {
            DataContext = this
        };
        // While the dialog is open it stands in as _InterfaceWindow, so change-device prompts use
        // it as owner. After it closes, the main window is restored.
        _InterfaceWindow = wnd;
        await wnd.ShowDialog(_MainWindow);
        _InterfaceWindow = _MainWindow;
    }

    private async Task DoChangeDevice()
    {
        // The change-device confirmation is owned by whichever window is currently stored as the
        // interface window.
        ConfirmToChangeDevice(_InterfaceWindow);
    }

    private void OnDaliConnectionStatusChanged(int status)
    {
        // A completed device load and a disconnect both rebuild the bus list first, then restore
        // the selection in different ways.
        if (status == ((int)DaliConnectionStatus.LOAD_DALI_DEVICE_COMPLETED) ||
            status == ((int)DaliConnectionStatus.DISCONNECTED))
        {
            UpdateDALIBusList();
            if (status == (int)DaliConnectionStatus.LOAD_DALI_DEVICE_COMPLETED)
            {
                // After a load, the entry whose path matches the current device is reselected, and
                // it gets the check icon only if it reports a connection.
                for (int i = 0; i < DALIBusDeviceList.Count; i++)
                {
                    if (DALIBusDeviceList[i].DevicePath == DALIDevice.Instance.CurrentDevicePath)
                    {
                        SelectedDeviceItem = DALIBusDeviceList[i];
                        if (SelectedDeviceItem.IsConnected)
                        {
                            SelectedDeviceItem.Icon =
                                AssetsHelper.LoadImageFromResource(
                                    new Uri("avares://NORMEMEX/Assets/pngs/ic_check.png"));
                        }
                    }
                }
            }
            else if (status == (int)DaliConnectionStatus.DISCONNECTED)
            {
                // If the current device has disappeared, the first listed device is selected and
                // opened, and its connection flag takes the result of Open. With no devices left,
                // both tree roots reset to "NO Device" and the root becomes the selected node.
                var result = DALIBusDeviceList.ToList()
                    .Exists(x => x.DevicePath == DALIDevice.Instance.CurrentDevicePath);
                if (!result)
                {
                    if (DALIBusDeviceList.Count > 0)
                    {
                        var item = DALIBusDeviceList.First();
                        DALIDevice.Instance.SelectDevice(item.DevicePath);
                        SelectedDeviceItem = item;
                        bool opened = DALIDevice.Instance.Open();
                        item.IsConnected = opened;
                        if (item.IsConnected)
                        {
                            item.Icon =
                                AssetsHelper.LoadImageFromResource(
                                    new Uri("avares://NORMEMEX/Assets/pngs/ic_check.png"));
                        }
                    }
                    else
                    {
                        DeviceNodes.First().Title = "NO Device";
                        DeviceNodes.First().SubNodes.Clear();
                        SelectedNode = DeviceNodes.First();

                        AddressingDeviceNodes.First().Title = "NO Device";
                        AddressingDeviceNodes.First().SubNodes.Clear();
                    }
                }
                else
                {
                    for (int i = 0; i < DALIBusDeviceList.Count; i++)
                    {
                        if (DALIBusDeviceList[i].DevicePath == DALIDevice.Instance.CurrentDevicePath)
                        {
                            SelectedDeviceItem = DALIBusDeviceList[i];
                        }
                    }
                }
            }
        }
        else if (status == ((int)DaliConnectionStatus.OPENED))
        {
            // Both tree roots are titled ProductName(SerialNumber) for the opened device.
            DeviceNodes.First().Title =
                $"{DALIDevice.Instance.CurrentProductName}({DALIDevice.Instance.CurrentSerialNumber})";
            AddressingDeviceNodes.First().Title =
                $"{DALIDevice.Instance.CurrentProductName}({DALIDevice.Instance.CurrentSerialNumber})";
            Console.WriteLine("[Message Arrival] connect to {0}", DALIDevice.Instance.CurrentDevicePath);
            // Only the entry matching the current path is marked connected and gets the check
            // icon. Every other entry is marked disconnected and greyed out.
            for (int i = 0; i < DALIBusDeviceList.Count; i++)
            {
                if (DALIBusDeviceList[i].DevicePath == DALIDevice.Instance.CurrentDevicePath)
                {
                    DALIBusDeviceList[i].IsConnected = true;
                    DALIBusDeviceList[i].Icon = AssetsHelper.LoadImageFromResource(
                        new Uri("avares://NORMEMEX/Assets/pngs/ic_check.png"));
                    SelectedDeviceItem = DALIBusDeviceList[i];
                }
                else
                {
                    DALIBusDeviceList[i].IsConnected = false;
                    DALIBusDeviceList[i].Icon = AssetsHelper.LoadImageFromResource(
                        new Uri("avares://NORMEMEX/Assets/pngs/ic_error_gray.png"));
                }
            }
        }
        else if (status == (int)DaliConnectionStatus.CLOSED)
        {
            // Closing clears both trees the same way as a disconnect with no devices left.
            DeviceNodes.First().Title = "NO Device";
            DeviceNodes.First().SubNodes.Clear();
            SelectedNode = DeviceNodes.First();
        
            AddressingDeviceNodes.First().Title = "NO Device";
            AddressingDeviceNodes.First().SubNodes.Clear();
        }
    }

    private void AddGroupNode(int groupId)
    {
        // A "Group n" node is added under each root, so a groupId of 3 gives "Group 3". The main
        // tree's copy gets a new placeholder parent flagged IsRoot rather than a reference to the
        // actual root.
        DeviceNodes.First().SubNodes?.Add(new DeviceNode()
        {
            Title = $"Group {groupId}",
            Icon =
                AssetsHelper.LoadImageFromResource(new Uri(
                    "avares://NORMEMEX/Assets/pngs/ic_group.png")),
            GroupID = groupId,
            ParentNode = new DeviceNode()
            {
                IsRoot = true
            }
        });
        // The addressing tree's copy has no parent set.
        AddressingDeviceNodes.First().SubNodes?.Add(new DeviceNode()
        {
            Title = $"Group {groupId}",
            Icon =
                AssetsHelper.LoadImageFromResource(new Uri(
                    "avares://NORMEMEX/Assets/pngs/ic_group.png")),
            GroupID = groupId
        });
    }

    #endregion
}
