/*
 * Drives the read and save actions for one addressed DALI device and pushes the answers into the
 * setting, scene and group subpage models. OnSaveFunctionAsync and OnReadFunctionAsync run on a
 * background task and share DALIDevice.Instance.isBusy as a guard against overlapping operations.
 * Each one opens a progress window on the UI thread and dispatches on the function index to a
 * `_OnWrite…` or `_OnRead…` helper. Progress is reported through a percentage callback, and
 * failures are reported through Avalonia message boxes. The read helpers query the bus through
 * DALIManager, bracketing the queries with quiescent-mode start and stop when BlockDA24 is
 * enabled, and only then update view-model state.
 */
using Avalonia.Controls;
using Avalonia.Threading;
using NORMEMEX.Common;
using NORMEMEX.Common.Config;
using NORMEMEX.Common.Constants;
using NORMEMEX.Common.Devices;
using NORMEMEX.Common.Devices.DALI;
using NORMEMEX.Common.Product;
using NORMEMEX.Common.Utils;
using NORMEMEX.Helpers;
using NORMEMEX.ViewModels.Common;
using NORMEMEX.ViewModels.Controls.Configs;
using NORMEMEX.Views.IDALI;
using DynamicData;
using DynamicData.Binding;
using MsBox.Avalonia;
using MsBox.Avalonia.Base;
using MsBox.Avalonia.Enums;
using ReactiveUI;
using SkiaSharp;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Threading;
using System.Threading.Tasks;
using static NORMEMEX.Common.Config.ParamItemType;

namespace NORMEMEX.ViewModels.IDALI
{
    public partial class DALIInterfaceViewModel : ViewModelBase, IInterfaceView
    {
        /// <summary>
        /// Shows a modal error box owned by the main window. InvokeAsync marshals the call onto the
        /// UI thread, and the returned task completes once the dialog has been dismissed, so
        /// callers can await the user's acknowledgement from a background thread.
        /// </summary>
        private Task SendFoundProductFailureAsync()
        {
            return Dispatcher.UIThread.InvokeAsync(async () =>
            {
                var box = MessageBoxManager
                   .GetMessageBoxStandard("Error", "Not found product!",
                       ButtonEnum.Ok, Icon.Error, Avalonia.Controls.WindowStartupLocation.CenterScreen);
                await box.ShowWindowDialogAsync(_MainWindow);
            });
        }

        /// <summary>
        /// Same pattern as the product error, but names the short address with an "A" prefix, so
        /// address 5 reads "Not found device: A5".
        /// </summary>
        private Task SendFoundDeviceFailureAsync(byte shortAddr)
        {
            return Dispatcher.UIThread.InvokeAsync(async () =>
            {
                var box = MessageBoxManager
                   .GetMessageBoxStandard("Error", $"Not found device: A{shortAddr}",
                       ButtonEnum.Ok, Icon.Error, Avalonia.Controls.WindowStartupLocation.CenterScreen);
                await box.ShowWindowDialogAsync(_MainWindow);
            });
        }

        /// <summary>
        /// The optional owner lets a caller parent the error to the progress window that is
        /// currently open. With no owner given, the box falls back to the main window.
        /// </summary>
        private Task SendOperationFailureAsync(Window wnd = null)
        {
            return Dispatcher.UIThread.InvokeAsync(async () =>
            {
                var box = MessageBoxManager
                   .GetMessageBoxStandard("Error", "Operation failure",
                       ButtonEnum.Ok, Icon.Error, Avalonia.Controls.WindowStartupLocation.CenterScreen);
                await box.ShowWindowDialogAsync(wnd ?? _MainWindow);
            });
        }

