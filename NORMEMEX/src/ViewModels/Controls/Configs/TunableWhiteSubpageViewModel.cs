/*
 * Backs a tunable-white configuration page. Four Kelvin sliders describe the physical and logical
 * (TC) color temperature ranges, and two milliamp sliders hold the warm and cold channel currents.
 * Update(Product) picks the offered features from the device identity and stores the product;
 * UpdateAOCRange later reads it to set the current slider limits from the product feature data, so
 * Update(Product) must run before DT8OperationMode is set or saved parameters are loaded, unless
 * HideAOC is true. Assigning DT8OperationMode switches between DT8 and DT6 behavior, re-derives
 * the current ranges, notifies the owner and re-validates. Saved values come in through
 * Update(ParamItemType) and go out through GetParams, and slider edits call CheckValues, which
 * forwards the TC range only when Validate finds no error.
 */
using NORMEMEX.Common.Config;
using NORMEMEX.Common.Constants;
using NORMEMEX.Common.DMOs;
using NORMEMEX.Common.Mapping;
using NORMEMEX.Common.Product.Items;
using NORMEMEX.Common.Products;
using NORMEMEX.Common.Programs;
using NORMEMEX.Common.Utils;
using NORMEMEX.ViewModels.Common;
using NORMEMEX.ViewModels.Controls.Models;
using NORMEMEX.ViewModels.Interfaces;
using Microsoft.Extensions.DependencyInjection;
using OxyPlot;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using System.Collections.Generic;
using System.Linq;

namespace NORMEMEX.ViewModels.Controls.Configs
{
    /// <summary>
    /// Validate both returns a message list and sets the three reactive error flags, and the mode
    /// setter calls it so the flags stay current after a mode switch.
    /// </summary>
    public class TunableWhiteSubpageViewModel : ViewModelBase, ISubpageViewModel, IValidation
    {
        /// <summary>
        /// The event delegate function after the DT8 mode is changed.
        /// </summary>
        /// <param name="opCode"></param>
        public delegate void UpdateDT8OperationDelegate(DT8OperationEnum opCode);

        /// <summary>
        /// Notify the DALI DT8 TC values is changed, and then check new range with DALI physical values.
        /// </summary>
        /// <param name="warmCT"></param>
        /// <param name="coldCT"></param>
        public delegate void UpdateDALICTRangeDelegate(int warmCT, int coldCT);

        /// <summary>
        /// Notify the DALI DT6 current values is changed, and then check new range with total current.
        /// </summary>
        /// <param name="minCurrent"></param>
        /// <param name="maxCurrent"></param>
        public delegate void UpdateCurrentRangeDelegate(int minCurrent, int maxCurrent);


        public static readonly string COLD_WHITE_NAME = "Cold White";
        public static readonly string WARM_WHITE_NAME = "Warm White";
        public static readonly string CHANNEL_01_NAME = "Channel 01";
        public static readonly string CHANNEL_02_NAME = "Channel 02";
        /// <summary>
        /// The full names join the parts, so CHANNEL_01_FULLNAME reads "Channel 01 (Cold White)"
        /// and CHANNEL_02_FULLNAME reads "Channel 02 (Warm White)".
        /// </summary>
        public static readonly string CHANNEL_01_FULLNAME = CHANNEL_01_NAME + " (" + COLD_WHITE_NAME + ")";
        public static readonly string CHANNEL_02_FULLNAME = CHANNEL_02_NAME + " (" + WARM_WHITE_NAME + ")";
        /// <summary>
        /// Product last passed to Update(Product); UpdateAOCRange dereferences it without a null
        /// check, and it stays null until that call.
        /// </summary>
        private Product? NewProduct;
        /// <summary>
        /// Owner callbacks registered through the Set methods; each is invoked with ?. so an unset
        /// callback is skipped.
        /// </summary>
        private UpdateDT8OperationDelegate UpdateDT8Operation;
        private UpdateDALICTRangeDelegate UpdateDALICTRange;
        private UpdateCurrentRangeDelegate UpdateCurrentRange;

       

