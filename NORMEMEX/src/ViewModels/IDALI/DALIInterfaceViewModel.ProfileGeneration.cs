/*
 * Reads a DALI device's colour temperature limits and exports its settings as a profile that can
 * be saved as bin or hex files. The export first checks the DALI setting page, plus the CLO and
 * colour pages when they are supported, then opens an export dialog. Its export command runs on a
 * background task and writes identity data (hardware version, serial, model name, production week)
 * into the device's memory bank. It then reads the DALI setting, CLO and colour values back from
 * the device, with colour going through the range reader in this file. Finally it fills a
 * generation window's config groups from the page models and writes the chosen files. The page
 * models are shared state: the readers update them before the generation window reads from them.
 */
using Avalonia.Controls;
using Avalonia.Threading;
using NORMEMEX.Common;
using NORMEMEX.Common.Config;
using NORMEMEX.Common.Constants;
using NORMEMEX.Common.Devices.DALI;
using NORMEMEX.Helpers;
using NORMEMEX.ViewModels.Controls.Configs;
using NORMEMEX.ViewModels.Controls.Models;
using NORMEMEX.Views.IDALI;
using DynamicData;
using MsBox.Avalonia.Enums;
using ReactiveUI;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reactive.Linq;
using System.Threading.Tasks;
using System.Windows.Input;

namespace NORMEMEX.ViewModels.IDALI;

