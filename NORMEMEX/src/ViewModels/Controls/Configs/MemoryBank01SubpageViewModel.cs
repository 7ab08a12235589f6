/*
 * Holds the editable luminaire data of the "Memory Bank 01" subpage and converts it to and from
 * parameter items. These are the GTIN, the manufacturer number, the content format, the year and
 * week of manufacture, seven numeric values that can each be masked, the distribution type and
 * three text fields. The constructor builds every option list and default selection.
 * Update(Product) stores the product that GetParams and GetParamsEx read to choose their key name,
 * so it has to be called before either of them. GetParams writes the main item and GetParamsEx
 * writes the light distribution content as a separate item. Update(ParamItemType) and UpdateEx
 * load those items back by property name, and Validate combines the validity of the seven numeric
 * inputs.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using NORMEMEX.Common.Config;
using NORMEMEX.Common.Constants;
using NORMEMEX.Common.Helpers;
using NORMEMEX.Common.Mapping;
using NORMEMEX.Common.Products;
using NORMEMEX.Common.Product.Items;
using NORMEMEX.Common.Utils;
using NORMEMEX.ViewModels.Common;
using NORMEMEX.ViewModels.Controls.Models;
using NORMEMEX.ViewModels.Interfaces;

namespace NORMEMEX.ViewModels.Controls.Configs
{
    /// <summary>
    /// Subpage view model that the configuration page drives through ISubpageViewModel and checks
    /// through IValidation; all state lives in the reactive properties below.
    /// </summary>
    public class MemoryBank01SubpageViewModel : ViewModelBase, ISubpageViewModel, IValidation
    {
        [Reactive] public bool IsSupport { get; set; } = true;
        [Reactive] public bool IsSupportFormat4 { get; set; } = true;

        /// <summary>
        /// Set only by Update(Product); GetParams and GetParamsEx read its IdentModel to decide
        /// whether the item is keyed as luminaire information or as memory bank 01.
        /// </summary>
        private Product NewProduct;

        /// <summary>
        /// Largest 48-bit value, used as the "not set" GTIN: GetParams reports it as "/" and Update
        /// stores it when the incoming text is not numeric.
        /// </summary>
        private static readonly ulong GTIN_MAX_VALUE = 0xFFFFFFFFFFFF;
        private ulong? _GTIN = 0;
        public ulong? GTIN
        {
            get => _GTIN;
            // A null from the bound input, such as a cleared box, is stored as the maximum, so the
            // backing field never holds null and GetParams always formats digits.
            set
            {
                if (value == null)
                {
                    // RaiseAndSetIfChanged raises nothing when the value is unchanged, so when the
                    // field already holds the maximum it first moves to 1 and then back, which
                    // raises a change notification bindings can react to.
                    if (_GTIN == GTIN_MAX_VALUE)
                    {
                        this.RaiseAndSetIfChanged(ref _GTIN, 1UL);
                    }
                    this.RaiseAndSetIfChanged(ref _GTIN, GTIN_MAX_VALUE);
                }
                else
                {
                    this.RaiseAndSetIfChanged(ref _GTIN, value);
                }
            }
        }

        /// <summary>
        /// All 64 bits set; plays the same "not set" role for the manufacturer number as
        /// GTIN_MAX_VALUE does for the GTIN, shown as "/" in the report.
        /// </summary>
        private static readonly ulong SERIAL_NUMBER_MAX_VALUE = 0xFFFFFFFFFFFFFFFF;
        private ulong? _SerialNumber = 0;
        public ulong? SerialNumber
        {
            get => _SerialNumber;
            set
            {
                // Same null handling as GTIN: null becomes the maximum, with a detour through 1
                // when it is already the maximum so a notification is still raised.
                if (value == null)
                {
                    if (_SerialNumber == SERIAL_NUMBER_MAX_VALUE)
                    {
                        this.RaiseAndSetIfChanged(ref _SerialNumber, 1UL);
                    }
                    this.RaiseAndSetIfChanged(ref _SerialNumber, SERIAL_NUMBER_MAX_VALUE);
                }
                else
                {
                    this.RaiseAndSetIfChanged(ref _SerialNumber, value);
                }
            }
        }

        [Reactive] public bool DisplayLightDistribution { get; set; } = false;

        [Reactive] public ObservableCollection<DataItem> ContentFormatOptions { get; set; }
        /// <summary>
        /// Selected entry of ContentFormatOptions; the constructor assigns it before any binding,
        /// so it is not null when GetParams reads its Value and Name.
        /// </summary>
        private DataItem _ContentFormatID = null;
        public DataItem ContentFormatID
        {
            get => _ContentFormatID;
            set
            {
                this.RaiseAndSetIfChanged(ref _ContentFormatID, value);
                // The light distribution fields are shown only for format type 0x04; selecting the
                // entry with Value 3 hides them again.
                DisplayLightDistribution = value.Value == 4;
            }
        }

        [Reactive] public ObservableCollection<DataItem> LuminaireYearOfManufactureOptions { get; set; }
        /// <summary>
        /// When set to true it immediately selects the current two-digit year; setting it to false
        /// leaves the current selection as it is.
        /// </summary>
        private bool _SetLuminaireYearOfManufactureYearAuto = false;
        public bool SetLuminaireYearOfManufactureYearAuto
        {
            get => _SetLuminaireYearOfManufactureYearAuto;
            set
            {
                if (value)
                {
                    var yearShort = CommonUtils.GetCurrentYearShort();
                    // First throws unless the value from GetCurrentYearShort is one of the option
                    // values, which are 0 to 99 and 255.
                    LuminaireYearOfManufacture = LuminaireYearOfManufactureOptions.First(it => it.Value == yearShort);
                }
                this.RaiseAndSetIfChanged(ref _SetLuminaireYearOfManufactureYearAuto, value);
            }
        }
        [Reactive] public DataItem LuminaireYearOfManufacture { get; set; }

        [Reactive] public ObservableCollection<DataItem> LuminaireWeekOfManufactureOptions { get; set; }
        private bool _SetLuminaireWeekOfManufactureAuto = false;
        /// <summary>
        /// Same pattern as the year flag, but for the week, using the current week of the year.
        /// </summary>
        public bool SetLuminaireWeekOfManufactureAuto
        {
            get => _SetLuminaireWeekOfManufactureAuto;
            set
            {
                if (value)
                {
                    var week = CommonUtils.GetCurrentWeekOfYear();
                    // Week options run from 1 to 53 plus 255, so First needs GetCurrentWeekOfYear
                    // to return a value in that set.
                    LuminaireWeekOfManufacture = LuminaireWeekOfManufactureOptions.First(it => it.Value == week);
                }
                this.RaiseAndSetIfChanged(ref _SetLuminaireWeekOfManufactureAuto, value);
            }
        }
        [Reactive] public DataItem LuminaireWeekOfManufacture { get; set; }

        [Reactive] public ObservableCollection<DataItem> LightDistributionTypeOptions { get; set; }
        [Reactive] public DataItem LightDistributionType { get; set; }

        /// <summary>
        /// Each of these seven items carries a value, a range and a mask flag; GetParams writes a
        /// field-width all-ones value when the mask is checked.
        /// </summary>
        [Reactive] public ValueWithMaskItemView NominalInputPower { get; set; }
        [Reactive] public ValueWithMaskItemView PowerMinDimmingLevel { get; set; }
        [Reactive] public ValueWithMaskItemView NominalMinACMainsVoltage { get; set; }
        [Reactive] public ValueWithMaskItemView NominalMaxACMainsVoltage { get; set; }
        [Reactive] public ValueWithMaskItemView NominalLightOutput { get; set; }
        [Reactive] public ValueWithMaskItemView CRI { get; set; }
        [Reactive] public ValueWithMaskItemView CCT { get; set; }

        /// <summary>
        /// Free texts written as fixed-size character code arrays: color 24, identification 60,
        /// distribution content 24.
        /// </summary>
        [Reactive] public string LuminaireColorContent { get; set; } = "";
        [Reactive] public string LuminaireIdentificationContent { get; set; } = "";
        [Reactive] public string LightDistributionContent { get; set; } = "";

        /// <summary>
        /// Builds every numeric item with a title whose bracketed range repeats its Minimum and
        /// Maximum, then fills the option lists and chooses their default selections.
        /// </summary>
        public MemoryBank01SubpageViewModel()
        {
            NominalInputPower = new ValueWithMaskItemView()
            {
                Title = "Nominal Input Power [0,65534]",
                Unit = "W",
                Minimum = 0,
                Maximum = 65534,
                Value = 0,
            };

            PowerMinDimmingLevel = new ValueWithMaskItemView()
            {
                Title = $"Power at Minimum Dimming Level [0,65534]",
                Unit = "W",
                Minimum = 0,
                Maximum = 65534,
                Value = 0,
            };

            // The maximum voltage item is created before the minimum item because the minimum's
            // change callback writes to it.
            NominalMaxACMainsVoltage = new ValueWithMaskItemView()
            {
                Title = "Nominal Maximum AC Mains Voltage [90,480]",
                Unit = "V",
                Minimum = 90,
                Maximum = 480,
                Value = 90,
            };
            NominalMinACMainsVoltage = new ValueWithMaskItemView()
            {
                Title = "Nominal Minimum AC Mains Voltage [90,480]",
                Unit = "V",
                Minimum = 90,
                Maximum = 480,
                Value = 90,
                OnValueChange = (value) =>
                {
                    // Keeps maximum ≥ minimum. For example, setting the minimum to 220 raises the
                    // maximum's lower bound to 220, lifts a maximum of 110 to 220 and retitles it
                    // "[220,480]"; lowering the minimum again lowers the bound but does not lower
                    // the maximum value.
                    NominalMaxACMainsVoltage.Minimum = value;
                    if (NominalMaxACMainsVoltage.Value < value) NominalMaxACMainsVoltage.Value = value;
                    NominalMaxACMainsVoltage.Title = $"Nominal Maximum AC Mains Voltage [{value},480]";
                },
            };

            NominalLightOutput = new ValueWithMaskItemView()
            {
                Title = "Nominal Light Output [0,16777214]",
                Unit = "Lm",
                Minimum = 0,
                Maximum = 16777214,
                Value = 0,
            };

            CRI = new ValueWithMaskItemView()
            {
                Title = "CRI [0,100]",
                Unit = "",
                Minimum = 0,
                Maximum = 100,
                Value = 0,
            };

            CCT = new ValueWithMaskItemView()
            {
                Title = "CCT [0,17000]",
                Unit = "",
                Minimum = 0,
                Maximum = 17000,
                Value = 0,
            };

            ContentFormatOptions = new ObservableCollection<DataItem>();
            ContentFormatOptions.Add(new DataItem() { Name = $"Format Type 0x03", Value = 3 });
            ContentFormatOptions.Add(new DataItem() { Name = $"Format Type 0x04", Value = 4 });
            // The backing field is set first, so the property assignment below raises no change
            // notification, yet its setter still runs and sets DisplayLightDistribution to false
            // for format 0x03.
            _ContentFormatID = ContentFormatOptions[0];
            ContentFormatID = ContentFormatOptions[0];

            LuminaireYearOfManufactureOptions = new ObservableCollection<DataItem>();
            // Years 0 to 99 followed by Unknown(255), 101 entries; Update falls back to the last
            // entry, Unknown, for any value not in this list.
            for (var i = 0; i < 100; i++)
            {
                LuminaireYearOfManufactureOptions.Add(new DataItem() { Name = $"{i}", Value = i });
            }
            LuminaireYearOfManufactureOptions.Add(new DataItem() { Name = $"Unknown(255)", Value = 255 });
            {
                // The default year is the current short year; First throws if that value is not
                // among the options.
                var yearShort = CommonUtils.GetCurrentYearShort();
                LuminaireYearOfManufacture = LuminaireYearOfManufactureOptions.First(it => it.Value == yearShort);
            }

            LuminaireWeekOfManufactureOptions = new ObservableCollection<DataItem>();
            // Weeks 1 to 53 followed by Unknown(255); like the year list, its last entry is the
            // fallback used by Update.
            for (var i = 1; i < 54; i++)
            {
                LuminaireWeekOfManufactureOptions.Add(new DataItem() { Name = $"{i}", Value = i });
            }
            LuminaireWeekOfManufactureOptions.Add(new DataItem() { Name = $"Unknown(255)", Value = 255 });
            {
                var week = CommonUtils.GetCurrentWeekOfYear();
                LuminaireWeekOfManufacture = LuminaireWeekOfManufactureOptions.First(it => it.Value == week);
            }

            // The six named types 0 to 5, then plain numbers 6 to 254 and Unknown(255), so every
            // byte value 0 to 255 has exactly one entry.
            LightDistributionTypeOptions = new ObservableCollection<DataItem>();
            LightDistributionTypeOptions.Add(new DataItem() { Name = $"Not Specified(0)", Value = 0 });
            LightDistributionTypeOptions.Add(new DataItem() { Name = $"Type I(1)", Value = 1 });
            LightDistributionTypeOptions.Add(new DataItem() { Name = $"Type II(2)", Value = 2 });
            LightDistributionTypeOptions.Add(new DataItem() { Name = $"Type III(3)", Value = 3 });
            LightDistributionTypeOptions.Add(new DataItem() { Name = $"Type IV(4)", Value = 4 });
            LightDistributionTypeOptions.Add(new DataItem() { Name = $"Type V(5)", Value = 5 });
            for (var i = 6; i < 255; i++)
            {
                LightDistributionTypeOptions.Add(new DataItem() { Name = $"{i}", Value = i });
            }
            LightDistributionTypeOptions.Add(new DataItem() { Name = $"Unknown(255)", Value = 255 });
            // The default distribution type is Unknown(255).
            LightDistributionType = LightDistributionTypeOptions.First(it => it.Value == 255);
        }

        #region Data Methods

        /// <summary>
        /// Builds two parallel lists, the properties to store and the human-readable report rows,
        /// and hands both to Parameters.WritePropsToParamItem as a single item; Update(Product)
        /// must have been called first, because the key name is read from NewProduct.
        /// </summary>
        public List<ParamItemType> GetParams()
        {
            ParamItemType item = new ParamItemType();

            var props = new List<PropJsonType>();
            var reports = new List<PropReportItemType>();

            // GTIN
            props.Add(new PropJsonType { propName = "luminaire_manufacturer_gtin", value = 0, arrayValue = $"{GTIN}" });
            // GTIN travels as its decimal text in arrayValue with value 0; the report shows "/"
            // when it holds GTIN_MAX_VALUE, the "not set" marker.
            reports.Add(new PropReportItemType { name = "Luminaire Manufacturer GTIN", value = (GTIN == GTIN_MAX_VALUE) ? "/" : $"{GTIN}" });

            // Manufacturer Number
            props.Add(new PropJsonType { propName = "luminaire_manufacturer_number", value = 0, arrayValue = $"{SerialNumber}" });
            reports.Add(new PropReportItemType { name = "Luminaire Manufacturer Number", value = (SerialNumber == SERIAL_NUMBER_MAX_VALUE) ? "/" : $"{SerialNumber}" });

            // Content Format ID
            props.Add(new PropJsonType { propName = "content_format_id", value = (long)ContentFormatID.Value });
            reports.Add(new PropReportItemType { name = $"Content Format ID", value = $"{ContentFormatID.Name}" });

            // Year Of Manufacture
            props.Add(new PropJsonType { propName = "luminaire_year_of_manufacture", value = LuminaireYearOfManufacture.Value });
            // The report text is the Name of the option whose Value matches the selection, for
            // example "Unknown(255)" for 255.
            reports.Add(new PropReportItemType { name = $"Luminaire Year Of Manufacture", value = $"{LuminaireYearOfManufactureOptions.First(x => x.Value == LuminaireYearOfManufacture.Value).Name}" });

            // Week Of Manufacture
            props.Add(new PropJsonType { propName = "luminaire_week_of_manufacture", value = LuminaireWeekOfManufacture.Value });
            reports.Add(new PropReportItemType { name = $"Luminaire Week Of Manufacture", value = $"{LuminaireWeekOfManufactureOptions.First(x => x.Value == LuminaireWeekOfManufacture.Value).Name}" });


            // Nominal Input Power
            props.Add(new PropJsonType { propName = "nominal_input_power", value = (long)(NominalInputPower.IsMaskChecked ? 0xFFFF : NominalInputPower.Value ?? NominalInputPower.Maximum) });
            reports.Add(new PropReportItemType { name = $"Nominal Input Power", value = NominalInputPower.IsMaskChecked ? "MASK" : $"{NominalInputPower.Value ?? NominalInputPower.Maximum}W" });

            // Power at Minimum Dimming Level
            props.Add(new PropJsonType { propName = "power_at_minimum_dim_level", value = (long)(PowerMinDimmingLevel.IsMaskChecked ? 0xFFFF : PowerMinDimmingLevel.Value ?? PowerMinDimmingLevel.Maximum) });
            reports.Add(new PropReportItemType { name = $"Power At Minimum Dimming Level", value = PowerMinDimmingLevel.IsMaskChecked ? "MASK" : $"{PowerMinDimmingLevel.Value ?? PowerMinDimmingLevel.Maximum}%" });

            // Nominal Min AC Mains Voltage
            props.Add(new PropJsonType { propName = "nominal_minimum_ac_mains_voltage", value = (long)(NominalMinACMainsVoltage.IsMaskChecked ? 0xFFFF : NominalMinACMainsVoltage.Value ?? NominalMinACMainsVoltage.Maximum) });
            reports.Add(new PropReportItemType { name = $"Nominal Minimum AC Mains Voltage", value = NominalMinACMainsVoltage.IsMaskChecked ? "MASK" : $"{NominalMinACMainsVoltage.Value ?? NominalMinACMainsVoltage.Maximum}V" });

            // Nominal Max AC Mains Voltage
            props.Add(new PropJsonType { propName = "nominal_maximum_ac_mains_voltage", value = (long)(NominalMaxACMainsVoltage.IsMaskChecked ? 0xFFFF : NominalMaxACMainsVoltage.Value ?? NominalMaxACMainsVoltage.Maximum) });
            reports.Add(new PropReportItemType { name = $"Nominal Maximum AC Mains Voltage", value = NominalMaxACMainsVoltage.IsMaskChecked ? "MASK" : $"{NominalMaxACMainsVoltage.Value ?? NominalMaxACMainsVoltage.Maximum}V" });


            // Nominal Light Output
            props.Add(new PropJsonType { propName = "nominal_light_output", value = (long)(NominalLightOutput.IsMaskChecked ? 0xFFFFFF : NominalLightOutput.Value ?? NominalLightOutput.Maximum) });
            reports.Add(new PropReportItemType { name = $"Nominal Light Output", value = NominalLightOutput.IsMaskChecked ? "MASK" : $"{NominalLightOutput.Value ?? NominalLightOutput.Maximum}Lm" });

            // CRI
            props.Add(new PropJsonType { propName = "cri", value = (long)(CRI.IsMaskChecked ? 0xFF : CRI.Value ?? CRI.Maximum) });
            reports.Add(new PropReportItemType { name = $"CRI", value = $"{(CRI.IsMaskChecked ? "MASK" : $"{CRI.Value ?? CRI.Maximum}")}" });

            // CCT
            props.Add(new PropJsonType { propName = "cct", value = (long)(CCT.IsMaskChecked ? 0xFFFF : CCT.Value ?? CCT.Maximum) });
            reports.Add(new PropReportItemType { name = $"CCT", value = $"{(CCT.IsMaskChecked ? "MASK" : $"{CCT.Value ?? CCT.Maximum}")}" });


            // Light Distribution Type
            props.Add(new PropJsonType { propName = "light_distribution_type", value = (long)LightDistributionType.Value });
            reports.Add(new PropReportItemType { name = $"Light Distribution Type", value = $"{LightDistributionType.Name}" });

            // Luminaire Color
            props.Add(new PropJsonType { propName = "luminaire_color", value = 0, arrayValue = DataHelper.ConvertStringToCharCodesWithFixedSize(LuminaireColorContent, 24) });
            reports.Add(new PropReportItemType { name = $"Luminaire Color", value = $"{(LuminaireColorContent.Length == 0 ? "/" : LuminaireColorContent)}" });

            // Luminaire Identification
            props.Add(new PropJsonType { propName = "luminaire_identification", value = 0, arrayValue = DataHelper.ConvertStringToCharCodesWithFixedSize(LuminaireIdentificationContent, 60) });
            reports.Add(new PropReportItemType { name = $"Luminaire Identification", value = $"{(LuminaireIdentificationContent.Length == 0 ? "/" : LuminaireIdentificationContent)}" });


            // Content
            props.Add(new PropJsonType { propName = "content", value = 0, arrayValue = DataHelper.ConvertStringToCharCodesWithFixedSize(LightDistributionContent, 24) });


            // BLE products label the item "Luminaire Infomation", all others "Memory Bank 01";
            // this throws if Update(Product) has not supplied NewProduct.
            string keyName = BLEProductList.IsBLEProduct(NewProduct.IdentModel.DeviceType, NewProduct.IdentModel.DeviceSubType) ? "Luminaire Infomation" : "Memory Bank 01";
            item = Parameters.WritePropsToParamItem(NFCDataNames.NFC_DATA_ADDR_FUNC_MEMORY_BANK_01_NAME, keyName, SectionNames.SECTION_DEFAULT, props, reports);

            return new List<ParamItemType>() { item };
        }

        /// <summary>
        /// Writes only the distribution content, as its own item under the light distribution data
        /// name with an empty section; its report row is placed in the "Extension" section.
        /// </summary>
        public List<ParamItemType> GetParamsEx()
        {
            ParamItemType item;

            var props = new List<PropJsonType>();
            var reports = new List<PropReportItemType>();

            // Content
            props.Add(new PropJsonType { propName = "content", value = 0, arrayValue = DataHelper.ConvertStringToCharCodesWithFixedSize(LightDistributionContent, 24) });
            reports.Add(new PropReportItemType { name = $"Content", value = LightDistributionContent, section = "Extension" });


            string keyName = BLEProductList.IsBLEProduct(NewProduct.IdentModel.DeviceType, NewProduct.IdentModel.DeviceSubType) ? "Luminaire Infomation" : "Memory Bank 01";
            item = Parameters.WritePropsToParamItem(NFCDataNames.NFC_DATA_ADDR_FUNC_MEMORY_BANK_01_LIGHT_DISTRIBUTION_NAME, keyName, "", props, reports);

            return new List<ParamItemType>() { item };
        }

        /// <summary>
        /// Reads back the item produced by GetParamsEx: only the "content" property is used, and a
        /// null arrayValue decodes as an empty string.
        /// </summary>
        public void UpdateEx(ParamItemType paramItem)
        {
            paramItem.props.ForEach(it =>
            {
                if (it.name == $"content")
                {
                    var text = DataHelper.ConvertCharCodesStringWithDelimiterToString(it.arrayValue ?? "", ",");
                    LightDistributionContent = text;
                }
            });
        }

        /// <summary>
        /// Only stores the product reference; no field values are taken from it.
        /// </summary>
        public void Update(Product product) { NewProduct = product; }

        /// <summary>
        /// Applies each stored property by matching its name; names not listed below are ignored,
        /// so fields missing from the item keep their current values.
        /// </summary>
        public void Update(ParamItemType item, bool? isChannel2 = null)
        {
            item.props.ForEach(it =>
            {
                if (it.name == $"luminaire_manufacturer_gtin")
                {
                    // A non-numeric or missing text becomes GTIN_MAX_VALUE, which GetParams then
                    // reports as "/".
                    if (CommonUtils.IsNumeric(it.arrayValue))
                    {
                        GTIN = Convert.ToUInt64(it.arrayValue);
                    }
                    else
                    {
                        GTIN = GTIN_MAX_VALUE;
                    }
                }
                else if (it.name == $"luminaire_manufacturer_number")
                {
                    if (CommonUtils.IsNumeric(it.arrayValue))
                    {
                        SerialNumber = Convert.ToUInt64(it.arrayValue);
                    }
                    else
                    {
                        SerialNumber = SERIAL_NUMBER_MAX_VALUE;
                    }
                }
                else if (it.name == $"content_format_id")
                {
                    // An unknown format id falls back to the first option, 0x03; for example, 7
                    // selects "Format Type 0x03" and hides the light distribution fields.
                    var value = ContentFormatOptions.FirstOrDefault(x => x.Value == (int)it.value);
                    if (value != null)
                    {
                        ContentFormatID = ContentFormatOptions.First(x => x.Value == (int)it.value);
                    }
                    else
                    {
                        ContentFormatID = ContentFormatOptions[0];
                    }
                    DisplayLightDistribution = ContentFormatID.Value == 4;
                }
                else if (it.name == $"luminaire_year_of_manufacture")
                {
                    // Any value not in the list selects the last entry, Unknown(255); for example,
                    // 150 selects Unknown.
                    LuminaireYearOfManufacture = LuminaireYearOfManufactureOptions.FirstOrDefault(x => x.Value == (int)it.value) ?? LuminaireYearOfManufactureOptions.Last();
                }
                else if (it.name == $"luminaire_week_of_manufacture")
                {
                    LuminaireWeekOfManufacture = LuminaireWeekOfManufactureOptions.FirstOrDefault(x => x.Value == (int)it.value) ?? LuminaireWeekOfManufactureOptions.Last();
                }
                else if (it.name == $"nominal_input_power")
                {
                    // Values of 65535 or more mean the field was masked. In that case only the
                    // mask flag is set and the previous value is kept; otherwise the mask is
                    // cleared and the value assigned, so 230 gives an unmasked 230.
                    if ((int)it.value >= 65535)
                    {
                        NominalInputPower.IsMaskChecked = true;
                    }
                    else
                    {
                        NominalInputPower.IsMaskChecked = false;
                        NominalInputPower.Value = (int)it.value;
                    }
                }
                else if (it.name == $"power_at_minimum_dim_level")
                {
                    if ((int)it.value >= 65535)
                    {
                        PowerMinDimmingLevel.IsMaskChecked = true;
                    }
                    else
                    {
                        PowerMinDimmingLevel.IsMaskChecked = false;
                        PowerMinDimmingLevel.Value = (int)it.value;
                    }
                }
                else if (it.name == $"nominal_minimum_ac_mains_voltage")
                {
                    if ((int)it.value >= 65535)
                    {
                        NominalMinACMainsVoltage.IsMaskChecked = true;
                    }
                    else
                    {
                        NominalMinACMainsVoltage.IsMaskChecked = false;
                        NominalMinACMainsVoltage.Value = (int)it.value;
                    }
                }
                else if (it.name == $"nominal_maximum_ac_mains_voltage")
                {
                    if ((int)it.value >= 65535)
                    {
                        NominalMaxACMainsVoltage.IsMaskChecked = true;
                    }
                    else
                    {
                        NominalMaxACMainsVoltage.IsMaskChecked = false;
                        NominalMaxACMainsVoltage.Value = (int)it.value;
                    }
                }
                else if (it.name == $"nominal_light_output")
                {
                    // The light output threshold is the 24-bit all-ones value 16777215, matching
                    // the mask value GetParams writes for this field.
                    if ((int)it.value >= 16777215)
                    {
                        NominalLightOutput.IsMaskChecked = true;
                    }
                    else
                    {
                        NominalLightOutput.IsMaskChecked = false;
                        NominalLightOutput.Value = (int)it.value;
                    }
                }
                else if (it.name == $"cri")
                {
                    // CRI is treated as masked from 255, the byte-wide mask value that GetParams
                    // writes.
                    if ((int)it.value >= 255)
                    {
                        CRI.IsMaskChecked = true;
                    }
                    else
                    {
                        CRI.IsMaskChecked = false;
                        CRI.Value = (int)it.value;
                    }
                }
                else if (it.name == $"cct")
                {
                    if ((int)it.value >= 65535)
                    {
                        CCT.IsMaskChecked = true;
                    }
                    else
                    {
                        CCT.IsMaskChecked = false;
                        CCT.Value = (int)it.value;
                    }
                }
                else if (it.name == $"light_distribution_type")
                {
                    // The option list covers 0 to 255, so any byte value finds its entry; First
                    // throws for a value outside that range.
                    LightDistributionType = LightDistributionTypeOptions.First(x => x.Value == it.value);
                }
                else if (it.name == $"luminaire_color")
                {
                    // The stored form is a comma-separated list of character codes, decoded back
                    // into text; null becomes an empty string.
                    var text = DataHelper.ConvertCharCodesStringWithDelimiterToString(it.arrayValue ?? "", ",");
                    LuminaireColorContent = text;
                }
                else if (it.name == $"luminaire_identification")
                {
                    var text = DataHelper.ConvertCharCodesStringWithDelimiterToString(it.arrayValue ?? "", ",");
                    LuminaireIdentificationContent = text;
                }
            });
        }

        /// <summary>
        /// Collects the IsValid flags of the seven numeric items. Any invalid item adds a single
        /// generic message and sets IsValid to false; when all seven are valid, the message list
        /// stays empty.
        /// </summary>
        public ValidationMessage Validate()
        {
            var ret = new ValidationMessage();
            ret.Messages = new List<string>();
            ret.IsValid = true;

            bool isErrors = !NominalInputPower.IsValid || !PowerMinDimmingLevel.IsValid || !NominalMinACMainsVoltage.IsValid || !NominalMaxACMainsVoltage.IsValid || !NominalLightOutput.IsValid || !CRI.IsValid || !CCT.IsValid;

            var errorMsgTpl = "[Memory Bank 01] Error: Input errors.";
            if (isErrors)
            {
                ret.Messages.Add($"{errorMsgTpl}");
                ret.IsValid = !isErrors;
            }

            return ret;
        }

        #endregion
    }
}
