/*
 * Backs the NFC-B control page. It reads the device current limits and the AOC setting through the
 * reader module, converts the AOC register value to and from milliamps with per-subtype
 * piecewise-linear formulas, and writes the AOC value back. It also checks that a product is
 * chosen and imports or exports the settings as a JSON parameter document. Update must set the
 * product first, because its device type and subtype drive the feature-table lookup and pick the
 * conversion branch. MaxCurrent and TicksPWM feed both conversions, so Read sets the limits before
 * it decodes AOC.
 */
using Avalonia.Threading;
using NORMEMEX.Common;
using NORMEMEX.Common.Products;
using NORMEMEX.Common.Product;
using NORMEMEX.Common.Programs;
using static NORMEMEX.Common.Products.BaseProductModel;
using NORMEMEX.Common.DMOs;
using NORMEMEX.ViewModels.Controls.Configs;
using NORMEMEX.ViewModels.Controls.Models;
using NORMEMEX.ViewModels.Interfaces;
using NORMEMEX.Settings;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using System;
using System.Collections.Generic;
using NORMEMEX.Common.Mapping;
using System.Reactive.Linq;
using NORMEMEX.Common.Constants;
using NORMEMEX.Common.Config;
using static NORMEMEX.Common.Config.Parameters;
using NORMEMEX.Common.Reader;
using NORMEMEX.Common.Helpers;

namespace NORMEMEX.ViewModels.Controls
{
    public class NFCBControlViewModel : ViewModelBase, IFuncControl, IIOControl, IValidation
    {
        /// <summary>
        /// Current product, replaced wholesale by Update. Its IdentModel device type and subtype
        /// select the feature-table entry and the AOC conversion branch in Read, Write and
        /// ExportConfig.
        /// </summary>
        public Product NewProduct;

        /// <summary>
        /// Limits in milliamps that hold these defaults until Read overwrites them from the device
        /// and the feature table; the AOC setter falls back to the minimum when it is cleared.
        /// </summary>
        private int _MinCurrent = 50;
        private int _MaxCurrent = 2000;
        private int? _AOCCurrentValue = null;
        private bool _SupportAOC = true;

        /// <summary>
        /// Injected settings and reader, plus the initializer's feature table and memory layout
        /// mapping; every read and write goes through _ReaderModule using the NFC mapping instance
        /// pointer.
        /// </summary>
        private readonly GlobalSetting _GlobalSetting;
        private readonly ReaderModule _ReaderModule;
        private readonly ProductFeatures _ProductFeatures;
        private readonly MemoryLayoutMapping _ProductMappings;

        #region !=!=!=!=!= PROPERTIES !=!=!=!=!=

        [Reactive]
        public ProductInfoSubpageViewModel ProductInfoSubpageViewModel { get; set; }

        public int MinCurrent
        {
            get => _MinCurrent;
            set => this.RaiseAndSetIfChanged(ref _MinCurrent, value);
        }

        public int MaxCurrent
        {
            get => _MaxCurrent;
            set => this.RaiseAndSetIfChanged(ref _MaxCurrent, value);
        }

        public int? AOCCurrentValue
        {
            get => _AOCCurrentValue;
            // A null assignment, such as a cleared input box, snaps the value back to MinCurrent
            // instead of storing null. RaiseAndSetIfChanged only notifies when the value differs,
            // so a field already equal to MinCurrent is first bumped to MinCurrent + 1 and then
            // set back, and the bound control redisplays the minimum. Example: MinCurrent 50,
            // field 50, null assigned: the field becomes 51, then 50.
            set
            {
                if (value != null)
                {
                    this.RaiseAndSetIfChanged(ref _AOCCurrentValue, value);
                }
                else
                {
                    if (_AOCCurrentValue == MinCurrent)
                    {
                        this.RaiseAndSetIfChanged(ref _AOCCurrentValue, MinCurrent + 1);
                    }

                    this.RaiseAndSetIfChanged(ref _AOCCurrentValue, MinCurrent);
                }
            }
        }

        public bool IsSupport
        {
            get => _SupportAOC;
            set => this.RaiseAndSetIfChanged(ref _SupportAOC, value);
        }

