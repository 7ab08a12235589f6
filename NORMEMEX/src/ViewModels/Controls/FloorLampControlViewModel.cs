/*
 * Holds the editable settings of a floor lamp product and moves them between the view, an NFC tag
 * or local image (through ReaderModule), and an exported JSON configuration. Read pulls three
 * named memory blocks (mixed data, an optional colour-temperature block, PIR) and parses them into
 * properties on the UI thread. Write and ExportConfig serialise the same properties back through
 * matching _Write helpers, appending a fixed dirty-bytes check block. Update must be called with
 * the selected product before Read or ExportConfig, because both look up the product's floor-lamp
 * extension record by NewProduct's device type and subtype. Colour temperatures are edited in
 * kelvin and stored on the device in mirek.
 */
using System;
using System.Collections.Generic;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using NORMEMEX.Common;
using NORMEMEX.Common.Config;
using NORMEMEX.Common.Mapping;
using NORMEMEX.Common.Programs;
using NORMEMEX.Common.Constants;
using NORMEMEX.Common.Helpers;
using NORMEMEX.Common.DMOs;
using NORMEMEX.Common.Products;
using NORMEMEX.Common.Reader;
using NORMEMEX.Common.Utils;
using NORMEMEX.Settings;
using NORMEMEX.ViewModels.Interfaces;
using NORMEMEX.ViewModels.Controls.Configs;
using static NORMEMEX.Common.Constants.SectionNames;
using static NORMEMEX.Common.Constants.NFCDataNames;
using Avalonia.Threading;

namespace NORMEMEX.ViewModels.Controls
{
    public class FloorLampControlViewModel : ViewModelBase, IFuncControl, IIOControl, IValidation
    {
        /// <summary>
        /// Default lower bound for the channel current values, in the same units the reports label
        /// mA; Update replaces it with the product's min_current.
        /// </summary>
        private int _MinCurrent = 50;
        /// <summary>
        /// The default is run through ColorTemperatureToMirek and back, the same round trip every
        /// CCT setter applies to entered values. A cleared CCT field falls back to this value.
        /// </summary>
        public int MinCCT { 
            get;
            set;
        } = ColorUtil.MirekToColorTemperature(ColorUtil.ColorTemperatureToMirek(1500));

        public int MaxCCT { 
            get;
            set;
        } = ColorUtil.MirekToColorTemperature(ColorUtil.ColorTemperatureToMirek(6666));

        /// <summary>
        /// Default upper bound for the channel currents; Update replaces it with the product's
        /// max_current.
        /// </summary>
        private int _MaxCurrent = 2000;
        /// <summary>
        /// Product whose identity drives the extension lookup in Read, ExportConfig and Validate.
        /// It starts as an empty Product, so Validate reports an empty product until Update assigns
        /// a real one.
        /// </summary>
        public Product NewProduct;

        /// <summary>
        /// Nullable so a cleared input box can reach the setter as null, which the setter then
        /// replaces with MinCurrent.
        /// </summary>
        private Nullable<int> _Channel01CurrentValue;
        private Nullable<int> _Channel02CurrentValue;

        /// <summary>
        /// Zero-based index as shown in the view; the device value is this index plus one (see
        /// _WriteMixedData and _ParseMixedData).
        /// </summary>
        private int _FadeOnTimeIndex = 0;
        private bool _FadeOnTimeEnable;

        private int _FadeOffTimeIndex = 0;
        private bool _FadeOffTimeEnable;

        private int _DimmingSpeed = 0;
        private int _DimmingCurve = 0;
        /// <summary>
        /// Fallback for cleared channel minimum levels. It matches the value the DimmingCurve
        /// setter assigns for curve 0 (85); curve 1 sets it to 3.
        /// </summary>
        private int _DimmingMinimumLevel = 85;
        /// <summary>
        /// Upper end of the 1 to 254 level scale that the minimum-level percentage formulas divide
        /// by.
        /// </summary>
        public int DimmingMaximumLevel { 
            get;
            set;
        } = 254;

        private bool _PIREnable;
        private int _PIRMaxTriggerTime = 30;
        private Nullable<int> _PIRTriggerTime01;
        private Nullable<int> _PIRTriggerTime02;
        private Nullable<int> _PIRTriggerPercentage;

        private bool _ALSEnable;

        /// <summary>
        /// Formatted percentage derived from Channel01MinLevel and the active curve; it is
        /// recomputed by the DimmingCurve and Channel01MinLevel setters, not set from device data
        /// directly.
        /// </summary>
        private string _Channel01MinLevelProxmi;
        private Nullable<int> _Channel01MinLevel;

        private string _Channel02MinLevelProxmi;
        private Nullable<int> _Channel02MinLevel;

        /// <summary>
        /// Error flags are written only by Validate, on the UI thread, so the view can mark the
        /// offending CCT inputs.
        /// </summary>
        private bool _PhyscialCCTHasError;
        private Nullable<int> _PhysicalWarmest;
        private Nullable<int> _PhysicalCoolest;

        private bool _TCCCTHasError;
        private Nullable<int> _TCWarmest;
        private Nullable<int> _TCCoolest;

        private Nullable<int> _Color;
        private bool _ColorHasError;

        private ReaderModule _ReaderModule;
        private GlobalSetting _GlobalSetting;
        private MemoryLayoutMapping _ProductMappings;
        private ProductFeatures _ProductFeatures;

        /// <summary>
        /// Starts true and is overwritten by Read from the product's support_cct extension flag;
        /// Write and ExportConfig use it to include or skip the colour-temperature block.
        /// </summary>
        private bool _SupportCCT = true;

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

        public Nullable<int> Channel01CurrentValue
        {
            get => _Channel01CurrentValue;
            set
            {
                // A null arrives when the bound input is cleared. If the stored value already
                // equals MinCurrent, RaiseAndSetIfChanged would see no change and raise nothing,
                // so the value is first moved to MinCurrent + 1 and then back, giving the view two
                // change notifications and making it re-read MinCurrent. Example: stored 50, input
                // cleared, value goes 50 to 51 to 50.
                if (value is null)
                {
                    if (_Channel01CurrentValue == MinCurrent)
                    {
                        this.RaiseAndSetIfChanged(ref _Channel01CurrentValue, MinCurrent + 1);
                    }
                    this.RaiseAndSetIfChanged(ref _Channel01CurrentValue, MinCurrent);
                } 
                else
                {
                    this.RaiseAndSetIfChanged(ref _Channel01CurrentValue, value);
                }
            }
        }