        /// <summary>
        /// Setup delegate, notify the DT8 mode is changed.
        /// </summary>
        /// <param name="updateDT8Operation"></param>
        public void SetUpdateDT8OperationDelegate(UpdateDT8OperationDelegate updateDT8Operation)
        {
            // Plain assignment replaces any earlier callback, so only one listener is kept.
            this.UpdateDT8Operation = updateDT8Operation;
        }

        /// <summary>
        /// Setup delegate, notify the DALI DT8 TC values is changed, and then check new range with DALI physical values.
        /// </summary>
        /// <param name="updateDALICTRangeDelegate"></param>
        public void SetUpdateDALICTRangeDelegate(UpdateDALICTRangeDelegate updateDALICTRangeDelegate)
        {
            this.UpdateDALICTRange = updateDALICTRangeDelegate;
        }

        /// <summary>
        /// Setup delegate, notify the DALI DT6 current values is changed, and then check new range with total
        /// </summary>
        /// <param name="updateCurrentRangeDelegate"></param>
        public void SetUpdateCurrentRangeDelegate(UpdateCurrentRangeDelegate updateCurrentRangeDelegate) {
            this.UpdateCurrentRange = updateCurrentRangeDelegate;
        }

        /// <summary>
        /// Index 0 means DT8 mode; the default 0 matches _DT8Mode starting as true, and the setter
        /// keeps isDT8Mode true exactly when the index is 0.
        /// </summary>
        private int _DT8OperationMode = 0;
        /// <summary>
        /// Property for number index of the DT8 mode. 
        /// </summary>
        public int DT8OperationMode
        {
            get
            {
                return _DT8OperationMode;
            }
            set
            {
                // RaiseAndSetIfChanged only suppresses the notification for an equal value; the
                // steps below rerun on every assignment.
                this.RaiseAndSetIfChanged(ref _DT8OperationMode, value);
                // isDT8Mode must be set before UpdateAOCRange and Validate, since both choose
                // their branch from it; switching to index 1, for example, puts the current
                // sliders on the DT6 range and makes Validate check the current total instead of
                // the color temperatures.
                isDT8Mode = value == 0;
                UpdateAOCRange();
                // The callback runs after the ranges are updated, so the owner sees the new slider
                // limits.
                UpdateDT8Operation?.Invoke((DT8OperationEnum)value);

                // Only the error flags set by Validate matter here; the returned message is not
                // used.
                Validate();
            }
        }

        /// <summary>
        /// Property for the channel 01 name. Diminishing type.
        /// </summary>
        [Reactive]
        public string Channel01TypeName { get; set; }

        /// <summary>
        /// Property for the channel 02 name. Diminishing type.
        /// </summary>
        [Reactive]
        public string Channel02TypeName { get; set; }

        /// <summary>
        /// Property indicates the configuration not support.
        /// </summary>
        [Reactive]
        public bool IsSupport { get; set; }

        /// <summary>
        /// Only DALI DT8 can switch the DT8 mode.
        /// </summary>
        [Reactive]
        public bool CanChangeDT8Mode { get; set; }

        /// <summary>
        /// Only DT8 can enable setting color temperature by DT8 operation mode. The TC range is using common current too.
        /// </summary>
        [Reactive]
        public bool CanSetColorTemperature { get; set; }

        /// <summary>
        /// Some the DT8 product only support one channel AOC to control light intensity.
        /// </summary>
        [Reactive]
        public bool AOCOnlyOneChannel { get; set; }

        /// <summary>
        /// Indicates show the CT controller but hide the AOC.
        /// </summary>
        [Reactive]
        public bool ShowCT { get; set; }

        /// <summary>
        /// Hide AOC, such as HB-PURPLE and other non-tunable white.
        /// </summary>
        [Reactive]
        public bool HideAOC { get; set; }

