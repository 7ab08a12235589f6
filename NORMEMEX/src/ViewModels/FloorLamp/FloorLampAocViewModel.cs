/*
 * Holds a floor lamp's per-channel current settings and its two channel-pair colour temperature
 * triples, and moves them between the device map and the rest of the program. Reading fills the
 * nullable properties from name/value entries returned by the reader, Validate checks that none of
 * them is still null, and Writing turns them back into one parameter item. That item carries both
 * the values to store and readable report lines. The reactive properties are the only state,
 * shared between these three steps and any view bound to them.
 */
using ReactiveUI.Fody.Helpers;
using ReactiveUI;
using System.Collections.Generic;
using NORMEMEX.Interfaces;
using NORMEMEX.Common.Products;
using NORMEMEX.Common.Reader;
using DynamicData;
using System.Linq;
using System;
using NORMEMEX.Common.Constants;
using NORMEMEX.Common.Config;
using NORMEMEX.Common;
using NORMEMEX.Common.Mapping;
using NORMEMEX.ViewModels.Interfaces;

namespace NORMEMEX.ViewModels.FloorLamp
{
    /// <summary>
    /// Screen for each channel's output current, minimum dimming current and the colour temperature
    /// ranges of channel pairs 1-2 and 3-4. The values are read from and written to the map entry
    /// at MapAddress.
    /// </summary>
    public class FloorLampAocViewModel : ViewModelBase, IFunction
    {
        /// <summary>
        /// Both members are fixed and do not depend on any state: the function is always Aoc, and
        /// Bit is always 0.
        /// </summary>
        public FunctionNames FunctionName => FunctionNames.Aoc;
        /// <summary>
        /// Reading and Writing pass this key on unchanged, so it has to be assigned before either
        /// is called.
        /// </summary>
        public string MapAddress { get; set; }
        public byte? Bit => 0;

        /// <summary>
        /// [Reactive] makes ReactiveUI.Fody add change notification to the setter, so bound views
        /// see new values when Reading assigns them; this holds for every property marked this way
        /// below.
        /// </summary>
        [Reactive]
        public bool IsChecked { get; set; }

        [Reactive]
        public bool IsSupport { get; set; }

        [Reactive]
        public int MinCurrent { get; set; }

        [Reactive]
        public int MaxCurrent { get; set; }


        /// <summary>
        /// The fourteen settings are long? so that an empty input field can be held as null.
        /// Reading always assigns non-null values, and Validate rejects any that are still null.
        /// </summary>
        [Reactive]
        public long? AocCh1 { get; set; }

        [Reactive]
        public long? MinDimCurCh1 { get; set; }

        [Reactive]
        public long? AocCh2 { get; set; }

        [Reactive]
        public long? MinDimCurCh2 { get; set; }

        [Reactive]
        public long? AocCh3 { get; set; }

        [Reactive]
        public long? MinDimCurCh3 { get; set; }

        [Reactive]
        public long? AocCh4 { get; set; }

        [Reactive]
        public long? MinDimCurCh4 { get; set; }

        [Reactive]
        public long? PowerOnTc12 { get; set; }

        [Reactive]
        public long? TcWarmest12 { get; set; }

        [Reactive]
        public long? TcCoolest12 { get; set; }

        [Reactive]
        public long? PowerOnTc34 { get; set; }

        [Reactive]
        public long? TcWarmest34 { get; set; }

        [Reactive]
        public long? TcCoolest34 { get; set; }

        /// <summary>
        /// There is no after-completion check, and the result is the same whatever the property
        /// values are.
        /// </summary>
        public string CheckAfterCompleting()
        {
            return string.Empty;
        }