        public Nullable<int> Channel02CurrentValue
        {
            get => _Channel02CurrentValue;
            set
            {
                // Same cleared-input handling as Channel01CurrentValue: null becomes MinCurrent,
                // with a detour through MinCurrent + 1 when the stored value already equals it.
                if (value is null)
                {
                    if (_Channel02CurrentValue == MinCurrent)
                    {
                        this.RaiseAndSetIfChanged(ref _Channel02CurrentValue, MinCurrent + 1);
                    }
                    this.RaiseAndSetIfChanged(ref _Channel02CurrentValue, MinCurrent);
                }
                else
                {
                    this.RaiseAndSetIfChanged(ref _Channel02CurrentValue, value);
                }
            }
        }

        public int FadeOnTimeIndex
        {
            get => _FadeOnTimeIndex;
            set
            {
                this.RaiseAndSetIfChanged(ref _FadeOnTimeIndex, value);
            }
        }

        public bool FadeOnTimeEnable
        {
            get => _FadeOnTimeEnable;
            set
            {
                this.RaiseAndSetIfChanged(ref _FadeOnTimeEnable, value);
            }
        }

        public int FadeOffTimeIndex
        {
            get => _FadeOffTimeIndex;
            set
            {
                this.RaiseAndSetIfChanged(ref _FadeOffTimeIndex, value);
            }
        }

        public bool FadeOffTimeEnable
        {
            get => _FadeOffTimeEnable;
            set
            {
                this.RaiseAndSetIfChanged(ref _FadeOffTimeEnable, value);
            }
        }

        public int DimmingSpeed
        {
            get => _DimmingSpeed;
            set
            {
                this.RaiseAndSetIfChanged(ref _DimmingSpeed, value);
            }
        }

        /// <summary>
        /// Curve 0 and curve 1 each reset DimmingMinimumLevel and recompute both percentage strings
        /// before the curve itself is stored; any other value only stores the curve and leaves the
        /// strings as they were.
        /// </summary>
        public int DimmingCurve
        {
            get => _DimmingCurve;
            set
            {
                if(value == 0) // LINEAR
                {
                    DimmingMinimumLevel = 85;
                    // Curve 0 maps a level L to 10^((L - 1) * 3 / 253 - 1) percent. Example: L =
                    // 85 gives 10^(-0.00395), about 0.99, shown as "0.99"; L = 1 gives "0.10"; L =
                    // 254 gives "100.00". An unset channel level uses DimmingMinimumLevel, already
                    // reset to 85 above.
                    Channel01MinLevelProxmi = Math.Pow(10, ((Channel01MinLevel ?? DimmingMinimumLevel) - 1) * 3d / 253d - 1).ToString("0.00");
                    Channel02MinLevelProxmi = Math.Pow(10, ((Channel02MinLevel ?? DimmingMinimumLevel) - 1) * 3d / 253d - 1).ToString("0.00");
                }

                if(value == 1) // LOGARITHMIC
                {
                    DimmingMinimumLevel = 3;
                    // Curve 1 maps a level L proportionally: L / 254 * 100. Example: the fallback
                    // level 3 gives 1.18 percent, shown as "1.18"; 254 gives "100.00".
                    Channel01MinLevelProxmi = ((Channel01MinLevel ?? DimmingMinimumLevel) / 254d * 100).ToString("0.00");
                    Channel02MinLevelProxmi = ((Channel02MinLevel ?? DimmingMinimumLevel) / 254d * 100).ToString("0.00");
                }

                // The curve is stored after the strings are computed; the formulas above do not
                // read DimmingCurve, so this order does not affect them.
                this.RaiseAndSetIfChanged(ref _DimmingCurve, value);;
            }
        }

        public int DimmingMinimumLevel
        {
            get => _DimmingMinimumLevel;
            set 
            {
                this.RaiseAndSetIfChanged(ref _DimmingMinimumLevel, value);
            }
        }

        public bool PIREnable
        {
            get => _PIREnable;
            set
            {
                this.RaiseAndSetIfChanged(ref _PIREnable, value);
            }
        }

        public int PIRMaxTriggerTime
        {
            get => _PIRMaxTriggerTime;
            set
            {
                this.RaiseAndSetIfChanged(ref _PIRMaxTriggerTime, value);
            }
        }

        /// <summary>
        /// Trigger times and the trigger percentage share the cleared-input rule: null becomes 1,
        /// with a detour through 2 when the stored value is already 1 so the view still receives a
        /// change notification.
        /// </summary>
        public Nullable<int> PIRTriggerTime01
        {
            get => _PIRTriggerTime01;
            set
            {
                if(value is null)
                {
                    if(_PIRTriggerTime01 == 1)
                    {
                        this.RaiseAndSetIfChanged(ref _PIRTriggerTime01, 2);
                    }
                    this.RaiseAndSetIfChanged(ref _PIRTriggerTime01, 1);
                }
                else
                {
                    this.RaiseAndSetIfChanged(ref _PIRTriggerTime01, value);
                }
            }
        }

        public Nullable<int> PIRTriggerTime02
        {
            get => _PIRTriggerTime02;
            set
            {
                if (value is null)
                {
                    if (_PIRTriggerTime02 == 1)
                    {
                        this.RaiseAndSetIfChanged(ref _PIRTriggerTime02, 2);
                    }
                    this.RaiseAndSetIfChanged(ref _PIRTriggerTime02, 1);
                }
                else
                {
                    this.RaiseAndSetIfChanged(ref _PIRTriggerTime02, value);
                }
            }
        }

        public Nullable<int> PIRTriggerPercentage
        {
            get => _PIRTriggerPercentage;
            set
            {
                if (value is null)
                {
                    if (_PIRTriggerPercentage == 1)
                    {
                        this.RaiseAndSetIfChanged(ref _PIRTriggerPercentage, 2);
                    }
                    this.RaiseAndSetIfChanged(ref _PIRTriggerPercentage, 1);
                }
                else
                {
                    this.RaiseAndSetIfChanged(ref _PIRTriggerPercentage, value);
                }
            }
        }