        /// <summary>
        /// Do not support change the operation mode. e.g., BLE occupied.
        /// BLE, such as HB-White2 and DALI T1, are using the WCT + DTR0_TEMPERATURE mode.
        /// </summary>
        [Reactive]
        public bool HideOptMode { get; set; }

        /// <summary>
        /// Backing field for isDT8Mode; true matches DT8OperationMode 0 at construction.
        /// </summary>
        private bool _DT8Mode = true;
        public bool isDT8Mode 
        {
            get => _DT8Mode;
            set {
                // ShowCT follows the mode only when color temperature can be set; it is computed
                // only in this setter, so a later change to CanSetColorTemperature from
                // Update(Product) takes effect on the next mode assignment.
                if (CanSetColorTemperature == false) {
                    ShowCT = false;
                }else { 
                    ShowCT = value; 
                }
                this.RaiseAndSetIfChanged(ref _DT8Mode, value);
            }
        }

        /// <summary>
        /// Physical Warmest in Mirek.
        /// </summary>
        [Reactive]
        public SliderViewModel PhysicalWarmestVM { get; set; }

        /// <summary>
        /// Physical Coolest in Mirek.
        /// </summary>
        [Reactive]
        public SliderViewModel PhysicalCoolestVM { get; set; }

        /// <summary>
        /// TC Warmest in Mirek.
        /// </summary>
        [Reactive]
        public SliderViewModel TCWarmestVM { get; set; }

        /// <summary>
        /// TC Coolest in Mirek.
        /// </summary>
        [Reactive]
        public SliderViewModel TCCoolestVM { get; set; }

        /// <summary>
        /// AOC of the warm channel.
        /// </summary>
        [Reactive]
        public SliderViewModel WarmAOCVM { get; private set; }

        /// <summary>
        /// AOC of the cold channel.
        /// </summary>
        [Reactive]
        public SliderViewModel ColdAOCVM { get; set; }

        /// <summary>
        /// The total current of DT6.
        /// </summary>
        [Reactive]
        public int Dt6TotalAOC { get; set; } = 0;

        /// <summary>
        /// Indicates the Logical CCT error message.
        /// </summary>
        [Reactive]
        public bool LogicalCCTHasError { get; set; } = false;

        /// <summary>
        /// Indicates the Physical CCT error message.
        /// </summary>
        [Reactive]
        public bool PhysicalCCTHasError { get; set; } = false;

        /// <summary>
        /// Indicates AOC error, non-zero AOC beyond the limits are not allowed.
        /// </summary>
        [Reactive]
        public bool AocHasError { get; set; } = false;

