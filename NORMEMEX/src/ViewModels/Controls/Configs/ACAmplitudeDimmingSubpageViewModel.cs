/*
 * Holds the editable AC amplitude dimming settings (an enable flag, a minimum and maximum AC
 * voltage, and a minimum and maximum brightness) and converts them to and from a parameter item.
 * The nullable setters replace a cleared entry with a fallback value, and raising a minimum above
 * its maximum pushes the maximum up with it. GetParams writes the five values under fixed prop
 * names, and Update reads props with the same names back through the setters, so loaded data gets
 * the same handling. Validate accepts any state.
 */
using NORMEMEX.Common.Config;
using NORMEMEX.Common.Constants;
using NORMEMEX.Common.Mapping;
using NORMEMEX.ViewModels.Controls.Models;
using NORMEMEX.ViewModels.Interfaces;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using System;
using System.Collections.Generic;

namespace NORMEMEX.ViewModels.Controls.Configs
{
    public class ACAmplitudeDimmingSubpageViewModel : ViewModelBase, ISubpageViewModel, IValidation
    {
        private bool _IsSupport = true;
        public bool IsSupport
        {
            get => _IsSupport;
            set => this.RaiseAndSetIfChanged(ref _IsSupport, value);
        }
        [Reactive] public bool IsEnabled { get; set; } = false;

        private int? _MinimumDimACVoltage = 170;
        public int? MinimumDimACVoltage
        {
            get => _MinimumDimACVoltage;
            set
            {
                // A cleared (null) entry falls back to 50. RaiseAndSetIfChanged only notifies when
                // the value differs, so if the field already holds 50 it first steps to 51 and
                // then back to 50. The two notifications make a bound view show 50 again in place
                // of the empty entry.
                if (value.HasValue == false)
                {
                    if (_MinimumDimACVoltage == 50)
                    {
                        this.RaiseAndSetIfChanged(ref _MinimumDimACVoltage, 51, nameof(MinimumDimACVoltage));
                    }

                    this.RaiseAndSetIfChanged(ref _MinimumDimACVoltage, 50, nameof(MinimumDimACVoltage));
                }
                else
                {
                    this.RaiseAndSetIfChanged(ref _MinimumDimACVoltage, value, nameof(MinimumDimACVoltage));
                }

                // Keeps the maximum at or above the minimum. With both at 170, setting the minimum
                // to 200 sets the maximum to 200 through its setter. Lowering the minimum never
                // moves the maximum. A comparison with null is false, but the branches above never
                // store null.
                if (MaximumDimACVoltage < _MinimumDimACVoltage)
                {
                    MaximumDimACVoltage = _MinimumDimACVoltage;
                }
            }
        }

        private int? _MaximumDimACVoltage = 170;
        public int? MaximumDimACVoltage
        {
            get => _MaximumDimACVoltage;
            set
            {
                // A cleared maximum falls back to the current minimum. When it already equals the
                // minimum it detours through 250 first, so a notification still fires. This setter
                // does not lift a smaller given value up to the minimum.
                if (value.HasValue == false)
                {
                    if (_MaximumDimACVoltage == MinimumDimACVoltage)
                    {
                        this.RaiseAndSetIfChanged(ref _MaximumDimACVoltage, 250, nameof(MaximumDimACVoltage));
                    }

                    this.RaiseAndSetIfChanged(ref _MaximumDimACVoltage, MinimumDimACVoltage, nameof(MaximumDimACVoltage));
                }
                else
                {
                    this.RaiseAndSetIfChanged(ref _MaximumDimACVoltage, value, nameof(MaximumDimACVoltage));
                }
            }
        }

        private int? _MinimumDimBrightness = 50;
        public int? MinimumDimBrightness
        {
            get => _MinimumDimBrightness;
            set
            {
                // Same fallback pattern as the voltage minimum: null becomes 30, stepping through
                // 31 first when the field already holds 30.
                if (value.HasValue == false)
                {
                    if (_MinimumDimBrightness == 30)
                    {
                        this.RaiseAndSetIfChanged(ref _MinimumDimBrightness, (30 + 1), nameof(MinimumDimBrightness));
                    }

                    this.RaiseAndSetIfChanged(ref _MinimumDimBrightness, 30, nameof(MinimumDimBrightness));
                }
                else
                {
                    this.RaiseAndSetIfChanged(ref _MinimumDimBrightness, value, nameof(MinimumDimBrightness));
                }

                // Same clamp as for voltages: the maximum brightness is raised to match a larger
                // minimum.
                if (MaximumDimBrightness < _MinimumDimBrightness)
                {
                    MaximumDimBrightness = _MinimumDimBrightness;
                }
            }
        }