        public void UpdateDALIBusList()
        {
            var devices = DALIDevice.Instance.Devices;
            // The list is cleared first so repeated refreshes replace the entries instead of
            // appending duplicates.
            DALIBusDeviceList.Clear();
            List<DALIBusItem> bus = new List<DALIBusItem>();
            devices.ForEach(x =>
            {
                // Each known device becomes one bus entry. Only the entry whose path equals
                // CurrentDevicePath is flagged as connected, and every entry gets the same gray
                // error icon.
                bus.Add(new DALIBusItem
                {
                    IsConnected = x.devicePath == DALIDevice.Instance.CurrentDevicePath,
                    Name = $"{x.productName}({x.identificationName})",
                    DevicePath = x.devicePath,

                    Icon = AssetsHelper.LoadImageFromResource(new Uri("avares://NORMEMEX/Assets/pngs/ic_error_gray.png"))

                });
            });
            // AddRange is skipped when nothing was found, so an empty device list simply leaves
            // the bus list cleared.
            if (bus.Count > 0)
            {
                DALIBusDeviceList.AddRange(bus);
            }
        }

        /// <summary>
        /// Recomputes the device counters for both trees, DeviceNodes and AddressingDeviceNodes,
        /// using the same rule, and only for root nodes.
        /// </summary>
        public void CalculateDeviceCount()
        {
            foreach (var item in DeviceNodes)
            {
                if (item.IsRoot)
                {
                    var nodes = item.SubNodes;
                    foreach (var node in nodes)
                    {
                        // A child's count is just its direct SubNodes count, and duplicates are
                        // not removed at this level.
                        node.DeviceCount = node.SubNodes.Count;
                    }
                    // The root counts distinct non-negative short addresses across its children
                    // and their subnodes, with each child included through Append. Example: child
                    // A (address -1) holds subnodes 3 and 5, and child B (address 3) has none. The
                    // addresses gathered are {3, 5, 3}, which gives a root count of 2.
                    var count = nodes.SelectMany(x => x.SubNodes.Append(x)).Where(x => x.ShortAddress >= 0).Select(node => node.ShortAddress).Distinct().Count();
                    item.DeviceCount = count;
                }
            }

            foreach (var item in AddressingDeviceNodes)
            {
                if (item.IsRoot)
                {
                    var nodes = item.SubNodes;
                    foreach (var node in nodes)
                    {
                        node.DeviceCount = node.SubNodes.Count;
                    }
                    var count = nodes.SelectMany(x => x.SubNodes.Append(x)).Where(x => x.ShortAddress >= 0).Select(node => node.ShortAddress).Distinct().Count();
                    item.DeviceCount = count;
                }
            }
        }