        /// <summary>
        /// Used as tPWM in the fallback AOC conversion branch, and exported as the tpwm prop and
        /// the Frequency report.
        /// </summary>
        [Reactive]
        public int TicksPWM { get; set; } = 13560;

        #endregion

        /// <summary>
        /// Builds bins from the imported parameters against the NFC-B layout and replaces the
        /// reader's local bins with them. Clearing happens only after generation, so an exception
        /// from GenBinFromConfig leaves the previous bins intact. The method returns true whenever
        /// no exception occurs.
        /// </summary>
        public bool ImportConfig(Parameters config)
        {
            AddressMappingType currentlocalbins = _ProductMappings.NFCBMapping;

            var bins = GenBinHelper.GenBinFromConfig(_ProductMappings.NFCMappingInstancePtr, currentlocalbins, config.ParametersObj);
            _ReaderModule.LocalBins.Clear();
            _ReaderModule.LocalBins.AddRange(bins);

            return true;
        }
        /// <summary>
        /// The info subpage is built from the same initializer, and NewProduct starts as a fresh
        /// Product until Update replaces it.
        /// </summary>
        public NFCBControlViewModel(ProgramInitializer initializer, GlobalSetting setting, ReaderModule module)
        {
            this.ProductInfoSubpageViewModel = new ProductInfoSubpageViewModel(initializer);

            NewProduct = new Product();
            _GlobalSetting = setting;
            _ReaderModule = module;
            _ProductFeatures = initializer.ProductFeatures;
            _ProductMappings = initializer.MemLayoutMappingInstance;
        }

        public void UpdateSelectedAll(bool isSelectedAll)
        {

        }

        public BasicInfo GetBasicInfo()
        {
            return this.ProductInfoSubpageViewModel.GetBasicInfo();
        }
        /// <summary>
        /// Reads three blocks in order (DC properties, PWM, AOC) and reports progress after each
        /// block that returned data: 1/3 gives 33, 2/3 gives 66 and 3/3 gives 100. The returned
        /// status depends only on whether the AOC block returned items.
        /// </summary>
        public OptStatus Read(IntPtr pInTag, OptAsyncProgressDelegate progress)
        {
            OptStatus opt = new OptStatus { status = OptStatusEnum.OPT_FAILURE };
            IntPtr outTag = _GlobalSetting.LocalMode ? IntPtr.Zero : pInTag;

            var moduleInstance = _ReaderModule;

            const double intervals = 3;
            double finished = (double)(0);

            // Each returned item carries a prop name and a value; names not matched below are
            // ignored.
            var datas = moduleInstance.ReadDataByPropName(outTag, _ProductMappings.NFCMappingInstancePtr, NFCDataNames.NFC_DATA_ADDR_COMMON_DC_PRODUCT_PROPERTIES_NAME);

            if (datas.Count > 0)
            {
                datas.ForEach(item =>
                {
                    if (item.name == "min_current")
                    {
                        this.MinCurrent = (int)item.value;
                    }
                    if (item.name == "max_current")
                    {
                        this.MaxCurrent = (int)item.value;
                    }
                });
                ++finished;
                progress((int)((finished / intervals) * 100.0));
            }

            // The feature-table entry for the product's type and subtype then sets both limits, so
            // these are the values the AOC conversion below sees. An entry must exist for that
            // type and subtype; with none, .Value throws InvalidOperationException.
            var prod = _ProductFeatures.Find<NFCBExtensionsDMO>(NewProduct.IdentModel.DeviceType, NewProduct.IdentModel.DeviceSubType);
            this.MinCurrent = prod!.Value.min_current;
            this.MaxCurrent = prod!.Value.max_current;

            var pwmDatas = moduleInstance.ReadDataByPropName(outTag, _ProductMappings.NFCMappingInstancePtr, NFCDataNames.NFC_DATA_ADDR_FUNC_PWM_NAME);
            if (datas.Count > 0)
            {
                pwmDatas.ForEach(item =>
                {
                    if (item.name == "tpwm")
                    {
                    }
                });
                ++finished;
                progress((int)((finished / intervals) * 100.0));
            }

            // The AOC register value is decoded to milliamps using the subtype, TicksPWM and the
            // MaxCurrent just set.
            var aocDatas = moduleInstance.ReadDataByPropName(outTag, _ProductMappings.NFCMappingInstancePtr, NFCDataNames.NFC_DATA_ADDR_FUNC_AOC_NAME);
            datas = aocDatas;
            if (datas.Count > 0)
            {
                datas.ForEach(item =>
                {
                    if (item.name == "aoc_current")
                    {
                        // Invoke blocks until the assignment has run on the UI thread, where
                        // bindings observe the property.
                        Dispatcher.UIThread.Invoke(() =>
                        {
                            this.AOCCurrentValue = ConvertToNLM001xReadValue(NewProduct.IdentModel.DeviceSubType, (int)item.value, TicksPWM, MaxCurrent);
                        });
                    }
                });

                ++finished;
                progress((int)((finished / intervals) * 100.0));
            }

            if (aocDatas.Count > 0)
            {
                // The info subpage is refreshed with the current product only when the AOC block
                // returned data.
                Dispatcher.UIThread.Invoke(() =>
                {
                    this.ProductInfoSubpageViewModel.Update(NewProduct);
                });
            }

            return new OptStatus { status = aocDatas.Count > 0 ? OptStatusEnum.OPT_SUCCESS : OptStatusEnum.OPT_FAILURE };
        }