        /// <summary>
        /// Returns false and leaves every property unchanged when the reader returns null or no
        /// entries. Otherwise all fourteen properties are overwritten from the entries with the
        /// matching names.
        /// </summary>
        public bool Reading(ReadingParameters item)
        {
            nint tagPtr = item.Tag;
            var reader = item.Reader;
            var mapping = item.Mapping;
            // Asks for every named value stored under MapAddress for this tag and mapping
            // instance. The result is a list of entries, each with a name and a value.
            var data = reader.ReadDataByPropName(tagPtr, mapping.NFCMappingInstancePtr, MapAddress);
            if (data != null && data.Count > 0)
            {
                // The local name does not match the value it holds: this is channel 1's output
                // current, read from "aoc_ch1".
                long durationWait = data.FirstOrDefault(x => x.name == "aoc_ch1").value;
                this.AocCh1 = durationWait;

                // Each name is looked up on its own with FirstOrDefault, so the order of entries
                // does not matter. If a name appears twice, the first entry wins.
                long minDimCur_ch1 = data.FirstOrDefault(x => x.name == "minDimCur_ch1").value;
                this.MinDimCurCh1 = minDimCur_ch1;

                long aoc_ch2 = data.FirstOrDefault(x => x.name == "aoc_ch2").value;
                this.AocCh2 = aoc_ch2;

                long minDimCur_ch2 = data.FirstOrDefault(x => x.name == "minDimCur_ch2").value;
                this.MinDimCurCh2 = minDimCur_ch2;

                long aoc_ch3 = data.FirstOrDefault(x => x.name == "aoc_ch3").value;
                this.AocCh3 = aoc_ch3;

                long minDimCur_ch3 = data.FirstOrDefault(x => x.name == "minDimCur_ch3").value;
                this.MinDimCurCh3 = minDimCur_ch3;

                long aoc_ch4 = data.FirstOrDefault(x => x.name == "aoc_ch4").value;
                this.AocCh4 = aoc_ch4;

                long minDimCur_ch4 = data.FirstOrDefault(x => x.name == "minDimCur_ch4").value;
                this.MinDimCurCh4 = minDimCur_ch4;

                // The colour temperature values are stored as they are read, with no conversion.
                // Writing() reports them with a "K" suffix.
                long powerOnTc1_2 = data.FirstOrDefault(x => x.name == "powerOnTc1_2").value;
                // The temperatures for channel pair 1-2 are assigned here and those for pair 3-4
                // below, following the same three names with a different suffix.
                this.PowerOnTc12 = powerOnTc1_2;

                long tcWarmest1_2 = data.FirstOrDefault(x => x.name == "tcWarmest1_2").value;
                this.TcWarmest12 = tcWarmest1_2;

                long tcCoolest1_2 = data.FirstOrDefault(x => x.name == "tcCoolest1_2").value;
                this.TcCoolest12 = tcCoolest1_2;

                long powerOnTc3_4 = data.FirstOrDefault(x => x.name == "powerOnTc3_4").value;
                this.PowerOnTc34 = powerOnTc3_4;

                long tcWarmest3_4 = data.FirstOrDefault(x => x.name == "tcWarmest3_4").value;
                this.TcWarmest34 = tcWarmest3_4;

                long tcCoolest3_4 = data.FirstOrDefault(x => x.name == "tcCoolest3_4").value;
                this.TcCoolest34 = tcCoolest3_4;
                // True tells the caller that the properties now hold the device's values. No range
                // check is made on what was read.
                return true;
            }
            else
            {
                // With no data, the screen keeps whatever it showed before, including nulls that
                // Validate would then reject.
                return false;
            }
        }

