using NORMEMEX.Common.Config;
using NORMEMEX.Common.Mapping;
using NORMEMEX.Common.Reader;
using NORMEMEX.Interfaces;
using NORMEMEX.ViewModels.Interfaces;
using ReactiveUI.Fody.Helpers;

namespace NORMEMEX.ViewModels.FloorLamp
{
    /// <summary>
    /// Represents the view model for configuring the PIR (Passive Infrared) sensor on a floor lamp
    /// </summary>
    /// <remarks>This class provides properties and methods for managing the state and configuration of a PIR
    /// sensor, including operational parameters such as fade times, brightness levels, and standby settings. It
    /// integrates validation, communication with a reader module, and serialization of configuration data for device
    /// management. Fade times are expressed in milliseconds, run-on times in seconds, and brightness levels are
    /// specified as percentages.
    /// Use this class to bind UI controls to sensor settings and to persist or retrieve device configuration as
    /// needed.</remarks>
    public partial class FloorLampPIRSensorViewModel : ViewModelBase, IFunction
    {
        public FunctionNames FunctionName => FunctionNames.PIRSensor;

        public byte? Bit => 0;

        public string CheckAfterCompleting()
        {
            return string.Empty;
        }
        public string MapAddress { get; set; }

        [Reactive]
        public bool IsChecked { get; set; }


        [Reactive]
        public bool IsSupport { get; set; }


        [Reactive]
        /// <summary>
        /// Gets or sets a value indicating whether the sensor is enabled.
        /// </summary>
        public bool Enabled { get; set; }


        [Reactive]
        /// <summary>
        /// Gets or sets the duration, in milliseconds, for which the fade-on effect is applied.
        /// </summary>
        public long? FadeOnTime { get; set; }

        [Reactive]
        /// <summary>
        /// Gets or sets the on-level in percentage of the maximum for the first scene or phase.
        /// </summary>
        public long? OnLevel1 { get; set; }


        [Reactive]
        /// <summary>
        /// Gets or sets the run-on time for the first sensor in seconds.
        /// </summary>
        public long? RunOnTime1 { get; set; }
        [Reactive]
        /// <summary>
        /// Gets or sets the duration, in milliseconds, for which the first light should fade down after the sensor is
        /// triggered.
        /// </summary>
        public long? FadeDownTime1 { get; set; }

        [Reactive]
        /// <summary>
        /// Gets or sets the on-level for the second phase, typically percentage of full brightness.
        /// </summary>
        public long? OnLevel2 { get; set; }

        [Reactive]
        /// <summary>
        /// Gets or sets the run-on time, in seconds, for the second operational phase.
        /// </summary>
        public long? RunOnTime2 { get; set; }

        [Reactive]
        /// <summary>
        /// Gets or sets the duration, in milliseconds, for which the second light should fade down after activation.
        /// </summary>
        public long? FadeDownTime2 { get; set; }

        [Reactive]
        /// <summary>
        /// Gets or sets the standby power level, typically used to indicate the default brightness when the lamp is in
        /// standby mode.
        /// </summary>
        public long? StandbyLevel { get; set; }

        /// <summary>
        /// Loads every setting from the tag block at MapAddress and returns false, leaving all
        /// properties untouched, when the read yields null or no entries.
        /// </summary>
        public bool Reading(ReadingParameters item)
        {
            var tag = item.Tag;
            ReaderModule reader = item.Reader;
            var mapping = item.Mapping;
            var features = item.ProductFeatures;


            var result = reader.ReadDataByPropName(tag, mapping.NFCMappingInstancePtr, this.MapAddress);
            if (result == null || result.Count <= 0)
                return false;

            // Each lookup reads .value from FirstOrDefault, so a name absent from the result
            // depends on the default of the result element type rather than being skipped.
            long enable = result.FirstOrDefault(x => x.name == "enable").value;
            // Only a raw value of exactly 1 counts as enabled; 0 and any other number read back as
            // disabled.
            this.Enabled = enable == 1;

            long fadeOnTime = result.FirstOrDefault(x => x.name == "fadeOnTime").value;
            // Every numeric setting is assigned from the tag, so after a successful read none of
            // the nullable fields is null until the user clears one.
            this.FadeOnTime = fadeOnTime;

            long onLevel1 = result.FirstOrDefault(x => x.name == "onLevel1").value;
            this.OnLevel1 = onLevel1;

            long runOnTime1 = result.FirstOrDefault(x => x.name == "runOnTime1").value;
            this.RunOnTime1 = runOnTime1;

            long fadeDownTime1 = result.FirstOrDefault(x => x.name == "fadeDownTime1").value;
            this.FadeDownTime1 = fadeDownTime1;

            long onLevel2 = result.FirstOrDefault(x => x.name == "onLevel2").value;
            this.OnLevel2 = onLevel2;

            long runOnTime2 = result.FirstOrDefault(x => x.name == "runOnTime2").value;
            this.RunOnTime2 = runOnTime2;

            long fadeDownTime2 = result.FirstOrDefault(x => x.name == "fadeDownTime2").value;
            this.FadeDownTime2 = fadeDownTime2;

            long standbyLevel = result.FirstOrDefault(x => x.name == "standbyLevel").value;
            this.StandbyLevel = standbyLevel;

            return true;
        }