        /// <summary>
        /// Checks either the color temperature ordering (DT8 mode) or the current budget
        /// (otherwise), adds one message per broken rule and sets IsValid only when none fired. In
        /// DT8 mode the four checks together require PhysicalWarmest &lt;= TCWarmest &lt;=
        /// TCCoolest &lt;= PhysicalCoolest in Kelvin; 2700, 3000, 5000, 6500 passes, while
        /// TCWarmest 2500 with PhysicalWarmest 2700 trips only the third check, giving
        /// LogicalCCTHasError true and PhysicalCCTHasError false.
        /// </summary>
        public ValidationMessage Validate()
        {
            var msg = new ValidationMessage();
            msg.Messages = new List<string>();
            if (isDT8Mode)
            {
                bool physicalCctError, logicalCctError0, logicalCctError1, logicalCctError2, hasError;
                // The current flag is cleared because the budget is not checked in DT8 mode,
                // whereas the else branch leaves the two color temperature flags as they were.
                AocHasError = false;

                // Slider values are nullable; a lifted comparison with a null operand is false, so
                // an empty slider never raises an error here.
                physicalCctError = PhysicalWarmestVM.Value > PhysicalCoolestVM.Value;
                if (physicalCctError)
                {
                    msg.Messages.Add($"[Tunable White] Physical CCT Error: Physical Warmest greater than Physical Coolest.");
                }

                logicalCctError0 = TCWarmestVM.Value > TCCoolestVM.Value;
                if (logicalCctError0)
                {
                    msg.Messages.Add($"[Tunable White] TC Error: TC Warmest greater than TC Coolest.");
                }

                logicalCctError1 = PhysicalWarmestVM.Value > TCWarmestVM.Value;
                if (logicalCctError1)
                {
                    msg.Messages.Add($"[Tunable White] Values Error: Physical Warmest greater than TC Warmest.");
                }

                logicalCctError2 = PhysicalCoolestVM.Value < TCCoolestVM.Value;
                if (logicalCctError2)
                {
                    msg.Messages.Add($"[Tunable White] Values Error: Physical Coolest less than TC Coolest.");
                }

                PhysicalCCTHasError = physicalCctError;
                // The physical flag covers only the physical warmest-versus-coolest check; the
                // three checks involving a TC value all set the logical flag.
                LogicalCCTHasError = logicalCctError0 || logicalCctError1 || logicalCctError2;
                hasError = physicalCctError || logicalCctError0 || logicalCctError1 || logicalCctError2;
                msg.IsValid = !hasError;
            }
            else
            {
                bool hasError;
                // In DT6 mode both channels share one budget: 500 mA warm plus 600 mA cold against
                // a total of 1000 mA sets the error. A null value makes the sum null and the
                // comparison false. Dt6TotalAOC comes from UpdateAOCRange and starts at 0.
                AocHasError = WarmAOCVM.Value + ColdAOCVM.Value > Dt6TotalAOC;
                if (AocHasError)
                {
                    msg.Messages.Add($"[Tunable White] AOC Error: Warm AOC plus Cold AOC is bigger than DT6 Total AOC({Dt6TotalAOC})");
                }
                hasError = AocHasError;
                msg.IsValid = !hasError;
            }

            return msg;
        }

        /// <summary>
        /// Convertor for the four color temperature sliders: a null value becomes 1500 K, and the
        /// value is passed to mirek and back through ColorUtil, the same way the constructor and
        /// Update(ParamItemType) produce their values.
        /// </summary>
        private int ValueConvertor(int? value)
        {
            return ColorUtil.MirekToColorTemperature(ColorUtil.ColorTemperatureToMirek(value ?? 1500));
        }

        /// <summary>
        /// Registered as the CheckDelegate of every slider; the UpdateDALICTRange callback hears
        /// the TC range only when every check in Validate passes, with a null TC value replaced by
        /// that slider's Min.
        /// </summary>
        private void CheckValues(SliderViewModel model)
        {
            var result = Validate();
            if (result.IsValid)
            {
                UpdateDALICTRange?.Invoke(TCWarmestVM.Value ?? TCWarmestVM.Min, TCCoolestVM.Value ?? TCCoolestVM.Min);
            }
        }