        /// <summary>
        /// Stops at the first empty field, so Messages never holds more than one entry. The check
        /// order (output currents, then minimum dimming currents, then the 1-2 and 3-4
        /// temperatures) decides which field is reported first. No range or ordering check is made
        /// between values, for example warmest against coolest.
        /// </summary>
        public ValidationMessage Validate()
        {
            // Starts out valid with an empty list. Each check below either passes or marks the
            // result invalid and returns at once.
            var result = new ValidationMessage
            {
                IsValid = true,
                Messages = []
            };
            // Example: if AocCh1 is set but AocCh2 and MinDimCurCh1 are both null, the result is
            // invalid with only "AOC CH2 is required.", because the AocCh2 check comes first.
            if (AocCh1 == null)
            {
                result.IsValid = false;
                result.Messages.Add("AOC CH1 is required.");
                return result;
            }

            if (AocCh2 == null)
            {
                result.IsValid = false;
                result.Messages.Add("AOC CH2 is required.");
                return result;
            }

            if (AocCh3 == null)
            {
                result.IsValid = false;
                result.Messages.Add("AOC CH3 is required.");
                return result;
            }

            if (AocCh4 == null)
            {
                result.IsValid = false;
                result.Messages.Add("AOC CH4 is required.");
                return result;
            }

            // From here on, the messages use property names instead of the "AOC CHn" labels, so
            // the wording the user sees differs between groups.
            if (MinDimCurCh1 == null)
            {
                result.IsValid = false;
                result.Messages.Add("MinDimCurCh1 is required.");
                return result;
            }

            if (MinDimCurCh2 == null)
            {
                result.IsValid = false;
                result.Messages.Add("MinDimCurCh2 is required.");
                return result;
            }

            if (MinDimCurCh3 == null)
            {
                result.IsValid = false;
                result.Messages.Add("MinDimCurCh3 is required.");
                return result;
            }

            if (MinDimCurCh4 == null)
            {
                result.IsValid = false;
                result.Messages.Add("MinDimCurCh4 is required.");
                return result;
            }

            // The temperature checks follow the same pattern, with pair 1-2 fully checked before
            // pair 3-4.
            if (PowerOnTc12 == null)
            {
                result.IsValid = false;
                result.Messages.Add("PowerOnTc12 is required.");
                return result;
            }

            if (TcWarmest12 == null)
            {
                result.IsValid = false;
                result.Messages.Add("TcWarmest12 is required.");
                return result;
            }

            if (TcCoolest12 == null)
            {
                result.IsValid = false;
                result.Messages.Add("TcCoolest12 is required.");
                return result;
            }

            if (PowerOnTc34 == null)
            {
                result.IsValid = false;
                result.Messages.Add("PowerOnTc34 is required.");
                return result;
            }

            if (TcWarmest34 == null)
            {
                result.IsValid = false;
                result.Messages.Add("TcWarmest34 is required.");
                return result;
            }

            // This message can only appear when every other field is filled.
            if (TcCoolest34 == null)
            {
                result.IsValid = false;
                result.Messages.Add("TcCoolest34 is required.");
                return result;
            }

            // Reached only when all fourteen values are non-null. In that case the ?? fallbacks in
            // Writing() are never used.
            return result;
        }