        public bool ALSEnable
        {
            get => _ALSEnable;
            set
            {
                this.RaiseAndSetIfChanged(ref _ALSEnable, value);
            }
        }

        public string Channel01MinLevelProxmi
        {
            get => _Channel01MinLevelProxmi;
            set
            {
                this.RaiseAndSetIfChanged(ref _Channel01MinLevelProxmi, value);
            }
        }

        /// <summary>
        /// Stores the channel 1 minimum level and refreshes Channel01MinLevelProxmi using the curve
        /// currently stored in DimmingCurve.
        /// </summary>
        public Nullable<int> Channel01MinLevel
        {
            get => _Channel01MinLevel;
            set
            {

                Nullable<int> minLevel = value;

                // A cleared input falls back to DimmingMinimumLevel, with a detour through
                // DimmingMinimumLevel + 1 when the stored value already equals it, so the view is
                // notified and re-reads the value. minLevel is never null after this block, which
                // is why the curve 0 branch can read minLevel.Value.
                if (value is null)
                {
                    if(_Channel01MinLevel ==  DimmingMinimumLevel)
                    {
                        this.RaiseAndSetIfChanged(ref _Channel01MinLevel, DimmingMinimumLevel + 1);
                    }
                    minLevel = DimmingMinimumLevel;
                    this.RaiseAndSetIfChanged(ref _Channel01MinLevel, DimmingMinimumLevel);
                }
                else
                {
                    minLevel = value;
                    this.RaiseAndSetIfChanged(ref _Channel01MinLevel, value);
                }

                // Same two formulas as the DimmingCurve setter. Example with curve 0: level 85
                // gives "0.99"; with curve 1: level 85 gives 85 / 254 * 100, shown as "33.46". A
                // curve other than 0 or 1 leaves the string unchanged.
                if (DimmingCurve == 0) // LINEAR
                {
                    Channel01MinLevelProxmi = Math.Pow(10, (minLevel.Value - 1) * 3d / 253d - 1).ToString("0.00");
                }

                if (DimmingCurve == 1) // LOGARITHMIC
                {
                    Channel01MinLevelProxmi = ((minLevel ?? DimmingMinimumLevel) / 254d * 100).ToString("0.00");
                }
            }
        }

        public string Channel02MinLevelProxmi
        {
            get => _Channel02MinLevelProxmi;
            set
            {
                this.RaiseAndSetIfChanged(ref _Channel02MinLevelProxmi, value);
            }
        }

        /// <summary>
        /// Channel 2 counterpart of Channel01MinLevel, with the same null fallback, notification
        /// detour and percentage formulas.
        /// </summary>
        public Nullable<int> Channel02MinLevel
        {
            get => _Channel02MinLevel;
            set
            {

                Nullable<int> minLevel = value;

                if (value is null)
                {
                    if (_Channel02MinLevel == DimmingMinimumLevel)
                    {
                        this.RaiseAndSetIfChanged(ref _Channel02MinLevel, DimmingMinimumLevel + 1);
                    }
                    minLevel = DimmingMinimumLevel;
                    this.RaiseAndSetIfChanged(ref _Channel02MinLevel, DimmingMinimumLevel);
                }
                else
                {
                    minLevel = value;
                    this.RaiseAndSetIfChanged(ref _Channel02MinLevel, value);
                }

                if (DimmingCurve == 0) // LINEAR
                {
                    Channel02MinLevelProxmi = Math.Pow(10, (minLevel.Value - 1) * 3d / 253d - 1).ToString("0.00");
                }

                if (DimmingCurve == 1) // LOGARITHMIC
                {
                    Channel02MinLevelProxmi = ((minLevel ?? DimmingMinimumLevel) / 254d * 100).ToString("0.00");
                }
            }
        }

        public bool PhyscialCCTHasError
        {
            get => _PhyscialCCTHasError;
            set
            {
                this.RaiseAndSetIfChanged(ref _PhyscialCCTHasError, value);
            }
        }

        /// <summary>
        /// Cleared input falls back to MinCCT, using MinCCT + 10 as the detour value when the
        /// stored value already equals MinCCT. Other values are normalised through a kelvin to
        /// mirek to kelvin round trip, so the stored kelvin is what will be reproduced after
        /// writing mirek and reading it back.
        /// </summary>
        public Nullable<int> PhysicalWarmest
        {
            get => _PhysicalWarmest;
            set
            {

                if(value is null)
                {
                    if(_PhysicalWarmest == MinCCT)
                    {
                        this.RaiseAndSetIfChanged(ref _PhysicalWarmest, MinCCT + 10);
                    }
                    this.RaiseAndSetIfChanged(ref _PhysicalWarmest, MinCCT);
                }
                else
                {
                    this.RaiseAndSetIfChanged(ref _PhysicalWarmest, ColorUtil.MirekToColorTemperature(ColorUtil.ColorTemperatureToMirek(Convert.ToInt32(value))));
                }

                // Every CCT setter revalidates immediately, so the error flags update as soon as
                // one end of a range changes.
                Validate();
            }
        }

        public Nullable<int> PhysicalCoolest
        {
            get => _PhysicalCoolest;
            set
            {
                if (value is null)
                {
                    if (_PhysicalCoolest == MinCCT)
                    {
                        this.RaiseAndSetIfChanged(ref _PhysicalCoolest, MinCCT + 10);
                    }
                    this.RaiseAndSetIfChanged(ref _PhysicalCoolest, MinCCT);
                }
                else
                {
                    this.RaiseAndSetIfChanged(ref _PhysicalCoolest, ColorUtil.MirekToColorTemperature(ColorUtil.ColorTemperatureToMirek(Convert.ToInt32(value))));
                }
                Validate();
            }
        }

        public bool TCCCTHasError
        {
            get => _TCCCTHasError;
            set
            {
                this.RaiseAndSetIfChanged(ref _TCCCTHasError, value);
            }
        }