public partial class DALIInterfaceViewModel : ViewModelBase, IInterfaceView
{
    /// <summary>
    /// Reads four 16-bit values from the device at shortAddr and pushes them into
    /// TunableWhiteSubpageViewModel. Each value uses the same four-step round: set DTR0 to a
    /// selector (0x80 to 0x83), enable device type 0x08, then query 0xFA for the high byte and 0x98
    /// for the low byte. Returns false as soon as either byte of a value gets no answer, and leaves
    /// the page unchanged in that case. cb gets a percentage after every command sent.
    /// </summary>
    private async Task<bool> _OnReadColourRange(Byte shortAddr, Boolean isBlockDA24 = true, Action<int>? cb = null)
    {
        // When isBlockDA24 is true, the start command is paired with a stop command on every
        // return path below, including each early failure return.
        if (isBlockDA24)
            await DALIManager.SendStartQuiescentModeCmd();

        // cmdCount matches the sixteen progress callbacks below, so a full successful read reports
        // exactly 100. After the first command: 1 / 16 * 100 = 6.25, which Convert.ToInt32 rounds
        // to 6.
        double cmdCount = 16.0, sentCount = 0.0;


        // The selector goes into DTR0 before the device type is enabled and the two bytes are
        // queried. Each of the four rounds keeps this order and only changes the selector.
        await DALIManager.Send102DTR0Cmd((Byte)0x80, DaliCommand.CommandRepeatOptions.ONE_TIME);
        cb?.Invoke(Convert.ToInt32((++sentCount) / cmdCount * 100));

        await DALIManager.SendEnableDeviceType((Byte)0x08);
        cb?.Invoke(Convert.ToInt32((++sentCount) / cmdCount * 100));

        Byte? tcCoolestH = await DALIManager.SendDataWithAnswer(shortAddr, 0xFA, DaliAddressType.SHORT_ADDRESS, DaliCommand.CommandRepeatOptions.ONE_TIME);
        cb?.Invoke(Convert.ToInt32((++sentCount) / cmdCount * 100));
        Byte? tcCoolestL = await DALIManager.SendDataWithAnswer(shortAddr, 0x98, DaliAddressType.SHORT_ADDRESS, DaliCommand.CommandRepeatOptions.ONE_TIME);
        cb?.Invoke(Convert.ToInt32((++sentCount) / cmdCount * 100));

        // A missing answer on either byte ends the read here. The DALI profile export treats a
        // false result as a read failure and stops.
        if (tcCoolestH == null || tcCoolestL == null)
        {
            if (isBlockDA24)
                await DALIManager.SendStopQuiescentModeCmd();

            return false;
        }
        // The high byte is shifted left eight bits and OR-ed with the low byte. For example, H =
        // 0x01 and L = 0x72 give 256 + 114 = 370.
        int tcCoolestMirek = (tcCoolestH.Value << 8) | (tcCoolestL.Value);


        await DALIManager.Send102DTR0Cmd((Byte)0x81, DaliCommand.CommandRepeatOptions.ONE_TIME);
        cb?.Invoke(Convert.ToInt32((++sentCount) / cmdCount * 100));
        await DALIManager.SendEnableDeviceType((Byte)0x08);
        cb?.Invoke(Convert.ToInt32((++sentCount) / cmdCount * 100));

        Byte? physicalCoolestH = await DALIManager.SendDataWithAnswer(shortAddr, 0xFA, DaliAddressType.SHORT_ADDRESS, DaliCommand.CommandRepeatOptions.ONE_TIME);
        cb?.Invoke(Convert.ToInt32((++sentCount) / cmdCount * 100));
        Byte? physicalCoolestL = await DALIManager.SendDataWithAnswer(shortAddr, 0x98, DaliAddressType.SHORT_ADDRESS, DaliCommand.CommandRepeatOptions.ONE_TIME);
        cb?.Invoke(Convert.ToInt32((++sentCount) / cmdCount * 100));
        if (physicalCoolestL == null || physicalCoolestH == null)
        {
            if (isBlockDA24)
                await DALIManager.SendStopQuiescentModeCmd();

            return false;
        }
        int physicalCoolestMirek = (physicalCoolestH.Value << 8) | (physicalCoolestL.Value);



        await DALIManager.Send102DTR0Cmd((Byte)0x82, DaliCommand.CommandRepeatOptions.ONE_TIME);
        cb?.Invoke(Convert.ToInt32((++sentCount) / cmdCount * 100));
        await DALIManager.SendEnableDeviceType((Byte)0x08);
        cb?.Invoke(Convert.ToInt32((++sentCount) / cmdCount * 100));

        Byte? tcWarmestH = await DALIManager.SendDataWithAnswer(shortAddr, 0xFA, DaliAddressType.SHORT_ADDRESS, DaliCommand.CommandRepeatOptions.ONE_TIME);
        cb?.Invoke(Convert.ToInt32((++sentCount) / cmdCount * 100));
        Byte? tcWarmestL = await DALIManager.SendDataWithAnswer(shortAddr, 0x98, DaliAddressType.SHORT_ADDRESS, DaliCommand.CommandRepeatOptions.ONE_TIME);
        cb?.Invoke(Convert.ToInt32((++sentCount) / cmdCount * 100));
        if (tcWarmestH == null || tcWarmestL == null)
        {
            if (isBlockDA24)
                await DALIManager.SendStopQuiescentModeCmd();

            return false;
        }
        int tcWarmestMirek = (tcWarmestH.Value << 8) | (tcWarmestL.Value);


        await DALIManager.Send102DTR0Cmd((Byte)0x83, DaliCommand.CommandRepeatOptions.ONE_TIME);
        cb?.Invoke(Convert.ToInt32((++sentCount) / cmdCount * 100));
        await DALIManager.SendEnableDeviceType((Byte)0x08);
        cb?.Invoke(Convert.ToInt32((++sentCount) / cmdCount * 100));

        Byte? physicalWarmestH = await DALIManager.SendDataWithAnswer(shortAddr, 0xFA, DaliAddressType.SHORT_ADDRESS, DaliCommand.CommandRepeatOptions.ONE_TIME);
        cb?.Invoke(Convert.ToInt32((++sentCount) / cmdCount * 100));
        Byte? physicalWarmestL = await DALIManager.SendDataWithAnswer(shortAddr, 0x98, DaliAddressType.SHORT_ADDRESS, DaliCommand.CommandRepeatOptions.ONE_TIME);
        cb?.Invoke(Convert.ToInt32((++sentCount) / cmdCount * 100));
        if (physicalWarmestH == null || physicalWarmestL == null)
        {
            if (isBlockDA24)
                await DALIManager.SendStopQuiescentModeCmd();

            return false;
        }
        int physicalWarmestMirek = (physicalWarmestH.Value << 8) | (physicalWarmestL.Value);

        // The four values are stored as long under fixed property names, so they are recorded in
        // the page exactly as read.
        var item = new ParamItemType
        {
            name = NFCDataNames.NFC_DATA_ADDR_FUNC_WW_CW_NAME,
            props =
                {
                    new PropItemType { name = "physical_warmest_mirek", value = (long)physicalWarmestMirek },
                    new PropItemType { name = "physical_coolest_mirek", value = (long)physicalCoolestMirek },
                    new PropItemType { name = "tc_warmest_mirek", value = (long)tcWarmestMirek },
                    new PropItemType { name = "tc_coolest_mirek", value = (long)tcCoolestMirek }
                }
        };
        // The page is updated only after all four values were read, so a partial read never
        // reaches it.
        TunableWhiteSubpageViewModel.Update(item, false);

        if (isBlockDA24)
            await DALIManager.SendStopQuiescentModeCmd();


        return true;
    }



