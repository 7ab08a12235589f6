/*
 * Edits a table of seven CLO steps, each holding a lifetime and a temperature, together with an
 * enable flag and a temperature difference, and converts all of it to and from one parameter item.
 * Update reads the props by name into the steps and properties. GetParams writes them back with
 * matching report lines. Validate turns the per-step flags that Update and ValidateCLODelgate set
 * into at most one message. The temperature difference is shown 60 below its stored value, so each
 * direction shifts it by 60.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using NORMEMEX.Common.Config;
using NORMEMEX.Common.Constants;
using NORMEMEX.Common.Mapping;
using NORMEMEX.ViewModels.Controls.Models;
using NORMEMEX.ViewModels.Interfaces;
using LiveChartsCore;
using LiveChartsCore.Defaults;
using LiveChartsCore.Kernel;
using LiveChartsCore.SkiaSharpView;
using LiveChartsCore.SkiaSharpView.Avalonia;
using LiveChartsCore.SkiaSharpView.Drawing.Geometries;
using LiveChartsCore.SkiaSharpView.Painting;
using LiveChartsCore.SkiaSharpView.VisualElements;
using ReactiveUI.Fody.Helpers;
using SkiaSharp;

namespace NORMEMEX.ViewModels.Controls.Configs;

public class IntelligentCLOSubpageViewModel : ViewModelBase, IValidation, ISubpageViewModel
{
    [Reactive] public bool IsSupport { get; set; }

    [Reactive] public bool Enabled { get; set; }

    /// <summary>
    /// Held as the stored value minus 60: a stored 75 shows here as 15, and GetParams adds the 60
    /// back.
    /// </summary>
    [Reactive] public int TemperatureDifference { get; set; }

    [Reactive] public ObservableCollection<CLOItem>? CLOItems { get; set; }

    public ISeries[] Series { get; set; }
    public Axis[] XAxes { get; set; }
    public Axis[] YAxes { get; set; }

    public LabelVisual Title { get; set; }

    /// <summary>
    /// Creates the seven steps, Index 1 to 7, that Update and GetParams look up.
    /// </summary>
    public IntelligentCLOSubpageViewModel()
    {
        CLOItems = new ObservableCollection<CLOItem>();
        // Each item gets Maximun 150 and reports edits through ValidateCLODelgate, so every step
        // change rechecks the whole table.
        for (var i = 1; i < 8; i++)
            CLOItems.Add(new CLOItem(i, i, 0) { Maximun = 150, CheckDelagate = ValidateCLODelgate });
    }

    /// <summary>
    /// Ignores the passed item and rechecks every step, so one edit can set or clear flags on other
    /// steps.
    /// </summary>
    void ValidateCLODelgate(CLOItem item)
    {
        // A step is out of range when its Time is below 1 or its Percentage is above 150.
        foreach (var x in CLOItems)
            if (x.Time is < 1 ||
                x.Percentage is > 150)
                x.HasRangeError = true;
            else
                x.HasRangeError = false;

        // Compares each step with the next one; for example, temperatures 100 then 90 flag the
        // first step. The last step's HasError is never set here.
        for (var i = 0; i < CLOItems.Count - 1; i++)
        {
            var x = CLOItems[i];
            var x1 = CLOItems[i + 1];
            if (x.Percentage > x1.Percentage)
                x.HasError = true;
            else
                x.HasError = false;
        }
    }


    public List<ParamItemType> GetParams()
    {
        var item = new ParamItemType();
        var props = new List<PropJsonType>();
        var props_report = new List<PropReportItemType>();

        #region 74000346

        props.Add(new PropJsonType
        {
            propName = "enable",
            value = Enabled ? 1 : 0
        });
        props_report.Add(new PropReportItemType
        {
            name = "Enabled",
            value = Enabled.ToString()
        });
        props.Add(new PropJsonType
        {
            propName = "temperature_difference",
            value = TemperatureDifference + 60
        });
        props_report.Add(new PropReportItemType
        {
            name = "Temperature Difference",
            value = $"{TemperatureDifference + 60} ℃"
        });

        // Steps are looked up by Index rather than by position, and First throws if an index is
        // missing. The name suffix has two digits, so i = 3 gives lifetime_03 and temperature_03.
        for (var i = 1; i < 8; i++)
        {
            var item1 = CLOItems.Where(x => x.Index == i).First();
            props.Add(new PropJsonType
            {
                propName = string.Format("lifetime_{0:d2}", i),
                value = Convert.ToInt32(item1.Time)
            });
            props.Add(new PropJsonType
            {
                propName = string.Format("temperature_{0:d2}", i),
                value = Convert.ToInt32(item1.Percentage)
            });
            props_report.Add(new PropReportItemType
            {
                name = $"CLO Data ({i})",
                value = $"{Convert.ToInt32(item1.Time)}Khrs, {Convert.ToInt32(item1.Percentage)}℃"
            });
        }

        item = Parameters.WritePropsToParamItem(NFCDataNames.NFC_DATA_ADDR_FUNC_INTELLIGENT_CLO_NAME,
            "Intelligent CLO", SectionNames.SECTION_DEFAULT, props, props_report);

        #endregion

        return new List<ParamItemType> { item };
    }

    /// <summary>
    /// Dispatches on the prop name, so the order of props in the item does not matter.
    /// </summary>
    public void Update(ParamItemType item, bool? isChannel2 = false)
    {
        item.props.ForEach(x =>
        {
            if (x.name == "enable")
            {
                Enabled = x.value == 1;
            }
            else if (x.name.StartsWith("lifetime"))
            {
                // "lifetime_03" splits into "lifetime" and "03", which gives index 3.
                var index = Convert.ToInt32(x.name.Split("_")[1]);
                var x1 = CLOItems.Where(a => a.Index == index).First();
                // Here the range flag is only raised, never cleared, so a step already flagged
                // stays flagged until ValidateCLODelgate runs.
                if (x1.HasRangeError == false) x1.HasRangeError = x.value is < 1 or > 255;

                x1.Time = Convert.ToInt32(x.value);
            }
            else if (x.name.StartsWith("temperature"))
            {
                // This is checked before the step branch because "temperature_difference" also
                // starts with "temperature", and its suffix is not a number.
                if (x.name == "temperature_difference")
                {
                    TemperatureDifference = Convert.ToInt32(x.value) - 60;
                }
                else
                {
                    var index = Convert.ToInt32(x.name.Split("_")[1]);
                    var x1 = CLOItems.Where(b => b.Index == index).First();
                    if (x1.HasRangeError == false) x1.HasRangeError = x.value is > 150;

                    x1.Percentage = Convert.ToInt32(x.value);
                }
            }
        });
    }

    /// <summary>
    /// Stops at the first flagged step, so at most one message is returned. When a step has both
    /// flags, the ordering message wins. Group numbers are 1-based positions.
    /// </summary>
    public ValidationMessage Validate()
    {
        var message = new ValidationMessage();
        message.Messages = new List<string>();
        var hasError = false;
        for (var i = 0; i < CLOItems.Count; i++)
        {
            if (CLOItems[i].HasError || CLOItems[i].HasRangeError)
            {
                var error = CLOItems[i].HasError
                    ? "The current temperature should be higher than the previous value and lower than the next value."
                    : "Range error, Lifetime shouble within in [1, 255] and Temperature within in [0, 150]";
                message.Messages.Add($"Group {i + 1} : {error}");
                hasError = true;
                break;
            }
        }

        message.IsValid = !hasError;
        return message;
    }
}
