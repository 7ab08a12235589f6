/*
 * Holds the AOC current settings for the cold and warm white channels of a DALI device as two
 * sliders, and keeps the slider bounds in step with the DT8 operation mode. Update loads the mode
 * and both channel currents from a read parameter item. The DT8OperationMode setter then sets new
 * bounds on the sliders, and Validate checks the summed current in non-zero modes. GetParams turns
 * the current state back into one parameter item for writing. MinCurrent, MaxCurrent and the Dt6
 * bounds are plain properties and must be set before the mode changes, because the setter reads
 * them only at that moment.
 */
using Avalonia.Threading;
using NORMEMEX.Common.Config;
using NORMEMEX.Common.Constants;
using NORMEMEX.Common.Mapping;
using NORMEMEX.ViewModels.Controls.Models;
using NORMEMEX.ViewModels.Interfaces;
using NORMEMEX.ViewModels.Common;
using DynamicData.Kernel;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;


namespace NORMEMEX.ViewModels.IDALI
{
    public class DALIAOCSubpageViewModel : ViewModelBase, ISubpageViewModel , IValidation
    {
        public DALIBasicInfoSubpageViewModel DALIBasicInfoSubpageViewModel;

        private int _DT8OperationMode = 0;
        public long GearUnit { get; set; }
        public string ProductName { get; set; }
        public int MinCurrent { get; set; }
        public int MaxCurrent { get; set; }
        public int Dt6MinCurrent { get; set; }
        public int Dt6MaxCurrent { get; set; }

        public int DT8OperationMode
        {
            get => _DT8OperationMode;
            set
            {
                this.RaiseAndSetIfChanged(ref _DT8OperationMode, value);
                Validate();

                // Mode 0 gives both sliders the MinCurrent/MaxCurrent range, and any other mode
                // gives them the Dt6MinCurrent/Dt6MaxCurrent range.
                var isWarmAndCold = value == 0;

                WarmAOCVM.Min = isWarmAndCold ? MinCurrent : Dt6MinCurrent;
                WarmAOCVM.Max = isWarmAndCold ? MaxCurrent : Dt6MaxCurrent;
                ColdAOCVM.Min = isWarmAndCold ? MinCurrent : Dt6MinCurrent;
                ColdAOCVM.Max = isWarmAndCold ? MaxCurrent : Dt6MaxCurrent;

                // Pulls each slider value into its new range. For example, in a non-zero mode with
                // Dt6MinCurrent 100, a value of 50 becomes 100. A null value fails both
                // comparisons and stays null.
                if (WarmAOCVM.Value < WarmAOCVM.Min)
                {
                    WarmAOCVM.Value = WarmAOCVM.Min;
                }
                if (WarmAOCVM.Value > WarmAOCVM.Max)
                {
                    WarmAOCVM.Value = WarmAOCVM.Max;
                }
                if (ColdAOCVM.Value < ColdAOCVM.Min)
                {
                    ColdAOCVM.Value = ColdAOCVM.Min;
                }
                if (ColdAOCVM.Value > ColdAOCVM.Max)
                {
                    ColdAOCVM.Value = ColdAOCVM.Max;
                }
            }
        }

        [Reactive]
        public bool IsSupport { get; set; }

        [Reactive]
        public bool AocHasError { get; set; }

        [Reactive]
        public int Dt6TotalAOC { get; set; }

        [Reactive]
        public SliderViewModel ColdAOCVM { get; set; }
        [Reactive]
        public SliderViewModel WarmAOCVM { get; set; }

        [Reactive]
        public bool ShowChannel01 { get; set; }
        
        [Reactive]
        public bool ShowChannel02 { get; set; }

        [Reactive]
        public bool HideOperationMode { get; set; }