    /// <summary>
    /// Export entry point for the selected node. It returns silently when no node is selected or
    /// the node's ShortAddress is -1. The export dialog it opens is modal over the main window, and
    /// this method finishes when that dialog closes.
    /// </summary>
    public async Task _OnExportAsync()
    {
        if (SelectedNode == null || SelectedNode != null && SelectedNode.ShortAddress == -1)
        {
            return;
        }
        // Convert.ToByte throws OverflowException for any address outside 0 to 255, so only -1 is
        // screened out above.
        byte shortAddr = Convert.ToByte(SelectedNode.ShortAddress);


        {
            // Validate DALI setting
            var valid = DALISettingSubpageViewModel.Validate().IsValid;
            // DALI settings are always checked. CLO and colour are checked only when their pages
            // report IsSupport, so an unsupported page can never block the export.
            if (!valid)
            {
                await UIHelper.ShowDialogAsyncInUI("Error", $"Validate DALI Profile failure!", _MainWindow, icon: Icon.Error);
                return;
            }
        }

        if (CLOSubpageViewModel.IsSupport)
        {
            // Validate CLO
            var valid = CLOSubpageViewModel.Validate().IsValid;
            if (!valid)
            {
                await UIHelper.ShowDialogAsyncInUI("Error", $"Validate CLO Profile failure!", _MainWindow, icon: Icon.Error);
                return;
            }
        }

        if (TunableWhiteSubpageViewModel.IsSupport)
        {
            // Validate Colour
            var valid = TunableWhiteSubpageViewModel.Validate().IsValid;
            if (!valid)
            {
                await UIHelper.ShowDialogAsyncInUI("Error", $"Validate Colour Profile failure!", _MainWindow, icon: Icon.Error);
                return;
            }
        }

        // The dialog works on new CheckBoxItem copies, so ticking items there leaves this view
        // model's DALIExportConfigItems unchanged.
        var wnd = new DALIExportConfigWindow();
        var vm = new DALIExportConfigWindowViewModel();

        // Init DALI data
        vm.GTIN = this.DALIBasicInfoSubpageViewModel.GTIN;
        vm.ModelName = this.DALIBasicInfoSubpageViewModel.ModelName;
        vm.DALIExportConfigItems.Clear();
        vm.DALIExportConfigItems.AddRange(
            DALIExportConfigItems.Select(
                p => new CheckBoxItem { IsChecked = p.IsChecked, Name = p.Name, Disabled = p.Disabled }
                
                ));

        // The dialog view model needs its window before the commands below can report progress or
        // close it.
        vm.SetWindow(wnd);
        // The whole device conversation runs inside Task.Run. Each failure inside it uses return
        // to leave that lambda early, which keeps done false and the dialog open with the error
        // text appended.
        vm.ExportCommand = ReactiveCommand.CreateFromTask(async () =>
        {
            // Set only after every read succeeded and the generation window has been awaited, so
            // the closing success message is skipped on failure.
            bool done = false;

            await Task.Run(async () =>
            {
                // Declare pages

                DALIChannelViewModel switchDimmingPageViewModel, warmDimPageViewModel;

                DALIChannelViewModel powerOnLevelPageViewModel, warmDimPoweronPageViewModel;

                DALIChannelViewModel systemFailueLevelViewModel, warmDimSystemFailuerPageViewModel;

                LEDIndigationPageViewModel ledIndigationPageViewModel;

                HBPageViewModel hbPageViewModel;

                DALIChannelViewModel daliConfigPageViewModel;

                PowerOnBehaviorPageViewModel powerOnBehaviorPageViewModel;

                DoubleClickDimmingPageViewModel doubleClickDimmingPageViewModel;

                TunableWhiteSubpageViewModel tunablewhitePageViewModel;

                TempConsistencyEnablePageViewModel tempConsistencyEnablePageViewModel;

                RGBWPageViewModel rgbwPageViewModel;



                string version = "";
                // Log basic info
                {
                    vm.Append($"Writing basic info...");
                    // The "High" entry of the two-byte answer is taken as the version text. Each
                    // character is then cast to a byte, and a null version becomes an empty array.
                    version = (await DALIManager.SendDataWithAnswerForTwiceBytes(shortAddr, 0x99, 0x02, DaliAddressType.SHORT_ADDRESS, DaliCommand.CommandRepeatOptions.ONE_TIME, false))["High"];
                    var hardwareVersion = (version ?? "").Select(c => (byte)c).ToArray();
                    var serialNumberResult = await DALIManager.SendDataWithAnswer(shortAddr, 0x9C, DaliAddressType.SHORT_ADDRESS, DaliCommand.CommandRepeatOptions.ONE_TIME);
                    // Three zero bytes are used unless the serial query and all three follow-up
                    // queries answer. When they do, the array becomes four bytes: the 0x9C answer
                    // followed by the three mixed answers.
                    var serialNumbers = new byte[]
                    {
                        0x00, 0x00, 0x00
                    };
                    var decimalNumbers = await DALIManager.MixComplexCommands(shortAddr, [
                        new KeyValuePair<Byte, Byte>(0x9d, (Byte)DaliAddressType.SHORT_ADDRESS),
                        new KeyValuePair<Byte, Byte>(0x9e, (Byte)DaliAddressType.SHORT_ADDRESS),
                        new KeyValuePair<Byte, Byte>(0x9f, (Byte)DaliAddressType.SHORT_ADDRESS)
                        ]);

                    if (serialNumberResult != null && decimalNumbers != null && decimalNumbers.Length >= 3)
                    {
                        // Convert serial numbers to bytes and concatenate
                        serialNumbers = new byte[]
                        {
                                (byte)serialNumberResult,
                                Convert.ToByte(decimalNumbers[0]),
                                Convert.ToByte(decimalNumbers[1]),
                                Convert.ToByte(decimalNumbers[2])
                        };
                    }

                    var _gtin = "";
                    // Counts down from 0xCF to 0xCA, giving six queries. The loop ends because the
                    // byte drops to 0xC9, which fails the test. A missing answer adds character 0,
                    // so _gtin always has six characters.
                    for (byte i = 0xCF; i >= 0xCA; --i)
                    {
                        var low = await DALIManager.SendDataWithAnswer(shortAddr, i, DaliAddressType.SHORT_ADDRESS, DaliCommand.CommandRepeatOptions.ONE_TIME);

                        _gtin += (char)(low ?? 0);
                    }

                    var dt = DateTime.Now;
                    // The production week is the two-digit ISO year plus the ISO week divided by
                    // 52. For example, week 13 of year 24 gives 24 + 0.25, written as "24.25".
                    // Weeks 52 and 53 count as week 51, so the value stays below the next year.
                    float year = ISOWeek.GetYear(dt) % 100;
                    // Because week 51 is the cap, week 52 gives 51 / 52 ≈ 0.98 instead of 1.0.
                    float week = Math.Min(ISOWeek.GetWeekOfYear(dt), 51) / 52.0f;
                    // The number is written with a point, whatever the culture.
                    string prodWeek = (year + week).ToString(CultureInfo.InvariantCulture);

                    // Layout: two zero bytes, then up to seven hardware version bytes, then up to
                    // four serial bytes, for at most 13 bytes. With the three-byte default serial
                    // and a two-character version, the list holds 7 bytes.
                    var byteList = new List<byte>(13);
                    byteList.AddRange(new byte[2] { 0x00, 0x00 });
                    for (var i = 0; i < Math.Min(hardwareVersion.Length, 7); ++i) byteList.Add(hardwareVersion[i]);
                    for (var i = 0; i < Math.Min(serialNumbers.Length, 4); ++i) byteList.Add(serialNumbers[i]);

                    // Each memory write stages bytes with Set102MemoryBankData and then calls
                    // SendDataWithAnswerForWriteMemoryLocation with a length. The three calls
                    // after this stage share the same staged list. They pass the version length,
                    // the GTIN length (always 6) and 0x1f.
                    await DALIManager.Set102MemoryBankData(shortAddr, 0xff, 0x11, [.. byteList]);
                    await DALIManager.SendDataWithAnswerForWriteMemoryLocation(shortAddr, 0xd9, 0x11, 0xff, (byte)hardwareVersion.Length);
                    await DALIManager.SendDataWithAnswerForWriteMemoryLocation(shortAddr, 0xda, 0x11, 0x10, (byte)_gtin.ToCharArray().Length);
                    await DALIManager.SendDataWithAnswerForWriteMemoryLocation(shortAddr, 0xdb, 0x11, 0x09, (byte)0x1f);

                    // The (byte) cast keeps only the low 8 bits of each character, and the name is
                    // cut to eight bytes. The length written is that cut length.
                    var modelName = (vm.ModelName ?? "").Select(c => (byte)c).ToArray();
                    var byteList2 = new List<byte>(8);
                    for (var i = 0; i < Math.Min(modelName.Length, 8); ++i) byteList2.Add(modelName[i]);

                    await DALIManager.Set102MemoryBankData(shortAddr, 0xff, 0x11, [.. byteList2]);
                    await DALIManager.SendDataWithAnswerForWriteMemoryLocation(shortAddr, 0xdc, 0x11, 0xff, (byte)Math.Min(modelName.Length, 8));



                    // Wrting product family name
                    await DALIManager.Set102MemoryBankData(shortAddr, 0xff, 0x11, [.. (new byte[] { 0x00, 0x00 })]);
                    await DALIManager.SendDataWithAnswerForWriteMemoryLocation(shortAddr, 0xe4, 0x11, 0xff, 0x02);

                    // Wrting product family name
                    await DALIManager.Set102MemoryBankData(shortAddr, 0xff, 0x11, [.. (new byte[] { 0x00, 0x00 })]);
                    await DALIManager.SendDataWithAnswerForWriteMemoryLocation(shortAddr, 0xe5, 0x11, 0xff, 0x02);

                    // The production week text goes byte for byte with its own length. For
                    // example, "24.25" writes five bytes.
                    await DALIManager.Set102MemoryBankData(shortAddr, 0xff, 0x11, prodWeek.Select(c => (byte)c).ToArray());
                    await DALIManager.SendDataWithAnswerForWriteMemoryLocation(shortAddr, 0xd8, 0x11, 0xff, (byte)prodWeek.Length);

                    vm.Append($"Write basic info done!");

                }

                // Handle DALI setting
                {
                    vm.Append($"Loading DALI param file...");
                    // DALI read progress is scaled into 0 to 49 of the dialog's progress. For
                    // example, p = 50 gives (int)(0.5 * 49) = 24.
                    var param = new WriteParam
                    {
                        shortAddr = shortAddr,
                        cb = (p) => vm.IncreaseProgress((int)((float)p / 100.0f * 49.0f))
                    };
                    // Reads the profile from the device into the DALI setting page; an empty error
                    // string means success. Each page model below is assigned only on that path,
                    // which the compiler's definite-assignment check relies on before they are used
                    // in the generation window.
                    var err = await _OnReadDALISetting(param.shortAddr, true, param.cb) ? null : "Read DALI setting failure!";

                    if (string.IsNullOrEmpty(err))
                    {
                        vm.Append($"Load DALI setting successfully!");
                        switchDimmingPageViewModel = DALISettingSubpageViewModel.Channel01VM;
                        warmDimPageViewModel = DALISettingSubpageViewModel.Channel02VM;

                        powerOnLevelPageViewModel = DALISettingSubpageViewModel.Channel01VM;
                        warmDimPoweronPageViewModel = DALISettingSubpageViewModel.Channel02VM;

                        systemFailueLevelViewModel = DALISettingSubpageViewModel.Channel01VM;
                        warmDimSystemFailuerPageViewModel = DALISettingSubpageViewModel.Channel02VM;

                        // These models are new instances and are not read from the device, so
                        // their values in the generated profile are whatever their constructors
                        // set.
                        ledIndigationPageViewModel = new LEDIndigationPageViewModel();

                        hbPageViewModel = new HBPageViewModel();

                        daliConfigPageViewModel = DALISettingSubpageViewModel.Channel01VM;

                        powerOnBehaviorPageViewModel = new PowerOnBehaviorPageViewModel();

                        doubleClickDimmingPageViewModel = new DoubleClickDimmingPageViewModel();

                        tunablewhitePageViewModel = TunableWhiteSubpageViewModel;

                        tempConsistencyEnablePageViewModel = new TempConsistencyEnablePageViewModel();

                        rgbwPageViewModel = new RGBWPageViewModel();
                    }
                    else
                    {
                        vm.Append($"Error: {err}");
                        return;
                    }
                }

                // Handle CLO
                if (CLOSubpageViewModel.IsSupport)
                {
                    vm.Append($"Loading CLO param file...");
                    // CLO progress is mapped onto 49 to 98. The colour read below uses the same
                    // band, so the bar restarts from 49 when both run.
                    var param = new WriteParam
                    {
                        shortAddr = shortAddr,
                        cb = (p) => vm.IncreaseProgress((int)(49.0f + (float)p / 100.0f * 49.0f))
                    };
                    var err = await _OnReadCLO(param.shortAddr, param.cb) ? null : "Read CLO failure!";

                    if (string.IsNullOrEmpty(err))
                    {
                        vm.Append($"Load CLO setting successfully!");
                    }
                    else
                    {
                        vm.Append($"Error: Load CLO params failure! {err}");
                        return;
                    }
                }

                // Handle Colour
                if (TunableWhiteSubpageViewModel.IsSupport)
                {
                    vm.Append($"Loading Colour param file...");
                    var param = new WriteParam
                    {
                        shortAddr = shortAddr,
                        cb = (p) => vm.IncreaseProgress((int)(49.0f + (float)p / 100.0f * 49.0f))
                    };
                    // The range read runs with the quiescent wrap enabled, and on success it fills
                    // the page that is read below.
                    var err = await _OnReadColourRange(param.shortAddr, true, param.cb) ? null : "Read colour failure!";

                    if (string.IsNullOrEmpty(err))
                    {
                        vm.Append($"Load Colour setting successfully!");
                    }
                    else
                    {
                        vm.Append($"Error: Load Coour params failure! {err}");
                        return;
                    }
                }

                vm.Append($"Loading DALI params file done, now generating...");

                // Repeats the DTR0-then-device-type-0x08 pattern with selector 0x00 before two
                // queries. Their answers stay Byte? and go into the config list unchanged, even
                // when null.
                await DALIManager.Send102DTR0Cmd((Byte)0x00);
                await DALIManager.SendEnableDeviceType(0x08);
                var warmDimTimeHigh = await DALIManager.SendDataWithAnswer(shortAddr, 0x50, DaliAddressType.SHORT_ADDRESS, DaliCommand.CommandRepeatOptions.ONE_TIME);
                var warmDimTimeLow = await DALIManager.SendDataWithAnswer(shortAddr, 0x51, DaliAddressType.SHORT_ADDRESS, DaliCommand.CommandRepeatOptions.ONE_TIME);

                int? maxTcMirek = null, minTcMirek = null, physicalMinLevel = null, physicalMaxLevel = null;
                // Read Colour Parameters
                if (TunableWhiteSubpageViewModel.IsSupport)
                {
                    // Progress is pushed to 49 and then to 98 around the colour limit conversion.
                    // A null page value is converted as 0.
                    vm.IncreaseProgress(49 * 1);
                    // _OnReadColourRange has just set the limits: physical coolest and tc warmest
                    // become maxTcMirek and minTcMirek.
                    var item = TunableWhiteSubpageViewModel;

                    maxTcMirek = NORMEMEX.Common.Utils.ColorUtil.ColorTemperatureToMirek(item.PhysicalCoolestVM.Value ?? 0);
                    minTcMirek = NORMEMEX.Common.Utils.ColorUtil.ColorTemperatureToMirek(item.TCWarmestVM.Value ?? 0);
                    // Both levels get the same constant 0xfa00, and they are only set when the
                    // colour page is supported.
                    physicalMinLevel = 0xfa00;
                    physicalMaxLevel = 0xfa00;
                    vm.IncreaseProgress(49 * 2);
                    vm.Append($"Read tunable terminal successfully!");
                }

                // The generation window is a control, so it is built and shown on the UI thread
                // while the rest of the export stays on the background task.
                await Dispatcher.UIThread.InvokeAsync(async () =>
                {
                    var genWindow = new GenConfigSetWindow();
                    var genWindowVM = new GenConfigSetWindowViewModel
                    {
                        // Basic cn
                        DALIConfigItems =
                        {
                            switchDimmingPageViewModel.FadeTimeOnlyFadeTime, // WRITE_SWITCH_FADE
                            powerOnLevelPageViewModel.PowerOnLevelValue, // WRITE_POWER_ON_LEVEL
                            systemFailueLevelViewModel.SystemFailureLevelValue, // WRITE_SYSTEM_FAILURE_LEVEL
                            hbPageViewModel.Bright,                      // Write Hb set


                            doubleClickDimmingPageViewModel.Destination,
                            doubleClickDimmingPageViewModel.Flag,


                            daliConfigPageViewModel.MinimumLevel,         // WRITE_DALI_LOW_LEVEL
                            rgbwPageViewModel.ColourType,


                            switchDimmingPageViewModel.PhysicalMinimumLevel, // WRITE_CLO_LOW_LEVEL

                            tempConsistencyEnablePageViewModel.Enable,      // WRITE_TC_ENABLE
                            tempConsistencyEnablePageViewModel.CCT_High,    // WRITE_CCT_H
                            tempConsistencyEnablePageViewModel.CCT_Low,     // WRITE_CCT_L
                            warmDimTimeHigh,                              // WRITE_WARM_DIM_TIME_H
                            warmDimTimeLow,                               // WRITE_WARM_DIM_TIME_L
                            powerOnBehaviorPageViewModel.Behavior,       // WRITE_POWER_ON_BEHAVIOR
                            daliConfigPageViewModel.MaximumLevel,         // WRITE_MAX_OUTPUT_LEVEL
                            daliConfigPageViewModel.MinimumLevel,         // WRITE_MIN_OUTPUT_LEVEL
                            switchDimmingPageViewModel.MaximumLevel,      // WRITE_RECALL_MAX_LEVEL
                            switchDimmingPageViewModel.MinimumLevel,      // WRITE_RECALL_MIN_LEVEL
                        },
                        TunableWhiteConfigItems =
                        {
                            maxTcMirek,
                            minTcMirek,
                            physicalMinLevel,
                            physicalMaxLevel

                        },
                        WarmDimConfigItems =
                        {
                            warmDimPageViewModel.FadeTimeOnlyFadeTime,
                            warmDimPoweronPageViewModel.PowerOnLevelValue,
                            warmDimSystemFailuerPageViewModel.SystemFailureLevelValue
                        },
                        TestModelConfigItems =
                        {
                            hbPageViewModel.IntelligentMultiplex,
                            hbPageViewModel.DurationTime,
                            hbPageViewModel.OccupiedLevel,
                            hbPageViewModel.FreeLevel,
                            hbPageViewModel.PirSensitivity,
                            hbPageViewModel.DurationTimeContinued,
                            hbPageViewModel.Cycle
                        },

                        LEDConfigItems =
                        {
                            ledIndigationPageViewModel.RecieveCmd,
                            ledIndigationPageViewModel.OtherCmd

                        },
                        DALIExportConfigItems = vm.DALIExportConfigItems
                    };

                    // Items are removed by position, so any change to the initializer order above
                    // shifts what gets dropped. Case 1 removes all four tunable-white items and
                    // the first three DALI items: switch fade, power-on level and system failure
                    // level. Case 2 calls RemoveAt(2) twice, which drops both physical levels, and
                    // removes DALI index 10, which is CCT_High.
                    if (TunableWhiteSubpageViewModel.IsSupport)
                    {
                        switch (vm.ProfileTypeSelector.SelectedIndex)
                        {
                            case 1:
                                genWindowVM.TunableWhiteConfigItems.RemoveAt(0);
                                genWindowVM.TunableWhiteConfigItems.RemoveAt(0);
                                genWindowVM.TunableWhiteConfigItems.RemoveAt(0);
                                genWindowVM.TunableWhiteConfigItems.RemoveAt(0);
                                genWindowVM.DALIConfigItems.RemoveAt(0);
                                genWindowVM.DALIConfigItems.RemoveAt(0);
                                genWindowVM.DALIConfigItems.RemoveAt(0);
                                break;
                            case 2:
                                genWindowVM.TunableWhiteConfigItems.RemoveAt(2);
                                genWindowVM.TunableWhiteConfigItems.RemoveAt(2);
                                genWindowVM.DALIConfigItems.RemoveAt(10);
                                break;
                        }
                    }

                    // The window and folder must be set before SaveCommand runs, because file
                    // names and paths come from them.
                    genWindowVM.SetWindow(genWindow);
                    genWindowVM.SetFolderPath(vm.FolderPath);
                    genWindowVM.SaveCommand = ReactiveCommand.CreateFromTask(async () =>
                    {
                        // Bin and hex are checked independently. When both are chosen, the JSON
                        // and bin files are generated twice.
                        if (vm.GenerateToBin)
                        {
                            var json = await genWindowVM.GenerateJsonFile();

                            await genWindowVM.GenerateBinFile(json, vm.ProfileTypeSelector.SelectedIndex);
                            vm.Append($"Generate bin file successfully: {vm.FolderPath}/{genWindowVM.FileName}.bin");
                        }
                        if (vm.GenerateToHex)
                        {
                            var json = await genWindowVM.GenerateJsonFile();
                            await genWindowVM.GenerateBinFile(json, vm.ProfileTypeSelector.SelectedIndex);
                            // The selected targets are joined with commas. For example, DMX plus
                            // ZIGBEE gives "DMX,ZIGBEE", and none selected gives an empty string.
                            List<string> expFactories = [];
                            if (vm.HexDMX) expFactories.Add("DMX");
                            if (vm.HexDALI) expFactories.Add("DALI");
                            if (vm.HexZIGBEE) expFactories.Add("ZIGBEE");
                            if (vm.HexBLUETOOTH) expFactories.Add("BLUETOOTH");
                            await genWindowVM.GenerateHexFile(string.Join(",", expFactories));
                            vm.Append($"Generate hex file successfully: {vm.FolderPath}/{genWindowVM.FileName}.hex");

                        }

                        vm.IsSucceed = true;
                        genWindow.Close();
                    });
                    // Owned by the export dialog, so generation stays modal over it.
                    await genWindow.ShowDialog(vm.GetWindow());
                });
                done = true;

                await UIHelper.ShowDialogAsyncInUI("SUCCESS", $"Export successfully!", vm.GetWindow(), icon: Icon.Success);

            }, vm._cts.Token);

            // On success the export dialog closes first, and then the confirmation is shown over
            // the main window.
            if (done)
            {
                vm.Close();

                await UIHelper.ShowDialogAsyncInUI("Success", "Generate file successfully!", _MainWindow, icon: Icon.Success);
            }

        });
        // The dialog's save button forwards to this view model's SaveCommand on a thread-pool
        // task.
        vm.SaveCommand = ReactiveCommand.CreateFromTask(async () => await Task.Run(async () => await SaveCommand?.Execute()));

        wnd.DataContext = vm;
        // Modal over the main window, so this method returns only after the export dialog closes.
        await wnd.ShowDialog(_MainWindow);
    }
}
