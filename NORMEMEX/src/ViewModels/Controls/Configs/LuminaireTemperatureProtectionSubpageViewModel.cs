/*
 * Exposes luminaire temperature protection settings as bindable properties and converts them to
 * and from a single parameter item. GetParams packs each value twice: as a named integer for the
 * data record and as a readable label with its unit. Update sets the properties back from an
 * item's props by name, so every value passes through its property setter. Each nullable setter
 * turns a cleared input (null) into a fallback value. The derating setter also keeps thermal
 * shutdown from falling below derating.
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
    public class LuminaireTemperatureProtectionSubpageViewModel : ViewModelBase, ISubpageViewModel, IValidation
    {
        private bool _IsSupport = true;
        public bool IsSupport
        {
            get { return _IsSupport; }
            set { this.RaiseAndSetIfChanged(ref _IsSupport, value); }
        }
        [Reactive]
        public bool IsEnabled { get; set; } = false;

        private int? _ThermalDerating = 85;
        public int? ThermalDerating
        {
            get { return _ThermalDerating; }
            set
            {
                // A null input falls back to 50. If the field already holds 50, it is first set to
                // 51. RaiseAndSetIfChanged only notifies on a real change, so this step makes
                // bindings reread 50 instead of keeping the cleared input.
                if (value == null)
                {
                    if (_ThermalDerating == 50) this.RaiseAndSetIfChanged(ref _ThermalDerating, 51);
                    this.RaiseAndSetIfChanged(ref _ThermalDerating, 50);
                }
                else this.RaiseAndSetIfChanged(ref _ThermalDerating, value);
                // Nullable comparison is false if either side is null. Example: with shutdown at
                // 100, setting derating to 110 makes shutdown 110, while setting derating to 90
                // leaves shutdown at 100.
                if (ThermalShutdown < _ThermalDerating) ThermalShutdown = _ThermalDerating;
            }
        }

        private int? _ThermalShutdown = 100;
        public int? ThermalShutdown
        {
            get { return _ThermalShutdown; }
            set
            {
                if (value == null)
                {
                    // A null shutdown falls back to the current derating. If it already equals
                    // derating, it briefly becomes 130 so a change is still raised. Example:
                    // derating 85, shutdown 85, input null gives 130, then 85.
                    if (_ThermalShutdown == _ThermalDerating) this.RaiseAndSetIfChanged(ref _ThermalShutdown, 130);
                    this.RaiseAndSetIfChanged(ref _ThermalShutdown, _ThermalDerating);
                }
                else this.RaiseAndSetIfChanged(ref _ThermalShutdown, value);
            }
        }

        private int? _ThermalShutdownExecutionBrightness = 0;
        public int? ThermalShutdownExecutionBrightness
        {
            get { return _ThermalShutdownExecutionBrightness; }
            set
            {
                // Same cleared-input pattern, with fallback 0 and 1 as the temporary value.
                if (value == null)
                {
                    if (_ThermalShutdownExecutionBrightness == 0) this.RaiseAndSetIfChanged(ref _ThermalShutdownExecutionBrightness, 1);
                    this.RaiseAndSetIfChanged(ref _ThermalShutdownExecutionBrightness, 0);
                }
                else this.RaiseAndSetIfChanged(ref _ThermalShutdownExecutionBrightness, value);

            }
        }

        private int? _TemperatureCoefficient = 4200;
        public int? TemperatureCoefficient
        {
            get { return _TemperatureCoefficient; }
            set
            {
                if (value == null)
                {
                    if (_TemperatureCoefficient == 0) this.RaiseAndSetIfChanged(ref _TemperatureCoefficient, 1);
                    this.RaiseAndSetIfChanged(ref _TemperatureCoefficient, 0);
                }
                else this.RaiseAndSetIfChanged(ref _TemperatureCoefficient, value);

            }
        }

        private long? _NTCResistance = 100000;
        public long? NTCResistance
        {
            get { return _NTCResistance; }
            set
            {
                // Fallback is 1000, with 1001 as the temporary step that forces a notification.
                if (value == null)
                {
                    if (_NTCResistance == 1000) this.RaiseAndSetIfChanged(ref _NTCResistance, 1001);
                    this.RaiseAndSetIfChanged(ref _NTCResistance, 1000);
                }
                else this.RaiseAndSetIfChanged(ref _NTCResistance, value);

            }
        }

        public List<ParamItemType> GetParams()
        {
            // paramJsonList carries integer values under wire names, and propItemList carries
            // display text with units under readable names, in the same order. Convert.ToInt64 on
            // a null nullable yields 0, though the setters never store null.
            var paramJsonList = new List<PropJsonType>();
            var propItemList = new List<PropReportItemType>();

            // enabled
            paramJsonList.Add(new PropJsonType { propName = "enabled", value = IsEnabled ? 1 : 0 });
            propItemList.Add(new PropReportItemType { name = "Enabled", value = IsEnabled.ToString() });

            // thermal_derating
            paramJsonList.Add(new PropJsonType { propName = "thermal_derating", value = Convert.ToInt64(ThermalDerating) });
            propItemList.Add(new PropReportItemType { name = "Thermal Derating", value = $"{ThermalDerating}℃" });

            // thermal_shutdown
            paramJsonList.Add(new PropJsonType { propName = "thermal_shutdown", value = Convert.ToInt64(ThermalShutdown) });
            propItemList.Add(new PropReportItemType { name = "Thermal Shutdown", value = $"{ThermalShutdown}℃" });

            // thermal_shutdown_execution_brightness
            paramJsonList.Add(new PropJsonType { propName = "thermal_shutdown_execution_brightness", value = Convert.ToInt64(ThermalShutdownExecutionBrightness) });
            propItemList.Add(new PropReportItemType { name = "Thermal Shutdown Execution Brightness", value = $"{ThermalShutdownExecutionBrightness}%" });

            // ntc_temperature_coefficient
            paramJsonList.Add(new PropJsonType { propName = "ntc_temperature_coefficient", value = Convert.ToInt64(TemperatureCoefficient) });
            propItemList.Add(new PropReportItemType { name = "Temperature Coefficient", value = $"{TemperatureCoefficient}" });

            // ntc_resistance
            paramJsonList.Add(new PropJsonType { propName = "ntc_resistance", value = Convert.ToInt64(NTCResistance) });
            propItemList.Add(new PropReportItemType { name = "NTCResistance", value = $"{NTCResistance}Ω" });

            // Both lists are combined into one item under the temperature protection data name and
            // the default section, so the returned list has exactly one element.
            return [Parameters.WritePropsToParamItem(NFCDataNames.NFC_DATA_ADDR_FUNC_LUMINAIRE_TEMPERATURE_PROTECTION_NAME, "Luminaire Temperature Protection", SectionNames.SECTION_DEFAULT, paramJsonList, propItemList)];
        }

        public void Update(ParamItemType item, bool? isChannel2 = false)
        {
            // Props with other names are ignored, and a repeated name is applied again, so the
            // last one wins. Because values go through the setters, a derating that arrives after
            // shutdown can still raise shutdown.
            item.props.ForEach(prop =>
            {
                // Only a value of exactly 1 enables; any other number disables.
                if (prop.name == "enabled") IsEnabled = prop.value == 1;

                // Convert.ToInt32 throws OverflowException for values outside the int range, which
                // stops the remaining props from being applied.
                if (prop.name == "thermal_derating") ThermalDerating = Convert.ToInt32(prop.value);

                if (prop.name == "thermal_shutdown") ThermalShutdown = Convert.ToInt32(prop.value);

                if (prop.name == "thermal_shutdown_execution_brightness") ThermalShutdownExecutionBrightness = Convert.ToInt32(prop.value);

                if (prop.name == "ntc_temperature_coefficient") TemperatureCoefficient = Convert.ToInt32(prop.value);

                if (prop.name == "ntc_resistance") NTCResistance = Convert.ToInt64(prop.value);
            });
        }

        /// <summary>
        /// Reports every state as valid; no property is range-checked here.
        /// </summary>
        public ValidationMessage Validate()
        {
            return new ValidationMessage()
            {
                IsValid = true,
            };
        }
    }
}