        /// <summary>
        /// TC range bounds follow the same null fallback and mirek round trip as the physical
        /// bounds; Validate requires them to lie inside the physical range.
        /// </summary>
        public Nullable<int> TCWarmest
        {
            get => _TCWarmest;
            set
            {

                if (value is null)
                {
                    if (_TCWarmest == MinCCT)
                    {
                        this.RaiseAndSetIfChanged(ref _TCWarmest, MinCCT + 10);
                    }
                    this.RaiseAndSetIfChanged(ref _TCWarmest, MinCCT);
                }
                else
                {
                    this.RaiseAndSetIfChanged(ref _TCWarmest, ColorUtil.MirekToColorTemperature(ColorUtil.ColorTemperatureToMirek(Convert.ToInt32(value))));
                }

                Validate();
            }
        }

        public Nullable<int> TCCoolest
        {
            get => _TCCoolest;
            set
            {

                if (value is null)
                {
                    if (_TCCoolest == MinCCT)
                    {
                        this.RaiseAndSetIfChanged(ref _TCCoolest, MinCCT + 10);
                    }
                    this.RaiseAndSetIfChanged(ref _TCCoolest, MinCCT);
                }
                else
                {
                    this.RaiseAndSetIfChanged(ref _TCCoolest, ColorUtil.MirekToColorTemperature(ColorUtil.ColorTemperatureToMirek(Convert.ToInt32(value))));
                }

                Validate();
            }
        }

        /// <summary>
        /// One colour temperature shared by both channels: _WriteFLCW writes it to both
        /// channel_01_cct and channel_02_cct, while _ParseFLCWProps reads it back only from
        /// channel_01_cct.
        /// </summary>
        public Nullable<int> ColorForChannel01And02
        {
            get => _Color;
            set
            {
                if (value is null)
                {
                    if (_Color == MinCCT)
                    {
                        this.RaiseAndSetIfChanged(ref _Color, MinCCT + 10);
                    }
                    this.RaiseAndSetIfChanged(ref _Color, MinCCT);
                }
                else
                {
                    this.RaiseAndSetIfChanged(ref _Color, ColorUtil.MirekToColorTemperature(ColorUtil.ColorTemperatureToMirek(Convert.ToInt32(value))));
                }

                Validate();
            }
        }

        public bool ColorHasError
        {
            get => _ColorHasError;
            set
            {
                this.RaiseAndSetIfChanged(ref _ColorHasError, value);
            }
        }

        /// <summary>
        /// Bound by the view to show or hide the colour-temperature inputs; set by Read on the UI
        /// thread.
        /// </summary>
        public bool SupportCCT
        {
            get => _SupportCCT;
            set
            {
                this.RaiseAndSetIfChanged(ref _SupportCCT, value);
            }
        }

        /// <summary>
        /// The memory layout mapping and product feature table come from the initializer and are
        /// shared by every read, write and export in this class.
        /// </summary>
        public FloorLampControlViewModel(ProgramInitializer initializer, ReaderModule module, GlobalSetting setting)
        {
            ProductInfoSubpageViewModel = new ProductInfoSubpageViewModel(initializer);
            _ReaderModule = module;
            _GlobalSetting = setting;
            _ProductMappings = initializer.MemLayoutMappingInstance;
            _ProductFeatures = initializer.ProductFeatures;
            NewProduct = new Product();
        }

        public NORMEMEX.Common.Product.BasicInfo GetBasicInfo()
        {
            return ProductInfoSubpageViewModel.GetBasicInfo();
        }

        public void UpdateSelectedAll(bool isSelectedAll)
        {
            
        }

        /// <summary>
        /// Fixed four-value marker written as its own block after all other blocks in Write and
        /// appended last in ExportConfig; the values never depend on any setting.
        /// </summary>
        private List<PropJsonType> _WriteDirtyBytesCheck()
        {
            List<PropJsonType> props = new List<PropJsonType>();
            props.Add(new PropJsonType { propName = "dirty_bytes_check_byte_01", value = 170L });
            props.Add(new PropJsonType { propName = "dirty_bytes_check_byte_02", value = 85L });
            props.Add(new PropJsonType { propName = "dirty_bytes_check_byte_03", value = 90L });
            props.Add(new PropJsonType { propName = "dirty_bytes_check_byte_04", value = 165L });
            return props;
        }

        /// <summary>
        /// Copies each named property into the matching view-model property, so setters run with
        /// their side effects. Items whose names match no branch are ignored. Because curve_type
        /// goes through the DimmingCurve setter, DimmingMinimumLevel and the percentage strings are
        /// reset whenever the curve is read.
        /// </summary>
        private void _ParseMixedData(ParamItemType props)
        {
            
            props.props.ForEach(item =>
            {
                if (item.name == "fade_in_status") // Fade in
                {
                    FadeOnTimeEnable = item.value == 1;
                }
                if (item.name == "power_on_fade_rate") // Power on
                {
                    // Device rates are one-based and the view indices zero-based. Example:
                    // power_on_fade_rate 1 becomes index 0; _WriteMixedData adds the one back.
                    FadeOnTimeIndex = (int)item.value - 1;
                }
                if (item.name == "fade_out_rate") // Fade out
                {
                    FadeOffTimeEnable = (int)item.value == 1;
                }
                if (item.name == "power_off_fade_rate") // Power off
                {
                    FadeOffTimeIndex = (int)item.value - 1;
                }
                if (item.name == "button_fade_rate") // Dimming speed
                {
                    DimmingSpeed = (int)item.value - 1;
                }
                if (item.name == "curve_type") // Dimming curve
                {
                    // A curve value read from the device is passed through unchanged; only 0 and 1
                    // trigger the minimum-level and percentage updates in the setter.
                    DimmingCurve = (int)item.value;
                }
                if (item.name == "pir_status") // PIR mode
                {
                    PIREnable = item.value == 1;
                }
                if (item.name == "pir_trigger_time_01") // 01 trigger min
                {
                    PIRTriggerTime01 = (int)item.value;
                }
                if (item.name == "pir_trigger_percentage") // 01 trigger % 
                {
                    PIRTriggerPercentage = (int)item.value;
                }
                if (item.name == "als_status") // ALS mode
                {
                    ALSEnable = item.value == 1;
                }
                if (item.name == "channel_01_min_level") // CH1 Min
                {
                    Channel01MinLevel = (int)item.value;
                }
                if (item.name == "channel_02_min_level") // CH2 Min
                {
                    Channel02MinLevel = (int)item.value;
                }
                if(item.name == "channel_01_max_aoc") // CH1 current
                {
                    Channel01CurrentValue = (int)item.value;
                }
                if (item.name == "channel_02_max_aoc") // CH2 current
                {
                    Channel02CurrentValue = (int)item.value;
                }
            });
        }

