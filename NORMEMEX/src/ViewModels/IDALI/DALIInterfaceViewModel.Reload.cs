/*
 * Reads the selected DALI control gear over the bus and pushes the results into the subpage view
 * models of whichever page is being reloaded. _OnReload first requires a selected node with a
 * usable short address and a gear that answers a presence query, then branches on the page index.
 * The basic-info page runs a long discovery pass: it decodes a memory bank, queries device types
 * and the DALI version, decides which feature subpages are supported and rebuilds the export
 * checklist. Most other pages call a dedicated read helper or decode specific memory banks
 * themselves. IsBusy is raised before any bus traffic, and each failure path shown sends a failure
 * notice and clears it before returning.
 */
using Avalonia.Controls;
using NORMEMEX.Common;
using NORMEMEX.Common.Config;
using NORMEMEX.Common.Constants;
using NORMEMEX.Common.Devices;
using NORMEMEX.Common.Devices.DALI;
using NORMEMEX.Common.Mapping;
using NORMEMEX.Common.Products;
using NORMEMEX.Common.Products.Interface;
using NORMEMEX.Common.Product.Items;
using NORMEMEX.Common.Programs;
using NORMEMEX.Common.Utils;
using NORMEMEX.ViewModels.Controls;
using NORMEMEX.ViewModels.Controls.Configs;
using NORMEMEX.ViewModels.Controls.Models;
using Microsoft.Extensions.DependencyInjection;
using System;
using System.Collections.Generic;

using System.Linq;
using System.Threading.Tasks;

namespace NORMEMEX.ViewModels.IDALI;