        /// <summary>
        /// Defaults enable every feature; Update(Product) later narrows them for the device. Each
        /// color temperature slider spans 1500 K to 6666 K after the mirek round trip, with the
        /// warmest sliders starting at the low end and the coolest at the high end, so the defaults
        /// satisfy Validate's ordering.
        /// </summary>
        public TunableWhiteSubpageViewModel()
        {
            Channel01TypeName = CHANNEL_01_FULLNAME;
            Channel02TypeName = CHANNEL_02_FULLNAME;
            IsSupport = true;
            CanChangeDT8Mode = true;
            CanSetColorTemperature = true;
            AOCOnlyOneChannel = false;
            ShowCT = true;
            HideAOC = false;
            HideOptMode = false;

            PhysicalWarmestVM = new SliderViewModel(
                initValue: ColorUtil.MirekToColorTemperature(ColorUtil.ColorTemperatureToMirek(1500)),
                min: ColorUtil.MirekToColorTemperature(ColorUtil.ColorTemperatureToMirek(1500)),
                max: ColorUtil.MirekToColorTemperature(ColorUtil.ColorTemperatureToMirek(6666)),
                convertor: ValueConvertor
            );
           
            PhysicalWarmestVM.Name = "PW";
            PhysicalWarmestVM.Unit = "K";
            PhysicalWarmestVM.CheckDelegate = CheckValues;

            PhysicalCoolestVM = new SliderViewModel(
                initValue: ColorUtil.MirekToColorTemperature(ColorUtil.ColorTemperatureToMirek(6666)),
                min: ColorUtil.MirekToColorTemperature(ColorUtil.ColorTemperatureToMirek(1500)),
                max: ColorUtil.MirekToColorTemperature(ColorUtil.ColorTemperatureToMirek(6666)),
                convertor: ValueConvertor
            );

            PhysicalCoolestVM.Name = "PC";
            PhysicalCoolestVM.Unit = "K";
            PhysicalCoolestVM.CheckDelegate = CheckValues;
          
            TCWarmestVM = new SliderViewModel(
                initValue: ColorUtil.MirekToColorTemperature(ColorUtil.ColorTemperatureToMirek(1500)),
                min: ColorUtil.MirekToColorTemperature(ColorUtil.ColorTemperatureToMirek(1500)),
                max: ColorUtil.MirekToColorTemperature(ColorUtil.ColorTemperatureToMirek(6666)),
                convertor: ValueConvertor
            );

            TCWarmestVM.Name = "TW";
            TCWarmestVM.Unit = "K";
            TCWarmestVM.CheckDelegate = CheckValues;

            TCCoolestVM = new SliderViewModel(
                initValue: ColorUtil.MirekToColorTemperature(ColorUtil.ColorTemperatureToMirek(6666)),
                min: ColorUtil.MirekToColorTemperature(ColorUtil.ColorTemperatureToMirek(1500)),
                max: ColorUtil.MirekToColorTemperature(ColorUtil.ColorTemperatureToMirek(6666)),
                convertor: ValueConvertor
            );
            TCCoolestVM.Unit = "K";
            TCCoolestVM.Name = "TC";
            TCCoolestVM.CheckDelegate = CheckValues;


            // Current sliders start at 50 mA within 50 to 1050 mA and have no convertor;
            // UpdateAOCRange replaces their limits once a product is known.
            WarmAOCVM = new SliderViewModel(50, 50, 1050, null);
            WarmAOCVM.Name = "WA";
            WarmAOCVM.Unit = "mA";
            WarmAOCVM.CheckDelegate = CheckValues;

            ColdAOCVM = new SliderViewModel(50, 50, 1050, null);
            ColdAOCVM.Name = "WA";
            ColdAOCVM.Unit = "mA";
            ColdAOCVM.CheckDelegate = CheckValues;
        }