        /// <summary>
        /// The colour-temperature block stores mirek values; each is converted to kelvin here and
        /// then normalised again by the receiving setter, which also runs Validate each time.
        /// </summary>
        private void _ParseFLCWProps(ParamItemType props)
        {
            props.props.ForEach(item => {
                if (item.name == "physical_warmest") // Physical Warmest
                {
                    PhysicalWarmest = ColorUtil.MirekToColorTemperature((int)item.value);
                }
                if (item.name == "physical_coolest") // Physical Coolest
                {
                    PhysicalCoolest = ColorUtil.MirekToColorTemperature((int)item.value);
                }
                if (item.name == "tc_warmest") // TC-Only Warmest
                {
                    TCWarmest = ColorUtil.MirekToColorTemperature((int)item.value);
                }
                if (item.name == "tc_coolest") // TC-Only Coolest
                {
                    TCCoolest = ColorUtil.MirekToColorTemperature((int)item.value);
                }
                if (item.name == "channel_01_cct") // Color Temperature
                {
                    ColorForChannel01And02 = ColorUtil.MirekToColorTemperature((int)item.value);
                }
            });
        }

        /// <summary>
        /// Only the second trigger time lives in the PIR block; the first trigger time and
        /// percentage come from the mixed data block.
        /// </summary>
        private void _ParsePIRProps(ParamItemType props)
        {
            props.props.ForEach(item =>
            {
                if (item.name == "pir_trigger_time_02") // PIR 02 trigger time
                {
                    PIRTriggerTime02 = (int)item.value;
                }
            });
        }

        /// <summary>
        /// Converts each kelvin property back to mirek for the device. A null property becomes 0
        /// through Convert.ToInt32 before conversion. Both channel CCT entries receive the same
        /// shared colour value.
        /// </summary>
        private List<PropJsonType> _WriteFLCW()
        {
            List<PropJsonType> props = new List<PropJsonType>();
            props.Add(new PropJsonType { propName = "physical_warmest", value = ColorUtil.ColorTemperatureToMirek(Convert.ToInt32(PhysicalWarmest)) });
            props.Add(new PropJsonType { propName = "physical_coolest", value = ColorUtil.ColorTemperatureToMirek(Convert.ToInt32(PhysicalCoolest)) });
            props.Add(new PropJsonType { propName = "tc_warmest", value = ColorUtil.ColorTemperatureToMirek(Convert.ToInt32(TCWarmest)) });
            props.Add(new PropJsonType { propName = "tc_coolest", value = ColorUtil.ColorTemperatureToMirek(Convert.ToInt32(TCCoolest)) });
            props.Add(new PropJsonType { propName = "channel_01_cct", value = ColorUtil.ColorTemperatureToMirek(Convert.ToInt32(ColorForChannel01And02)) });
            props.Add(new PropJsonType { propName = "channel_02_cct", value = ColorUtil.ColorTemperatureToMirek(Convert.ToInt32(ColorForChannel01And02)) });

            return props;
        }

        /// <summary>
        /// Each report value shows the mirek value that will be written, followed by the kelvin
        /// value in parentheses, so the export can be read without converting units.
        /// </summary>
        private List<PropReportItemType> _WriteFLCWReports()
        {
            List<PropReportItemType> reports = new List<PropReportItemType>();
            reports.Add(new PropReportItemType { name = "Physical Warmest", value = $"{ColorUtil.ColorTemperatureToMirek(Convert.ToInt32(PhysicalWarmest))} ({PhysicalWarmest}K)" });
            reports.Add(new PropReportItemType { name = "Physical Coolest", value = $"{ColorUtil.ColorTemperatureToMirek(Convert.ToInt32(PhysicalCoolest))} ({PhysicalCoolest}K)" });
            reports.Add(new PropReportItemType { name = "Tc Warmest", value = $"{ColorUtil.ColorTemperatureToMirek(Convert.ToInt32(TCWarmest))} ({TCWarmest}K)" });
            reports.Add(new PropReportItemType { name = "Tc Coolest", value = $"{ColorUtil.ColorTemperatureToMirek(Convert.ToInt32(TCCoolest))} ({TCCoolest}K)" });
            reports.Add(new PropReportItemType { name = "Channel 01/02 Color Temperature", value = $"{ColorUtil.ColorTemperatureToMirek(Convert.ToInt32(ColorForChannel01And02))} ({ColorForChannel01And02}K)" });

            return reports;
        }

        private List<PropJsonType> _WritePIR()
        {
            List<PropJsonType> props = new List<PropJsonType>();
            props.Add(new PropJsonType { propName = "pir_trigger_time_02", value = Convert.ToInt64(PIRTriggerTime02) });

            return props;
        }

        /// <summary>
        /// Mirror of _ParseMixedData: booleans become 1 or 0, zero-based indices get one added, and
        /// nullable values go through Convert.ToInt64, which turns null into 0. Property names here
        /// must match the ones _ParseMixedData looks for.
        /// </summary>
        private List<PropJsonType> _WriteMixedData()
        {
            List<PropJsonType> props = new List<PropJsonType>();
            props.Add(new PropJsonType { propName = "fade_in_status", value = (Int64)(FadeOnTimeEnable ? 1 : 0) });
            // Example: FadeOnTimeIndex 0 is written as power_on_fade_rate 1.
            props.Add(new PropJsonType { propName = "power_on_fade_rate", value = (Int64)(FadeOnTimeIndex + 1) });
            props.Add(new PropJsonType { propName = "fade_out_rate", value = (Int64)(FadeOffTimeEnable ? 1 : 0) });
            props.Add(new PropJsonType { propName = "power_off_fade_rate", value = (Int64)(FadeOffTimeIndex + 1) });
            props.Add(new PropJsonType { propName = "button_fade_rate", value = (Int64)(DimmingSpeed + 1) });
            props.Add(new PropJsonType { propName = "curve_type", value = (Int64)DimmingCurve });
            props.Add(new PropJsonType { propName = "pir_status", value = (Int64)(PIREnable ? 1 : 0) });
            props.Add(new PropJsonType { propName = "pir_trigger_time_01", value = Convert.ToInt64(PIRTriggerTime01) });
            props.Add(new PropJsonType { propName = "pir_trigger_percentage", value = Convert.ToInt64(PIRTriggerPercentage) });
            props.Add(new PropJsonType { propName = "als_status", value = (Int64)(ALSEnable ? 1 : 0) });
            props.Add(new PropJsonType { propName = "channel_01_min_level", value = Convert.ToInt64(Channel01MinLevel) });
            props.Add(new PropJsonType { propName = "channel_02_min_level", value = Convert.ToInt64(Channel02MinLevel) });
            props.Add(new PropJsonType { propName = "channel_01_max_aoc", value = Convert.ToInt64(Channel01CurrentValue) });
            props.Add(new PropJsonType { propName = "channel_02_max_aoc", value = Convert.ToInt64(Channel02CurrentValue) });

            return props;
        }

