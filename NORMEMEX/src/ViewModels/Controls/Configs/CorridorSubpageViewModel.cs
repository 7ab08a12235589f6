/*
 * Holds the corridor-function settings edited on one subpage and converts them to and from a
 * parameter item. GetParams flattens the two flags, the fade-on time, four slider levels and three
 * pairs of run-on and fade-down times into named props plus readable report rows, then wraps them
 * as one item for the corridor NFC data address. Update reads the same prop names back into the
 * properties. Levels live in SliderViewModel instances, while the six times are nullable ints
 * whose setters never store null. Validate accepts every state.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using NORMEMEX.Common;
using NORMEMEX.Common.Config;
using NORMEMEX.Common.Constants;
using NORMEMEX.Common.Mapping;
using NORMEMEX.ViewModels.Common;
using NORMEMEX.ViewModels.Controls.Models;
using NORMEMEX.ViewModels.Interfaces;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;

namespace NORMEMEX.ViewModels.Controls.Configs;

public class CorridorSubpageViewModel : ViewModelBase, ISubpageViewModel, IValidation
{
    [Reactive] public bool IsSupport { get; set; }
    [Reactive] public bool Enabled { get; set; }
    [Reactive] public bool DisplayLockOption { get; set; }
    [Reactive] public bool Locked { get; set; }
    [Reactive] public int FadeOnTime { get; set; }

    [Reactive] public SliderViewModel OnLevel01VM { get; set; }
    /// <summary>
    /// Backed by _OnLevel01RunOnTime, which never holds null: assigning null, such as from a
    /// cleared input box, resets it to 0. When the field is already 0 it is first set to 1 and then
    /// back to 0. RaiseAndSetIfChanged only notifies on a real change, so the two notifications
    /// make a bound view re-read 0 instead of keeping its empty text. Non-null values are stored as
    /// given, with no range check.
    /// </summary>
    public int? OnLevel01RunOnTime
    {
        get => _OnLevel01RunOnTime;
        set
        {
            if (value == null)
            {
                if (_OnLevel01RunOnTime == 0)
                    this.RaiseAndSetIfChanged(ref _OnLevel01RunOnTime, 1);
                this.RaiseAndSetIfChanged(ref _OnLevel01RunOnTime, 0);
            }
            else
                this.RaiseAndSetIfChanged(ref _OnLevel01RunOnTime, value);
        }
    }
    /// <summary>
    /// Same null-to-0 handling as OnLevel01RunOnTime, for the first fade-down time.
    /// </summary>
    public int? OnLevel01FadeDownTime
    {
        get => _OnLevel01FadeDownTime;
        set
        {
            if (value == null)
            {
                if (_OnLevel01FadeDownTime == 0)
                    this.RaiseAndSetIfChanged(ref _OnLevel01FadeDownTime, 1);
                this.RaiseAndSetIfChanged(ref _OnLevel01FadeDownTime, 0);
            }
            else
                this.RaiseAndSetIfChanged(ref _OnLevel01FadeDownTime, value);
        }
    }

    [Reactive] public SliderViewModel OnLevel02VM { get; set; }
    /// <summary>
    /// Same null-to-0 handling as OnLevel01RunOnTime, for the second run-on time.
    /// </summary>
    public int? OnLevel02RunOnTime
    {
        get => _OnLevel02RunOnTime;
        set
        {
            if (value == null)
            {
                if (_OnLevel02RunOnTime == 0)
                    this.RaiseAndSetIfChanged(ref _OnLevel02RunOnTime, 1);
                this.RaiseAndSetIfChanged(ref _OnLevel02RunOnTime, 0);
            }
            else
                this.RaiseAndSetIfChanged(ref _OnLevel02RunOnTime, value);
        }
    }
    /// <summary>
    /// Same null-to-0 handling as OnLevel01RunOnTime, for the second fade-down time.
    /// </summary>
    public int? OnLevel02FadeDownTime
    {
        get => _OnLevel02FadeDownTime;
        set
        {
            if (value == null)
            {
                if (_OnLevel02FadeDownTime == 0)
                    this.RaiseAndSetIfChanged(ref _OnLevel02FadeDownTime, 1);
                this.RaiseAndSetIfChanged(ref _OnLevel02FadeDownTime, 0);
            }
            else
                this.RaiseAndSetIfChanged(ref _OnLevel02FadeDownTime, value);
        }
    }

    [Reactive] public SliderViewModel OnLevel03VM { get; set; }
    /// <summary>
    /// Same null-to-0 handling as OnLevel01RunOnTime, for the third run-on time.
    /// </summary>
    public int? OnLevel03RunOnTime
    {
        get => _OnLevel03RunOnTime;
        set
        {
            if (value == null)
            {
                if (_OnLevel03RunOnTime == 0)
                    this.RaiseAndSetIfChanged(ref _OnLevel03RunOnTime, 1);
                this.RaiseAndSetIfChanged(ref _OnLevel03RunOnTime, 0);
            }
            else
                this.RaiseAndSetIfChanged(ref _OnLevel03RunOnTime, value);
        }
    }
    /// <summary>
    /// Same null-to-0 handling as OnLevel01RunOnTime, for the third fade-down time.
    /// </summary>
    public int? OnLevel03FadeDownTime
    {
        get => _OnLevel03FadeDownTime;
        set
        {
            if (value == null)
            {
                if (_OnLevel03FadeDownTime == 0)
                    this.RaiseAndSetIfChanged(ref _OnLevel03FadeDownTime, 1);
                this.RaiseAndSetIfChanged(ref _OnLevel03FadeDownTime, 0);
            }
            else
                this.RaiseAndSetIfChanged(ref _OnLevel03FadeDownTime, value);
        }
    }

    /// <summary>
    /// Level 04 has no run-on or fade-down time paired with it.
    /// </summary>
    [Reactive] public SliderViewModel OnLevel04VM { get; set; }

    /// <summary>
    /// Backing fields for the six time properties. The constructor writes them directly, so no
    /// change notification is raised during construction.
    /// </summary>
    int? _OnLevel01RunOnTime;
    int? _OnLevel01FadeDownTime;
    int? _OnLevel02RunOnTime;
    int? _OnLevel02FadeDownTime;
    int? _OnLevel03RunOnTime;
    int? _OnLevel03FadeDownTime;
    public CorridorSubpageViewModel()
    {
        // Enabled and Locked keep their default of false.
        IsSupport = true;
        DisplayLockOption = true;

        _OnLevel01RunOnTime = 0;
        _OnLevel01FadeDownTime = 0;
        _OnLevel02RunOnTime = 0;
        _OnLevel02FadeDownTime = 0;
        _OnLevel03RunOnTime = 0;
        _OnLevel03FadeDownTime = 0;
        // All four level sliders are created here with the same arguments and a percent unit, so
        // none is null when GetParams or Update reaches them.
        OnLevel01VM = new SliderViewModel(0, 0, 100) { Unit = "%" };
        OnLevel02VM = new SliderViewModel(0, 0, 100) { Unit = "%" };
        OnLevel03VM = new SliderViewModel(0, 0, 100) { Unit = "%" };
        OnLevel04VM = new SliderViewModel(0, 0, 100) { Unit = "%" };
    }

    /// <summary>
    /// Returns a one-item list. Each setting becomes a prop, with booleans as 1 or 0 and times and
    /// levels as ints, plus a report row with readable text and a unit suffix. The order is fixed:
    /// enabled, lock, fade-on, then each level followed by its run-on and fade-down times, with
    /// level 04 last. For example, Enabled true and FadeOnTime 3 give props enabled=1 and
    /// fade_on_time=3 with report values "True" and "3s".
    /// </summary>
    public List<ParamItemType> GetParams()
    {
        ParamItemType item = new ParamItemType();
        List<PropJsonType> props = new List<PropJsonType>();
        List<PropReportItemType> reports = new List<PropReportItemType>();

        props.Add(new PropJsonType() { propName = "enabled", value = Enabled ? 1 : 0 });
        reports.Add(new PropReportItemType() { name = "Enabled", value = Enabled.ToString() });

        props.Add(new PropJsonType() { propName = "lock_into_corridor_mode", value = Locked ? 1 : 0 });
        reports.Add(new PropReportItemType() { name = "Lock Into Corridor Mode", value = Locked.ToString() });
        
        props.Add(new PropJsonType() { propName = "fade_on_time", value = FadeOnTime });
        reports.Add(new PropReportItemType() { name = "Fade On Time", value = $"{FadeOnTime}s" });

        // A null slider value falls back to the slider's Min, so the prop always carries a number.
        props.Add(new PropJsonType() { propName = "on_level_01", value = OnLevel01VM.Value ?? OnLevel01VM.Min });
        reports.Add(new PropReportItemType() { name = "Level 01", value = $"{OnLevel01VM.Value}%" });
        
        // Convert.ToInt32 turns the nullable time into a plain int and would give 0 for null.
        // Because the setter keeps the field non-null, this is the stored number.
        props.Add(new PropJsonType() { propName = "run_on_time_01", value = Convert.ToInt32(OnLevel01RunOnTime) });
        reports.Add(new PropReportItemType() { name = "Run On Time 01", value = $"{OnLevel01RunOnTime}s" });
        
        props.Add(new PropJsonType() { propName = "fade_down_time_01", value = Convert.ToInt32(OnLevel01FadeDownTime) });
        reports.Add(new PropReportItemType() { name = "Fade Down Time 01", value = $"{OnLevel01FadeDownTime}s" });

        props.Add(new PropJsonType() { propName = "on_level_02", value = OnLevel02VM.Value ?? OnLevel01VM.Min });
        reports.Add(new PropReportItemType() { name = "Level 02", value = $"{OnLevel02VM.Value}%" });
        
        props.Add(new PropJsonType() { propName = "run_on_time_02", value = Convert.ToInt32(OnLevel02RunOnTime) });
        reports.Add(new PropReportItemType() { name = "Run On Time 02", value = $"{OnLevel02RunOnTime}s" });

        props.Add(new PropJsonType() { propName = "fade_down_time_02", value = Convert.ToInt32(OnLevel02FadeDownTime) });
        reports.Add(new PropReportItemType() { name = "Fade Down Time 02", value = $"{OnLevel02FadeDownTime}s" });
        
        props.Add(new PropJsonType() { propName = "on_level_03", value = OnLevel03VM.Value ?? OnLevel03VM.Min });
        reports.Add(new PropReportItemType() { name = "Level 03", value = $"{OnLevel03VM.Value}%" });
        
        props.Add(new PropJsonType() { propName = "run_on_time_03", value = Convert.ToInt32(OnLevel03RunOnTime) });
        reports.Add(new PropReportItemType() { name = "Run On Time 03", value = $"{OnLevel03RunOnTime}s" });
        
        props.Add(new PropJsonType() { propName = "fade_down_time_03", value = Convert.ToInt32(OnLevel03FadeDownTime) });
        reports.Add(new PropReportItemType() { name = "Fade Down Time 03", value = $"{OnLevel03FadeDownTime}s" });
        
        props.Add(new PropJsonType() { propName = "on_level_04", value = OnLevel04VM.Value ?? OnLevel04VM.Min });
        reports.Add(new PropReportItemType() { name = "Level 04", value = $"{OnLevel04VM.Value}%" });

        // Parameters.WritePropsToParamItem packs the props and reports under the corridor NFC
        // address name in the default section.
        item = Parameters.WritePropsToParamItem(NFCDataNames.NFC_DATA_ADDR_FUNC_CORRIDOR_NAME, "Corridor", SectionNames.SECTION_DEFAULT, props, reports);
        return new List<ParamItemType>() { item };
    }

    /// <summary>
    /// Applies props read back into this page by matching each prop name. Unknown names are
    /// ignored, and any property whose prop is absent keeps its current value. The booleans become
    /// true only for a value of exactly 1. Times go through the setters above and are stored as
    /// given. Levels are written to each slider's Value.
    /// </summary>
    public void Update(ParamItemType item, bool? isChannel2 = false)
    {
        item.props.ForEach(prop =>
        {
            if (prop.name == "enabled")
            {
                Enabled = prop.value == 1;
            }
            else if (prop.name == "lock_into_corridor_mode")
            {
                Locked = prop.value == 1;
            }
            else if (prop.name == "fade_on_time")
            {
                FadeOnTime = (int)prop.value;
            }
            else if (prop.name == "on_level_01")
            {
                OnLevel01VM.Value = (int)prop.value;
            }
            else if (prop.name == "run_on_time_01")
            {
                OnLevel01RunOnTime = (int)prop.value;
            }
            else if (prop.name == "fade_down_time_01")
            {
                OnLevel01FadeDownTime = (int)prop.value;
            }
            else if (prop.name == "on_level_02")
            {
                OnLevel02VM.Value = (int)prop.value;
            }
            else if (prop.name == "run_on_time_02")
            {
                OnLevel02RunOnTime = (int)prop.value;
            }
            else if (prop.name == "fade_down_time_02")
            {
                OnLevel02FadeDownTime = (int)prop.value;
            }
            else if (prop.name == "on_level_03")
            {
                OnLevel03VM.Value = (int)prop.value;
            }
            else if (prop.name == "run_on_time_03")
            {
                OnLevel03RunOnTime = (int)prop.value;
            }
            else if (prop.name == "fade_down_time_03")
            {
                OnLevel03FadeDownTime = (int)prop.value;
            }
            else if (prop.name == "on_level_04")
            {
                OnLevel04VM.Value = (int)prop.value;
            }
        });
    }
    /// <summary>
    /// Always reports valid, because no range or consistency checks are made here.
    /// </summary>
    public ValidationMessage Validate()
    {
        return new ValidationMessage()
        {
             IsValid = true
        };
    }

}