        /// <summary>
        /// Produces one parameter item holding machine-readable props and a readable report of the
        /// same values. Null currents and temperatures fall back to the slider's Min in the props;
        /// the four color temperature entries are written only when CanSetColorTemperature is true,
        /// so a BLE product outside the special list saves only the mode and the currents.
        /// </summary>
        public List<ParamItemType> GetParams()
        {
            var props = new List<PropJsonType>();
            var report = new List<PropReportItemType>();

            // Operation Mode
            props.Add(new PropJsonType { propName = "dt8_operation_mode", value = DT8OperationMode });
            // The mode is saved as its raw index, which Update(ParamItemType) reads back with an
            // int cast, and reported by its DT8OperationEnum name.
            report.Add(new PropReportItemType() { name = "DT8 Operation Mode", value = ((DT8OperationEnum)DT8OperationMode).ToString() });

            // AOC
            props.Add(new PropJsonType() { propName = "aoc_warm_white", value = WarmAOCVM.Value ?? WarmAOCVM.Min });
            report.Add(new PropReportItemType() { name = "Warm Channel AOC", value = (WarmAOCVM.Value ?? WarmAOCVM.Min) + "" });
            props.Add(new PropJsonType() { propName = "aoc_cold_white", value = ColdAOCVM.Value ?? ColdAOCVM.Min });
            report.Add(new PropReportItemType() { name = "Cold Channel AOC", value = $"{ColdAOCVM.Value}mA" });

            // TC
            report.Add(new PropReportItemType() { name = "Color Temperature Enabled", value = CanSetColorTemperature + "" });
            if (CanSetColorTemperature)
            {
                props.Add(new PropJsonType() { propName = "physical_warmest", value = PhysicalWarmestVM.Value ?? PhysicalWarmestVM.Min });
                report.Add(new PropReportItemType() { name = "Physical Warmest", value = $"{PhysicalWarmestVM.Value}K" });
                props.Add(new PropJsonType() { propName = "physical_coolest", value = PhysicalCoolestVM.Value ?? PhysicalCoolestVM.Min });
                report.Add(new PropReportItemType() { name = "Physical Coolest", value = $"{PhysicalCoolestVM.Value}K" });
                props.Add(new PropJsonType() { propName = "tc_warmest", value = TCWarmestVM.Value ?? TCWarmestVM.Min });
                report.Add(new PropReportItemType() { name = "Tc Warmest", value = $"{TCWarmestVM.Value}K" });
                props.Add(new PropJsonType() { propName = "tc_coolest", value = TCCoolestVM.Value ?? TCCoolestVM.Min });
                report.Add(new PropReportItemType() { name = "Tc Coolest", value = $"{TCCoolestVM.Value}K" });
            }

            // WritePropsToParamItem packs both lists under the tunable white NFC data name in the
            // default section; the returned list holds exactly one item.
            return new List<ParamItemType>()
            {
                Parameters.WritePropsToParamItem(
                    NFCDataNames.NFC_DATA_ADDR_FUNC_WW_CW_NAME,
                    "Tunable White",
                    SectionNames.SECTION_DEFAULT,
                    props,
                    report
                ),
            };
        }


        /// <summary>
        /// A special product list entry with the same type and subtype supplies the feature flags
        /// directly; otherwise every feature is enabled except on BLE products, which lose color
        /// temperature and mode switching. The product is stored for UpdateAOCRange, but the
        /// current ranges are not recomputed here; they follow on the next mode assignment or
        /// parameter load.
        /// </summary>
        public void Update(Product product)
        {        
            this.NewProduct = product;
            // BLE status matters only when the device has no special entry; a special entry's
            // flags take precedence.
            var isBLE = BLEProductList.IsBLEProduct(product.IdentModel.DeviceType, product.IdentModel.DeviceSubType);
            var isSpecialProduct = SpecialProductList.GetSpecialProducts().Exists(x => x.DriverType == product.IdentModel.DeviceType && x.DriverSubtype == product.IdentModel.DeviceSubType);
            if (isSpecialProduct)
            {
                var item = SpecialProductList.GetSpecialProducts().First(x => x.DriverType == product.IdentModel.DeviceType && x.DriverSubtype == product.IdentModel.DeviceSubType);
                CanChangeDT8Mode = item.SupportDT8ModeChange;
                CanSetColorTemperature = item.SupportColorTemperature;
                AOCOnlyOneChannel = item.DT8ProductOnlyOneChannelAOC;
                // With one current channel the first channel label becomes "AOC"; other products
                // get the default label back, since an earlier product may have changed it.
                if (AOCOnlyOneChannel)
                {
                    Channel01TypeName = "AOC";
                }
                else
                {
                    Channel01TypeName = CHANNEL_01_FULLNAME;
                }
            }
            else
            {
                // Default
                CanChangeDT8Mode = true;
                CanSetColorTemperature = true;
                AOCOnlyOneChannel = false;
                Channel01TypeName = CHANNEL_01_FULLNAME;
                
                // BLE products keep the default label and two-channel setting but cannot set color
                // temperature or change mode.
                if (isBLE)
                {
                    CanSetColorTemperature = false;
                    CanChangeDT8Mode = false;
                }
            }
        }