        /// <summary>
        /// Human-readable counterparts of the mixed data properties for the exported configuration.
        /// It also reports PIRTriggerTime02, although that value is written in the PIR block.
        /// </summary>
        private List<PropReportItemType> _WriteMixedDataReports()
        {
            List<PropReportItemType> reports = new List<PropReportItemType>();
            reports.Add(new PropReportItemType { name = "Fade In Status", value = FadeOnTimeEnable.ToString()! });
            reports.Add(new PropReportItemType { name = "Power On Fade Rate", value = $"{FadeOnTimeIndex + 1}" });
            reports.Add(new PropReportItemType { name = "Fade Out Rate", value = FadeOffTimeEnable.ToString() ?? "" });
            reports.Add(new PropReportItemType { name = "Power Off Fade Rate", value = $"{FadeOffTimeIndex + 1}" });
            reports.Add(new PropReportItemType { name = "Button Fade Rate", value = $"{DimmingSpeed + 1}" });
            reports.Add(new PropReportItemType { name = "Dimming Curve", value = DimmingCurve == 1 ? "Logarithmic" : "Linear" });
            reports.Add(new PropReportItemType { name = "PIR Enabled", value = PIREnable.ToString()! });
            // Convert.ToInt64 turns an unset trigger time into 0, so a missing value is reported
            // as "0mins".
            reports.Add(new PropReportItemType { name = "PIR Trigger Time 01", value = $"{Convert.ToInt64(PIRTriggerTime01)}mins" });
            reports.Add(new PropReportItemType { name = "PIR Trigger Time 02", value = $"{Convert.ToInt64(PIRTriggerTime02)}mins" });
            reports.Add(new PropReportItemType { name = "PIR Trigger Percentage", value = $"{Convert.ToInt64(PIRTriggerPercentage)}%" });
            reports.Add(new PropReportItemType { name = "ALS Enabled", value = ALSEnable.ToString()! });
            reports.Add(new PropReportItemType { name = "Channel 01 Minimum Level", value = $"{Convert.ToInt64(Channel01MinLevel)}%" });
            reports.Add(new PropReportItemType { name = "Channel 02 Minimum Level", value = $"{Convert.ToInt64(Channel02MinLevel)}%" });
            reports.Add(new PropReportItemType { name = "Channel 01 Maximum AOC", value = $"{Convert.ToInt64(Channel01CurrentValue)}mA" });
            reports.Add(new PropReportItemType { name = "Channel 02 Maximum AOC", value = $"{Convert.ToInt64(Channel02CurrentValue)}mA" });

            return reports;
        }

        /// <summary>
        /// Builds a binary image for the floor lamp memory layout from the imported parameters and
        /// replaces the module's LocalBins with it. The method returns true whenever
        /// GenBinFromConfig returns without throwing; it does not parse the values into the
        /// view-model properties.
        /// </summary>
        public bool ImportConfig(Parameters config)
        {
            MemoryLayoutMapping mapping = _ProductMappings;
            AddressMappingType addressMapping = mapping.FLMapping;
            byte[] bytes = GenBinHelper.GenBinFromConfig(mapping.NFCMappingInstancePtr, addressMapping, config.ParametersObj);
            _ReaderModule.LocalBins.Clear();
            _ReaderModule.LocalBins.AddRange(bytes);
            return true;
        }



