/*
 * Holds a night energy saving schedule made of an on/off flag and five segments, each with a
 * duration and a brightness, and moves it between the UI and a parameter item. The constructor
 * creates the five segment objects with default values. GetParams reads the current state into one
 * ParamItemType that carries numeric props and readable report lines. Update reads props from a
 * ParamItemType back onto those same segment objects by prop name, so it relies on the constructor
 * having created them. Validate always reports success.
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
    public class NightEnergySavingModeSubpageViewModel : ViewModelBase, ISubpageViewModel, IValidation
    {
        
        /// <summary>
        /// Starts as true and raises a change notification through RaiseAndSetIfChanged. Nothing in
        /// this class sets it to false.
        /// </summary>
        private bool _IsSupport = true;
        public bool IsSupport { get => _IsSupport; set => this.RaiseAndSetIfChanged(ref _IsSupport, value); }

        /// <summary>
        /// ReactiveUI.Fody weaves change notification into the setter, so a new value reaches bound
        /// views.
        /// </summary>
        [Reactive]
        public bool IsEnabled { get; set; }

        /// <summary>
        /// Replacing the whole segment raises this property's notification. Update only assigns
        /// Duration and Brightness on the existing object, so this notification does not fire then.
        /// </summary>
        [Reactive]
        public DurationAndBrightnessItem segment01 { get; set; }

        [Reactive]
        public DurationAndBrightnessItem segment02 { get; set; }

        [Reactive]
        public DurationAndBrightnessItem segment03 { get; set; }

        [Reactive]
        public DurationAndBrightnessItem segment04 { get; set; }

        [Reactive]
        public DurationAndBrightnessItem segment05 { get; set; }

        public NightEnergySavingModeSubpageViewModel() { 
            #region default
            // The default durations are 180, 60, 240, 60 and 60, which add up to 600. The default
            // brightness values are 80, 60, 40, 60 and 80. The ranges in the titles are display
            // text only, and Validate does not check them.
            segment01 = new DurationAndBrightnessItem()
            {
                Brightness = 80,
                Duration = 180,
                TitleOfDuration = "Duration Of 1st Segment[0,600]",
                TitleOfBrightness = "Brightness Of 1st Segment[0,100]",
            };
            segment02 = new DurationAndBrightnessItem()
            {
                Brightness = 60,
                Duration = 60,
                TitleOfDuration = "Duration Of 2nd Segment[0,600]",
                TitleOfBrightness = "Brightness Of 2nd Segment[0,100]",
            };
            segment03 = new DurationAndBrightnessItem()
            {
                Brightness = 40,
                Duration = 240,
                TitleOfDuration = "Duration Of 3rd Segment[0,600]",
                TitleOfBrightness = "Brightness Of 3rd Segment[0,100]",
            };
            segment04 = new DurationAndBrightnessItem()
            {
                Brightness = 60,
                Duration = 60,
                TitleOfDuration = "Duration Of 4th Segment[0,600]",
                TitleOfBrightness = "Brightness Of 4th Segment[0,100]",
            };
            segment05 = new DurationAndBrightnessItem()
            {
                Brightness = 80,
                Duration = 60,
                TitleOfDuration = "Duration Of 5th Segment[0,600]",
                TitleOfBrightness = "Brightness Of 5th Segment[0,100]",
            };
            #endregion
        }
        public List<ParamItemType> GetParams()
        {
            #region
            // Holds the numeric values, keyed by the snake_case names that Update matches when it
            // reads them back.
            var jsonProps = new List<PropJsonType>();
            // Runs in parallel to jsonProps. It holds display labels and formatted strings for a
            // readable report, with one entry for each json prop.
            var reportProps = new List<PropReportItemType>();
            // The flag is stored as 1 or 0. Update turns only 1 back into true.
            jsonProps.Add(new PropJsonType() { propName = "enabled", value = IsEnabled ? 1 : 0 });
            reportProps.Add(new PropReportItemType() { name = "Enabled", value = $"{IsEnabled}" });
            // The numbers are converted to long for storage. With the defaults, segment01 gives
            // the value 180 and the report text "180min(s)". Brightness entries get a "%" suffix
            // in the same way.
            jsonProps.Add(new PropJsonType() { propName = "duration_of_the_1st_segment", value = Convert.ToInt64(segment01.Duration) });
            reportProps.Add(new PropReportItemType() { name = "Duration Of The 1st Segment", value = $"{Convert.ToInt64(segment01.Duration)}min(s)" });
            jsonProps.Add(new PropJsonType() { propName = "brightness_of_the_1st_segment", value = Convert.ToInt64(segment01.Brightness) });
            reportProps.Add(new PropReportItemType() { name = "Brightness Of The 1st Segment", value = $"{Convert.ToInt64(segment01.Brightness)}%" });

            jsonProps.Add(new PropJsonType() { propName = "duration_of_the_2nd_segment", value = Convert.ToInt64(segment02.Duration) });
            reportProps.Add(new PropReportItemType() { name = "Duration Of The 2nd Segment", value = $"{Convert.ToInt64(segment02.Duration)}min(s)" });
            jsonProps.Add(new PropJsonType() { propName = "brightness_of_the_2nd_segment", value = Convert.ToInt64(segment02.Brightness) });
            reportProps.Add(new PropReportItemType() { name = "Brightness Of The 2nd Segment", value = $"{Convert.ToInt64(segment02.Brightness)}%" });

            jsonProps.Add(new PropJsonType() { propName = "duration_of_the_3rd_segment", value = Convert.ToInt64(segment03.Duration) });
            reportProps.Add(new PropReportItemType() { name = "Duration Of The 3rd Segment", value = $"{Convert.ToInt64(segment03.Duration)}min(s)" });
            jsonProps.Add(new PropJsonType() { propName = "brightness_of_the_3rd_segment", value = Convert.ToInt64(segment03.Brightness) });
            reportProps.Add(new PropReportItemType() { name = "Brightness Of The 3rd Segment", value = $"{Convert.ToInt64(segment03.Brightness)}%" });

            jsonProps.Add(new PropJsonType() { propName = "duration_of_the_4th_segment", value = Convert.ToInt64(segment04.Duration) });
            reportProps.Add(new PropReportItemType() { name = "Duration Of The 4th Segment", value = $"{Convert.ToInt64(segment04.Duration)}min(s)" });
            jsonProps.Add(new PropJsonType() { propName = "brightness_of_the_4th_segment", value = Convert.ToInt64(segment04.Brightness) });
            reportProps.Add(new PropReportItemType() { name = "Brightness Of The 4th Segment", value = $"{Convert.ToInt64(segment04.Brightness)}%" });

            jsonProps.Add(new PropJsonType() { propName = "duration_of_the_5th_segment", value = Convert.ToInt64(segment05.Duration) });
            reportProps.Add(new PropReportItemType() { name = "Duration Of The 5th Segment", value = $"{Convert.ToInt64(segment05.Duration)}min(s)" });
            jsonProps.Add(new PropJsonType() { propName = "brightness_of_the_5th_segment", value = Convert.ToInt64(segment05.Brightness) });
            reportProps.Add(new PropReportItemType() { name = "Brightness Of The 5th Segment", value = $"{Convert.ToInt64(segment05.Brightness)}%" });
            #endregion
            // The single entry is put together from the night energy saving data name, a display
            // title, the default section and both prop lists.
            return new List<ParamItemType>()
            {
                Parameters.WritePropsToParamItem(NFCDataNames.NFC_DATA_ADDR_FUNC_NIGHT_ENERGY_SAVING_MODE_NAME, "Night Energy Saving Mode", SectionNames.SECTION_DEFAULT,jsonProps,reportProps)
            };
        }
        /// <summary>
        /// Goes through the props in order and copies each recognised name onto its field. Unknown
        /// names are ignored. Names that are absent leave the current value in place, so a partial
        /// item keeps the defaults or earlier values. If a name appears twice, the later prop wins.
        /// </summary>
        public void Update(ParamItemType item,bool? isChannel2 = false)
        {
            item.props.ForEach(prop =>
            {
                // Only a value of exactly 1 turns the mode on. A value of 0, 2 or any other number
                // sets it to false.
                if (prop.name == "enabled") IsEnabled = prop.value == 1 ? true : false;
                if (prop.name == "duration_of_the_1st_segment") segment01.Duration = Convert.ToInt32(prop.value);
                if (prop.name == "brightness_of_the_1st_segment") segment01.Brightness = Convert.ToInt32(prop.value);
                if (prop.name == "duration_of_the_2nd_segment") segment02.Duration = Convert.ToInt32(prop.value);
                if (prop.name == "brightness_of_the_2nd_segment") segment02.Brightness = Convert.ToInt32(prop.value);
                if (prop.name == "duration_of_the_3rd_segment") segment03.Duration = Convert.ToInt32(prop.value);
                if (prop.name == "brightness_of_the_3rd_segment") segment03.Brightness = Convert.ToInt32(prop.value);
                if (prop.name == "duration_of_the_4th_segment") segment04.Duration = Convert.ToInt32(prop.value);
                if (prop.name == "brightness_of_the_4th_segment") segment04.Brightness = Convert.ToInt32(prop.value);
                if (prop.name == "duration_of_the_5th_segment") segment05.Duration = Convert.ToInt32(prop.value);
                if (prop.name == "brightness_of_the_5th_segment") segment05.Brightness = Convert.ToInt32(prop.value);
            });
        }
        /// <summary>
        /// Returns a valid result whatever the segment values are, so values outside the ranges
        /// shown in the titles are not rejected here.
        /// </summary>
        public ValidationMessage Validate()
        {
            return new ValidationMessage() { IsValid = true };
        }
    }
}