        /// <summary>
        /// Update the current range.
        /// For working well on architecture which can get by multiple sources.
        /// </summary>
        private void UpdateAOCRange()
        {
            // Hidden current controls skip the whole lookup, which is also the only path that
            // tolerates NewProduct still being null.
            if (HideAOC)
            {
                return;
            }

            var ident = NewProduct.IdentModel;
            // A zero type or subtype leaves the current sliders and Dt6TotalAOC as they were.
            if (ident.DeviceType == 0 || ident.DeviceSubType == 0)
            {
                return;
            }

            var pid = ident.DeviceSubType;
            var driverType = ident.DeviceType;
            // All limits start at 0, so a driver type other than 1 or 2 ends with sliders spanning
            // 0 to 0 and a total of 0.
            var minAOC = 0;       
            var maxAOC = 0;   
            var totalAOC = 0;
            var minCurrent = 0;
            var maxCurrent = 0;

            /// DALI Product 
            if (driverType == 2)
            {
                // ProgramInitializer is resolved from the application service provider and its
                // features are looked up by driver type and subtype; min_current and max_current
                // serve DT8 mode, while the extensions hold the separate DT6 range and total.
                var dataModel = App.ServiceProvider.GetService<ProgramInitializer>().ProductFeatures.Find<DALIExtensionsDMO>(driverType, pid).Value; 
                minCurrent = dataModel.min_current;    
                maxCurrent = dataModel.max_current;                                                       
                minAOC = dataModel.extensions.dt6_min_current;
                maxAOC = dataModel.extensions.dt6_max_current;
                totalAOC = dataModel.extensions.dt6_total_current;

                /// Some of products are on product list.
                var currentLimit = MultiDT6CurrentsProductList.GetList().Where(x => x.DriverType == ident.DeviceType
                  && x.DriverSubtype == ident.DeviceSubType
                  && ((ident.FirmwareVersionMajor > x.StartFwMajorVersion
                      || (ident.FirmwareVersionMajor == x.StartFwMajorVersion && ident.FirmwareVersionMinor >= x.StartFwMinorVersion))
                      && (ident.FirmwareVersionMajor < x.EndFwMajorVersion
                      || (ident.FirmwareVersionMajor == x.EndFwMajorVersion && ident.FirmwareVersionMinor <= x.EndFwMinorVersion))
                     )
                   ).LastOrDefault();

                // The query above keeps entries whose firmware window, compared as major then
                // minor, contains the device firmware with both ends inclusive, and the last such
                // entry wins. For a window 1.2 to 2.0, firmware 1.5 matches (major equals the
                // start and minor 5 is at least 2, major 1 is below the end), while 2.1 does not
                // (major equals the end but minor 1 exceeds 0). A match overrides only the DT6
                // values.
                if (currentLimit != null)
                {
                    minAOC = currentLimit.DT6MinCurrent;
                    maxAOC = currentLimit.DT6MaxCurrent;
                    totalAOC = currentLimit.DT6TotalCurrent;
                }
            }
            else if (driverType == 1)
            {
                // Driver type 1 reads the same kinds of limits from the tw_ fields of
                // NFCAExtensionsDMO, with no per-firmware override.
                var dataModel = App.ServiceProvider.GetService<ProgramInitializer>().ProductFeatures.Find<NFCAExtensionsDMO>(driverType, pid).Value;
                minCurrent = dataModel.min_current;
                maxCurrent = dataModel.max_current;
                minAOC = dataModel.extensions.tw_min_current;
                maxAOC = dataModel.extensions.tw_max_current;
                totalAOC = dataModel.extensions.tw_total_current;
            }

            // DT8 mode puts both sliders on the product's min/max current and DT6 mode on the DT6
            // range, while the total is stored either way for Validate. With min_current 100,
            // max_current 700 and a DT6 range of 50 to 500, DT8 mode gives 100 to 700 and DT6 mode
            // 50 to 500.
            WarmAOCVM.Min = isDT8Mode ? minCurrent : minAOC;
            WarmAOCVM.Max = isDT8Mode ? maxCurrent : maxAOC;
            ColdAOCVM.Min = isDT8Mode ? minCurrent : minAOC;
            ColdAOCVM.Max = isDT8Mode ? maxCurrent : maxAOC;
            Dt6TotalAOC = totalAOC;

            // Both sliders share one range, so the cold slider's limits stand for the warm one
            // too.
            UpdateCurrentRange?.Invoke(ColdAOCVM.Min, ColdAOCVM.Max);
        }