        /// <summary>
        /// Builds an NFC-B parameter document with four entries (product identification, DC limits,
        /// AOC and PWM) and serializes it to JSON. Props carry the machine values; reports carry
        /// text meant for people.
        /// </summary>
        public string ExportConfig()
        {
            var config = new ParametersType();
            config.type = ConfigTypeName.NFCB_NAME;
            // The version has the form [model]-[upper-cased type name]-[MM/dd/yyyy HH:mm]. When no
            // feature entry matches, string.Format renders the null model as empty brackets.
            config.version = string.Format("[{0}]-[{1}]-[{2}]", _ProductFeatures.Find<NFCBExtensionsDMO>(NewProduct.IdentModel.DeviceType, NewProduct.IdentModel.DeviceSubType)?.product_model, ConfigTypeName.NFCB_NAME.ToUpper(), DateTime.Now.ToString("MM/dd/yyyy HH:mm"));
            // The null-forgiving operator requires NFCBMapping to be set, otherwise accessing
            // capacity throws.
            config.capacity = _ProductMappings.NFCBMapping!.capacity;

            config.parameters = new List<ParamItemType>();
            // The identification report falls back to "/" when no feature entry matches the type
            // and subtype.
            config.parameters.Add(new ParamItemType
            {
                name = NFCDataNames.NFC_DATA_ADDR_COMMON_PRODUCT_IDENTIFICATION_NAME,
                section = SectionNames.SECTION_DEFAULT,
                alias = "Product Identification",
                selectable = false,
                enabled = false,
                props = new List<PropItemType>()
                {
                    new PropItemType {name = "device_subtype", value = NewProduct.IdentModel.DeviceSubType},
                    new PropItemType {name = "device_type", value = NewProduct.IdentModel.DeviceType},
                },
                reports =
                {
                    new PropReportItemType {name = "Product Model Name", value = _ProductFeatures.Find<NFCBExtensionsDMO>(NewProduct.IdentModel.DeviceType, NewProduct.IdentModel.DeviceSubType)?.product_model ?? "/"}
                }
            });

            config.parameters.Add(new ParamItemType
            {
                name = NFCDataNames.NFC_DATA_ADDR_COMMON_DC_PRODUCT_PROPERTIES_NAME,
                section = SectionNames.SECTION_DEFAULT,
                selectable = false,
                enabled = false,
                props = new List<PropItemType>()
                {
                    new PropItemType {name = "min_current", value = MinCurrent},
                    new PropItemType {name = "max_current", value = MaxCurrent},
                },
                alias = "Product DC Properties",
                reports = new List<PropReportItemType>()
                {
                    new PropReportItemType { name = "Minimum Current", value = $"{MinCurrent}mA" },
                    new PropReportItemType { name = "Maximum Current", value = $"{MaxCurrent}mA" },
                }
            });

            // The AOC prop holds the encoded register value, not milliamps. A null AOCCurrentValue
            // boxes to null, which Convert.ToInt32 turns into 0 before encoding. The report shows
            // the same encoded number.
            config.parameters.Add(new ParamItemType
            {
                name = NFCDataNames.NFC_DATA_ADDR_FUNC_AOC_NAME,
                section = SectionNames.SECTION_DEFAULT,
                props = new()
                    {
                                new PropItemType { name = "aoc_current", value = ConvertToNLM001xWriteValue(NewProduct.IdentModel.DeviceSubType, Convert.ToInt32(AOCCurrentValue), TicksPWM, MaxCurrent)},
                    },
                alias = "AOC",
                reports = new()
                            {
                                    new PropReportItemType { name = "AOC", value = $"{ConvertToNLM001xWriteValue(NewProduct.IdentModel.DeviceSubType, Convert.ToInt32(AOCCurrentValue), TicksPWM, MaxCurrent)}mA"}
                            }
            });

            config.parameters.Add(new ParamItemType
            {
                name = NFCDataNames.NFC_DATA_ADDR_FUNC_PWM_NAME,
                section = SectionNames.SECTION_DEFAULT,
                selectable = false,
                enabled = false,
                props = new List<PropItemType>()
                {
                    new PropItemType {name = "tpwm", value = TicksPWM},
                },
                alias = "PWM",
                reports = new()
                {
                    new PropReportItemType { name = "Frequency", value = $"{TicksPWM}Hz"}
                }
            });

            return ParametersTypeJsonHelper.ToJsonString(config);
        }