        private int? _MaximumDimBrightness = 100;
        public int? MaximumDimBrightness
        {
            get => _MaximumDimBrightness;
            set
            {
                if (value.HasValue == false)
                {
                    // A cleared maximum falls back to the minimum brightness, detouring through
                    // 250 first when it already equals it.
                    if (_MaximumDimBrightness == MinimumDimBrightness)
                    {

                        this.RaiseAndSetIfChanged(ref _MaximumDimBrightness, (250), nameof(MaximumDimBrightness));
                    }

                    this.RaiseAndSetIfChanged(ref _MaximumDimBrightness, MinimumDimBrightness, nameof(MaximumDimBrightness));
                }
                else
                {
                    this.RaiseAndSetIfChanged(ref _MaximumDimBrightness, value, nameof(MaximumDimBrightness));
                    return;
                }
            }
        }

        /// <summary>
        /// Builds one AC amplitude dimming parameter item. Voltages and brightness go into both the
        /// prop list and the report, with brightness reported as a percentage.
        /// </summary>
        public List<ParamItemType> GetParams()
        {
            var proplist = new List<PropJsonType>();
            var reportlist = new List<PropReportItemType>();

            // Enabled goes into the props as 1 or 0 and into the report as True or False.
            proplist.Add(new PropJsonType { propName = "enabled", value = IsEnabled == false ? 0 : 1 });
            reportlist.Add(new PropReportItemType {name= "Enabled", value = IsEnabled.ToString() });

            // The setters never store null, so each conversion writes the held number.
            proplist.Add(new PropJsonType { propName = "minimum_dim_ac_voltage", value = Convert.ToInt32(MinimumDimACVoltage) });
            reportlist.Add(new PropReportItemType { name = "Minimum Dimming AC Voltage", value = $"{MinimumDimACVoltage}V" });
            proplist.Add(new PropJsonType { propName = "maximum_dim_ac_voltage", value = Convert.ToInt32(MaximumDimACVoltage) });
            reportlist.Add(new PropReportItemType { name = "Maximum Dimming AC Voltage", value = $"{MaximumDimACVoltage}V" });

            proplist.Add(new PropJsonType { propName = "minimum_dim_brightness", value = Convert.ToInt32(MinimumDimBrightness) });
            reportlist.Add(new PropReportItemType { name = "Minimum Dimming Brightness", value = $"{MinimumDimBrightness}%" });
            proplist.Add(new PropJsonType { propName = "maximum_dim_brightness", value = Convert.ToInt32(MaximumDimBrightness) });
            reportlist.Add(new PropReportItemType { name = "Maximum Dimming Brightness", value = $"{MaximumDimBrightness}%" });
        
            return new List<ParamItemType> {
            Parameters.WritePropsToParamItem(
                NFCDataNames.NFC_DATA_ADDR_FUNC_AC_AMPLITUDE_DIMMING_NAME,
                "AC Amplitude Dimming",
                SectionNames.SECTION_DEFAULT,
                proplist,
                reportlist
                )
            };
        }

        public void Update(ParamItemType item, bool? isChannel2 = false)
        {
            // Props are matched by exact name, and unknown names are skipped. Values go through
            // the setters in list order. A minimum above the current maximum therefore also lifts
            // the maximum, while a maximum below the current minimum is kept as given.
            item.props.ForEach(prop =>
            {
                if (prop.name == "enabled")
                {
                    // Only a value of exactly 1 enables; any other number disables.
                    IsEnabled = prop.value == 1 ? true : false;
                }
                if (prop.name == "minimum_dim_ac_voltage")
                {
                    MinimumDimACVoltage = Convert.ToInt32(prop.value);
                }
                if (prop.name == "maximum_dim_ac_voltage")
                {
                    MaximumDimACVoltage = Convert.ToInt32(prop.value);
                }
                if (prop.name == "minimum_dim_brightness")
                {
                    MinimumDimBrightness = Convert.ToInt32(prop.value);
                }
                if (prop.name == "maximum_dim_brightness")
                {
                    MaximumDimBrightness = Convert.ToInt32(prop.value);
                }
            });
        }

        public ValidationMessage Validate()
        {
            // No range check happens here, and the result is always valid.
            return new ValidationMessage { IsValid = true };
        }
    }
}