        /// <summary>
        /// Builds one PropJsonType and one report line per property. Each pair is added together,
        /// so both lists stay in the same order. The ?? values only apply when Writing() runs
        /// without a passing Validate().
        /// </summary>
        public List<ParamItemType> Writing()
        {
            // propJsonTypes holds the values to be stored and reportItems the matching readable
            // lines. Both are handed to Parameters.WritePropsToParamItem at the end.
            List<PropJsonType> propJsonTypes = new List<PropJsonType>();
            List<PropReportItemType> reportItems = [];

            // Worked example: AocCh1 = 700 gives a stored value of 700 and a report value of
            // "700mA".
            propJsonTypes.Add(new PropJsonType
            {
                propName = "aoc_ch1",
                value = AocCh1 ?? 500
            });

            // Convert.ToInt32 throws OverflowException for a value outside the int range, so a
            // very large entry fails at this report step.
            reportItems.Add(new PropReportItemType
            {
                name = "AOC CH1",
                value = $"{Convert.ToInt32(AocCh1)}mA"
            });

            // The minimum dimming currents fall back to 0, while the output currents fall back to
            // 500. The two groups therefore have different defaults.
            propJsonTypes.Add(new PropJsonType
            {
                propName = "minDimCur_ch1",
                value = MinDimCurCh1 ?? 0
            });

            reportItems.Add(new PropReportItemType
            {
                name = "Min Dim Current CH1",
                value = $"{Convert.ToInt32(MinDimCurCh1)}mA"
            });

            // Channels 2 to 4 repeat the channel 1 pattern: output current first, then minimum
            // dimming current, each followed by its report line.
            propJsonTypes.Add(new PropJsonType
            {
                propName = "aoc_ch2",
                value = AocCh2 ?? 500
            });
            reportItems.Add(new PropReportItemType
            {
                name = "AOC CH2",
                value = $"{Convert.ToInt32(AocCh2)}mA"
            });

            propJsonTypes.Add(new PropJsonType
            {
                propName = "minDimCur_ch2",
                value = MinDimCurCh2 ?? 0
            });
            reportItems.Add(new PropReportItemType
            {
                name = "Min Dim Current CH2",
                value = $"{Convert.ToInt32(MinDimCurCh2)}mA"
            });

            propJsonTypes.Add(new PropJsonType
            {
                propName = "aoc_ch3",
                value = AocCh3 ?? 500
            });

            reportItems.Add(new PropReportItemType
            {
                name = "AOC CH3",
                value = $"{Convert.ToInt32(AocCh3)}mA"
            });

            propJsonTypes.Add(new PropJsonType
            {
                propName = "minDimCur_ch3",
                value = MinDimCurCh3 ?? 0
            });

            reportItems.Add(new PropReportItemType
            {
                name = "Min Dim Current CH3",
                value = $"{Convert.ToInt32(MinDimCurCh3)}mA"
            });

            propJsonTypes.Add(new PropJsonType
            {
                propName = "aoc_ch4",
                value = AocCh4 ?? 500
            });
            reportItems.Add(new PropReportItemType
            {
                name = "AOC CH4",
                value = $"{Convert.ToInt32(AocCh4)}mA"
            });

            propJsonTypes.Add(new PropJsonType
            {
                propName = "minDimCur_ch4",
                value = MinDimCurCh4 ?? 0
            });

            reportItems.Add(new PropReportItemType
            {
                name = "Min Dim Current CH4",
                value = $"{Convert.ToInt32(MinDimCurCh4)}mA"
            });


            // Temperatures follow the same pattern with a "K" suffix instead of "mA". For example,
            // PowerOnTc12 = 4000 is reported as "4000K".
            propJsonTypes.Add(new PropJsonType
            {
                propName = "powerOnTc1_2",
                value = PowerOnTc12 ?? 4000
            });

            reportItems.Add(new PropReportItemType
            {
                name = "Power On TC 1-2",
                value = $"{Convert.ToInt32(PowerOnTc12)}K"
            });

            // As with the currents, this fallback is used only when the property is null. A value
            // that was typed in or read is written as it stands.
            propJsonTypes.Add(new PropJsonType
            {
                propName = "tcWarmest1_2",
                value = TcWarmest12 ?? 2700
            });
            reportItems.Add(new PropReportItemType
            {
                name = "TC Warmest 1-2",
                value = $"{Convert.ToInt32(TcWarmest12)}K"
            });

            propJsonTypes.Add(new PropJsonType
            {
                propName = "tcCoolest1_2",
                value = TcCoolest12 ?? 6500
            });

            reportItems.Add(new PropReportItemType
            {
                name = "TC Coolest 1-2",
                value = $"{Convert.ToInt32(TcCoolest12)}K"
            });

            // Pair 3-4 uses the same three fallbacks as pair 1-2. If both pairs are empty, an
            // unvalidated write gives them identical temperature settings.
            propJsonTypes.Add(new PropJsonType
            {
                propName = "powerOnTc3_4",
                value = PowerOnTc34 ?? 4000
            });

            // This report label is spelled differently from the other temperature labels
            // ("PowerOnTc 3-4" rather than "Power On TC 3-4"). Anything that matches on report
            // names must use this exact text.
            reportItems.Add(new PropReportItemType
            {
                name = "PowerOnTc 3-4",
                value = $"{Convert.ToInt32(PowerOnTc34)}K"
            });

            propJsonTypes.Add(new PropJsonType
            {
                propName = "tcWarmest3_4",
                value = TcWarmest34 ?? 2700
            });

            reportItems.Add(new PropReportItemType
            {
                name = "TC Warmest 3-4",
                value = $"{Convert.ToInt32(TcWarmest34)}K"
            });

            // The last pair added, so this property's entry and report line come last in both
            // lists.
            propJsonTypes.Add(new PropJsonType
            {
                propName = "tcCoolest3_4",
                value = TcCoolest34 ?? 6500
            });
            reportItems.Add(new PropReportItemType
            {
                name = "TC Coolest 3-4",
                value = $"{Convert.ToInt32(TcCoolest34)}K"
            });
            // All fourteen properties go into a single parameter item under the "AOC" name in the
            // default section.
            ParamItemType[] paramItem =
            [
                Parameters.WritePropsToParamItem(MapAddress, "AOC", SectionNames.SECTION_DEFAULT, propJsonTypes, reportItems)
            ];
            // The spread copies the one-element array into a new List, so each call returns
            // exactly one parameter item.
            return [.. paramItem];
        }

    }
}