        public void Summary()
        {

        }

        public void Update(Product product)
        {
            NewProduct = product;
        }

        /// <summary>
        /// flag starts true, so flag &amp;= noselected leaves it equal to noselected, and IsValid
        /// is just its negation. Example: device type 3 with subtype 0 gives one error message and
        /// IsValid false; type 3 with subtype 1 gives no message and IsValid true.
        /// </summary>
        public ValidationMessage Validate()
        {
            var result = new ValidationMessage();
            result.Messages = new List<string>();
            bool flag = true;

            bool noselected = NewProduct.IdentModel.DeviceType == 0 || NewProduct.IdentModel.DeviceSubType == 0;
            if (noselected)
                result.Messages.Add("[NFC-B] Error: The product is empty.");

            flag &= noselected;
            result.IsValid = !flag;
            return result;
        }

        /// <summary>
        /// Writes only the AOC block, as a single step: the milliamp value is encoded for the
        /// product's subtype and sent as the aoc_current prop. Progress reaches 100 after the write
        /// whether or not it succeeded; the status mirrors the reader's boolean result.
        /// </summary>
        public OptStatus Write(IntPtr pInTag, OptAsyncProgressDelegate progress)
        {
            OptStatus opt = new OptStatus { status = OptStatusEnum.OPT_FAILURE };
            IntPtr outTag = _GlobalSetting.LocalMode ? IntPtr.Zero : pInTag;

            var moduleInstance = _ReaderModule;

            // AOC
            var parameters = new List<PropJsonType>();
            parameters.Add(new PropJsonType { propName = "aoc_current", value = ConvertToNLM001xWriteValue(NewProduct.IdentModel.DeviceSubType, Convert.ToInt32(AOCCurrentValue), TicksPWM, MaxCurrent) });

            bool flag = true;
            const double intervals = 1;
            double finished = (double)(0);
            flag = moduleInstance.WriteDataByPropName(outTag, _ProductMappings.NFCMappingInstancePtr, NFCDataNames.NFC_DATA_ADDR_FUNC_AOC_NAME, parameters);
            ++finished;
            progress((int)((finished / intervals) * 100.0));

            return new OptStatus { status = flag ? OptStatusEnum.OPT_SUCCESS : OptStatusEnum.OPT_FAILURE };
        }