        /// <summary>
        /// Checks fields in display order and stops at the first null one, so Messages never holds
        /// more than one entry. Value ranges are not checked here, only presence.
        /// </summary>
        public NORMEMEX.ViewModels.Interfaces.ValidationMessage Validate()
        {
            var result = new NORMEMEX.ViewModels.Interfaces.ValidationMessage();
            result.IsValid = true;
            result.Messages = new List<string>();

            // A null field here means an input was left empty after reading; Writing would
            // otherwise send 0 for it.
            if (FadeOnTime is null)
            {
                result.IsValid = false;
                result.Messages.Add("Fade On Time is required.");

                return result;
            }
            if (OnLevel1 is null)
            {
                result.IsValid = false;
                result.Messages.Add("On Level 1 is required.");

                return result;
            }
            if (RunOnTime1 is null)
            {
                result.IsValid = false;
                result.Messages.Add("Run On Time 1 is required.");

                return result;
            }
            if (FadeDownTime1 is null)
            {
                result.IsValid = false;
                result.Messages.Add("Fade Down Time 1 is required.");

                return result;
            }
            if (OnLevel2 is null)
            {
                result.IsValid = false;
                result.Messages.Add("On Level 2 is required.");

                return result;
            }
            if (RunOnTime2 is null)
            {
                result.IsValid = false;
                result.Messages.Add("Run On Time 2 is required.");

                return result;
            }
            if (FadeDownTime2 is null)
            {
                result.IsValid = false;
                result.Messages.Add("Fade Down Time 2 is required.");

                return result;
            }
            if (StandbyLevel is null)
            {
                result.IsValid = false;
                result.Messages.Add("Standby Level is required.");

                return result;
            }
            // Reached only when all eight nullable settings have a value; Enabled is a plain bool
            // and needs no check.
            return result;
        }

        /// <summary>
        /// Builds one parameter item for the block at MapAddress holding nine values, plus a
        /// matching nine-line human-readable report.
        /// </summary>
        public List<ParamItemType> Writing()
        {
            // The property names written here must match the names Reading looks up, or a value
            // written cannot be read back under the same name.
            var prop_values = new List<PropJsonType>();
            var report = new List<PropReportItemType>();

            // ENABLE
            prop_values.Add(new PropJsonType
            {
                propName = "enable",
                value = this.Enabled ? 1L : 0L
            });
            // FADE ON TIME
            prop_values.Add(new PropJsonType
            {
                propName = "fadeOnTime",
                value = FadeOnTime.GetValueOrDefault()
            });
            // ON LEVEL 1
            prop_values.Add(new PropJsonType
            {
                propName = "onLevel1",
                value = OnLevel1.GetValueOrDefault()
            });
            // RUN ON TIME 1
            prop_values.Add(new PropJsonType
            {
                propName = "runOnTime1",
                value = RunOnTime1.GetValueOrDefault()
            });
            // FADE DOWN TIME 1
            prop_values.Add(new PropJsonType
            {
                propName = "fadeDownTime1",
                value = FadeDownTime1.GetValueOrDefault()
            });
            // ON LEVEL 2
            prop_values.Add(new PropJsonType
            {
                propName = "onLevel2",
                value = OnLevel2.GetValueOrDefault()
            });
            // RUN ON TIME 2
            prop_values.Add(new PropJsonType
            {
                propName = "runOnTime2",
                value = RunOnTime2.GetValueOrDefault()
            });
            // FADE DOWN TIME 2
            prop_values.Add(new PropJsonType
            {
                propName = "fadeDownTime2",
                value = FadeDownTime2.GetValueOrDefault()
            });
            // STANDBY LEVEL
            prop_values.Add(new PropJsonType
            {
                propName = "standbyLevel",
                value = StandbyLevel.GetValueOrDefault()
            });


            // The report formats the nullable fields directly, so a null shows as an empty number,
            // e.g. " ms", while the value written for it is 0.
            report.Add(new PropReportItemType
            {
                name = "PIR Sensor",
                value = Enabled ? "Enabled" : "Disabled"
            });
            // Units in the report follow the field meanings: fade times in ms, run-on times in s,
            // levels in %. A FadeOnTime of 1500 reports as "1500 ms".
            report.Add(new PropReportItemType
            {
                name = "Fade On Time",
                value = $"{FadeOnTime} ms"
            });
            report.Add(new PropReportItemType
            {
                name = "On Level 1",
                value = $"{OnLevel1} %"
            });
            report.Add(new PropReportItemType
            {
                name = "Run On Time 1",
                value = $"{RunOnTime1} s"
            });
            report.Add(new PropReportItemType
            {
                name = "Fade Down Time 1",
                value = $"{FadeDownTime1} ms"
            });
            report.Add(new PropReportItemType
            {
                name = "On Level 2",
                value = $"{OnLevel2} %"
            });
            report.Add(new PropReportItemType
            {
                name = "Run On Time 2",
                value = $"{RunOnTime2} s"
            });
            report.Add(new PropReportItemType
            {
                name = "Fade Down Time 2",
                value = $"{FadeDownTime2} ms"
            });
            report.Add(new PropReportItemType
            {
                name = "Standby Level",
                value = $"{StandbyLevel} %"
            });

            // Returns a single-element list; the label "PIR" and the default section name go to
            // the builder together with the values and the report.
            return
            [
                Parameters.WritePropsToParamItem(
                    this.MapAddress,
                    "PIR",
                    NORMEMEX.Common.Constants.SectionNames.SECTION_DEFAULT,
                    prop_values,
                    report)
            ];
        }
    }
}