        public DALIAOCSubpageViewModel()
        {
            IsSupport = true;
            ShowChannel01 = true;
            ShowChannel02 = true;
            HideOperationMode = false;


            ColdAOCVM = new SliderViewModel(50, 50, 1050);
            ColdAOCVM.Name = "Cold White";
            ColdAOCVM.Unit = "mA";

            WarmAOCVM = new SliderViewModel(50, 50, 1050);
            WarmAOCVM.Name = "Warm White";
            WarmAOCVM.Unit = "mA";
            // Whenever either slider invokes its check delegate, Validate runs again so
            // AocHasError stays current with the slider values.
            ColdAOCVM.CheckDelegate += delegate(SliderViewModel item)
            {
                Validate();
            };
            WarmAOCVM.CheckDelegate += delegate(SliderViewModel item)
            {
                Validate();
            };

        }
        public ValidationMessage Validate()
        {
            var ret = new ValidationMessage();
            ret.Messages = new List<string>();


            // The sum limit applies only in non-zero modes. For example, Warm 500 plus Cold 600 is
            // 1100, which exceeds a Dt6TotalAOC of 1000 and flags an error. If either value is
            // null the sum is null, the comparison is false and no error is raised.
            if (DT8OperationMode != 0)
            {
                var isError = (WarmAOCVM.Value + ColdAOCVM.Value) > Dt6TotalAOC;
                
                if (isError)
                {
                    ret.Messages.Add($"[DALI AOC] AOC Error: Warm AOC plus Cold AOC is bigger than DT6 Total AOC({Dt6TotalAOC})");  
                }
                AocHasError = isError;

                ret.IsValid = !AocHasError;

                return ret;
            }



            // Mode 0 has no combined limit, so any earlier error flag is cleared here.
            AocHasError = false;
            ret.IsValid = true;
            
            return ret;
        }

        public List<ParamItemType> GetParams()
        {
            List<PropJsonType> json_props = new List<PropJsonType>();
            List<PropReportItemType> json_report_props = new List<PropReportItemType>();
            json_props.Add(new PropJsonType
            {
                propName = "dt8_operation_mode",
                value = DT8OperationMode
            });
            // A mode value with no matching DT8OperationEnum member prints as its number.
            json_report_props.Add(new PropReportItemType
            {
                name = "DT8 Operation Mode",
                value = ((DT8OperationEnum)DT8OperationMode).ToString(),
            });

            // A null slider value is written as that slider's current Min, and the report text
            // uses the same fallback so the device value and the report agree.
            json_props.Add(new PropJsonType
            {
                propName = "aoc_cold_white",
                value = ColdAOCVM.Value ?? ColdAOCVM.Min
            });
            json_report_props.Add(new PropReportItemType
            {
                name = "Cold White AOC",
                value = $"{ColdAOCVM.Value ?? ColdAOCVM.Min}mA",
            });

            json_props.Add(new PropJsonType
            {
                propName = "aoc_warm_white",
                value = WarmAOCVM.Value ?? WarmAOCVM.Min
            });
            json_report_props.Add(new PropReportItemType
            {
                name = "Warm White AOC",
                value = $"{WarmAOCVM.Value ?? WarmAOCVM.Min}mA",
            });

            // All three settings go out together as one item under the WW/CW function address in
            // the default section.
            return new List<ParamItemType>
            {
                Parameters.WritePropsToParamItem(NFCDataNames.NFC_DATA_ADDR_FUNC_WW_CW_NAME, "DALI AOC", SectionNames.SECTION_DEFAULT, json_props, json_report_props)
            };
        }

        public void Update(ParamItemType item, bool? isChannel2 = false)
        {
            // The mode is applied in its own first pass, wherever it sits in the list, so the
            // setter has already set the slider bounds before the channel currents are written
            // below. Those currents are assigned as read and are not clamped here.
            item.props.ForEach(x =>
            {
                if (x.name == "gear_operation_mode")
                {
                    DT8OperationMode = (int)x.value;
                }
            });
            item.props.ForEach(x =>
            {
                if (x.name == "aoc_current") // channel 1
                {
                    // aoc_current goes to the cold slider and channel_02_aoc goes to the warm
                    // slider.
                    ColdAOCVM.Value = (int)x.value;
                }
                else if (x.name == "channel_02_aoc") // channel 2
                {
                    WarmAOCVM.Value = (int)x.value;
                }
            });

            // In mode 2 only one channel is shown: channel 1 when GearUnit is 0, and channel 2 for
            // any other GearUnit. Every other mode shows both channels.
            if ( DT8OperationMode == 2) //Mixed
            {
                if (GearUnit == 0)
                {
                    ShowChannel02 = false;
                    ShowChannel01 = true;
                }
                else
                {
                    ShowChannel01 = false;
                    ShowChannel02 = true;
                }
            }
            else
            {
                ShowChannel01 = true;
                ShowChannel02 = true;
            }
        }

        void UpdateAOCRange()
        {
        }
    }
}