        /// <summary>
        /// Inverse of ConvertToNLM001xWriteValue. For subtypes 1 to 3, thresholds on the register
        /// value pick a segment; these thresholds are the encoded images of the write path's
        /// milliamp breakpoints. For subtype 1, 272 mA encodes to 0.9176*272-18.218 = 231.37, times
        /// 13560/700 = 4482. The value is then scaled by maxAOC/13560 and the segment's line is
        /// inverted. Convert.ToInt32 rounds to nearest, with ties to even.
        /// </summary>
        private int ConvertToNLM001xReadValue(int deviceSubType, int readValue, int tPWM, int maxAOC)
        {
            double raw = Convert.ToDouble(readValue);

            if (deviceSubType == 1)
            {
                // Subtype 1 example with maxAOC 700: register 5099 is at least 5011 and scales to
                // 5099*700/13560 = 263.22, and (263.22+10.205)/0.9115 = 299.97, which rounds to
                // 300 mA. The decoded value matches the written one only when maxAOC equals the
                // divisor the write path uses (700 here, 400 for subtypes 2 and 3).
                if (readValue < 4482)
                {
                    raw = raw * maxAOC / 13560;
                    raw = (raw + 18.218) / 0.9176;
                }
                else if (readValue >= 4482 && readValue < 5011)
                {
                    raw = raw * maxAOC / 13560;
                    raw = (raw + 91.881) / 1.1884;
                }
                else //>=5011
                {
                    raw = raw * maxAOC / 13560;
                    raw = (raw + 10.205) / 0.9115;
                }

                return Convert.ToInt32(raw);
            }
            else if (deviceSubType == 2)
            {
                // Subtype 2 has seven segments. Its first threshold, 3729, is the image of the 130
                // mA breakpoint: 0.976*130-16.88 = 110, times 13560/400 = 3729.
                if (raw < 3729)
                {
                    raw = raw * maxAOC / 13560;
                    raw = (raw + 16.88) / 0.976;
                }
                else if (raw >= 3729 && raw < 4244)
                {
                    raw = raw * maxAOC / 13560;
                    raw = (raw + 87.6) / 1.52;
                }
                else if (raw >= 4244 && raw < 4854)
                {
                    raw = raw * maxAOC / 13560;
                    raw += 14.8;
                }
                else if (raw >= 4854 && raw < 6604)
                {
                    raw = raw * maxAOC / 13560;
                    raw = (raw - 21.516) / 0.7701;
                }
                else if (raw >= 6604 && raw < 7417)
                {
                    raw = raw * maxAOC / 13560;
                    raw = (raw + 12.892) / 0.9231;
                }
                else if (raw >= 7417 && raw < 7824)
                {
                    raw = raw * maxAOC / 13560;
                    raw = (raw + 534.2) / 3.0;
                }
                else //>=7824
                {
                    raw = raw * maxAOC / 13560;
                    raw = (raw - 3.5862) / 0.8910;
                }

                return Convert.ToInt32(raw);
            }
            else if (deviceSubType == 3)
            {
                // Subtype 3's middle segment includes its upper bound 6824, matching the inclusive
                // 217 mA bound on the write side: 1.644*217-155.44 = 201.31, times 33.9 = 6824.
                if (raw < 6602)
                {
                    raw = raw * maxAOC / 13560;
                    raw = (raw + 5.357) / 0.9394;
                }
                else if (raw >= 6602 && raw <= 6824)
                {
                    raw = raw * maxAOC / 13560;
                    raw = (raw + 155.44) / 1.6440;
                }
                else
                {
                    raw = raw * maxAOC / 13560;
                    raw = (raw - 8.3556) / 0.8892;
                }

                return Convert.ToInt32(raw);
            }
            else
            {
                // Fallback is a plain ratio: register 6780 with maxAOC 2000 and tPWM 13560 gives
                // 1000 mA. A tPWM of 0 makes the double result infinite or NaN, which
                // Convert.ToInt32 rejects with OverflowException.
                return Convert.ToInt32(raw * maxAOC / tPWM);
            }

        }