        /// <summary>
        /// Reads the mixed data block, then the colour-temperature block when the product supports
        /// CCT, then the PIR block. Each block is parsed on the UI thread because the setters raise
        /// change notifications for bound views. The first block that comes back empty ends the
        /// read with OPT_FAILURE, leaving blocks parsed before it already applied.
        /// </summary>
        public OptStatus Read(nint pInTag, OptAsyncProgressDelegate progress)
        {
            OptStatus status = new OptStatus { status = OptStatusEnum.OPT_FAILURE };
            ReaderModule module = _ReaderModule;
            bool localMode = _GlobalSetting.LocalMode;
            nint targetTag = pInTag;
            // In local mode the tag handle is replaced by a zero pointer before any module call.
            if (localMode)
            {
                targetTag = IntPtr.Zero;
            }

            // The lookup uses NewProduct, so Update must have assigned the product first. When no
            // extension record is found, supportCCT is null and is treated as false below.
            Nullable<BaseProductModel.DataModel<FloorlampExtensionsDMO>> findExtensionResult = _ProductFeatures.Find<FloorlampExtensionsDMO>(NewProduct.IdentModel.DeviceType, NewProduct.IdentModel.DeviceSubType);
            Nullable<bool> supportCCT = findExtensionResult?.extensions.support_cct;

            Dispatcher.UIThread.Invoke(() =>
            {
                SupportCCT = (supportCCT ?? false);
            });

            // One progress step per block read. Example: with CCT there are 3 steps, reported as
            // 33, 66 and 100; without CCT there are 2 steps, reported as 50 and 100.
            double totalProgress = (supportCCT ?? false) ? 3d : 2d;
            double hasProgress = 0d;

            List<JsonDataItemType> dataJsonList = module.ReadDataByPropName(targetTag, _ProductMappings.NFCMappingInstancePtr, NFCDataNames.NFC_DATA_ADDR_FUNC_MIXED_DATA_NAME);
            if (dataJsonList.Count == 0)
            {
                status.status = OptStatusEnum.OPT_FAILURE;
                return status;
            }
            hasProgress++;
            progress((int)(hasProgress / totalProgress * 100));

            ParamItemType mpMixedDataProps = Parameters.MappingToParamItem(NFCDataNames.NFC_DATA_ADDR_FUNC_MIXED_DATA_NAME, "", dataJsonList, new List<PropReportItemType>());
            // Invoke blocks until parsing finishes on the UI thread, so the next block is read
            // only after this one's values are applied.
            Dispatcher.UIThread.Invoke(() =>
            {
                _ParseMixedData(mpMixedDataProps);
            });

            // Without CCT support the colour-temperature block is not read, and the CCT properties
            // keep their earlier values.
            if (supportCCT ?? false)
            {
                List<JsonDataItemType> dataCwJsonList = module.ReadDataByPropName(targetTag, _ProductMappings.NFCMappingInstancePtr, NFCDataNames.NFC_DATA_ADDR_FUNC_FL_CW_NAME);
                if (dataCwJsonList.Count == 0)
                {
                    status.status = OptStatusEnum.OPT_FAILURE;
                    return status;
                }
                hasProgress++;
                progress((int)(hasProgress / totalProgress * 100));

                ParamItemType mpCWProps = Parameters.MappingToParamItem(NFCDataNames.NFC_DATA_ADDR_FUNC_FL_CW_NAME, "", dataCwJsonList, new List<PropReportItemType>());
                Dispatcher.UIThread.Invoke(() =>
                {
                    _ParseFLCWProps(mpCWProps);
                });
            }

            List<JsonDataItemType> dataPirJsonList = module.ReadDataByPropName(targetTag, _ProductMappings.NFCMappingInstancePtr, NFCDataNames.NFC_DATA_ADDR_FUNC_PIR_NAME);
            if (dataPirJsonList.Count == 0)
            {
                status.status = OptStatusEnum.OPT_FAILURE;
                return status;
            }
            hasProgress++;
            progress((int)(hasProgress / totalProgress * 100));

            ParamItemType mpPirProps = Parameters.MappingToParamItem(NFCDataNames.NFC_DATA_ADDR_FUNC_PIR_NAME, "", dataPirJsonList, new List<PropReportItemType>());
            Dispatcher.UIThread.Invoke(() =>
            {
                _ParsePIRProps(mpPirProps);
            });

            // The product info subpage is refreshed only after every block has been read and
            // parsed successfully.
            Dispatcher.UIThread.Invoke(() =>
            {
                ProductInfoSubpageViewModel.Update(NewProduct);
            });
               
            return new OptStatus { status = OptStatusEnum.OPT_SUCCESS, message = null};
        }

        
        /// <summary>
        /// Stores the product and takes the current limits from its floor-lamp extension record. It
        /// reads extensions.Value, so the product must have such a record; the existing channel
        /// current values are not re-clamped to the new limits.
        /// </summary>
        public void Update(Product product)
        {
            NewProduct = product;
            BaseProductModel.DataModel<FloorlampExtensionsDMO>? extensions = _ProductFeatures.Find<FloorlampExtensionsDMO>(product.IdentModel.DeviceType, product.IdentModel.DeviceSubType);
            MinCurrent = extensions.Value.min_current;
            MaxCurrent = extensions.Value.max_current;
        }

        /// <summary>
        /// Prints a single cyan header line to the console and restores the console colours.
        /// </summary>
        public void Summary()
        {
            Console.ForegroundColor = ConsoleColor.Cyan;
            Console.WriteLine("Summary..............................");
            Console.ResetColor();
        }

        /// <summary>
        /// Produces the JSON configuration in a fixed section order: product identification,
        /// general settings, colour temperature (only when SupportCCT is true), PIR, then the
        /// dirty-bytes check. The property names written here are the same ones Write sends to the
        /// tag.
        /// </summary>
        public string ExportConfig()
        {
            ParametersType parameters = new ParametersType();
            parameters.type = Parameters.ConfigTypeName.FLOORLAMP_NAME;

            Nullable<BaseProductModel.DataModel<FloorlampExtensionsDMO>> findExtensionResult = _ProductFeatures.Find<FloorlampExtensionsDMO>(NewProduct.IdentModel.DeviceType, NewProduct.IdentModel.DeviceSubType);
            string? productModelName = findExtensionResult?.product_model;

            // The version string combines the product model name, the upper-cased floor lamp type
            // name and the current local time to the minute. A missing model name leaves the first
            // bracket empty.
            parameters.version = string.Format("[{0}]-[{1}]-[{2}]", productModelName, Parameters.ConfigTypeName.FLOORLAMP_NAME.ToUpper(), DateTime.Now.ToString("MM/dd/yyyy HH:mm"));
            parameters.capacity = _ProductMappings.FLMapping.capacity;
            parameters.parameters = new List<ParamItemType> { };

            // The identification section is informational: it is neither selectable nor enabled,
            // and its report shows "/" when no product model name was found.
            ParamItemType basicInfoParamItem = NewProduct.IdentModel.ConvertToPropItems();
            basicInfoParamItem.alias = "Product Identification";
            basicInfoParamItem.section = SECTION_DEFAULT;
            basicInfoParamItem.selectable = false;
            basicInfoParamItem.enabled = false;
            basicInfoParamItem.reports.Add(new PropReportItemType { name = "Product Model Name", value = productModelName ?? "/" });
            parameters.parameters.Add(basicInfoParamItem);

            parameters.parameters.Add(Parameters.WritePropsToParamItem(NFCDataNames.NFC_DATA_ADDR_FUNC_MIXED_DATA_NAME, "General Settings", SECTION_DEFAULT, _WriteMixedData(), _WriteMixedDataReports()));

            if (SupportCCT)
            {
                parameters.parameters.Add(Parameters.WritePropsToParamItem(NFCDataNames.NFC_DATA_ADDR_FUNC_FL_CW_NAME, "Color Temperature", SECTION_DEFAULT, _WriteFLCW(), _WriteFLCWReports()));
            }

            // The PIR section carries only pir_trigger_time_02 and no report entries; its time is
            // reported in the general settings section instead.
            parameters.parameters.Add(Parameters.WritePropsToParamItem(NFCDataNames.NFC_DATA_ADDR_FUNC_PIR_NAME, "PIR", SECTION_DEFAULT, _WritePIR(), new List<PropReportItemType>()));
            // The dirty-bytes section is marked not selectable, so it always accompanies the other
            // sections.
            ParamItemType dirtyBytesCheckParamItem = Parameters.WritePropsToParamItem(NFCDataNames.NFC_DATA_ADDR_COMMON_DIRTY_BYTES_CHECK_NAME, "Check Dirty Bytes", SECTION_DEFAULT, _WriteDirtyBytesCheck(), new List<PropReportItemType>());
            dirtyBytesCheckParamItem.selectable = false;
            parameters.parameters.Add(dirtyBytesCheckParamItem);

            return ParametersTypeJsonHelper.ToJsonString(parameters);
        }