        /// <summary>
        /// Returns at once: the work runs on a thread-pool task, and all outcomes, including
        /// failures, reach the user through dialogs rather than through the caller.
        /// </summary>
        public void OnSaveFunctionAsync(DALIFunctionIndexEnums index)
        {
            Task.Run(async () =>
            {
                try
                {
                    // When another operation holds the busy flag, the user gets an error box and
                    // no bus traffic is started.
                    if (DALIDevice.Instance.isBusy)
                    {
                        await SendOperationFailureAsync();
                        return;
                    }
                    DALIDevice.Instance.isBusy = true;

                    // The progress window is created on the UI thread and stored on
                    // DALIDevice.Instance, so later failure dialogs can be parented to it through
                    // Opration_Wnd_WritingFloat.
                    Dispatcher.UIThread.Post(() =>
                    {
                        Wnd_WritingFloat wnd = new Wnd_WritingFloat();
                        wnd.ViewModel.Title = $"{此功能K1}";
                        wnd.ShowOnScreenCenter(_MainWindow);
                        wnd._MainWindow = _MainWindow;
                        DALIDevice.Instance.Opration_Wnd_WritingFloat = wnd;
                        wnd.ShowDialog(_MainWindow);
                    });

                    // Convert.ToByte throws OverflowException for a short address below 0 or above
                    // 255. The catch block below then logs the error, closes the progress bar and
                    // shows the failure box.
                    byte shortAddr = Convert.ToByte(SelectedNode.ShortAddress);
                    bool isBlockDA24 = Convert.ToBoolean(DALISettingSubpageViewModel.Channel01VM.BlockDA24Enable);

                    BusyTips = $"{此功能K2}...";
                    bool ret = false;
                    switch (index)
                    {
                        case DALIFunctionIndexEnums.DALI_FUNC_INDEX:
                            {
                                // Progress percentages from the helper go to SetWritingBusyTips,
                                // and the helper's bool result decides between the failure box and
                                // the bus-list refresh.
                                ret = await _OnWriteDALISetting(shortAddr, isBlockDA24, cb: (v) => { SetWritingBusyTips(v); });
                                break;
                            }
                        case DALIFunctionIndexEnums.SCENES_FUNC_INDEX:
                            {
                                ret = await _OnWriteScene(shortAddr, isBlockDA24, cb: (v) => { SetWritingBusyTips(v); });
                                break;
                            }
                        case DALIFunctionIndexEnums.GROUPS_FUNC_INDEX:
                            {
                                ret = await _OnWriteGroup(shortAddr, isBlockDA24, cb: (v) => { SetWritingBusyTips(v); });
                                break;
                            }
                        default:
                            {
                                // the other pages are written (and their outcome shown) by OnWrite
                                await OnWrite(null, index);
                                ret = true;
                                break;
                            }
                    }
                    // A false result is reported over the progress window. A successful save also
                    // rebuilds the bus list, which the read path does not do.
                    if (!ret)
                    {
                        await SendOperationFailureAsync(DALIDevice.Instance.Opration_Wnd_WritingFloat as Window);
                    }
                    else
                    {
                        UpdateDALIBusList();
                    }

                    // The progress bar is closed on both the success and the failure branch, and
                    // the catch block closes it as well.
                    await CloseProgressBar();
                }
                catch (Exception ex)
                {
                    // Any exception inside the task ends up here, because nothing awaits the
                    // Task.Run result, so logging is the only trace apart from the dialog.
                    LogHelper.PrintError($"OnSaveFunction_{index}: {ex.Message}, stack: {ex.StackTrace}");
                    await CloseProgressBar();
                    await SendOperationFailureAsync();
                }
                finally
                {
                    // The busy flag is released in finally, so an exception thrown by a helper
                    // cannot leave later operations blocked.
                    DALIDevice.Instance.isBusy = false;
                }
            });
        }

        /// <summary>
        /// Mirrors OnSaveFunctionAsync for reads. It shares the same busy guard and progress
        /// window, reports progress through SetReadingBusyTips, and does not refresh the bus list
        /// on success.
        /// </summary>
        public void OnReadFunctionAsync(DALIFunctionIndexEnums index)
        {
            Task.Run(async () =>
            {
                try
                {
                    if (DALIDevice.Instance.isBusy)
                    {
                        await SendOperationFailureAsync();
                        return;
                    }
                    DALIDevice.Instance.isBusy = true;

                    Dispatcher.UIThread.Post(() =>
                    {
                        Wnd_WritingFloat wnd = new Wnd_WritingFloat();
                        wnd.ViewModel.Title = $"{此功能K3}";
                        wnd.ShowOnScreenCenter(_MainWindow);
                        wnd._MainWindow = _MainWindow;
                        DALIDevice.Instance.Opration_Wnd_WritingFloat = wnd;
                        wnd.ShowDialog(_MainWindow);
                    });

                    byte shortAddr = Convert.ToByte(SelectedNode.ShortAddress);
                    bool isBlockDA24 = Convert.ToBoolean(DALISettingSubpageViewModel.Channel01VM.BlockDA24Enable);

                    BusyTips = $"{此功能K4}...";
                    bool ret = false;
                    switch (index)
                    {
                        case DALIFunctionIndexEnums.DALI_FUNC_INDEX:
                            {
                                ret = await _OnReadDALISetting(shortAddr, isBlockDA24, cb: (v) => { SetReadingBusyTips(v); });
                                break;
                            }
                        case DALIFunctionIndexEnums.SCENES_FUNC_INDEX:
                            {
                                ret = await _OnReadScene(shortAddr, isBlockDA24, cb: (v) => { SetReadingBusyTips(v); });
                                break;
                            }
                        case DALIFunctionIndexEnums.GROUPS_FUNC_INDEX:
                            {
                                ret = await _OnReadGroup(shortAddr, isBlockDA24, cb: (v) => { SetReadingBusyTips(v); });
                                break;
                            }
                        default:
                            {
                                // the other pages are read (and a failure shown) by _OnReload
                                await _OnReload(index);
                                ret = true;
                                break;
                            }
                    }
                    if (!ret)
                    {
                        await SendOperationFailureAsync(DALIDevice.Instance.Opration_Wnd_WritingFloat as Window);
                    }
                    
                    await CloseProgressBar();
                }
                catch (Exception ex)
                {
                    LogHelper.PrintError($"OnReadFunction_{index}: {ex.Message}, stack: {ex.StackTrace}");
                    await CloseProgressBar();
                    await SendOperationFailureAsync();
                }
                finally
                {
                    DALIDevice.Instance.isBusy = false;
                }
            });
        }