        /// <summary>
        /// Encodes milliamps as a register value. The segment chosen by aocValue gives a calibrated
        /// line, and the result is scaled by 13560 over a per-subtype constant (700 for subtype 1,
        /// 400 for subtypes 2 and 3). Example for subtype 1 at 300 mA: 0.9115*300-10.205 = 263.245,
        /// times 13560/700 = 5099.4, returned as 5099.
        /// </summary>
        private int ConvertToNLM001xWriteValue(int deviceSubType, int aocValue, int tPWM, int maxAOC)
        {
            double raw = (double)0;

            if (deviceSubType == 1)
            {
                if (aocValue < 272)
                {
                    raw = 0.9176 * aocValue - 18.218;
                }
                else if (aocValue >= 272 && aocValue < 295)
                {
                    raw = 1.1884 * aocValue - 91.881;
                }
                else
                {
                    raw = 0.9115 * aocValue - 10.205;
                }

                raw = raw * 13560 / 700;
                return Convert.ToInt32(raw);
            }
            else if (deviceSubType == 2)
            {
                if (aocValue < 130)
                {
                    raw = 0.9760 * aocValue - 16.88;
                }
                else if (aocValue >= 130 && aocValue < 140)
                {
                    raw = 1.52 * aocValue - 87.6;
                }
                else if (aocValue >= 140 && aocValue < 158)
                {
                    raw = aocValue - 14.8;
                }
                else if (aocValue >= 158 && aocValue < 225)
                {
                    raw = 0.7701 * aocValue + 21.516;
                }
                else if (aocValue >= 225 && aocValue < 251)
                {
                    raw = 0.9231 * aocValue - 12.892;
                }
                else if (aocValue >= 251 && aocValue < 255)
                {
                    raw = 3.0 * aocValue - 534.2;
                }
                else
                {
                    raw = 0.8910 * aocValue + 3.5862;
                }

                raw = raw * 13560 / 400;
                return Convert.ToInt32(raw);
            }
            else if (deviceSubType == 3)
            {
                if (aocValue < 213)
                {
                    raw = 0.9394 * aocValue - 5.357;
                }
                else if (aocValue >= 213 && aocValue <= 217)
                {
                    raw = 1.6440 * aocValue - 155.44;
                }
                else
                {
                    raw = 0.8892 * aocValue + 8.3556;
                }

                raw = raw * 13560 / 400;
                return Convert.ToInt32(raw);
            }
            else
            {
                // Linear in the ratio to maxAOC: 1000 mA of 2000 with tPWM 13560 gives 6780. A
                // maxAOC of 0 yields infinity or NaN, and Convert.ToInt32 throws
                // OverflowException.
                raw = (aocValue / (double)(maxAOC)) * tPWM;
                return Convert.ToInt32(raw);
            }
        }

    }

    static class NfcDeviceCapabilitiesMapper
    {
        /// <summary>
        /// Copies each capability flag of the info record one-to-one and collapses the three
        /// dimming-setting flags into a single ActiveDimMode. For example, with both the dim and
        /// DALI flags set the result is DimSetting, and with none of the three set it is None.
        /// </summary>
        public static NfcDeviceCapabilities FromBasicDeviceCapInfo(NORMEMEX.ViewModels.Controls.Models.DeviceCapabilitiesInfoData info)
        {
            return new NfcDeviceCapabilities
            {
                SupportAoc = info.support_aoc,
                SupportClo = info.support_clo,
                SupportIntelligentClo = info.support_intelligent_clo,
                SupportDcEmergency = info.support_dc_emergency,
                SupportDaliMinDimLevel = info.support_dali_min_dim_level,
                SupportDaliAddressing = info.support_dali_addressing,
                SupportCorridor = info.support_corridor,
                SupportMb1 = info.support_mb1,
                SupportMb207 = info.support_mb207,
                SupportWarmAndColdWhite = info.support_warm_and_cold_white,
                SupportStartUpTime = info.support_start_up_time,
                SupportLuminaireTemperatureProtection = info.support_luminaire_temperature_protection,
                SupportAcAmplitudeDimming = info.support_ac_amplitude_dimming,
                SupportEndOfLife = info.support_end_of_life,
                SupportNightEnergySavingMode = info.support_night_energy_saving_mode,
                SupportIntegratedDaliPowerSupply = info.support_integrated_dali_power_supply,
                // 配置文件单一模式字段优先级：0-10v > dim > dali
                ActiveDimMode = info.support_010v_setting ? NfcExclusiveDimMode.ZeroToTenV :
                                info.support_dim_setting ? NfcExclusiveDimMode.DimSetting :
                                info.support_dali_setting ? NfcExclusiveDimMode.DaliSetting :
                                NfcExclusiveDimMode.None
            };
        }
    }
}
