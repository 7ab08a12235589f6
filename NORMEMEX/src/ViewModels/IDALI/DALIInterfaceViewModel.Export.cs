/*
 * Turns the selected DALI node's settings, as held by the page's subpage view models, into one
 * flat list of batch commands that write those settings back to the device. The method checks the
 * requested functions in a fixed order, so the output order never depends on the order of the
 * argument list. Each enabled block builds its own list of DTR loads and configuration commands
 * addressed by short address, stamps every item with a section index and name, and appends it.
 * Blocks that write memory banks first activate the DALI_MB mapping on the shared
 * _ProductMappings, then let MappingHelper turn the page's props into bytes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NORMEMEX.Common.Config;
using NORMEMEX.Common.Constants;
using NORMEMEX.Common.Devices.DALI;
using NORMEMEX.Common.Mapping;
using static NORMEMEX.Common.Products.MemoryLayoutMapping;
using NORMEMEX.Common.Utils;
using DynamicData;
using static NORMEMEX.Common.Utils.ColorUtil;

namespace NORMEMEX.ViewModels.IDALI;

public partial class DALIInterfaceViewModel
{
    /// <summary>
    /// Only sections whose function index appears in the list are exported. From the Colour block
    /// on, the subpage must also report IsSupport, or nothing is added. An empty argument, or a
    /// list naming only unsupported sections, yields an empty list rather than null. SectionIndex
    /// values are labels, not sort keys: DALI Setting (6) is appended before Colour (4), and
    /// nothing here sorts them.
    /// </summary>
    private List<BatchCommandItem> _OnExportCommands(List<DALIFunctionIndexEnums> functions)
    {
        // True only when the selected node's device type ID equals COLOUR. It gates the colour
        // temperature writes in the Scenes and DALI Setting blocks, while the Colour block is
        // gated by IsSupport instead.
        var isDALI2 = SelectedNode.DevType.TypeID == DaliDevType.DevTypeEnumeration.COLOUR;

        // Each block appends to this one list in turn, so a block's commands stay contiguous and
        // in the order that block built them.
        var cmdsList = new List<BatchCommandItem>();
        // add groups cmds
        if (functions.Contains(DALIFunctionIndexEnums.GROUPS_FUNC_INDEX))
        {
            var groupsCmds = new List<BatchCommandItem>();
            // One command is built per group model, selected or not, so groups cleared in the UI
            // are actively removed on the device rather than left unchanged.
            GroupSubpageViewModel.GroupModels.ToList().ForEach(group =>
            {
                var ShortAddress = (byte)SelectedNode.ShortAddress;
                const int removeFromGroupCmd = 112;
                const int addToGroupCmd = 96;
                // A non-numeric Index makes int.Parse throw, which aborts the whole export, not
                // just this group.
                var index = int.Parse(group.Index);
                // The opcode is the base plus the group index. Group 3 selected gives 96 + 3 = 99,
                // and group 3 cleared gives 112 + 3 = 115; indexes 0 to 15 keep both ranges within
                // one byte.
                var groupCmd = group.Selected ? addToGroupCmd + index : removeFromGroupCmd + index;
                groupsCmds.Add(
                    DALIManager.GetSendDataWithoutAnswerBatchCmd((byte)groupCmd, DaliAddressType.SHORT_ADDRESS,
                                                                 DaliCommand.CommandRepeatOptions.REPEAT)
                );
            });
            // Tagging runs after the loop, so every group command carries section 1 whatever its
            // position.
            groupsCmds.ForEach(x =>
            {
                x.SectionIndex = 1;
                x.SectionName = "Groups";
            });
            cmdsList.AddRange(groupsCmds);
        }

        // add scenes cmds
        if (functions.Contains(DALIFunctionIndexEnums.SCENES_FUNC_INDEX))
        {
            var scenesCmds = new List<BatchCommandItem>();
            var scenesModels = new List<SceneSettingViewModel>();
            // Scenes 0 to 7 come first, then 8 to 15, and that fixes the order of scene commands
            // in the export.
            scenesModels.AddRange(SceneSubpageViewModel.Scene_0_To_7_Models);
            scenesModels.AddRange(SceneSubpageViewModel.Scene_8_To_15_Models);
            const int gotoSceneStartIndex = 64;
            const int removeFromSceneStartIndex = 80;
            // A checked scene stores a level, plus a colour temperature when isDALI2 holds. An
            // unchecked scene gets opcode 80 plus its index instead, e.g. scene 5 gives 85.
            foreach (var scene in scenesModels)
            {
                if (scene.IsChecked)
                {
                    // 2) Set CT（if CT module is supported）
                    if (isDALI2)
                    {
                        // With ColorTemperatureMask set these stay 0xFF, so DTR1 and DTR0 both
                        // carry 0xFF for the scene.
                        var ctMirek_high = 0xFF;
                        var ctMirek_low = 0xFF;
                        if (!scene.ColorTemperatureMask)
                        {
                            // A missing value falls back to the channel's MinimumCT before
                            // conversion to mirek.
                            var ctMirek = ColorTemperatureToMirek(scene.ColorTemperatureValueModel.Value ?? DALISettingSubpageViewModel.Channel01VM.MinimumCT);
                            // The mirek value is split big-endian across two registers: 370
                            // (0x0172) gives high byte 0x01 for DTR1 and low byte 0x72 for DTR0.
                            ctMirek_high = (ctMirek >> 8) & 0xFF;
                            ctMirek_low = ctMirek & 0xFF;
                        }
                        // Both bytes must be loaded before command 231, which reads DTR1 and DTR0
                        // together.
                        scenesCmds.Add(DALIManager.GetSend102DTR1Cmd((byte)ctMirek_high, DaliCommand.CommandRepeatOptions.ONE_TIME)); // DTRx
                        scenesCmds.Add(DALIManager.GetSend102DTR0BatchCmd((byte)ctMirek_low, DaliCommand.CommandRepeatOptions.ONE_TIME)); // DTRx
                        // The colour temperature steps come before the level, because the level
                        // load below overwrites DTR0. Enabling device type 8 directly before 231
                        // makes the device treat 231 as a device type 8 command.
                        scenesCmds.Add(DALIManager.GetSendEnableDeviceTypeBatchCmd(0x08));
                        scenesCmds.Add(DALIManager.GetSendDataWithoutAnswerBatchCmd((byte)231, DaliAddressType.SHORT_ADDRESS, DaliCommand.CommandRepeatOptions.ONE_TIME));
                    }
                    // 1) Set Level
                    scenesCmds.Add(DALIManager.GetSend102DTR0BatchCmd((byte)(scene.IntensityMask ? 0xFF : (
                                                                          scene.IntensityValueModel.Value ?? 0xFF)),
                                                                      DaliCommand.CommandRepeatOptions.ONE_TIME)
                    ); // DTRx
                    // The level goes into DTR0, as 0xFF when IntensityMask is set or no value is
                    // given, and then opcode 64 plus the scene index is sent; scene 12 uses 76.
                    // Scene commands use REPEAT while the DTR loads are ONE_TIME.
                    scenesCmds.Add(DALIManager.GetSendDataWithoutAnswerBatchCmd((byte)(gotoSceneStartIndex +
                                                                                   int.Parse(scene.Index)),
                                                                               DaliAddressType.SHORT_ADDRESS,
                                                                               DaliCommand.CommandRepeatOptions.REPEAT)
                    );
                }
                else
                    scenesCmds.Add(DALIManager.GetSendDataWithoutAnswerBatchCmd((byte)(removeFromSceneStartIndex +
                                                                                   int.Parse(scene.Index)),
                                                                               DaliAddressType.SHORT_ADDRESS,
                                                                               DaliCommand.CommandRepeatOptions.REPEAT)
                    );
            }
            scenesCmds.ForEach(x =>
            {
                x.SectionIndex = 2;
                x.SectionName = "Scenes";
            });
            cmdsList.AddRange(scenesCmds);
        }

        // add led cmds - Dimming Curve
        if (functions.Contains(DALIFunctionIndexEnums.LED_INDEX))
        {
            // The Dimming Curve section always emits exactly three commands and has no IsSupport
            // check.
            var ledCmds = new List<BatchCommandItem>();
            // The selected curve value is cast to a byte and loaded into DTR0 for command 227 to
            // read.
            var alc = (byte)DALILEDSubpageViewModel.AlogrithmCurve;
            ledCmds.Add(DALIManager.GetSend102DTR0BatchCmd(alc, DaliCommand.CommandRepeatOptions.ONE_TIME));
            // choose led light
            ledCmds.Add(DALIManager.GetSendEnableDeviceTypeBatchCmd((byte)DaliDevType.DevTypeEnumeration.LED_LAMP));
            // The order must stay as built: DTR0 first, then the LED lamp device type enable, then
            // 227 immediately after that enable.
            ledCmds.Add(DALIManager.GetSendDataWithoutAnswerBatchCmd((byte)227, DaliAddressType.SHORT_ADDRESS, DaliCommand.CommandRepeatOptions.REPEAT));
            ledCmds.ForEach(x =>
            {
                x.SectionIndex = 3;
                x.SectionName = "Dimming Curve";
            });
            cmdsList.AddRange(ledCmds);
        }

        // add dygitial cmds - DALI setting
        if (functions.Contains(DALIFunctionIndexEnums.DALI_FUNC_INDEX))
        {
            var digitalSettingCmds = new List<BatchCommandItem>();
            // Only the first parameter group is read, so GetParams must return at least one entry
            // or the indexing below throws.
            var settings = DALISettingSubpageViewModel.GetParams();
            // These defaults apply to any setting with no matching prop: fade 0, power-on and
            // failure levels 0xFE, minimum 85, maximum 0xFE, and 0xFFFF for both colour
            // temperatures, which later splits into 0xFF in DTR1 and 0xFF in DTR0.
            var fadeTime = 0;
            var powerOnLevel = 0xFE;
            var systemFailureLevel = 0xFE;
            int systemFailureCT = 0xFFFF;
            int powerOnCT = 0xFFFF;
            int minimumLevel = 85;
            int maximumLevel = 0xFE;
            //  parse power_on_level and system_failure_level
            foreach (var prop in settings[0].props)
            {
                // Names are matched exactly. Unknown names are ignored, and if a name repeats, the
                // last value wins.
                if (prop.name == "fade_time_rate")
                {
                    fadeTime = (int)prop.value;
                }
                else if (prop.name == "power_on_level")
                {
                    powerOnLevel = (int)prop.value;
                }
                else if (prop.name == "system_failure_level")
                {
                    systemFailureLevel = (int)prop.value;
                }
                else if (prop.name == "system_failure_color_temperature")
                {
                    systemFailureCT = (int)prop.value;
                }
                else if (prop.name == "power_on_color_temperature")
                {
                    powerOnCT = (int)prop.value;
                }
                else if (prop.name == "minimum_level")
                {
                    minimumLevel = (int)prop.value;
                }
                else if (prop.name == "maximum_level")
                {
                    maximumLevel = (int)prop.value;
                }
            }
            // 2) Set Minimum Level
            digitalSettingCmds.Add(DALIManager.GetSend102DTR0BatchCmd((byte)minimumLevel, DaliCommand.CommandRepeatOptions.ONE_TIME)); // DTRx
            // Each setting is a pair: load DTR0 with the value, then send the store command.
            // Swapping the two, or putting another DTR0 load between them, stores the wrong value.
            digitalSettingCmds.Add(DALIManager.GetSendDataWithoutAnswerBatchCmd((byte)0x2B, DaliAddressType.SHORT_ADDRESS, DaliCommand.CommandRepeatOptions.REPEAT));
            // 3) Set Maximum Level
            digitalSettingCmds.Add(DALIManager.GetSend102DTR0BatchCmd((byte)maximumLevel, DaliCommand.CommandRepeatOptions.ONE_TIME)); // DTRx
            digitalSettingCmds.Add(DALIManager.GetSendDataWithoutAnswerBatchCmd((byte)0x2A, DaliAddressType.SHORT_ADDRESS, DaliCommand.CommandRepeatOptions.REPEAT));
            // 4) Set Fade Rate
            var fadeInfo = DataUtils.SplitFadeTimeRate(fadeTime);
            // SplitFadeTimeRate derives separate time and rate bytes from the single
            // fade_time_rate setting. Each byte is loaded into DTR0 and stored by its own command,
            // 0x2E for time and 0x2F for rate.
            digitalSettingCmds.Add(DALIManager.GetSend102DTR0BatchCmd(fadeInfo.time, DaliCommand.CommandRepeatOptions.ONE_TIME)); // DTRx
            digitalSettingCmds.Add(DALIManager.GetSendDataWithoutAnswerBatchCmd((byte)0x2E, DaliAddressType.SHORT_ADDRESS, DaliCommand.CommandRepeatOptions.REPEAT));
            digitalSettingCmds.Add(DALIManager.GetSend102DTR0BatchCmd(fadeInfo.rate, DaliCommand.CommandRepeatOptions.ONE_TIME)); // DTRx
            digitalSettingCmds.Add(DALIManager.GetSendDataWithoutAnswerBatchCmd((byte)0x2F, DaliAddressType.SHORT_ADDRESS, DaliCommand.CommandRepeatOptions.REPEAT));
            // 5) Set PowerOn CT（if CT module is supported）
            if (isDALI2)
            {
                // powerOnCT is split as read, with no mirek conversion here: 0x0172 gives 0x01 in
                // DTR1 and 0x72 in DTR0.
                digitalSettingCmds.Add(DALIManager.GetSend102DTR1Cmd((byte)(powerOnCT >> 8 & 0xFF), DaliCommand.CommandRepeatOptions.ONE_TIME)); // DTRx
                digitalSettingCmds.Add(DALIManager.GetSend102DTR0BatchCmd((byte)(powerOnCT & 0xFF), DaliCommand.CommandRepeatOptions.ONE_TIME)); // DTRx
                // As in the scene block, the device type 8 enable sits directly before 231 so that
                // 231 is read as that device type's command.
                digitalSettingCmds.Add(DALIManager.GetSendEnableDeviceTypeBatchCmd(0x08));
                digitalSettingCmds.Add(DALIManager.GetSendDataWithoutAnswerBatchCmd((byte)231, DaliAddressType.SHORT_ADDRESS, DaliCommand.CommandRepeatOptions.ONE_TIME));
            }
            // 6) Set POWER_ON Level
            digitalSettingCmds.Add(DALIManager.GetSend102DTR0BatchCmd((byte)powerOnLevel, DaliCommand.CommandRepeatOptions.ONE_TIME)); // DTRx
            // Each colour temperature block runs just before its level pair, so 231 reads DTR0
            // before the level value replaces it.
            digitalSettingCmds.Add(DALIManager.GetSendDataWithoutAnswerBatchCmd((byte)0x2D, DaliAddressType.SHORT_ADDRESS, DaliCommand.CommandRepeatOptions.REPEAT));
            // 7) Set SYSTEM_FAILURE CT（if CT module is supported）
            if (isDALI2)
            {
                // Same split as power-on: the default 0xFFFF becomes 0xFF in DTR1 and 0xFF in
                // DTR0.
                digitalSettingCmds.Add(DALIManager.GetSend102DTR1Cmd((byte)(systemFailureCT >> 8 & 0xFF), DaliCommand.CommandRepeatOptions.ONE_TIME)); // DTRx
                digitalSettingCmds.Add(DALIManager.GetSend102DTR0BatchCmd((byte)(systemFailureCT & 0xFF), DaliCommand.CommandRepeatOptions.ONE_TIME)); // DTRx
                digitalSettingCmds.Add(DALIManager.GetSendEnableDeviceTypeBatchCmd(0x08));
                digitalSettingCmds.Add(DALIManager.GetSendDataWithoutAnswerBatchCmd((byte)231, DaliAddressType.SHORT_ADDRESS, DaliCommand.CommandRepeatOptions.ONE_TIME));
            }
            // 8) Set SYSTEM_FAILURE Level
            digitalSettingCmds.Add(DALIManager.GetSend102DTR0BatchCmd((byte)systemFailureLevel, DaliCommand.CommandRepeatOptions.ONE_TIME)); // DTRx
            digitalSettingCmds.Add(DALIManager.GetSendDataWithoutAnswerBatchCmd((byte)0x2C, DaliAddressType.SHORT_ADDRESS, DaliCommand.CommandRepeatOptions.REPEAT));
            // assign section name
            digitalSettingCmds.ForEach(x =>
            {
                x.SectionIndex = 6;
                x.SectionName = "DALI Setting";
            });
            cmdsList.AddRange(digitalSettingCmds);
        }

        // add tunable white cmds - Colour
        if (functions.Contains(DALIFunctionIndexEnums.TUNABLE_WHITE_INDEX))
        {
            // When the Colour page reports no support, nothing is added even though
            // TUNABLE_WHITE_INDEX was requested.
            if (TunableWhiteSubpageViewModel.IsSupport)
            {
                // Only the first parameter group's props are used. Each recognised prop yields one
                // limit write of five commands.
                var settings = TunableWhiteSubpageViewModel.GetParams()[0].props;
                // Builds one limit write: the mirek value in DTR1 and DTR0, a selector in DTR2,
                // then device type 8 enabled right before command 242, which reads all three
                // registers.
                Func<byte, byte, byte, List<BatchCommandItem>> fnc = (dtr0, dtr1, dtr2) =>
                {
                    var x = new List<BatchCommandItem>();
                    x.Add(DALIManager.GetSend102DTR1Cmd(dtr1, DaliCommand.CommandRepeatOptions.ONE_TIME)); // DTRx
                    x.Add(DALIManager.GetSend102DTR0BatchCmd(dtr0, DaliCommand.CommandRepeatOptions.ONE_TIME)); // DTRx
                    x.Add(DALIManager.GetSend102DTR2Cmd(dtr2, DaliCommand.CommandRepeatOptions.ONE_TIME)); // DTRx
                    x.Add(DALIManager.GetSendEnableDeviceTypeBatchCmd(0x08));
                    x.Add(DALIManager.GetSendDataWithoutAnswerBatchCmd((byte)242, DaliAddressType.SHORT_ADDRESS, DaliCommand.CommandRepeatOptions.REPEAT));
                    return x;
                };
                // Collects the limit writes so they can be tagged together before being appended.
                var this_cmds = new List<BatchCommandItem>();
                // Commands follow the props' own order. Each prop is converted to mirek before its
                // name is checked, so the conversion also runs for props that match none of the
                // four names and produce no commands.
                foreach (var prop in settings)
                {
                    var mircoTemperature = ColorTemperatureToMirek((int)prop.value);
                    // Same big-endian split as elsewhere: mirek 153 (0x0099) gives DTR1 0x00 and
                    // DTR0 0x99.
                    var dtr1 = (byte)(mircoTemperature >> 8 & 0xFF);
                    var dtr0 = (byte)(mircoTemperature & 0xFF);
                    if (prop.name == "physical_warmest")
                    {
                        // set DTR2:0x03 warmest on physical CT 
                        this_cmds.AddRange(fnc(dtr0, dtr1, 0x03));
                    }
                    else if (prop.name == "physical_coolest")
                    {
                        // set DTR2:0x02 coolest on physical CT 
                        this_cmds.AddRange(fnc(dtr0, dtr1, 0x02));
                    }
                    else if (prop.name == "tc_warmest")
                    {
                        // set DTR2:0x01 warmest CT
                        this_cmds.AddRange(fnc(dtr0, dtr1, 0x01));
                    }
                    else if (prop.name == "tc_coolest")
                    {
                        // set DTR2:0x00 coolest CT
                        this_cmds.AddRange(fnc(dtr0, dtr1, 0x00));
                    }
                }
                // All limit writes share section 4, so a caller grouping by section sees them as
                // one Colour section.
                this_cmds.ForEach(x =>
                {
                    x.SectionIndex = 4;
                    x.SectionName = "Colour";
                });
                cmdsList.AddRange(this_cmds);
            }
        }
        // add AOC cmds
        if (functions.Contains(DALIFunctionIndexEnums.AOC_FUNC_INDEX))
        {
            if (DALIAOCSubpageViewModel.IsSupport)
            {
                // Only the first parameter group is read, so GetParams must return at least one
                // entry.
                var settings = DALIAOCSubpageViewModel.GetParams();
                // Defaults to two zero bytes if no aoc_cold_white prop (the page's channel 1 current) is present.
                var aocData = new byte[2];
                // only one prop in aoc
                settings[0].props.ForEach(x =>
                {
                    if (x.name == "aoc_cold_white")
                    {
                        // The value is stored big-endian: 500 (0x01F4) becomes 0x01 followed by
                        // 0xF4.
                        aocData[0] = (byte)(x.value >> 8 & 0xFF); // higher
                        aocData[1] = (byte)(x.value & 0xFF); // lower
                    }
                });
                // set DTR0 bank: 0x12(default memory bank)
                // set DTR1 memory location : 0x03(FD2)
                var this_cmds = DALIManager.GetSet102MemoryBankDataBatchCmd(0x12, 0x03, aocData); // save 2 bytes
                // Every command from the memory bank helper is tagged, not just the data writes,
                // so the whole bank sequence stays in section 7.
                this_cmds.ForEach(x =>
                {
                    x.SectionIndex = 7;
                    x.SectionName = "AOC";
                });
                cmdsList.AddRange(this_cmds);
            }
        }

        // add closed-loop colour stabilisation cmds
        if (functions.Contains(DALIFunctionIndexEnums.CLO_FUNC_INDEX))
        {
            if (CLOSubpageViewModel.IsSupport)
            {
                var settings = CLOSubpageViewModel.GetParams();
                // Activation comes first because ParsePropItems reads DALIMappingInstancePtr from
                // the same object. Each later bank block repeats the call instead of relying on an
                // earlier one, so any block still works when exported alone.
                _ProductMappings.Activate(MappingType.DALI_MB);
                // The null-forgiving operator only silences the compiler; a null result from
                // GetParams still throws when indexed.
                var bankData = MappingHelper.ParsePropItems(_ProductMappings.DALIMappingInstancePtr,
                                                            NFCDataNames.NFC_DATA_ADDR_FUNC_CLO_NAME,
                                                            settings![0].props);
                // set DTR0 bank: 0x0E/14(bank14)
                // set DTR1 memory location : 0x03(FD2)
                var this_cmds = DALIManager.GetSet102MemoryBankDataBatchCmd(0x0E, 0x03, bankData);
                // The whole parsed block is written from location 0x03 of bank 0x0E, so the
                // block's length decides how many locations are written.
                this_cmds.ForEach(x =>
                {
                    x.SectionIndex = 8;
                    x.SectionName = "CLO";
                });
                cmdsList.AddRange(this_cmds);
            }
        }

        // add DC Emergency cmds
        if (functions.Contains(DALIFunctionIndexEnums.DC_EMERGENCY_INDEX))
        {
            if (DCEmergencySubpageViewModel.IsSupport)
            {
                var settings = DCEmergencySubpageViewModel.GetParams();
                _ProductMappings.Activate(MappingType.DALI_MB);
                // Only four bytes of the parsed block are written, each as its own one-byte bank
                // write. The location is the block index plus 3 (1 → 0x04, 13 → 0x10, 16 → 0x13,
                // 17 → 0x14), so bankData must hold at least 18 bytes.
                var bankData = MappingHelper.ParsePropItems(_ProductMappings.DALIMappingInstancePtr,
                                                            NFCDataNames.NFC_DATA_ADDR_FUNC_DC_EMERGENCY_NAME,
                                                            settings![0].props);
                // set DTR0 bank: 0x45/69(bank 69)
                var this_cmds = new List<BatchCommandItem>();
                // set DTR1 memory location : 0x04(FD3 - functionOption)
                this_cmds.AddRange(DALIManager.GetSet102MemoryBankDataBatchCmd(0x45, 0x04, [bankData[1]])); // save 1 byte
                // set DTR1 memory location : 0x10(FD15 - resultOption)
                this_cmds.AddRange(DALIManager.GetSet102MemoryBankDataBatchCmd(0x45, 0x10, [bankData[13]])); // save 1 byte
                // set DTR1 memory location : 0x13(FD18 - Instant Mode Switching to (end?), 0xFF if no battery))
                this_cmds.AddRange(DALIManager.GetSet102MemoryBankDataBatchCmd(0x45, 0x13, [bankData[16]])); // save 1 byte  
                // set DTR1 memory location : 0x14(FD19 - Instant Mode Switching to (start-up, 0xFF if no battery)) 
                this_cmds.AddRange(DALIManager.GetSet102MemoryBankDataBatchCmd(0x45, 0x14, [bankData[17]])); // save 1 byte
                // Tagging covers the commands of all four separate writes, so they appear as a
                // single DC Emergency section.
                this_cmds.ForEach(x =>
                {
                    x.SectionIndex = 9;
                    x.SectionName = "DC Emergency";
                });
                cmdsList.AddRange(this_cmds);
            }
        }

        // add Corridor cmds
        if (functions.Contains(DALIFunctionIndexEnums.CORRIDOR_INDEX))
        {
            if (CorridorSubpageViewModel.IsSupport)
            {
                var settings = CorridorSubpageViewModel.GetParams();
                _ProductMappings.Activate(MappingType.DALI_MB);
                // The whole parsed block goes to bank 0x7B starting at location 0x0E; its length
                // decides how many locations are written.
                var bankData = MappingHelper.ParsePropItems(_ProductMappings.DALIMappingInstancePtr,
                                                            NFCDataNames.NFC_DATA_ADDR_FUNC_CORRIDOR_NAME,
                                                            settings![0].props);
                // set DTR0 bank: 0x7B/123(bank 123)
                // set DTR1 memory location : 0x0E/14(FD15)
                var this_cmds = DALIManager.GetSet102MemoryBankDataBatchCmd(0x7B, 0x0E, bankData);
                this_cmds.ForEach(x =>
                {
                    x.SectionIndex = 10;
                    x.SectionName = "Corridor";
                });
                cmdsList.AddRange(this_cmds);
            }
        }

        // add Integrated Power Supply cmds
        if (functions.Contains(DALIFunctionIndexEnums.INTEGRATED_POWER_SUPPLY_FUNC_INDEX))
        {
            if (IntegratedDALIPowerSupplySubpageViewModel.IsSupport)
            {
                // A single byte is written: 1 when enabled, 0 otherwise. No prop parsing or
                // mapping activation is needed here.
                var bankData = new byte[] { IntegratedDALIPowerSupplySubpageViewModel.IsEnabled ? (byte)1 : (byte)0 };
                // set DTR0 bank: 0xC9/201(bank 201)
                // set DTR1 memory location : 0x06/6(FD7)
                var this_cmds = DALIManager.GetSet102MemoryBankDataBatchCmd(0xC9, 0x06, bankData); // save 1 bytes
                this_cmds.ForEach(x =>
                {
                    x.SectionIndex = 11;
                    x.SectionName = "Integrated Power Supply";
                });
                cmdsList.AddRange(this_cmds);
            }
        }

        // add Luminaire Temperature Protection cmds
        if (functions.Contains(DALIFunctionIndexEnums.LUMINAIRE_TEMPERATURE_PROTECTION_FUNC_INDEX))
        {
            if (LuminaireTemperatureProtectionSubpageViewModel.IsSupport)
            {
                var settings = LuminaireTemperatureProtectionSubpageViewModel.GetParams();
                _ProductMappings.Activate(MappingType.DALI_MB);
                // Same pattern as the other bank blocks, targeting bank 0x13 at location 0x04. The
                // AC Amplitude Dimming, End Of Life and Night Energy Saving blocks below use banks
                // 0x14, 0x15 and 0x16 at the same location.
                var bankData = MappingHelper.ParsePropItems(_ProductMappings.DALIMappingInstancePtr,
                                                            NFCDataNames.NFC_DATA_ADDR_FUNC_LUMINAIRE_TEMPERATURE_PROTECTION_NAME,
                                                            settings![0].props);
                // set DTR0 bank: 0x13/19(bank 19)
                // set DTR1 memory location : 0x04/4(FD5)
                var this_cmds = DALIManager.GetSet102MemoryBankDataBatchCmd(0x13, 0x04, bankData);
                this_cmds.ForEach(x =>
                {
                    // Section indexes jump from 11 to 15 here; they are fixed labels per function
                    // and need not be contiguous.
                    x.SectionIndex = 15;
                    x.SectionName = "Luminaire Temperature Protection";
                });
                cmdsList.AddRange(this_cmds);
            }
        }

        // add AC Amplitude Dimming cmds
        if (functions.Contains(DALIFunctionIndexEnums.AC_AMPLITUDE_DIMMING_FUNC_INDEX))
        {
            if (ACAmplitudeDimmingSubpageViewModel.IsSupport)
            {
                var settings = ACAmplitudeDimmingSubpageViewModel.GetParams();
                _ProductMappings.Activate(MappingType.DALI_MB);
                // As in the other bank blocks, the parsed block length sets how many bytes follow
                // location 0x04.
                var bankData = MappingHelper.ParsePropItems(_ProductMappings.DALIMappingInstancePtr,
                                                            NFCDataNames.NFC_DATA_ADDR_FUNC_AC_AMPLITUDE_DIMMING_NAME,
                                                            settings![0].props);
                // set DTR0 bank: 0x14/20(bank 20)
                // set DTR1 memory location : 0x04/4(FD5)
                var this_cmds = DALIManager.GetSet102MemoryBankDataBatchCmd(0x14, 0x04, bankData);
                this_cmds.ForEach(x =>
                {
                    x.SectionIndex = 16;
                    x.SectionName = "AC Amplitude Dimming";
                });
                cmdsList.AddRange(this_cmds);
            }
        }

        // add Luminaire End Of Life cmds
        if (functions.Contains(DALIFunctionIndexEnums.LUMINAIRE_END_OF_LIFE_FUNC_INDEX))
        {
            if (EndOfLifeSubpageViewModel.IsSupport)
            {
                var settings = EndOfLifeSubpageViewModel.GetParams();
                _ProductMappings.Activate(MappingType.DALI_MB);
                // The End Of Life props are parsed with their own data name, so each block's bytes
                // follow its own mapping layout.
                var bankData = MappingHelper.ParsePropItems(_ProductMappings.DALIMappingInstancePtr,
                                                            NFCDataNames.NFC_DATA_ADDR_FUNC_END_OF_LIFE_NAME,
                                                            settings![0].props);
                // set DTR0 bank: 0x15/21(bank 21)
                // set DTR1 memory location : 0x04/4(FD5)
                var this_cmds = DALIManager.GetSet102MemoryBankDataBatchCmd(0x15, 0x04, bankData);
                this_cmds.ForEach(x =>
                {
                    x.SectionIndex = 17;
                    x.SectionName = "Luminaire End Of Life";
                });
                cmdsList.AddRange(this_cmds);
            }
        }

        // add Night Energy Saving Mode cmds
        if (functions.Contains(DALIFunctionIndexEnums.NIGHT_ENERGY_SAVING_MODE_FUNC_INDEX))
        {
            if (NightEnergySavingModeSubpageViewModel.IsSupport)
            {
                var settings = NightEnergySavingModeSubpageViewModel.GetParams();
                _ProductMappings.Activate(MappingType.DALI_MB);
                // Night Energy Saving is the last block, so its commands always close the export
                // when it is included.
                var bankData = MappingHelper.ParsePropItems(_ProductMappings.DALIMappingInstancePtr,
                                                            NFCDataNames.NFC_DATA_ADDR_FUNC_NIGHT_ENERGY_SAVING_MODE_NAME,
                                                            settings![0].props);
                // set DTR0 bank: 0x16/22(bank 22)
                // set DTR1 memory location : 0x04/4(FD5)
                var this_cmds = DALIManager.GetSet102MemoryBankDataBatchCmd(0x16, 0x04, bankData);
                this_cmds.ForEach(x =>
                {
                    x.SectionIndex = 18;
                    x.SectionName = "Night Energy Saving Mode";
                });
                cmdsList.AddRange(this_cmds);
            }
        }

        // The caller receives sections in block order, each section's commands in the order they
        // were built.
        return cmdsList;
    }
}