        /// <summary>
        /// Reads the dimming parameters of one device and, only if every base query answered, hands
        /// them to DALISettingSubpageViewModel as one ParamItemType. Colour-temperature values are
        /// added for colour devices when their reads succeed. Returns false, without updating the
        /// page, if any of the six base answers is missing.
        /// </summary>
        private async Task<bool> _OnReadDALISetting(byte shortAddr, bool isBlockDA24 = true, Action<int> cb = null)
        {
            // Quiescent mode is started only when the caller asks for it. Other read helpers pass
            // false here because they manage the mode themselves.
            if (isBlockDA24)
                await DALIManager.SendStartQuiescentModeCmd();

            bool isDT8 = SelectedNode.DevType.TypeID == DaliDevType.DevTypeEnumeration.COLOUR;

            // The progress total is 6 base queries, plus for colour devices two 4-step colour
            // reads: 6 + 2 × 4 = 14. For a non-colour device, the first answer reports 1 / 6 × 100
            // = 16.67, which rounds to 17.
            double cmdCount = isDT8 ? 14 : 6;
            double sentCount = 0;

            var item = new ParamItemType
            {
                name = NFCDataNames.NFC_DATA_ADDR_FUNC_DALI_SETTING_NAME
            };

            // ShowCT is set from the device type before any query, so the page's
            // colour-temperature controls follow the device even when the read later fails.
            DALISettingSubpageViewModel.Channel01VM.ShowCT = isDT8;
            var minLevel = await DALIManager.SendDataWithAnswer(shortAddr, 0xA2);
            cb?.Invoke(Convert.ToInt32(++sentCount / cmdCount * 100));

            var maxLevel = await DALIManager.SendDataWithAnswer(shortAddr, 0xA1);
            cb?.Invoke(Convert.ToInt32(++sentCount / cmdCount * 100));

            var physicalMinLevel = await DALIManager.SendDataWithAnswer(shortAddr, 0x9A);
            cb?.Invoke(Convert.ToInt32(++sentCount / cmdCount * 100));

            var powerOnLevel = await DALIManager.SendDataWithAnswer(shortAddr, 0xA3);
            cb?.Invoke(Convert.ToInt32(++sentCount / cmdCount * 100));

            // Each colour read repeats the full sequence (the DTR0 value, enabling device type
            // 0x08, then the high and low answers) immediately before its queries instead of
            // reusing an earlier setup.
            if (isDT8)
            {
                // query power on color
                await DALIManager.Send102DTR0Cmd(0xE2);
                cb?.Invoke(Convert.ToInt32(++sentCount / cmdCount * 100));

                await DALIManager.SendEnableDeviceType(0x08);
                cb?.Invoke(Convert.ToInt32(++sentCount / cmdCount * 100));

                var colorH = await DALIManager.SendDataWithAnswer(shortAddr, 0xFA);
                cb?.Invoke(Convert.ToInt32(++sentCount / cmdCount * 100));

                var colorL = await DALIManager.SendDataWithAnswer(shortAddr, 0x98);
                cb?.Invoke(Convert.ToInt32(++sentCount / cmdCount * 100));

                // A missing colour answer only skips this property and does not fail the read.
                if (colorH != null && colorL != null)
                {
                    // The two answer bytes form one 16-bit mirek value, high byte first. For
                    // example, 0x01 and 0x2C give 0x012C, which is 300.
                    var powerOnLevelCTMirek = (colorH.Value << 8 | colorL.Value);
                    var addr = new PropItemType
                    {
                        name = "power_on_color_temperature",
                        value = powerOnLevelCTMirek
                    };
                    item.props.Add(addr);
                }
            }

            // The base queries are interleaved with the colour reads, so the order of the two
            // colour blocks follows the order of the levels they belong to.
            var failureLevel = await DALIManager.SendDataWithAnswer(shortAddr, 0xA4);
            cb?.Invoke(Convert.ToInt32(++sentCount / cmdCount * 100));

            if (isDT8)
            {
                // query system failure color
                await DALIManager.Send102DTR0Cmd(0xE2);
                cb?.Invoke(Convert.ToInt32(++sentCount / cmdCount * 100));

                await DALIManager.SendEnableDeviceType(0x08);
                cb?.Invoke(Convert.ToInt32(++sentCount / cmdCount * 100));

                var colorH = await DALIManager.SendDataWithAnswer(shortAddr, 0xFA);
                cb?.Invoke(Convert.ToInt32(++sentCount / cmdCount * 100));

                var colorL = await DALIManager.SendDataWithAnswer(shortAddr, 0x98);
                cb?.Invoke(Convert.ToInt32(++sentCount / cmdCount * 100));

                if (colorH != null && colorL != null)
                {
                    var sysFailureLevelCTMirek = (colorH.Value << 8 | colorL.Value);
                    var addr = new PropItemType
                    {
                        name = "system_failure_color_temperature",
                        value = sysFailureLevelCTMirek
                    };
                    item.props.Add(addr);
                }
            }

            var fadeTimeRate = await DALIManager.SendDataWithAnswer(shortAddr, 0xA5);
            cb?.Invoke(Convert.ToInt32(++sentCount / cmdCount * 100));

            // The failure check covers only the six base answers. Quiescent mode is still stopped
            // before returning false, so the bus is not left blocked.
            if (!(minLevel != null && maxLevel != null && physicalMinLevel != null && powerOnLevel != null && failureLevel != null && fadeTimeRate != null))
            {
                if (isBlockDA24)
                    await DALIManager.SendStopQuiescentModeCmd();
                return false;
            }
            else
            {
                {
                    var addr = new PropItemType
                    {
                        name = "minimum_level",
                        value = (int)minLevel
                    };
                    item.props.Add(addr);
                }

                {
                    var addr = new PropItemType
                    {
                        name = "maximum_level",
                        value = (int)maxLevel
                    };
                    item.props.Add(addr);
                }

                {
                    var addr = new PropItemType
                    {
                        name = "physical_minimun_level",
                        value = (int)physicalMinLevel
                    };
                    item.props.Add(addr);
                }

                {
                    var addr = new PropItemType
                    {
                        name = "power_on_level",
                        value = (int)powerOnLevel
                    };
                    item.props.Add(addr);
                }

                {
                    var addr = new PropItemType
                    {
                        name = "system_failure_level",
                        value = (int)failureLevel
                    };
                    item.props.Add(addr);
                }

                {
                    var addr = new PropItemType
                    {
                        name = "fade_time_rate",
                        value = (int)fadeTimeRate
                    };
                    item.props.Add(addr);
                }

                // The page update happens only after every property has been collected, so a
                // failed read leaves the page unchanged.
                DALISettingSubpageViewModel.Update(item, false);
                if (isBlockDA24)
                    await DALIManager.SendStopQuiescentModeCmd();
                return true;
            }
        }