        /// <summary>
        /// Checks the product and the CCT ordering rules, sets the error flags for the view on the
        /// UI thread and returns all messages found. Comparisons on Nullable&lt;int&gt; are false
        /// when either side is null, so unset values never raise an error.
        /// </summary>
        public ValidationMessage Validate()
        {
            ValidationMessage message = new ValidationMessage();
            message.Messages = new List<string>();

            bool hasErrors = false;

            // A product whose DeviceSubType is 0 counts as empty; the method returns at once
            // without touching the error flags.
            bool productIsEmpty = NewProduct.IdentModel.DeviceSubType == 0 || NewProduct.IdentModel.DeviceSubType == 0;
            if (productIsEmpty)
            {
                message.Messages.Add("[FloorLamp] Error: The product is empty.");
                message.IsValid = false;
                return message;
            }

            // In kelvin the warmest value is the lower number. Physical error: warmest above
            // coolest. TC error: the TC range is inverted or reaches outside the physical range.
            // Example: physical 2700 to 6500 with TC 2500 to 6000 fails because 2500 is below
            // 2700.
            Dispatcher.UIThread.Invoke(() =>
            {
                PhyscialCCTHasError = PhysicalWarmest > PhysicalCoolest;
                TCCCTHasError = TCWarmest > TCCoolest || TCWarmest < PhysicalWarmest || TCCoolest > PhysicalCoolest;
            });

            // The flags are read back after Invoke has completed, so this check sees the values
            // just computed.
            if(PhyscialCCTHasError || TCCCTHasError)
            {
                message.Messages.Add("[FloorLamp] Error: The CCT setting has errors.");
            }

            Dispatcher.UIThread.Invoke(() =>
            {
                // The shared channel colour must lie inside the TC range. Example: TC 3000 to 6000
                // with colour 2500 sets ColorHasError.
                ColorHasError = ColorForChannel01And02 < TCWarmest || ColorForChannel01And02 > TCCoolest;
            });

            if (ColorHasError)
            {
                message.Messages.Add("[FloorLamp] Error: The Color setting has errors.");
            }

            // productIsEmpty is always false at this point because of the early return, so
            // validity depends on the three error flags only.
            hasErrors = productIsEmpty || PhyscialCCTHasError || TCCCTHasError || ColorHasError;
            message.IsValid = !hasErrors;

            return message;
        }

        /// <summary>
        /// Writes blocks in the same order Read reads them, followed by the dirty-bytes check
        /// block. Each block must succeed before the next is attempted; the first failure returns a
        /// message naming that block, and blocks already written stay written. Validate is not
        /// called here.
        /// </summary>
        public OptStatus Write(nint pInTag, OptAsyncProgressDelegate progress)
        {
            ReaderModule module = _ReaderModule;
            bool localMode = _GlobalSetting.LocalMode;
            // One step per block written. Example: with CCT there are 4 steps, reported as 25, 50,
            // 75 and 100; without CCT there are 3 steps, reported as 33, 66 and 100.
            double totalProgress = SupportCCT ? 4 : 3;
            double hasProgress = 0;
            nint targetTag = pInTag;
            if (localMode)
            {
                targetTag = IntPtr.Zero;
            }

            bool writeMixedDataResult = module.WriteDataByPropName(targetTag, _ProductMappings.NFCMappingInstancePtr, NFCDataNames.NFC_DATA_ADDR_FUNC_MIXED_DATA_NAME, _WriteMixedData());
            if (writeMixedDataResult)
            {
                hasProgress++;
                progress((int)(hasProgress / totalProgress * 100));
            } 
            else
            {
                return new OptStatus { status = OptStatusEnum.OPT_FAILURE, message = "Write Mixed Data Failure!" };
            }

            // Uses the SupportCCT value set by the last Read, not a fresh lookup of the product.
            if (SupportCCT)
            {
                bool writeFlcwResult = module.WriteDataByPropName(targetTag, _ProductMappings.NFCMappingInstancePtr, NFCDataNames.NFC_DATA_ADDR_FUNC_FL_CW_NAME, _WriteFLCW());
                if (writeFlcwResult)
                {
                    hasProgress++;
                    progress((int)(hasProgress / totalProgress * 100));
                }
                else
                {
                    return new OptStatus { status = OptStatusEnum.OPT_FAILURE, message = "Write CW Data Failure!" };
                }
            }
            

            bool writePirResult = module.WriteDataByPropName(targetTag, _ProductMappings.NFCMappingInstancePtr, NFCDataNames.NFC_DATA_ADDR_FUNC_PIR_NAME, _WritePIR());
            if (writePirResult)
            {
                hasProgress++;
                progress((int)(hasProgress / totalProgress * 100));
            }
            else
            {
                return new OptStatus { status = OptStatusEnum.OPT_FAILURE, message = "Write PIR Data Failure!" };
            }

            // The check block goes last, so it is written only after every settings block has been
            // written successfully.
            bool writeDirtyBytesCheckResult = module.WriteDataByPropName(targetTag, _ProductMappings.NFCMappingInstancePtr, NFCDataNames.NFC_DATA_ADDR_COMMON_DIRTY_BYTES_CHECK_NAME, _WriteDirtyBytesCheck());
            if (writeDirtyBytesCheckResult)
            {
                hasProgress++;
                progress((int)(hasProgress / totalProgress * 100));
            }
            else
            {
                return new OptStatus { status = OptStatusEnum.OPT_FAILURE, message = "Write Dirty Bytes Check Data Failure!" };
            }

            // Success carries no message; every failure path above returns its own message.
            return new OptStatus { status = OptStatusEnum.OPT_SUCCESS, message = null};
        }
    }
}