        /// <summary>
        /// The mode is applied first so that isDT8Mode, and with it the current slider range, is
        /// settled before any current value is assigned; UpdateAOCRange is then called again, which
        /// is the only range update when the item has no mode entry. Each prop is matched by name:
        /// plain color temperature names carry Kelvin and go through the mirek round trip, names
        /// ending in _mirek carry mirek and are converted once. Unknown names are ignored.
        /// </summary>
        public void Update(ParamItemType item, bool? isChannel2 = false)
        {
            var opModeProp = item.props.FirstOrDefault(x => x.name == "dt8_operation_mode");
            if (opModeProp != null)
            {
                DT8OperationMode = (int)opModeProp.value;
            }

            UpdateAOCRange();
            item.props.ForEach(x =>
            {
                if (x.name == "dt8_operation_mode")
                {
                    // Assigning the mode again reruns the setter's range update, callback and
                    // validation even though the value is unchanged.
                    DT8OperationMode = (int)x.value;
                }
                else if (x.name == "aoc_warm_white")
                {
                    // Currents are assigned in milliamps as stored, with no conversion.
                    WarmAOCVM.Value = (int)x.value;
                }
                else if (x.name == "aoc_cold_white")
                {
                    ColdAOCVM.Value = (int)x.value;
                }
                else if (x.name == "physical_warmest")
                {
                    // Kelvin goes to mirek and back the same way ValueConvertor does, so a stored
                    // value lands on what a slider would show for it.
                    PhysicalWarmestVM.Value = ColorUtil.MirekToColorTemperature(ColorUtil.ColorTemperatureToMirek((int)x.value));
                }
                else if (x.name == "physical_warmest_mirek")
                {
                    // The _mirek form is converted from mirek to Kelvin once, with no round trip.
                    PhysicalWarmestVM.Value = ColorUtil.MirekToColorTemperature((int)x.value);
                }
                else if (x.name == "physical_coolest")
                {
                    PhysicalCoolestVM.Value = ColorUtil.MirekToColorTemperature(ColorUtil.ColorTemperatureToMirek((int)x.value));
                }
                else if (x.name == "physical_coolest_mirek")
                {
                    PhysicalCoolestVM.Value = ColorUtil.MirekToColorTemperature((int)x.value);
                }
                else if (x.name == "tc_warmest")
                {
                    TCWarmestVM.Value = ColorUtil.MirekToColorTemperature(ColorUtil.ColorTemperatureToMirek((int)x.value));
                }
                else if (x.name == "tc_warmest_mirek")
                {
                    TCWarmestVM.Value = ColorUtil.MirekToColorTemperature((int)x.value);
                }
                else if (x.name == "tc_coolest")
                {
                    TCCoolestVM.Value = ColorUtil.MirekToColorTemperature(ColorUtil.ColorTemperatureToMirek((int)x.value));
                }
                else if (x.name == "tc_coolest_mirek")
                {
                    TCCoolestVM.Value = ColorUtil.MirekToColorTemperature((int)x.value);
                }
            });

            // The owner is notified of the final mode once more after all values are in place, so
            // it sees the loaded sliders.
            UpdateDT8Operation?.Invoke((DT8OperationEnum)DT8OperationMode);

        }
    }
}