        /// <summary>
        /// Reads all 16 scenes of one device and applies them to the two scene-page model lists.
        /// Before that, it refreshes the colour range (colour devices only) and the DALI settings,
        /// because the scene ranges, dimming curve and colour bounds used below are taken from
        /// those pages.
        /// </summary>
        private async Task<bool> _OnReadScene(byte shortAddr, bool isBlockDA24, Action<int> cb = null)
        {
            if (isBlockDA24)
                await DALIManager.SendStartQuiescentModeCmd();

            bool isDT8 = SelectedNode.DevType.TypeID == DaliDevType.DevTypeEnumeration.COLOUR;

            // These are fixed progress blocks credited after the sub-reads, whose own callbacks
            // are not passed in. Each scene costs 1 query, or 9 for colour devices (1 level, 4 to
            // read the colour value, and up to 4 more). Totals: 16 + 16 + 16 × 9 = 176 for colour
            // devices, and 8 + 16 × 1 = 24 otherwise.
            int colorCmdCount = isDT8 ? 16 : 0;
            int daliSettingCmdCount = isDT8 ? 16 : 8;
            int preCmdCount = colorCmdCount + daliSettingCmdCount;

            double cmdCount = preCmdCount + 16 * (isDT8 ? 9 : 1);
            double sentCount = 0;

            if (isDT8)
            {
                await _OnReadColourRange(shortAddr, false);
                sentCount += colorCmdCount;
                cb?.Invoke(Convert.ToInt32(sentCount / cmdCount * 100));
            }

            // Both sub-reads run with isBlockDA24 set to false, so quiescent mode stays under this
            // method's control for the whole scene read.
            await _OnReadDALISetting(shortAddr, false);
            sentCount += daliSettingCmdCount;
            cb?.Invoke(Convert.ToInt32(sentCount / cmdCount * 100));

            List<SceneIntensityAndCT> sceneIntensityAndCTs = new List<SceneIntensityAndCT>();

            // Scene i is queried with the base command plus i, which covers scenes 0 to 15 in
            // order.
            int querySceneLevelBaseCmdAddr = 0xB0;
            for (int i = 0; i < 16; i++)
            {
                var level = await DALIManager.SendDataWithAnswer(shortAddr, (byte)(querySceneLevelBaseCmdAddr + i));
                cb?.Invoke(Convert.ToInt32(++sentCount / cmdCount * 100));

                // A missing level aborts the whole read before any scene model is touched.
                if (level == null)
                {
                    await DALIManager.SendStopQuiescentModeCmd();
                    return false;
                }

                // -1 marks "no colour value read". A scene keeping -1 leaves its
                // colour-temperature fields unchanged further down.
                int colorValueMirek = -1;
                if (isDT8)
                {
                    await DALIManager.Send102DTR0Cmd(0xF0);
                    cb?.Invoke(Convert.ToInt32(++sentCount / cmdCount * 100));

                    await DALIManager.SendEnableDeviceType(0x08);
                    cb?.Invoke(Convert.ToInt32(++sentCount / cmdCount * 100));

                    var valueH = await DALIManager.SendDataWithAnswer(shortAddr, 0xFA);
                    cb?.Invoke(Convert.ToInt32(++sentCount / cmdCount * 100));

                    var valueL = await DALIManager.SendDataWithAnswer(shortAddr, 0x98);
                    cb?.Invoke(Convert.ToInt32(++sentCount / cmdCount * 100));

                    if (valueH == null || valueL == null)
                    {
                        await DALIManager.SendStopQuiescentModeCmd();
                        return false;
                    }

                    // The first 16-bit reply decides what happens next. With 0x20 in both bytes,
                    // the colour value is read by a second four-step sequence. With 0xFF in both
                    // bytes, the value is taken as masked. Any other reply leaves the value at -1.
                    if (valueH == 0x20 && valueL == 0x20)
                    {
                        await DALIManager.Send102DTR0Cmd(0xE2);
                        cb?.Invoke(Convert.ToInt32(++sentCount / cmdCount * 100));

                        await DALIManager.SendEnableDeviceType(0x08);
                        cb?.Invoke(Convert.ToInt32(++sentCount / cmdCount * 100));

                        var colorValueH = await DALIManager.SendDataWithAnswer(shortAddr, 0xFA);
                        cb?.Invoke(Convert.ToInt32(++sentCount / cmdCount * 100));

                        var colorValueL = await DALIManager.SendDataWithAnswer(shortAddr, 0x98);
                        cb?.Invoke(Convert.ToInt32(++sentCount / cmdCount * 100));

                        if (colorValueH != null && colorValueL != null)
                        {
                            colorValueMirek = (colorValueH.Value << 8 | colorValueL.Value);
                        }
                    }
                    else if (valueH == 0xFF && valueL == 0xFF)
                    {
                        // The masked value is stored as 0xFFFF, and the four skipped steps are
                        // still credited so the progress total stays at 9 per scene.
                        colorValueMirek = 0xFFFF;
                        sentCount += 4;
                        cb?.Invoke(Convert.ToInt32(sentCount / cmdCount * 100));
                    }
                }

                sceneIntensityAndCTs.Add(new SceneIntensityAndCT
                {
                    Intensity = (int)level,
                    ColorTemperature = colorValueMirek
                });
            }

            {
                // A scene index above 7 selects the 8–15 model list, and lower indexes select the
                // 0–7 list. Within a list, the model is found by parsing its Index string and
                // comparing it to i.
                int count = sceneIntensityAndCTs.Count;
                for (int i = 0; i < count; i++)
                {
                    foreach (var sceneSettingViewModel in i > 7
                        ? SceneSubpageViewModel.Scene_8_To_15_Models
                        : SceneSubpageViewModel.Scene_0_To_7_Models)
                    {
                        if (int.Parse(sceneSettingViewModel.Index) == i)
                        {
                            // Level bounds come from the settings page that was just read. When
                            // MinimumLevel or MaximumLevel is null, 85 and 254 are used instead.
                            // The percentage labels use the same dimming curve.
                            sceneSettingViewModel.IntensityValueModel.Min =
                                DALISettingSubpageViewModel.Channel01VM.MinimumLevel ?? 85;
                            sceneSettingViewModel.IntensityValueModel.MinExt =
                                string.Format("({0}%)", DataUtils.CalculateLevelPercentage(sceneSettingViewModel.IntensityValueModel.Min, DALISettingSubpageViewModel.Channel01VM.AlogrithmCurve).ToString("0.00"));
                            sceneSettingViewModel.IntensityValueModel.Max =
                                DALISettingSubpageViewModel.Channel01VM.MaximumLevel ?? 254;
                            sceneSettingViewModel.IntensityValueModel.MaxExt =
                                string.Format("({0}%)", DataUtils.CalculateLevelPercentage(sceneSettingViewModel.IntensityValueModel.Max, DALISettingSubpageViewModel.Channel01VM.AlogrithmCurve).ToString("0.00"));

                            sceneSettingViewModel.WithColorTemperature = isDT8;
                            sceneSettingViewModel.DimmingCurve = DALISettingSubpageViewModel.Channel01VM.AlogrithmCurve;

                            // An intensity of 0xFF is shown as "MASK" and leaves the slider value
                            // untouched. Any other level is shown as a percentage on the current
                            // curve and also sets the slider value.
                            if (sceneIntensityAndCTs[i].Intensity == 0xFF)
                            {
                                sceneSettingViewModel.IntensityMask = true;
                                sceneSettingViewModel.IntensityText = "MASK";
                            }
                            else
                            {
                                sceneSettingViewModel.IntensityMask = false;
                                var percentageValue = DataUtils.CalculateLevelPercentage(sceneIntensityAndCTs[i].Intensity, DALISettingSubpageViewModel.Channel01VM.AlogrithmCurve).ToString("0.00");
                                sceneSettingViewModel.IntensityText = $"{percentageValue}%";
                                sceneSettingViewModel.IntensityValueModel.Value = sceneIntensityAndCTs[i].Intensity;
                            }

                            // Colour fields change only when a colour value was obtained. The
                            // bounds come from the tunable-white page, with 1500 and 6666 as
                            // fallbacks.
                            if (sceneIntensityAndCTs[i].ColorTemperature != -1)
                            {
                                // The bounds are passed through ColorTemperatureToMirek and back,
                                // so they are the kelvin values that the conversion produces, the
                                // same conversion used for the scene values.
                                var warmestValue = ColorUtil.MirekToColorTemperature(ColorUtil.ColorTemperatureToMirek(TunableWhiteSubpageViewModel.TCWarmestVM.Value ?? 1500));
                                var coolestValue = ColorUtil.MirekToColorTemperature(ColorUtil.ColorTemperatureToMirek(TunableWhiteSubpageViewModel.TCCoolestVM.Value ?? 6666));

                                sceneSettingViewModel.ColorTemperatureValueModel.Min = warmestValue;
                                sceneSettingViewModel.ColorTemperatureValueModel.Max = coolestValue;
                                sceneSettingViewModel.ColorTemperatureValueModel.MinExt = "(K)";
                                sceneSettingViewModel.ColorTemperatureValueModel.MaxExt = "(K)";

                                // 0xFFFF is the masked marker stored during the read. Any other
                                // mirek value is converted to kelvin for both the slider value and
                                // the label.
                                if (sceneIntensityAndCTs[i].ColorTemperature == 0xFFFF)
                                {
                                    sceneSettingViewModel.ColorTemperatureMask = true;
                                    sceneSettingViewModel.ColorTemperatureText = "MASK";
                                }
                                else
                                {
                                    sceneSettingViewModel.ColorTemperatureMask = false;
                                    var colorValueCT = ColorUtil.MirekToColorTemperature(sceneIntensityAndCTs[i].ColorTemperature);
                                    sceneSettingViewModel.ColorTemperatureValueModel.Value = colorValueCT;
                                    sceneSettingViewModel.ColorTemperatureText = $"{colorValueCT}K";
                                }
                            }

                            // For a colour scene, the checkbox is cleared only when both parts are
                            // masked. For example, intensity "MASK" with 4000K stays checked.
                            // Without colour, the intensity mask alone decides.
                            if (sceneSettingViewModel.WithColorTemperature)
                            {
                                sceneSettingViewModel.IsChecked = !(sceneSettingViewModel.IntensityMask && sceneSettingViewModel.ColorTemperatureMask);
                            }
                            else
                            {
                                sceneSettingViewModel.IsChecked = !sceneSettingViewModel.IntensityMask;
                            }
                        }
                    }
                }
            }

            if (isBlockDA24)
                await DALIManager.SendStopQuiescentModeCmd();
            return true;
        }