public partial class DALIInterfaceViewModel :
    ViewModelBase,
    IInterfaceView
{
    /// <summary>
    /// Reloads the page named by index for SelectedNode. When no node is selected nothing happens,
    /// not even a change to IsBusy. A successful branch falls through to the IsBusy reset at the
    /// end, and every early return sends a notice first. An index that matches no branch still runs
    /// the presence check and then clears IsBusy.
    /// </summary>
    private async Task _OnReload(DALIFunctionIndexEnums index)
    {
        if (SelectedNode != null)
        {
            // The code treats -1 as "no usable address". Without this check the byte cast below
            // would turn -1 into 255 and address a different gear.
            if (SelectedNode.ShortAddress != -1)
            {
                // Raised before the first bus call so the view stays busy for the whole read.
                // Every return path below resets it.
                IsBusy = true;
                
                SetReadingBusyTips();

                // The cast runs only after the -1 check, so a value of -1 never reaches it.
                var shortAddr = (byte)SelectedNode.ShortAddress;
                // Presence is checked for every page index before anything is read, so an absent
                // gear aborts before any subpage is touched.
                var devicePresented = await DALIManager.TestQueryControlGearPresent(shortAddr);

                var isSelectedDT8 = SelectedNode.DevType.TypeID == DaliDevType.DevTypeEnumeration.COLOUR;
                
                if (!devicePresented)
                {
                    // Only this path uses the device-not-found notice. All other failures in the
                    // method use SendOperationFailureAsync.
                    await SendFoundDeviceFailureAsync(shortAddr);

                    IsBusy = false;
                    
                    return;
                }

                // This is the only branch that re-derives which feature subpages are supported and
                // rebuilds the export list. Every other branch reads just its own page.
                if (index == DALIFunctionIndexEnums.BASIC_INFO_INDEX)
                {
                    // Read NFC Data
                    var data = await DALIManager.Get102EntireMemoryBankData(shortAddr);
                    // An empty array is treated as a failed read: the else branch sends the
                    // failure notice and stops before any subpage is updated.
                    if (data.Length != 0)
                    {
                        // Skip(3).Take(6) selects indices 3 through 8, the six bytes that identify
                        // the product.
                        var id = data.Skip(3).Take(6).ToArray();
                        // The six id bytes are turned into one unsigned number. idValue is then
                        // used for the product table lookup and for both exclusion lists further
                        // down.
                        var idValue = Convert.ToUInt64(DataUtils.MultiBytesToUnsignedLong(id));



                        // Activate is called right before each native decode in this method, here
                        // and again in the memory bank 01 branch.
                        _ProductMappings.Activate(MemoryLayoutMapping.MappingType.DALI_MB);
                        // The decode receives the bank without its first three bytes, the same
                        // offset at which the id slice starts. Field positions in the mapping
                        // therefore count from data[3].
                        var addrJsons = NativeMapping.GetJsonValuesFromDataByNameByInstance(_ProductMappings.DALIMappingInstancePtr,
                            NFCDataNames.NFC_DATA_ADDR_FUNC_MEMORY_BANK_0_NAME, data.Skip(3).ToArray());
                        // values holds the decoded name/value items. The lines below append
                        // derived items (device type, version, model, manufacturer, DT8 flag)
                        // before the list becomes a parameter item.
                        var values = MappingHelper.ParseMemoryData(addrJsons);                                

                        // The device type query and the version query both run between the start
                        // and stop of quiescent mode. The stop is sent before the version answer
                        // is checked, so the failure return below does not leave quiescent mode
                        // active.
                        var version = await DALIManager.SendStartQuiescentModeCmd();

                        // Get Device Type(s)
                        var vl = await DALIManager.QueryDALIDeviceTypeByShortAddress(shortAddr);

                        // Device types are stored as one comma-joined string; for example, types 6
                        // and 8 become "6,8". vl itself is also used later to switch the
                        // device-type subpages on or off.
                        values.Add(new JsonDataItemType() { name = "device_type", arrayValue = string.Join(',', vl) });

                        // A null answer means the gear gave no reply to the version query, and the
                        // reload is aborted.
                        var version_qs = await DALIManager.SendDataWithAnswer(shortAddr, (byte)DaliGearCommands.QUERY_VERSION_NUMBER);

                        version = await DALIManager.SendStopQuiescentModeCmd();

                        if (version_qs == null)
                        {
                            await SendOperationFailureAsync(null);

                            IsBusy = false;

                            return;
                        }

                        // The null check above guarantees the answer exists before Convert.ToInt64
                        // runs on it.
                        values.Add(new JsonDataItemType() { name = "dali_version", value = Convert.ToInt64(version_qs) });

                        // A lookup miss returns null. The next two items then show "-" for model
                        // and manufacturer, and the else branch further down marks every
                        // product-dependent feature subpage unsupported.
                        var product = _ProductDALIGears.Find(idValue);

                        values.Add(new JsonDataItemType() { name = "model_name", arrayValue = product != null ? product.Name : "-" });
                        // The manufacturer comes from the product table as a whole, not from the
                        // matched entry. It is shown only when the id was found.
                        values.Add(new JsonDataItemType() { name = "manufacturer_name", arrayValue = product != null ? _ProductDALIGears.GetVendor() : "-" });

                        // data[0] must be greater than 27 before data[27] is read. With data[0] =
                        // 27 the flag is written as 0 and index 27 is never touched.
                        if (data[0] > 27)
                        {
                            // The flag is 1 only when data[27] equals 0x04; any other byte gives
                            // 0.
                            values.Add(new JsonDataItemType() { name = "id_dt8_product", value = (data[27] == 0x04 ? 1 : 0) });
                        }
                        else
                        {
                            values.Add(new JsonDataItemType() { name = "id_dt8_product", value = 0 });
                        }
                        
                        // Set Basic Info
                        var param = Parameters.MappingToParamItem(NFCDataNames.NFC_DATA_ADDR_FUNC_MEMORY_BANK_0_NAME, "", values, new List<PropReportItemType>());
                        // Basic info is pushed before the feature checks, so it stays visible even
                        // when a later read aborts the reload.
                        DALIBasicInfoSubpageViewModel.Update(param, false);

                        // For this single-address view the channel tabs are hidden while channel 1
                        // keeps its min and max level controls visible.
                        DALISettingSubpageViewModel.ShowChannelTabs = false;
                        DALISettingSubpageViewModel.Channel01VM.HideMinAndMaxLevel = false;

                        // Update Address
                        var lblAddr = SelectedNode.ShortAddress;
                        // The addressing subpage gets a one-property parameter item holding the
                        // node's short address, widened to long for the value field.
                        DALIAddressingSubpageViewModel.Update(new ParamItemType()
                        {
                            props = new List<PropItemType>() { new PropItemType()
                            {
                                name = "channel_01_short_address",
                                value = (long)lblAddr
                            } }
                        }, false);

                        // Reset Export Config Items
                        DALIExportConfigItems.Clear();

                        // The export checklist is rebuilt from scratch on each basic-info reload.
                        // Four entries are always added, Colour only for colour gear, and each
                        // feature entry only when its support check below passes. Every entry
                        // carries its own Value code, independent of its position in the list.
                        DALIExportConfigItems.Add(new CheckBoxItem() { Name = "DALI Setting", Value = 6, IsChecked = true });
                        DALIExportConfigItems.Add(new CheckBoxItem() { Name = "Scenes", Value = 2, IsChecked = true });
                        DALIExportConfigItems.Add(new CheckBoxItem() { Name = "Groups", Value = 1, IsChecked = true });
                        DALIExportConfigItems.Add(new CheckBoxItem() { Name = "Dimming Curve", Value = 3, IsChecked = true });
                        if (SelectedNode.DevType.TypeID == DaliDevType.DevTypeEnumeration.COLOUR)
                        {
                            DALIExportConfigItems.Add(new CheckBoxItem() { Name = "Colour", Value = 4, IsChecked = true });
                        }

                        // Get compiled version data
                        var compiledData = await DALIManager.Get102MemoryBankData(shortAddr, 123, 0x00, 0x8, true);
                        // If the read returns null or fewer than eight items, InternalVersion
                        // keeps whatever value an earlier reload left there.
                        if (compiledData != null)
                        {
                            if (compiledData.Count >= 8)
                            {
                                // Bytes 4 and 5 must both be non-zero. With 2 and 15 the version
                                // reads "2.15"; with 0 in either byte it reads "-".
                                if (compiledData[4] > 0 && compiledData[5] > 0)
                                {
                                    byte fwMajor = (byte)compiledData[4];
                                    byte fwMinor = (byte)compiledData[5];

                                    DALIBasicInfoSubpageViewModel.InternalVersion = $"{fwMajor}.{fwMinor}";
                                }
                                else
                                {
                                    DALIBasicInfoSubpageViewModel.InternalVersion = "-";
                                }
                            }
                        }

                        // Get AOC
                        if (product != null)
                        {
                            // Starts false, so an empty read or a non-matching byte leaves the AOC
                            // subpage unsupported.
                            bool isSupportAOC = false;
                            // Bank 18 is read for one byte. A null result aborts the whole reload,
                            // while an empty result only leaves AOC unsupported.
                            var supportAOC = await DALIManager.Get102MemoryBankData(shortAddr, 18, 0x00, 1);
                            if (supportAOC == null)
                            {
                                await SendOperationFailureAsync(null);

                                IsBusy = false;

                                return;
                            }

                            if (supportAOC.Count > 0)
                            {
                                // Support is tested on the first byte plus one, so a stored 9
                                // gives 10 and enables AOC. The checks for the other banks below
                                // follow the same pattern with their own target values.
                                var value = supportAOC.First() + 1;
                                if (value == 10)
                                {
                                    isSupportAOC = true;

                                    // This item was decoded earlier into values. It serves both as
                                    // the key for the feature table lookup and as the gear unit
                                    // count further down.
                                    var totalAOC = values.FirstOrDefault(x => x.name == "index_number_of_logical_control_gears");

                                    var productName = product.Name;
                                    // A feature entry matches only when its code_for_tests equals
                                    // that decoded value and its product_model equals the name
                                    // from the product table.
                                    var dali_product = App.ServiceProvider.GetService<ProgramInitializer>().ProductFeatures.DALIFeatures.data.FirstOrDefault(x => x.code_for_tests == totalAOC.value && x.product_model == productName);
                                    
                                    var minCurrent = dali_product.min_current;
                                    var maxCurrent = dali_product.max_current;

                                    // The DT6 limits start at the product's min and max current
                                    // with a total of 2000. Extensions, when present, replace all
                                    // three values, and a matching MultiDT6CurrentsProductList
                                    // entry then replaces them again, so that list has the final
                                    // say.
                                    int dt6MinCurrent = minCurrent, dt6MaxCurrent = maxCurrent, dt6TotalAOC = 2000;

                                    if (dali_product.extensions != null)
                                    {
                                        dt6MinCurrent = dali_product.extensions.dt6_min_current;
                                        dt6MaxCurrent = dali_product.extensions.dt6_max_current;
                                        dt6TotalAOC = dali_product.extensions.dt6_total_current;
                                    }

                                    // When the list holds several entries with this product name,
                                    // LastOrDefault picks the last one.
                                    var multiAOC = MultiDT6CurrentsProductList.GetList().Where(x => x.ProductName == dali_product.product_model).LastOrDefault();
                                    if (multiAOC != null)
                                    {
                                        dt6MinCurrent = multiAOC.DT6MinCurrent;
                                        dt6MaxCurrent = multiAOC.DT6MaxCurrent;
                                        dt6TotalAOC = multiAOC.DT6TotalCurrent;
                                    }

                                    // MinCurrent and MaxCurrent set here can be overwritten again
                                    // below when product_model is empty.
                                    DALIAOCSubpageViewModel.MinCurrent = minCurrent;
                                    DALIAOCSubpageViewModel.MaxCurrent = maxCurrent;
                                    
                                    DALIAOCSubpageViewModel.Dt6MinCurrent = dt6MinCurrent;
                                    DALIAOCSubpageViewModel.Dt6MaxCurrent = dt6MaxCurrent;
                                    DALIAOCSubpageViewModel.Dt6TotalAOC = dt6TotalAOC;

                                    // Falls back to 0 when no item with that name was decoded.
                                    DALIAOCSubpageViewModel.GearUnit = totalAOC?.value ?? 0;

                                    // To trigger the UI control
                                    DALIAOCSubpageViewModel.DT8OperationMode = DALIAOCSubpageViewModel.DT8OperationMode;
                                    
                                    // A SupportOperationMode of 0 hides the operation mode
                                    // control; any other value shows it.
                                    if (product.SupportOperationMode == 0)
                                    {
                                        DALIAOCSubpageViewModel.HideOperationMode = true;
                                    }
                                    else
                                    {
                                        DALIAOCSubpageViewModel.HideOperationMode = false;
                                    }

                                    // The feature entry was matched on product_model equal to
                                    // product.Name. This branch is therefore reached only when
                                    // that name is itself null or empty, and the limits then come
                                    // from the product table's MinAOC and MaxAOC.
                                    if (string.IsNullOrEmpty(dali_product.product_model))
                                    {
                                        // keep compatbility with old data
                                        DALIAOCSubpageViewModel.MinCurrent = product.MinAOC;
                                        DALIAOCSubpageViewModel.MaxCurrent = product.MaxAOC;
                                    }

                                    totalAOC = null;
                                    multiAOC = null;
                                }
                            }

                            // The AOC export entry is added only after the byte check has
                            // confirmed support.
                            if (isSupportAOC)
                            {
                                DALIExportConfigItems.Add(new CheckBoxItem() { Name = "AOC", Value = 7, IsChecked = true });
                            }

                            // Written on every pass through this block, so the flag always
                            // reflects the gear read now.
                            DALIAOCSubpageViewModel.IsSupport = isSupportAOC;

                            // Get CLO
                            var supportCLO = await DALIManager.Get102MemoryBankData(shortAddr, 14, 0x00, 1);
                            // A null read aborts the reload at this point. AOC flags already
                            // written stay as set, so the subpages can show a partial result.
                            if (supportCLO == null)
                            {
                                await SendOperationFailureAsync(null);

                                IsBusy = false;

                                return;
                            }

                            bool isSupportCLO = false;
                            if (supportCLO.Count > 0)
                            {
                                var value = supportCLO.First() + 1;
                                // A first byte of 36 (36 + 1 = 37) marks CLO support.
                                if (value == 37)
                                {
                                    isSupportCLO = true;
                                }
                            }

                            // The CLO channel tabs are hidden whatever the support result.
                            CLOSubpageViewModel.IsSupport = isSupportCLO;
                            CLOSubpageViewModel.ShowChannelTabs = false;

                            if (isSupportCLO)
                            {
                                DALIExportConfigItems.Add(new CheckBoxItem() { Name = "CLO", Value = 8, IsChecked = true });
                            }

                            // Get DC Emergency
                            var supportDCEmergency = await DALIManager.Get102MemoryBankData(shortAddr, 69, 0x00, 1);
                            // Same abort rule as before: a null read stops the reload after AOC
                            // and CLO have already been updated.
                            if (supportDCEmergency == null)
                            {
                                await SendOperationFailureAsync(null);

                                IsBusy = false;

                                return;
                            }

                            bool isSupportDCEmergency = false;
                            if (supportDCEmergency.Count > 0)
                            {
                                var value = supportDCEmergency.First() + 1;
                                // A first byte of 20 (20 + 1 = 21) marks DC emergency support.
                                if (value == 21)
                                {
                                    isSupportDCEmergency = true;
                                }
                            }

                            // These two product ids have DC emergency forced off even when their
                            // bank reports support. The override runs after the byte check, so it
                            // always wins.
                            var excludeDCEmergencyProductList = new List<ulong>(2)
                            {
                                6978852111011ul,
                                6978852110991ul
                            };

                            if (excludeDCEmergencyProductList.Contains(idValue))
                            {
                                isSupportDCEmergency = false;
                            }

                            DCEmergencySubpageViewModel.IsSupport = isSupportDCEmergency;
                            DCEmergencySubpageViewModel.ShowChannelTabs = false;

                            if (isSupportDCEmergency)
                            {
                                DALIExportConfigItems.Add(new CheckBoxItem() { Name = "DC Emergency", Value = 9, IsChecked = true });
                            }

                            // Get Corridor
                            var supportCorridor = await DALIManager.Get102MemoryBankData(shortAddr, 123, 0x00, 1);
                            // Bank 123 is read again, this time for a single byte; it is the same
                            // bank the internal version came from. A first byte of 29 (29 + 1 =
                            // 30) marks corridor support.
                            if (supportCorridor == null)
                            {
                                await SendOperationFailureAsync(null);

                                IsBusy = false;

                                return;
                            }

                            bool isSupportCorridor = false;
                            if (supportCorridor.Count > 0)
                            {
                                var value = supportCorridor.First() + 1;
                                if (value == 30)
                                {
                                    isSupportCorridor = true;
                                }
                            }

                            // Like the DC emergency exclusion, any id in D4iNFCOUTProductList has
                            // corridor forced off after the byte check.
                            if (D4iNFCOUTProductList.GetList().Contains(idValue))
                            {
                                isSupportCorridor = false;
                            }

                            CorridorSubpageViewModel.IsSupport = isSupportCorridor;

                            if (isSupportCorridor)
                            {
                                DALIExportConfigItems.Add(new CheckBoxItem() { Name = "Corridor", Value = 10, IsChecked = true });
                            }

                            // Get Luminaire Temperature Protection
                            var supportLTP = await DALIManager.Get102MemoryBankData(shortAddr, 19, 0x00, 1);
                            if (supportLTP == null)
                            {
                                await SendOperationFailureAsync(null);

                                IsBusy = false;

                                return;
                            }

                            bool isSupportLTP = false;
                            if (supportLTP.Count > 0)
                            {
                                var value = supportLTP.First() + 1;
                                // Bank 19: a first byte of 13 (13 + 1 = 14) enables luminaire
                                // temperature protection.
                                if (value == 14)
                                {
                                    isSupportLTP = true;
                                }
                            }

                            LuminaireTemperatureProtectionSubpageViewModel.IsSupport = isSupportLTP;

                            if (isSupportLTP)
                            {
                                DALIExportConfigItems.Add(new CheckBoxItem() { Name = "Luminaire Temperature Protection", Value = 15, IsChecked = true });
                            }

                            // Get AC Amplitude Dimming
                            var supportAmp = await DALIManager.Get102MemoryBankData(shortAddr, 20, 0x00, 1);
                            if (supportAmp == null)
                            {
                                await SendOperationFailureAsync(null);

                                IsBusy = false;

                                return;
                            }

                            bool isSupportAmp = false;
                            if (supportAmp.Count > 0)
                            {
                                var value = supportAmp.First() + 1;
                                // Bank 20: a first byte of 8 (8 + 1 = 9) enables AC amplitude
                                // dimming.
                                if (value == 9)
                                {
                                    isSupportAmp = true;
                                }
                            }

                            ACAmplitudeDimmingSubpageViewModel.IsSupport = isSupportAmp;

                            if (isSupportAmp)
                            {
                                DALIExportConfigItems.Add(new CheckBoxItem() { Name = "AC Amplitude Dimming", Value = 16, IsChecked = true });
                            }

                            // Get Luminaire End Of Life
                            var supportEOL = await DALIManager.Get102MemoryBankData(shortAddr, 21, 0x00, 1);
                            if (supportEOL == null)
                            {
                                await SendOperationFailureAsync(null);

                                IsBusy = false;

                                return;
                            }

                            bool isSupportEOL = false;
                            if (supportEOL.Count > 0)
                            {
                                var value = supportEOL.First() + 1;
                                // Bank 21: a first byte of 5 (5 + 1 = 6) enables luminaire end of
                                // life.
                                if (value == 6)
                                {
                                    isSupportEOL = true;
                                }
                            }

                            EndOfLifeSubpageViewModel.IsSupport = isSupportEOL;

                            if (isSupportEOL)
                            {
                                DALIExportConfigItems.Add(new CheckBoxItem() { Name = "Luminaire End Of Life", Value = 17, IsChecked = true });
                            }

                            // Get Night Energy Saving Mode
                            var supportNESM = await DALIManager.Get102MemoryBankData(shortAddr, 22, 0x00, 1);
                            if (supportNESM == null)
                            {
                                await SendOperationFailureAsync(null);

                                IsBusy = false;

                                return;
                            }

                            bool isSupportNESM = false;
                            if (supportNESM.Count > 0)
                            {
                                var value = supportNESM.First() + 1;
                                // Bank 22: a first byte of 19 (19 + 1 = 20) enables night energy
                                // saving mode.
                                if (value == 20)
                                {
                                    isSupportNESM = true;
                                }
                            }

                            NightEnergySavingModeSubpageViewModel.IsSupport = isSupportNESM;

                            if (isSupportNESM)
                            {
                                DALIExportConfigItems.Add(new CheckBoxItem() { Name = "Night Energy Saving Mode", Value = 18, IsChecked = true });
                            }

                            // Clear memory
                            supportAOC = null;
                            supportCLO = null;
                            supportCorridor = null;
                            excludeDCEmergencyProductList = null;
                            supportDCEmergency = null;
                            supportLTP = null;
                            supportAmp = null;
                            supportEOL = null;
                            supportNESM = null;
                        }
                        else
                        {
                            // Without a product table match none of the eight bank reads happens.
                            // Every feature subpage is marked unsupported and none of them enters
                            // the export list.
                            DALIAOCSubpageViewModel.IsSupport = false;
                            CLOSubpageViewModel.IsSupport = false;
                            DCEmergencySubpageViewModel.IsSupport = false;
                            CorridorSubpageViewModel.IsSupport = false;
                            LuminaireTemperatureProtectionSubpageViewModel.IsSupport = false;
                            ACAmplitudeDimmingSubpageViewModel.IsSupport = false;
                            EndOfLifeSubpageViewModel.IsSupport = false;
                            NightEnergySavingModeSubpageViewModel.IsSupport = false;
                        }

                        // These flags depend only on the device types the gear reported, not on
                        // the product table, so they are set whether or not the product was found.
                        // Type 1 enables the emergency lighting subpage and type 6 the LED
                        // subpage.
                        DALIEmergencyLightingSubpageViewModel.IsSupport = vl.Contains(1);
                        DALILEDSubpageViewModel.IsSupport = vl.Contains(6);

                        // Type 49 controls both the power supply subpage and its output current
                        // display, and it adds the power supply export entry.
                        var supportIPS = vl.Contains(49);
                        IntegratedDALIPowerSupplySubpageViewModel.IsSupport = supportIPS;
                        IntegratedDALIPowerSupplySubpageViewModel.ShowOutputCurrent = supportIPS;

                        if (supportIPS)
                        {
                            DALIExportConfigItems.Add(new CheckBoxItem() { Name = "DALI Power Supply", Value = 11, IsChecked = true });
                        }

                        // Types 50, 51 and 52 enable memory bank 01, energy data and diagnostics.
                        // The memory bank 01 subpage also receives a fixed product ident with
                        // device type 0x02 and subtype 0 here, before its own page is ever read.
                        MemoryBank01SubpageViewModel.IsSupport = vl.Contains(50);
                        MemoryBank01SubpageViewModel.Update(new Product()
                        {
                            IdentModel = new ProductIdentModel()
                            {
                                DeviceType = 0x02,
                                DeviceSubType = 0
                            }
                        });
                        EnergyDataSubpageViewModel.IsSupport = vl.Contains(51);
                        DiagnosticsAndMaintenanceSubpageViewModel.IsSupport = vl.Contains(52);
                        // Tunable white follows the node's device type rather than vl, and its AOC
                        // and operation mode controls are always hidden.
                        TunableWhiteSubpageViewModel.IsSupport = SelectedNode.DevType.TypeID == DaliDevType.DevTypeEnumeration.COLOUR;

                        TunableWhiteSubpageViewModel.HideAOC = true;
                        TunableWhiteSubpageViewModel.HideOptMode = true;

                        if (SelectedNode.DevType.TypeID == DaliDevType.DevTypeEnumeration.COLOUR)
                        {
                            // For colour gear the colour range is read before the DALI settings. A
                            // failure here aborts without reading the settings.
                            var complete = await _OnReadColourRange(shortAddr);
                            if (!complete)
                            {
                                await SendOperationFailureAsync(null);

                                IsBusy = false;

                                return;
                            }
                        }

                        // Read DALI Setting
                        var result = await _OnReadDALISetting(shortAddr);
                        // Reading the DALI settings is the last step of the basic-info pass. Only
                        // when it succeeds does the method reach the final IsBusy reset.
                        if (!result)
                        {
                            await SendOperationFailureAsync(null);
                            IsBusy = false;
                            return;
                        }

                        addrJsons = null;
                        values = null;
                        param = null;
                        compiledData = null;
                        product = null;
                        vl = null;
                    }
                    else
                    {
                        // Reached when the first bank read returned no bytes. None of the
                        // basic-info subpages were updated.
                        await SendOperationFailureAsync(null);

                        IsBusy = false;

                        return;
                    }

                    data = null;
                }
                else if (index == DALIFunctionIndexEnums.GROUPS_FUNC_INDEX)
                {
                    // Each single-page branch from here on passes the short address and
                    // SetReadingBusyTips to its read helper. A false result is turned into the
                    // generic failure notice.
                    var result = await _OnReadGroup(shortAddr, true, SetReadingBusyTips);
                    if (!result)
                    {
                        await SendOperationFailureAsync(null);

                        IsBusy = false;

                        return;
                    }
                }
                else if (index == DALIFunctionIndexEnums.SCENES_FUNC_INDEX)
                {
                    var result = await _OnReadScene(shortAddr, true, SetReadingBusyTips);
                    if (!result)
                    {
                        await SendOperationFailureAsync(null);

                        IsBusy = false;

                        return;
                    }
                }
                else if (index == DALIFunctionIndexEnums.LED_INDEX)
                {
                    var result = await _OnReadDimmingCurve(shortAddr, true, SetReadingBusyTips);
                    if (!result)
                    {
                        await SendOperationFailureAsync(null);

                        IsBusy = false;

                        return;
                    }
                }
                else if (index == DALIFunctionIndexEnums.TUNABLE_WHITE_INDEX)
                {
                    // Unlike the call in the basic-info pass, _OnReadColourRange receives the
                    // boolean and the tips callback here.
                    var result = await _OnReadColourRange(shortAddr, true, SetReadingBusyTips);
                    if (!result)
                    {
                        await SendOperationFailureAsync(null);

                        IsBusy = false;

                        return;
                    }
                }
                else if (index == DALIFunctionIndexEnums.DALI_FUNC_INDEX)
                {
                    // _OnReadDALISetting is likewise called with the extra arguments here, unlike
                    // in the basic-info pass.
                    var result = await _OnReadDALISetting(shortAddr, true, SetReadingBusyTips);
                    if (!result)
                    {
                        await SendOperationFailureAsync(null);

                        IsBusy = false;

                        return;
                    }
                }
                else if (index == DALIFunctionIndexEnums.AOC_FUNC_INDEX)
                {
                    // The helpers from AOC onward take only the short address and the tips
                    // callback, without the boolean.
                    var result = await _OnReadAOC(shortAddr, SetReadingBusyTips);
                    if (!result)
                    {
                        await SendOperationFailureAsync(null);

                        IsBusy = false;

                        return;
                    }
                }
                else if (index == DALIFunctionIndexEnums.CLO_FUNC_INDEX)
                {
                    var result = await _OnReadCLO(shortAddr, SetReadingBusyTips);
                    if (!result)
                    {
                        await SendOperationFailureAsync(null);

                        IsBusy = false;

                        return;
                    }
                }
                else if (index == DALIFunctionIndexEnums.DC_EMERGENCY_INDEX)
                {
                    var result = await _OnReadDCEmergency(shortAddr, SetReadingBusyTips);
                    if (!result)
                    {
                        await SendOperationFailureAsync(null);

                        IsBusy = false;

                        return;
                    }
                }
                else if (index == DALIFunctionIndexEnums.CORRIDOR_INDEX)
                {
                    var result = await _OnReadCorridor(shortAddr, SetReadingBusyTips);
                    if (!result)
                    {
                        await SendOperationFailureAsync(null);

                        IsBusy = false;

                        return;
                    }
                }
                else if (index == DALIFunctionIndexEnums.LUMINAIRE_TEMPERATURE_PROTECTION_FUNC_INDEX)
                {
                    var result = await _OnReadLTP(shortAddr, SetReadingBusyTips);
                    if (!result)
                    {
                        await SendOperationFailureAsync(null);

                        IsBusy = false;

                        return;
                    }
                }
                else if (index == DALIFunctionIndexEnums.AC_AMPLITUDE_DIMMING_FUNC_INDEX)
                {
                    var result = await _OnReadAMP(shortAddr, SetReadingBusyTips);
                    if (!result)
                    {
                        await SendOperationFailureAsync(null);

                        IsBusy = false;

                        return;
                    }
                }
                else if (index == DALIFunctionIndexEnums.LUMINAIRE_END_OF_LIFE_FUNC_INDEX)
                {
                    var result = await _OnReadEOL(shortAddr, SetReadingBusyTips);
                    if (!result)
                    {
                        await SendOperationFailureAsync(null);

                        IsBusy = false;

                        return;
                    }
                }
                else if (index == DALIFunctionIndexEnums.NIGHT_ENERGY_SAVING_MODE_FUNC_INDEX)
                {
                    var result = await _OnReadNESM(shortAddr, SetReadingBusyTips);
                    if (!result)
                    {
                        await SendOperationFailureAsync(null);

                        IsBusy = false;

                        return;
                    }
                }
                else if (index == DALIFunctionIndexEnums.MEMORY_BANK_01_FUNC_INDEX)
                {
                    // Bank 1 is read whole. An empty array aborts with the failure notice before
                    // the subpage is touched.
                    var data = await DALIManager.Get102EntireMemoryBankData(shortAddr, 1, SetReadingBusyTips);
                    if (data.Length != 0)
                    {
                        // A length of exactly 144 is taken as the DT8 layout. Any other non-empty
                        // length decodes only the common part.
                        var isDT8 = data.Length == 144;

                        MemoryBank01SubpageViewModel.IsSupportFormat4 = isDT8;

                        _ProductMappings.Activate(MemoryLayoutMapping.MappingType.DALI_MB);
                        // As with the basic-info bank, the first three bytes are skipped before
                        // decoding.
                        var addrJson = NativeMapping.GetJsonValuesFromDataByNameByInstance(_ProductMappings.DALIMappingInstancePtr,
                            NFCDataNames.NFC_DATA_ADDR_FUNC_MEMORY_BANK_01_NAME, data.Skip(3).ToArray());
                        var values = MappingHelper.ParseMemoryData(addrJson);
                        var param = Parameters.MappingToParamItem(NFCDataNames.NFC_DATA_ADDR_FUNC_MEMORY_BANK_01_NAME, "", values, new List<PropReportItemType>());

                        MemoryBank01SubpageViewModel.Update(param, false);

                        if (isDT8)
                        {
                            // The light distribution part starts at byte 120 and runs to the end,
                            // which is 24 bytes for a 144-byte bank. It is decoded separately and
                            // handed to UpdateEx.
                            var valuesBytes = data.Skip(120).ToArray();
                            var addrJsonDT8 = NativeMapping.GetJsonValuesFromDataByNameByInstance(_ProductMappings.DALIMappingInstancePtr,
                                NFCDataNames.NFC_DATA_ADDR_FUNC_MEMORY_BANK_01_LIGHT_DISTRIBUTION_NAME, valuesBytes);

                            var valuesDT8 = MappingHelper.ParseMemoryData(addrJsonDT8);
                            var paramDT8 = Parameters.MappingToParamItem(NFCDataNames.NFC_DATA_ADDR_FUNC_MEMORY_BANK_01_LIGHT_DISTRIBUTION_NAME, "", valuesDT8, new List<PropReportItemType>());

                            MemoryBank01SubpageViewModel.UpdateEx(paramDT8);

                            valuesBytes = null;
                            addrJsonDT8 = null;
                            valuesDT8 = null;
                        }

                        addrJson = null;
                        values = null;
                    }
                    else
                    {
                        await SendOperationFailureAsync(null);

                        IsBusy = false;

                        return;
                    }

                    data = null;
                }
                else if (index == DALIFunctionIndexEnums.INTEGRATED_POWER_SUPPLY_FUNC_INDEX)
                {
                    var result = await _OnReadIPS(shortAddr, SetReadingBusyTips);
                    if (!result)
                    {
                        await SendOperationFailureAsync(null);

                        IsBusy = false;

                        return;
                    }
                }
                else if (index == DALIFunctionIndexEnums.ENERGY_POWER_FUNC_INDEX)
                {
                    // Banks 0x00CA, 0x00CB and 0x00CC are read in that order. All three must be
                    // exactly 16 bytes long; otherwise nothing is shown and the reload fails.
                    var data = await DALIManager.Get102EntireMemoryBankData(shortAddr, 0x00CA, SetReadingBusyTips);
                    var data2 = await DALIManager.Get102EntireMemoryBankData(shortAddr, 0x00CB, SetReadingBusyTips);
                    var data3 = await DALIManager.Get102EntireMemoryBankData(shortAddr, 0x00CC, SetReadingBusyTips);
                    if (data.Length == 16 && data2.Length == 16 && data3.Length == 16)
                    {
                        // Energy is taken from bytes 5 to 10 (six bytes), scaled by 1000 times the
                        // factor ScaleFactor derives from byte 4. Power is taken from bytes 12 to
                        // 15 (four bytes), scaled by the factor from byte 11. Both are formatted
                        // to two decimals.
                        var step1OCWLPercentage = DataUtils.MultiBytesToDoubleStringValue(data.Skip(5).Take(6).ToArray(), 1000 * DataUtils.ScaleFactor(data[4]), 2);
                        var step2OCWattageValue = DataUtils.MultiBytesToDoubleStringValue(data.Skip(12).Take(4).ToArray(), DataUtils.ScaleFactor(data[11]), 2);

                        // Unlike the second and third banks, the first bank's values are shown
                        // without any byte 3 check.
                        EnergyDataSubpageViewModel.ActiveEnergy = string.Format("{0}", step1OCWLPercentage);
                        EnergyDataSubpageViewModel.ActivePower = string.Format("{0}", step2OCWattageValue);

                        // Byte 3 of the second and third banks must equal 1 for their values to
                        // show; otherwise "-" is shown. Each bank's values are scaled with its
                        // own scale bytes.
                        if (data2[3] == 1)
                        {
                            var step5OCLLPercentage = DataUtils.MultiBytesToDoubleStringValue(data2.Skip(5).Take(6).ToArray(), 1000 * DataUtils.ScaleFactor(data2[4]), 2);
                            var step6OCWattageValue = DataUtils.MultiBytesToDoubleStringValue(data2.Skip(12).Take(4).ToArray(), DataUtils.ScaleFactor(data2[11]), 2);

                            EnergyDataSubpageViewModel.ApparentEnergy = string.Format("{0}", step5OCLLPercentage);
                            EnergyDataSubpageViewModel.ApparentPower = string.Format("{0}", step6OCWattageValue);

                            step5OCLLPercentage = null;
                            step6OCWattageValue = null;
                        }
                        else
                        {
                            EnergyDataSubpageViewModel.ApparentEnergy = "-";
                            EnergyDataSubpageViewModel.ApparentPower = "-";
                        }

                        if (data3[3] == 1)
                        {
                            var step7OCWLPercentage = DataUtils.MultiBytesToDoubleStringValue(data3.Skip(5).Take(6).ToArray(), 1000 * DataUtils.ScaleFactor(data3[4]), 2);
                            var step8OCWattageValue = DataUtils.MultiBytesToDoubleStringValue(data3.Skip(12).Take(4).ToArray(), DataUtils.ScaleFactor(data3[11]), 2);

                            EnergyDataSubpageViewModel.ActiveEnergyLoadSide = string.Format("{0}", step7OCWLPercentage);
                            EnergyDataSubpageViewModel.ActivePowerLoadSide = string.Format("{0}", step8OCWattageValue);

                            step7OCWLPercentage = null;
                            step8OCWattageValue = null;
                        }
                        else
                        {
                            EnergyDataSubpageViewModel.ActiveEnergyLoadSide = "-";
                            EnergyDataSubpageViewModel.ActivePowerLoadSide = "-";
                        }

                        step1OCWLPercentage = null;
                        step2OCWattageValue = null;
                    }
                    else
                    {
                        await SendOperationFailureAsync(null);

                        IsBusy = false;

                        return;
                    }

                    data = null;
                    data2 = null;
                    data3 = null;
                }
                else if (index == DALIFunctionIndexEnums.DIAGNOSTICS_DATA_FUNC_INDEX)
                {
                    // The three diagnostics banks 0x00CD, 0x00CE and 0x00CF must be exactly 29, 33
                    // and 8 bytes long. They are read one after another, and a wrong length aborts
                    // while tabs already filled from earlier banks keep their new values.
                    var data = await DALIManager.Get102EntireMemoryBankData(shortAddr, 0x00CD, SetReadingBusyTips);
                    if (data.Length == 29)
                    {
                        // Update individual tab control params 
                        DiagnosticsAndMaintenanceSubpageViewModel.DiagnosticDriverDataViewModel.UpdateParams(data);
                    }
                    else
                    {
                        await SendOperationFailureAsync(null);
                        IsBusy = false;
                        return;
                    }

                    // data is reused for the next bank. The length check that follows applies only
                    // to this new read.
                    data = await DALIManager.Get102EntireMemoryBankData(shortAddr, 0x00CE, SetReadingBusyTips);
                    if (data.Length == 33)
                    {
                        // Update individual tab control params
                        DiagnosticsAndMaintenanceSubpageViewModel.DiagnosticLightSourceDataViewModel.UpdateParams(data);
                    }
                    else
                    {
                        await SendOperationFailureAsync(null);
                        IsBusy = false;
                        return;
                    }

                    data = await DALIManager.Get102EntireMemoryBankData(shortAddr, 0x00CF, SetReadingBusyTips);
                    if (data.Length == 8)
                    {
                        // Update individual tab control params
                        DiagnosticsAndMaintenanceSubpageViewModel.DiagnosticLuminaireDataViewModel.UpdateParams(data);
                    }
                    else
                    {
                        await SendOperationFailureAsync(null);
                        IsBusy = false;
                        return;
                    }

                    data = null;
                }
                else if (index == DALIFunctionIndexEnums.DT1_EMERGENCY_LIGHTING_FUNC_INDEX)
                {
                    // Do nothing
                }

                // Reached by every branch that completes, including the DT1 emergency page, which
                // reads nothing, and any index that no branch handles.
                IsBusy = false;
            }
            else
            {
                // A node with short address -1 gets the generic failure notice. IsBusy was never
                // raised on this path, so the reset only keeps it false.
                await SendOperationFailureAsync(null);

                IsBusy = false;

                return;
            }
        }
    }
}
