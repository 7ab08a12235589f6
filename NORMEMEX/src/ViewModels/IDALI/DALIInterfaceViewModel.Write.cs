/*
 * Writes the settings on one function page of the DALI interface to the control gear selected in
 * the device tree, choosing the work by the page index given to OnWrite. Each write path first
 * checks that a node with a usable short address is selected and that it answers a presence query.
 * It then reads values from the matching subpage view model. Some paths send DTR loads followed by
 * addressed commands, bracketed by start and stop quiescent mode calls; others hand a byte array
 * to Set102MemoryBankData. Progress goes to SetWritingBusyTips as a percentage, IsBusy stays
 * raised while the write runs, and each outcome ends in a success dialog or a failure helper.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Avalonia.Controls;
using MsBox.Avalonia.Enums;
using ReactiveUI.Fody.Helpers;
using NORMEMEX.Common.Config;
using NORMEMEX.Common.Constants;
using NORMEMEX.Common.Devices;
using NORMEMEX.Common.Devices.DALI;
using SkiaSharp;
using Avalonia.Media;
using NORMEMEX.Common.Utils;
using ReactiveUI;
using NORMEMEX.Helpers;
using NORMEMEX.Common.Mapping;
using NORMEMEX.Common.Products;
using Avalonia.Controls.ApplicationLifetimes;
using Avalonia.Threading;

namespace NORMEMEX.ViewModels.IDALI
{
    public partial class DALIInterfaceViewModel : ViewModelBase, IInterfaceView
    {
        /// <summary>
        /// Runs one write for the page given by index and returns once the result dialog has been
        /// shown. Order inside each branch matters because commands consume the DTR values loaded
        /// just before them. DTR0 is shared across settings, so each command must follow its own
        /// DTR0 load, with no other load of DTR0 in between. Every exit after IsBusy is raised
        /// clears it again; the basic information page and a missing selection return without
        /// touching it.
        /// </summary>
        public async Task OnWrite(Func<Task<bool>>? func = null, DALIFunctionIndexEnums index = DALIFunctionIndexEnums.BASIC_INFO_INDEX)
        {
            // The basic information page has nothing writable, so only a dialog is shown; no
            // device is contacted and IsBusy is not changed.
            if (index == DALIFunctionIndexEnums.BASIC_INFO_INDEX)
            {
                await UIHelper.ShowDialogAsyncInUI("Tips", "Nothing to write", _MainWindow);
            }
            else
            {
                // Without a selected node there is no target, and the method returns silently with
                // no dialog.
                if (SelectedNode == null)
                {
                    return;
                }
                // The byte cast below would turn -1 into 255, so -1 is rejected with the generic
                // failure before any bus traffic. IsBusy is cleared here although it has not been
                // raised yet.
                if (SelectedNode.ShortAddress == -1)
                {
                    await SendOperationFailureAsync();
                    IsBusy = false;
                    return;
                }

                // Busy state and a 0% progress tip are set before the presence query, so the UI
                // shows activity while the gear is asked to answer.
                IsBusy = true;
                SetWritingBusyTips(0);

                byte shortAddr = (byte)SelectedNode.ShortAddress;
                // The presence query goes to the current short address; if it fails, no branch
                // runs and the not-found dialog is given that address.
                var isOK = await DALIManager.TestQueryControlGearPresent(shortAddr);
                // Only gear whose device type is COLOUR gets the colour temperature commands in
                // the scene and DALI setting branches.
                var isControlDevice = SelectedNode.DevType.TypeID == DaliDevType.DevTypeEnumeration.COLOUR;
                if (!isOK)
                {
                    await SendFoundDeviceFailureAsync(shortAddr);
                    IsBusy = false;
                    return;
                }

                // Every model from both scene lists is written in order. A checked model sends its
                // DTR loads followed by the 0x40-based command, and an unchecked one sends only
                // the 0x50-based command, so each scene in the lists gets one command either way.
                if (index == DALIFunctionIndexEnums.SCENES_FUNC_INDEX)
                {
                    List<SceneSettingViewModel> scenesTotalModels = [];
                    scenesTotalModels.AddRange(SceneSubpageViewModel.Scene_0_To_7_Models);
                    scenesTotalModels.AddRange(SceneSubpageViewModel.Scene_8_To_15_Models);

                    // Both command bases are offset by the model's Index string parsed as an
                    // integer. A model with Index "3" sends 0x43 when checked and 0x53 when not;
                    // int.Parse throws if Index is not a number.
                    byte oddIndexCommand = 0x40;
                    byte evenIndexCommand = 0x50;
                    int totalCount = scenesTotalModels.Count;
                    // count is a double, so count / totalCount is a fractional division. With 16
                    // models, after 4 have been written the tip shows Convert.ToInt32(0.25 * 100)
                    // = 25.
                    double count = 0;
                    // isOk starts false, so an empty list of models skips the loop and is reported
                    // as a failure.
                    bool isOk = false;

                    _ = await DALIManager.SendStartQuiescentModeCmd();
                    foreach (SceneSettingViewModel model in scenesTotalModels)
                    {
                        if (model.IsChecked)
                        {
                            if (isControlDevice)
                            {
                                // 0xFF in both bytes is what gets sent when the colour temperature
                                // is masked; otherwise the two bytes carry the mirek value.
                                byte ctHigh = 0xFF;
                                byte ctLow = 0xFF;
                                if (!model.ColorTemperatureMask)
                                {
                                    // A missing colour temperature falls back to MinimumCT of
                                    // Channel01VM on the DALI setting subpage before it is
                                    // converted.
                                    int ctValue = model.ColorTemperatureValueModel.Value ?? DALISettingSubpageViewModel.Channel01VM.MinimumCT;
                                    int mirekValue = ColorUtil.ColorTemperatureToMirek(ctValue);
                                    // The mirek value is split with the upper byte first. If the
                                    // conversion gives 370 (0x0172), ctHigh is 0x01 and ctLow is
                                    // 0x72, and they are loaded into DTR1 and DTR0 respectively.
                                    ctHigh = (byte)((mirekValue >> 8) & 0xFF);
                                    ctLow = (byte)(mirekValue & 0xFF);
                                }
                                bool isOk2 = (await DALIManager.Send102DTR1Cmd(ctHigh)).success;
                                bool isOk3 = (await DALIManager.Send102DTR0Cmd(ctLow)).success;
                                // The device type 8 enable is sent after both DTR loads and just
                                // before the 0xE7 command that follows it.
                                bool isOk4 = (await DALIManager.SendEnableDeviceType(8)).success;
                                bool isOk5 = await DALIManager.SendDataWithoutAnswer(shortAddr, 0xE7);
                                // All four sends have already run when this check is made. Any one
                                // of them failing ends the whole scene loop, leaving later scenes
                                // unwritten and isOk false.
                                isOk = isOk2 & isOk3 & isOk4 & isOk5;
                                if (!isOk)
                                {
                                    break;
                                }
                            }

                            // DTR0 is reloaded with the intensity only after the colour command
                            // has used DTR0's lower colour byte, so the scene command sees the
                            // intensity. A masked or empty intensity becomes 0xFF.
                            byte lightHigh = (byte)(model.IntensityMask ? 0xFF : model.IntensityValueModel.Value ?? 0xFF);
                            bool isOk6 = (await DALIManager.Send102DTR0Cmd(lightHigh)).success;
                            // The scene command is sent with the short address type and the REPEAT
                            // option, while the 0xE7 colour command above passes neither.
                            bool isOk7 = await DALIManager.SendDataWithoutAnswer(shortAddr, (byte)(oddIndexCommand + int.Parse(model.Index)), DaliAddressType.SHORT_ADDRESS, DaliCommand.CommandRepeatOptions.REPEAT);
                            isOk = isOk6 & isOk7;
                            if (!isOk)
                            {
                                break;
                            }
                        }
                        else
                        {
                            // An unchecked model needs no DTR value; only its scene index selects
                            // the command.
                            bool isOk8 = await DALIManager.SendDataWithoutAnswer(shortAddr, (byte)(evenIndexCommand + int.Parse(model.Index)), DaliAddressType.SHORT_ADDRESS, DaliCommand.CommandRepeatOptions.REPEAT);
                            isOk = isOk8;
                            if (!isOk)
                            {
                                break;
                            }
                        }

                        // Progress advances only after a model succeeds, so a failure leaves the
                        // tip at the last completed percentage.
                        count += 1;
                        SetWritingBusyTips(Convert.ToInt32((count / totalCount) * 100));
                    }

                    // Quiescent mode is stopped whether the loop finished or broke, and its result
                    // is discarded, so it cannot change the outcome.
                    _ = await DALIManager.SendStopQuiescentModeCmd();

                    // The loop breaks on the first failure, so isOk is true here only if every
                    // model was written.
                    if (!isOk)
                    {
                        await SendOperationFailureAsync();
                        IsBusy = false;
                        return;
                    }
                    else
                    {
                        await UIHelper.ShowDialogAsyncInUI("Tips", "Write Scenes Successfully!", _MainWindow, MsBox.Avalonia.Enums.Icon.Success);
                        scenesTotalModels = null;
                    }
                }
                else if (index == DALIFunctionIndexEnums.LED_INDEX)
                {
                    // The three sends below run one after another without checks between them.
                    // Their results are examined only after quiescent mode is stopped, so a failed
                    // DTR0 load does not prevent the enable or the 0xE3 send.
                    _ = await DALIManager.SendStartQuiescentModeCmd();

                    //Write Algorithm Curve Selected: 0xE3
                    bool isOk = (await DALIManager.Send102DTR0Cmd((byte)DALILEDSubpageViewModel.AlogrithmCurve)).success;

                    // Device type 6 is enabled between the DTR0 load and the command, keeping the
                    // enable next to the command it applies to.
                    bool isOk2 = (await DALIManager.SendEnableDeviceType(6)).success;

                    bool isOk3 = await DALIManager.SendDataWithoutAnswer(shortAddr, 0xE3, DaliAddressType.SHORT_ADDRESS, DaliCommand.CommandRepeatOptions.REPEAT);

                    _ = await DALIManager.SendStopQuiescentModeCmd();

                    // A failure here is reported through the configuration error helper with the
                    // label "LED", not the generic failure helper used by most other branches.
                    if (!isOk || !isOk2 || !isOk3)
                    {
                        await ValidateConfigErrorAsync("LED");
                        IsBusy = false;
                        return;
                    }

                    // Progress jumps straight to 100 because this branch has a single step.
                    SetWritingBusyTips(100);
                    await UIHelper.ShowDialogAsyncInUI("Tips", "Write LED Data Successfully!", _MainWindow, MsBox.Avalonia.Enums.Icon.Success);
                }
                else if (index == DALIFunctionIndexEnums.TUNABLE_WHITE_INDEX)
                {
                    // Validation runs before any bus traffic, so an invalid page stops here
                    // without quiescent mode being started.
                    bool isChecked = TunableWhiteSubpageViewModel.Validate().IsValid;
                    if (!isChecked)
                    {
                        await ValidateConfigErrorAsync("Colour");
                        IsBusy = false;
                        return;
                    }

                    // Only the first parameter row of the page is used.
                    List<PropItemType> props = TunableWhiteSubpageViewModel.GetParams()[0].props;

                    // The lambda loads DTR1 with its second argument, DTR0 with its first and DTR2
                    // with channelId, then sends the device type 8 STORE COLOUR TEMPERATURE Tc LIMIT
                    // (0xF2). The DTR results are discarded, so only the final send decides success.
                    Func<byte, byte, byte, Task<bool>> setTcFunc = async (low, high, channelId) =>
                    {
                        var _ = (await DALIManager.Send102DTR1Cmd(high)).success;
                        var _1 = (await DALIManager.Send102DTR0Cmd(low)).success;
                        var _2 = (await DALIManager.Send102DTR2Cmd(channelId)).success;
                        await DALIManager.SendEnableDeviceType(8);
                        bool isSent = await DALIManager.SendDataWithoutAnswer(shortAddr, 0xF2, DaliAddressType.SHORT_ADDRESS, DaliCommand.CommandRepeatOptions.REPEAT);
                        return isSent;
                    };

                    bool isOk = false;

                    _ = await DALIManager.SendStartQuiescentModeCmd();

                    // totalCount is fixed at 4, one step per recognised limit name; the fourth
                    // success gives 4 / 4 * 100 = 100.
                    double totalCount = 4;
                    double count = 0;

                    // Property names other than the four limit names are skipped with no send and
                    // no progress step. If none of the four is present, isOk keeps its false start
                    // and the write is reported as failed.
                    foreach (PropItemType propItem in props)
                    {
                        // The local named low holds bits 8 to 15 and high holds bits 0 to 7. Each
                        // call passes high first and low second, into the lambda's low and high
                        // parameters, so the two swaps cancel and DTR1 still gets the upper byte
                        // and DTR0 the lower one. With a mirek value of 370 (0x0172) the call is
                        // setTcFunc(0x72, 0x01, code), which loads DTR1 = 0x01 and DTR0 = 0x72.
                        int mirekValue = ColorUtil.ColorTemperatureToMirek((int)propItem.value);
                        byte low = (byte)((mirekValue >> 8) & 0xFF);
                        byte high = (byte)(mirekValue & 0xFF);
                        if (propItem.name == "physical_warmest")
                        {
                            // The warmest and coolest limits, physical and tc, are sent as the
                            // codes 3, 2, 1 and 0 in DTR2, which tells the gear which limit
                            // DTR1 and DTR0 hold.
                            isOk = await setTcFunc(high, low, 3);
                            // The first failing limit stops the loop, so later limits are not
                            // written.
                            if (!isOk)
                            {
                                break;
                            }

                            count += 1;
                            SetWritingBusyTips(Convert.ToInt32((count / totalCount) * 100));
                        }
                        else if (propItem.name == "physical_coolest")
                        {
                            isOk = await setTcFunc(high, low, 2);
                            if (!isOk)
                            {
                                break;
                            }

                            count += 1;
                            SetWritingBusyTips(Convert.ToInt32((count / totalCount) * 100));
                        }
                        else if (propItem.name == "tc_warmest")
                        {
                            isOk = await setTcFunc(high, low, 1);
                            if (!isOk)
                            {
                                break;
                            }

                            count += 1;
                            SetWritingBusyTips(Convert.ToInt32((count / totalCount) * 100));
                        }
                        else if (propItem.name == "tc_coolest")
                        {
                            isOk = await setTcFunc(high, low, 0);
                            if (!isOk)
                            {
                                break;
                            }

                            count += 1;
                            SetWritingBusyTips(Convert.ToInt32((count / totalCount) * 100));
                        }
                    }

                    // Quiescent mode ends before the outcome is checked, on both the success and
                    // the failure path.
                    _ = await DALIManager.SendStopQuiescentModeCmd();

                    // isOk holds the result of the last recognised limit that was sent, which is
                    // the failing one if the loop broke.
                    if (!isOk)
                    {
                        await SendOperationFailureAsync();
                        IsBusy = false;
                        return;
                    }
                    else
                    {
                        await UIHelper.ShowDialogAsyncInUI("Tips", "Write Colour Data Successfully!", _MainWindow, MsBox.Avalonia.Enums.Icon.Success);
                        props = null;
                        setTcFunc = null;
                    }
                }
                else if (index == DALIFunctionIndexEnums.DALI_ADDR_FUNC_INDEX)
                {
                    // The new address is read from the first row of the addressing page; if no
                    // property has that name, it stays 0.
                    int _shortAddr = 0;
                    DALIAddressingSubpageViewModel.GetParams()[0].props.ForEach(x =>
                    {
                        if (x.name == "channel_01_short_address") _shortAddr = (int)x.value;
                    });

                    // The duplicate search walks the children of the first top-level device node.
                    // Children with GroupID -1 are compared directly, and each group's children
                    // are searched one level down.
                    bool isRepeated = false;
                    foreach (var item in DeviceNodes.First().SubNodes)
                    {
                        if (item.GroupID == -1)
                        {
                            if (item.ShortAddress == _shortAddr)
                            {
                                isRepeated = true;
                                break;
                            }
                        }
                        else
                        {
                            foreach (var subItem in item.SubNodes)
                            {
                                if (subItem.ShortAddress == _shortAddr)
                                {
                                    isRepeated = true;
                                    break;
                                }
                            }
                            // The inner break only leaves the group's loop, so this check carries
                            // a match out of the outer loop as well.
                            if (isRepeated) break;
                        }
                    }

                    // A clashing address is refused before any command is sent, so the gear keeps
                    // its old address.
                    if (isRepeated)
                    {
                        await UIHelper.ShowDialogAsyncInUI("Error", "DALI Short Address is existed!", _MainWindow, MsBox.Avalonia.Enums.Icon.Error);
                        IsBusy = false;
                        return;
                    }

                    _ = await DALIManager.SendStartQuiescentModeCmd();

                    //Change Known Hardware Address To DALI Unempty Address
                    byte knownShortAddr = (byte)DaliAddress.GetDaliAddressByType(SelectedNode.ShortAddress, DaliAddressType.SHORT_ADDRESS);
                    // Both the current and the new short address go through GetDaliAddressByType
                    // with SHORT_ADDRESS before the call that sets the address through DTR0. The
                    // earlier presence check used the current address, so the command goes to gear
                    // that answered there.
                    bool isOk = (await DALIManager.SendGearSetShortAddressWithDTR0Cmd(knownShortAddr, (byte)DaliAddress.GetDaliAddressByType(_shortAddr, DaliAddressType.SHORT_ADDRESS))).success;

                    _ = await DALIManager.SendStopQuiescentModeCmd();

                    if (!isOk)
                    {
                        await SendOperationFailureAsync();
                        IsBusy = false;
                        return;
                    }
                    else
                    {
                        // The tree node is updated only after the gear reported success, keeping
                        // the displayed address in step with the gear. LED_LAMP nodes are retitled
                        // as LED and UNKNOWN or COLOUR nodes as Multi, for example "LED (A12)";
                        // other device types keep their previous title.
                        SelectedNode.ShortAddress = _shortAddr;
                        if (SelectedNode.DevType.TypeID == DaliDevType.DevTypeEnumeration.LED_LAMP)
                            SelectedNode.Title = $"LED (A{_shortAddr})";
                        else if (SelectedNode.DevType.TypeID == DaliDevType.DevTypeEnumeration.UNKNOWN || SelectedNode.DevType.TypeID == DaliDevType.DevTypeEnumeration.COLOUR)
                            SelectedNode.Title = $"Multi (A{_shortAddr})";

                        await UIHelper.ShowDialogAsyncInUI("Tips", "Change DALI Short Address Successfully!", _MainWindow, MsBox.Avalonia.Enums.Icon.Success);
                    }
                }
                else if (index == DALIFunctionIndexEnums.DALI_FUNC_INDEX)
                {
                    // isOk starts false, but the first step below overwrites it before it is read.
                    bool isOk = false;
                    bool isChecked = DALISettingSubpageViewModel.Validate().IsValid;
                    if (!isChecked)
                    {
                        await ValidateConfigErrorAsync("DALI Setting");
                        IsBusy = false;
                        return;
                    }

                    List<PropItemType> props = DALISettingSubpageViewModel.GetParams()[0].props;

                    _ = await DALIManager.SendStartQuiescentModeCmd();

                    // Each local keeps its default when no property of that name is present, so a
                    // missing property still causes the default to be written.
                    int fadeTimeRateValue = 0;
                    int powerOnLevelValue = 0xFE;
                    int systemFailureLevelValue = 0xFE;
                    int powerOnColorTempValue = 0xFFFF;
                    int systemFailureColorTempValue = 0xFFFF;
                    int minLightValue = 0x55;
                    int maxLightValue = 0xFE;
                    // Matching is on exact property names. Unknown names are ignored, and a later
                    // duplicate name overwrites an earlier one.
                    foreach (var x in props)
                    {
                        if (x.name == "fade_time_rate") fadeTimeRateValue = (int)x.value;
                        else if (x.name == "power_on_level") powerOnLevelValue = (int)x.value;
                        else if (x.name == "system_failure_level") systemFailureLevelValue = (int)x.value;
                        else if (x.name == "system_failure_color_temperature") systemFailureColorTempValue = (int)x.value;
                        else if (x.name == "power_on_color_temperature") powerOnColorTempValue = (int)x.value;
                        else if (x.name == "minimum_level") minLightValue = (int)x.value;
                        else if (x.name == "maximum_level") maxLightValue = (int)x.value;
                    }

                    // There are five progress steps: after the minimum level, the maximum level,
                    // fade time and rate, the power-on level, and the system failure level. They
                    // give 20, 40, 60, 80 and 100 percent.
                    double totalRowCount = 5;
                    double completedRowCount = 0;

                    // Each block below runs only if all earlier ones succeeded, chaining on isOk.
                    // Each level loads DTR0 and then sends its command byte to the short address
                    // with REPEAT, and the minimum level is written before the maximum.
                    bool isOk1 = (await DALIManager.Send102DTR0Cmd((byte)minLightValue)).success;
                    bool isOk2 = await DALIManager.SendDataWithoutAnswer(shortAddr, 0x2B, DaliAddressType.SHORT_ADDRESS, DaliCommand.CommandRepeatOptions.REPEAT);
                    isOk = isOk1 & isOk2;
                    if (isOk)
                    {
                        completedRowCount = completedRowCount + 1;
                        SetWritingBusyTips(Convert.ToInt32(completedRowCount / totalRowCount * 100));

                        isOk1 = (await DALIManager.Send102DTR0Cmd((byte)maxLightValue)).success;
                        isOk2 = await DALIManager.SendDataWithoutAnswer(shortAddr, 0x2A, DaliAddressType.SHORT_ADDRESS, DaliCommand.CommandRepeatOptions.REPEAT);
                        isOk = isOk1 & isOk2;
                    }
                    if (isOk)
                    {
                        completedRowCount = completedRowCount + 1;
                        SetWritingBusyTips(Convert.ToInt32(completedRowCount / totalRowCount * 100));

                        // SplitFadeTimeRate yields two bytes, time and rate. Each gets its own
                        // DTR0 load right before its own command, because the second command would
                        // otherwise see the first value.
                        var p = DataUtils.SplitFadeTimeRate(fadeTimeRateValue);
                        isOk1 = (await DALIManager.Send102DTR0Cmd(p.time)).success;
                        isOk2 = await DALIManager.SendDataWithoutAnswer(shortAddr, 0x2E, DaliAddressType.SHORT_ADDRESS, DaliCommand.CommandRepeatOptions.REPEAT);
                        bool isOk3 = (await DALIManager.Send102DTR0Cmd(p.rate)).success;
                        bool isOk4 = await DALIManager.SendDataWithoutAnswer(shortAddr, 0x2F, DaliAddressType.SHORT_ADDRESS, DaliCommand.CommandRepeatOptions.REPEAT);
                        isOk = isOk1 & isOk2 & isOk3 & isOk4;
                    }
                    if (isOk)
                    {
                        completedRowCount = completedRowCount + 1;
                        SetWritingBusyTips(Convert.ToInt32(completedRowCount / totalRowCount * 100));

                        // For gear that is not COLOUR this block changes nothing, so isOk stays
                        // true from the fade step.
                        if (isControlDevice)
                        {
                            // The power-on colour temperature is split as stored, upper byte into
                            // DTR1 and lower byte into DTR0, with no mirek conversion as in the
                            // scene branch. The default 0xFFFF sends 0xFF in both.
                            isOk1 = (await DALIManager.Send102DTR1Cmd((byte)((powerOnColorTempValue >> 8) & 0xFF))).success;
                            isOk2 = (await DALIManager.Send102DTR0Cmd((byte)(powerOnColorTempValue & 0xFF))).success;
                            bool isOk3 = (await DALIManager.SendEnableDeviceType(8)).success;
                            bool isOk4 = await DALIManager.SendDataWithoutAnswer(shortAddr, 0xE7);
                            isOk = isOk1 & isOk2 & isOk3 & isOk4;
                        }
                    }
                    if (isOk)
                    {
                        // DTR0 is reloaded with the power-on level after the colour command, since
                        // it last held the colour temperature's lower byte.
                        isOk1 = (await DALIManager.Send102DTR0Cmd((byte)powerOnLevelValue)).success;
                        isOk2 = await DALIManager.SendDataWithoutAnswer(shortAddr, 0x2D, DaliAddressType.SHORT_ADDRESS, DaliCommand.CommandRepeatOptions.REPEAT);
                        isOk = isOk1 & isOk2;
                    }
                    if (isOk)
                    {
                        completedRowCount = completedRowCount + 1;
                        SetWritingBusyTips(Convert.ToInt32(completedRowCount / totalRowCount * 100));

                        if (isControlDevice)
                        {
                            // This repeats the power-on colour sequence with the system failure
                            // value, again ahead of the level load that replaces DTR0.
                            isOk1 = (await DALIManager.Send102DTR1Cmd((byte)((systemFailureColorTempValue >> 8) & 0xFF))).success;
                            isOk2 = (await DALIManager.Send102DTR0Cmd((byte)(systemFailureColorTempValue & 0xFF))).success;
                            bool isOk3 = (await DALIManager.SendEnableDeviceType(8)).success;
                            bool isOk4 = await DALIManager.SendDataWithoutAnswer(shortAddr, 0xE7);
                            isOk = isOk1 & isOk2 & isOk3 & isOk4;
                        }
                    }
                    if (isOk)
                    {
                        isOk1 = (await DALIManager.Send102DTR0Cmd((byte)systemFailureLevelValue)).success;
                        isOk2 = await DALIManager.SendDataWithoutAnswer(shortAddr, 0x2C, DaliAddressType.SHORT_ADDRESS, DaliCommand.CommandRepeatOptions.REPEAT);
                        isOk = isOk1 & isOk2;

                        // This step is counted whatever isOk became just above, so the tip can
                        // reach 100 even if the system failure level failed; the failure dialog
                        // still follows.
                        completedRowCount = completedRowCount + 1;
                        SetWritingBusyTips(Convert.ToInt32(completedRowCount / totalRowCount * 100));
                    }

                    _ = await DALIManager.SendStopQuiescentModeCmd();

                    if (!isOk)
                    {
                        await SendOperationFailureAsync();
                        IsBusy = false;
                        return;
                    }
                    else
                    {
                        await UIHelper.ShowDialogAsyncInUI("Tips", "Write DALI Setting Successfully!", _MainWindow, MsBox.Avalonia.Enums.Icon.Success);
                        props = null;
                    }
                }
                else if (index == DALIFunctionIndexEnums.AOC_FUNC_INDEX)
                {
                    // An invalid AOC page is reported through the generic failure helper rather
                    // than the configuration error helper used by the other validated pages, and
                    // no bus traffic happens first.
                    bool isOk = DALIAOCSubpageViewModel.Validate().IsValid;
                    if (!isOk)
                    {
                        await SendOperationFailureAsync();
                        IsBusy = false;
                        return;
                    }

                    System.Collections.Generic.List<ParamItemType> propsRows = DALIAOCSubpageViewModel.GetParams();

                    // Two bytes are written when the operation mode is hidden, and seven
                    // otherwise.
                    byte[] aocData = new byte[2];

                    if (DALIAOCSubpageViewModel.HideOperationMode)
                    {
                        propsRows[0].props.ForEach(x =>
                        {
                            // the page's channel 1 current, high byte first, as the AOC read maps it
                            if (x.name == "aoc_cold_white") { aocData[0] = (byte)(x.value >> 8); aocData[1] = (byte)x.value; }
                        });
                    }
                    else
                    {
                        // Bytes 0 to 3 come from the four named properties and stay 0 if a name is
                        // missing. Bytes 4 and 5 are fixed constants, and byte 6 is left at 0.
                        aocData = new byte[7];
                        propsRows[0].props.ForEach(x =>
                        {
                            if (x.name == AOC.OPERATION_MODE_NAME) aocData[0] = (byte)x.value;
                            else if (x.name == AOC.AUTO_ID_REPEAT_COUNT_NAME) aocData[1] = (byte)x.value;
                            else if (x.name == AOC.POST_ADDRESSING_DELAY_NAME) aocData[2] = (byte)x.value;
                            else if (x.name == AOC.OPERATING_PERIOD_NAME) aocData[3] = (byte)x.value;
                        });
                        aocData[4] = 0xA5;
                        aocData[5] = 0x5A;
                    }

                    // One call writes the whole array, and the callback forwards its progress
                    // percentage to the busy tip.
                    isOk = await DALIManager.Set102MemoryBankData(shortAddr, 0x12, 0x3, aocData, (x) => SetWritingBusyTips(x), true);
                    if (isOk)
                    {
                        await UIHelper.ShowDialogAsyncInUI("Tips", "Write AOC Successfully!", _MainWindow, MsBox.Avalonia.Enums.Icon.Success);
                    }
                    else
                    {
                        await SendOperationFailureAsync();
                        IsBusy = false;
                        return;
                    }

                    aocData = null;
                    propsRows = null;
                }
                else if (index == DALIFunctionIndexEnums.CLO_FUNC_INDEX)
                {
                    bool isChecked = CLOSubpageViewModel.Validate().IsValid;
                    if (!isChecked)
                    {
                        await ValidateConfigErrorAsync("CLO");
                        IsBusy = false;
                        return;
                    }

                    var props = CLOSubpageViewModel.GetParams();

                    // Each mapped block activates the DALI_MB mapping right before
                    // DALIMappingInstancePtr is read. ParsePropItems then turns the page's first
                    // row into the byte array for the named block.
                    _ProductMappings.Activate(MemoryLayoutMapping.MappingType.DALI_MB);
                    var data = MappingHelper.ParsePropItems(_ProductMappings.DALIMappingInstancePtr, NFCDataNames.NFC_DATA_ADDR_FUNC_CLO_NAME, props[0].props);

                    // The parsed array is written in a single call, with progress passed through
                    // the callback.
                    bool isOk = await DALIManager.Set102MemoryBankData(shortAddr, 0xE, 0x3, data, (x) => SetWritingBusyTips(x), true);
                    if (isOk)
                    {
                        await UIHelper.ShowDialogAsyncInUI("Tips", "Write CLO Successfully!", _MainWindow, Icon.Success);
                    }
                    else
                    {
                        await SendOperationFailureAsync();
                        IsBusy = false;
                        return;
                    }

                    props = null;
                    data = null;
                }
                else if (index == DALIFunctionIndexEnums.CORRIDOR_INDEX)
                {
                    // Unlike CLO, the corridor page is not validated before its bytes are built
                    // and written.
                    var props = CorridorSubpageViewModel.GetParams();

                    _ProductMappings.Activate(MemoryLayoutMapping.MappingType.DALI_MB);
                    var data = MappingHelper.ParsePropItems(_ProductMappings.DALIMappingInstancePtr, NFCDataNames.NFC_DATA_ADDR_FUNC_CORRIDOR_NAME, props[0].props);

                    bool isOk = await DALIManager.Set102MemoryBankData(shortAddr, 0x7B, 0xE, data, (x) => SetWritingBusyTips(x), true);
                    if (isOk)
                    {
                        await UIHelper.ShowDialogAsyncInUI("Tips", "Write Corridor Successfully!", _MainWindow, Icon.Success);
                    }
                    else
                    {
                        await SendOperationFailureAsync();
                        IsBusy = false;
                        return;
                    }

                    props = null;
                    data = null;
                }
                else if (index == DALIFunctionIndexEnums.LUMINAIRE_TEMPERATURE_PROTECTION_FUNC_INDEX)
                {
                    // There is no validation here either; the page values are mapped and written
                    // as they stand.
                    var props = LuminaireTemperatureProtectionSubpageViewModel.GetParams();

                    _ProductMappings.Activate(MemoryLayoutMapping.MappingType.DALI_MB);
                    var data = MappingHelper.ParsePropItems(_ProductMappings.DALIMappingInstancePtr, NFCDataNames.NFC_DATA_ADDR_FUNC_LUMINAIRE_TEMPERATURE_PROTECTION_NAME, props[0].props);

                    bool isOk = await DALIManager.Set102MemoryBankData(shortAddr, 0x13, 0x4, data, (x) => SetWritingBusyTips(x), true);
                    if (isOk)
                    {
                        await UIHelper.ShowDialogAsyncInUI("Tips", "Write Luminaire Temperature Protection Successfully!", _MainWindow, MsBox.Avalonia.Enums.Icon.Success);
                    }
                    else
                    {
                        await SendOperationFailureAsync();
                        IsBusy = false;
                        return;
                    }

                    props = null;
                    data = null;
                }
                else if (index == DALIFunctionIndexEnums.AC_AMPLITUDE_DIMMING_FUNC_INDEX)
                {
                    // This branch follows the same pattern: activate the mapping, parse the first
                    // row, write it in one call, then show the success dialog or the generic
                    // failure.
                    var props = ACAmplitudeDimmingSubpageViewModel.GetParams();

                    _ProductMappings.Activate(MemoryLayoutMapping.MappingType.DALI_MB);
                    var data = MappingHelper.ParsePropItems(_ProductMappings.DALIMappingInstancePtr, NFCDataNames.NFC_DATA_ADDR_FUNC_AC_AMPLITUDE_DIMMING_NAME, props[0].props);

                    bool isOk = await DALIManager.Set102MemoryBankData(shortAddr, 0x14, 0x4, data, (x) => SetWritingBusyTips(x), true);
                    if (isOk)
                    {
                        await UIHelper.ShowDialogAsyncInUI("Tips", "Write AC Amplitude Dimming Successfully!", _MainWindow, Icon.Success);
                    }
                    else
                    {
                        await SendOperationFailureAsync();
                        IsBusy = false;
                        return;
                    }

                    props = null;
                    data = null;
                }
                else if (index == DALIFunctionIndexEnums.LUMINAIRE_END_OF_LIFE_FUNC_INDEX)
                {
                    // The end-of-life block follows the same unvalidated activate, parse and
                    // single-write sequence.
                    var props = EndOfLifeSubpageViewModel.GetParams();

                    _ProductMappings.Activate(MemoryLayoutMapping.MappingType.DALI_MB);
                    var data = MappingHelper.ParsePropItems(_ProductMappings.DALIMappingInstancePtr, NFCDataNames.NFC_DATA_ADDR_FUNC_END_OF_LIFE_NAME, props[0].props);

                    bool isOk = await DALIManager.Set102MemoryBankData(shortAddr, 0x15, 0x4, data, (x) => SetWritingBusyTips(x), true);
                    if (isOk)
                    {
                        await UIHelper.ShowDialogAsyncInUI("Tips", "Write Luminaire End Of Life Successfully!", _MainWindow, MsBox.Avalonia.Enums.Icon.Success);
                    }
                    else
                    {
                        await SendOperationFailureAsync();
                        IsBusy = false;
                        return;
                    }

                    props = null;
                    data = null;
                }
                else if (index == DALIFunctionIndexEnums.NIGHT_ENERGY_SAVING_MODE_FUNC_INDEX)
                {
                    // The night energy saving block is also mapped and written in one call,
                    // without validation.
                    var props = NightEnergySavingModeSubpageViewModel.GetParams();

                    _ProductMappings.Activate(MemoryLayoutMapping.MappingType.DALI_MB);
                    var data = MappingHelper.ParsePropItems(_ProductMappings.DALIMappingInstancePtr, NFCDataNames.NFC_DATA_ADDR_FUNC_NIGHT_ENERGY_SAVING_MODE_NAME, props[0].props);

                    bool isOk = await DALIManager.Set102MemoryBankData(shortAddr, 0x16, 0x4, data, (x) => SetWritingBusyTips(x), true);
                    if (isOk)
                    {
                        await UIHelper.ShowDialogAsyncInUI("Tips", "Write Night Energy Saving Mode Successfully!", _MainWindow, Icon.Success);
                    }
                    else
                    {
                        await SendOperationFailureAsync();
                        IsBusy = false;
                        return;
                    }

                    props = null;
                    data = null;
                }
                else if (index == DALIFunctionIndexEnums.DC_EMERGENCY_INDEX)
                {
                    // Only selected bytes of the parsed block are written, in separate runs, so
                    // data must hold at least 18 bytes. Index 1 goes first, then 13, then 14 and
                    // 15 together when supported, then 16 and 17.
                    var props = DCEmergencySubpageViewModel.GetParams();

                    _ProductMappings.Activate(MemoryLayoutMapping.MappingType.DALI_MB);
                    var data = MappingHelper.ParsePropItems(_ProductMappings.DALIMappingInstancePtr, NFCDataNames.NFC_DATA_ADDR_FUNC_DC_EMERGENCY_NAME, props[0].props);
                    bool isOk = false;

                    // Progress is counted here because these runs pass no callback. Without colour
                    // temperature support, the four runs give 25, 50, 75 and 100. With it, the
                    // total becomes 5 after two runs, so the remaining runs show 60, 80 and 100.
                    double totalBytesCount = 4;
                    double completedBytesCount = 0;

                    // Every run passes the same first number, a different second number and the
                    // bytes for that run. Each run after this one happens only if the previous one
                    // succeeded.
                    isOk = await DALIManager.Set102MemoryBankData(shortAddr, 0x45, 0x4, [data[1]], null, true);
                    if (isOk)
                    {
                        completedBytesCount += 1;
                        SetWritingBusyTips(Convert.ToInt32((completedBytesCount / totalBytesCount) * 100));
                    }

                    if (isOk)
                    {
                        isOk = await DALIManager.Set102MemoryBankData(shortAddr, 0x45, 0x10, [data[13]], null, true);
                        if (isOk)
                        {
                            completedBytesCount += 1;
                            SetWritingBusyTips(Convert.ToInt32((completedBytesCount / totalBytesCount) * 100));
                        }
                    }

                    // This run is added only when colour temperature is supported, and only after
                    // the earlier runs succeeded.
                    if (isOk && DCEmergencySubpageViewModel.Channel01VM.IsSupportEmergencyColorTemperature)
                    {
                        totalBytesCount++;
                        isOk = await DALIManager.Set102MemoryBankData(shortAddr, 0x45, 0x11, [data[14], data[15]], null, true);
                        if (isOk)
                        {
                            completedBytesCount += 1;
                            SetWritingBusyTips(Convert.ToInt32((completedBytesCount / totalBytesCount) * 100));
                        }
                    }

                    if (isOk)
                    {
                        isOk = await DALIManager.Set102MemoryBankData(shortAddr, 0x45, 0x13, [data[16]], null, true);
                        if (isOk)
                        {
                            completedBytesCount += 1;
                            SetWritingBusyTips(Convert.ToInt32((completedBytesCount / totalBytesCount) * 100));
                        }
                    }

                    if (isOk)
                    {
                        isOk = await DALIManager.Set102MemoryBankData(shortAddr, 0x45, 0x14, [data[17]], null, true);
                        if (isOk)
                        {
                            completedBytesCount += 1;
                            SetWritingBusyTips(Convert.ToInt32((completedBytesCount / totalBytesCount) * 100));
                        }
                    }

                    if (isOk)
                    {
                        await UIHelper.ShowDialogAsyncInUI("Tips", "Write DC Emergency Successfully!", _MainWindow, Icon.Success);
                    }
                    else
                    {
                        await SendOperationFailureAsync();
                        IsBusy = false;
                        return;
                    }

                    props = null;
                    data = null;
                }
                else if (index == DALIFunctionIndexEnums.MEMORY_BANK_01_FUNC_INDEX)
                {
                    var props = MemoryBank01SubpageViewModel.GetParams();

                    _ProductMappings.Activate(MemoryLayoutMapping.MappingType.DALI_MB);
                    // The parsed bytes are copied into a list so that the light distribution bytes
                    // can be appended when format 4 is supported; otherwise only the base block is
                    // written.
                    var data = new System.Collections.Generic.List<byte>(MappingHelper.ParsePropItems(_ProductMappings.DALIMappingInstancePtr, NFCDataNames.NFC_DATA_ADDR_FUNC_MEMORY_BANK_01_NAME, props[0].props));
                    if (MemoryBank01SubpageViewModel.IsSupportFormat4)
                    {
                        var propsEx = MemoryBank01SubpageViewModel.GetParamsEx();
                        var dataEx = MappingHelper.ParsePropItems(_ProductMappings.DALIMappingInstancePtr, NFCDataNames.NFC_DATA_ADDR_FUNC_MEMORY_BANK_01_LIGHT_DISTRIBUTION_NAME, propsEx[0].props);
                        data.AddRange(dataEx);
                        propsEx = null;
                        dataEx = null;
                    }

                    // The base block and any appended bytes are written together in one call.
                    bool isOk = await DALIManager.Set102MemoryBankData(shortAddr, 0x1, 0x3, data.ToArray(), (x) => SetWritingBusyTips(x), true);
                    if (isOk)
                    {
                        await UIHelper.ShowDialogAsyncInUI("Tips", "Write Luminnaire Data Successfully!", _MainWindow, Icon.Success);
                    }
                    else
                    {
                        await SendOperationFailureAsync();
                        IsBusy = false;
                        return;
                    }

                    props = null;
                    data = null;
                }
                else if (index == DALIFunctionIndexEnums.INTEGRATED_POWER_SUPPLY_FUNC_INDEX)
                {
                    // The enable state becomes a single byte: 1 when enabled, 0 when disabled.
                    byte[] ips = [IntegratedDALIPowerSupplySubpageViewModel.IsEnabled ? ((byte)0x1) : ((byte)0x0)];

                    bool isOk = await DALIManager.Set102MemoryBankData(shortAddr, 0xC9, 0x6, ips, (x) => SetWritingBusyTips(x), true);
                    if (isOk)
                    {
                        await UIHelper.ShowDialogAsyncInUI("Tips", "Write Integrated Bus Power Supply Data Successfully!", _MainWindow, Icon.Success);
                    }
                    else
                    {
                        await SendOperationFailureAsync();
                        IsBusy = false;
                        return;
                    }

                    ips = null;
                }
                else
                {
                    // An index with no branch has still gone through the busy state and the
                    // presence query before this dialog is shown.
                    await UIHelper.ShowDialogAsyncInUI("Tips", "Nothing to write", _MainWindow);
                }

                // Only successful branches and the unmatched index reach this line; every failure
                // path has already cleared IsBusy and returned.
                IsBusy = false;
            }
        }
    }
}