        /// <summary>
        /// Reads the device's 16 group memberships as two bytes and applies them, one bit per
        /// group, to GroupSubpageViewModel.GroupModels. A missing byte returns false without
        /// touching any group model.
        /// </summary>
        private async Task<bool> _OnReadGroup(byte shortAddr, bool isBlockDA24, Action<int> cb = null)
        {
            if (isBlockDA24)
            {
                await DALIManager.SendStartQuiescentModeCmd();
            }

            // Only two queries are counted, so progress jumps 50 then 100.
            double cmdCount = 2;
            double sentCount = 0;

            var groupValueH = await DALIManager.SendDataWithAnswer(shortAddr, 0xC1);
            cb?.Invoke(Convert.ToInt32(++sentCount / cmdCount * 100));

            var groupValueL = await DALIManager.SendDataWithAnswer(shortAddr, 0xC0);
            cb?.Invoke(Convert.ToInt32(++sentCount / cmdCount * 100));

            if (groupValueL == null || groupValueH == null)
            {
                await DALIManager.SendStopQuiescentModeCmd();
                return false;
            }
            else
            {
                // The high byte is shifted above the low byte. For example, H = 0x01 and L = 0x80
                // give 0x0180, which sets positions 7 and 8. Groups 7 and 8 are then selected and
                // all the others cleared.
                int value = (int)(groupValueH << 8 | groupValueL);
                for (int i = 0; i < 16; i++)
                {
                    // Every group model is overwritten, both through Selected and through Update,
                    // so memberships not present on the device are cleared rather than kept.
                    var groupBitValid = CommonUtils.GetBitValueFromInt(value, i) == 1;
                    GroupSubpageViewModel.GroupModels[i].Selected = groupBitValid;
                    GroupSubpageViewModel.GroupModels[i].Update(groupBitValid);
                }
            }

            // Quiescent mode is stopped only when this method started it.
            if (isBlockDA24)
                await DALIManager.SendStopQuiescentModeCmd();
            return true;
        }
    }
}
