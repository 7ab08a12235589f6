/*
 * Edits the intelligent CLO table, which is seven time and percentage rows plus an enable flag and
 * a temperature difference, and exchanges it with the tag through NFCProtocol.Instance. The
 * constructor builds the seven CLOItem rows and gives each one ValidateCLODelgate. Validate runs
 * the same checks and fails if any row carries an error. Writing packs rows into one
 * IntelligentCloResponse, Reading unpacks them in the same order, and CheckAfterCompleting
 * compares each row after a fresh read. Index i always maps to the tag's Temperature and LifeTime
 * pair i+1.
 */
using NORMEMEX.ViewModels.Controls.Models;
using NORMEMEX.Interfaces;
using NORMEMEX.ViewModels.Interfaces;
using NORMEMEX.Common.Config;
using NORMEMEX.Common.Protocols.TwoWire;
using LiveChartsCore;
using LiveChartsCore.Defaults;
using LiveChartsCore.Kernel.Events;
using LiveChartsCore.SkiaSharpView;
using LiveChartsCore.SkiaSharpView.Painting;
using LiveChartsCore.SkiaSharpView.VisualElements;
using SkiaSharp;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace NORMEMEX.ViewModels.NFCMP02;

public class MP02IntelligentCloViewModel : ViewModelBase, IFunction
{
    public FunctionNames FunctionName => FunctionNames.IntelligentClo;

    public byte? Bit => null;
    [ReactiveUI.Fody.Helpers.Reactive] public bool IsChecked { get; set; }

    [ReactiveUI.Fody.Helpers.Reactive] public bool IsSupport { get; set; } = false;

    public string MapAddress { get; set; }

    [ReactiveUI.Fody.Helpers.Reactive] public bool Enabled { get; set; }
    [ReactiveUI.Fody.Helpers.Reactive] public int TemperatureDifference { get; set; }
    [ReactiveUI.Fody.Helpers.Reactive] public ObservableCollection<CLOItem> CLOItems { get; set; }
    public ISeries[] Series { get; set; }
    public Axis[] XAxes { get; set; }
    public Axis[] YAxes { get; set; }
    public LabelVisual Title { get; set; }

    public MP02IntelligentCloViewModel()
    {
        CLOItems = new ObservableCollection<CLOItem>();
        // Runs for i = 1 to 7, which creates the seven rows the tag layout holds. Maximun is set
        // to 150, the same bound the range check uses.
        for (var i = 1; i < 8; i++)
            CLOItems.Add(new CLOItem(i, i, 0) { Maximun = 150, CheckDelagate = ValidateCLODelgate });
    }


    /// <summary>
    /// Checks the whole table each time, not just the row passed in, so one row's edit can set or
    /// clear flags on its neighbours.
    /// </summary>
    private void ValidateCLODelgate(CLOItem item)
    {
        // 1. 校验上下限
        foreach (var i in this.CLOItems)
        {
            // This pass sets or clears the HasRangeError flag of every row, so it must run before
            // the ordering pass, which only ever sets flags. In the reverse order, ordering errors
            // would be wiped. A null Time or Percentage passes here, because lifted comparisons
            // with null are false.
            if (i.Time < 1 || i.Percentage > 150)
            {
                i.HasRangeError = true;
            }
            else
            {
                i.HasRangeError = false;
            }
        }

        // 2. 校验单调性（时间增大 => 百分比增大）
        for (int i = 0; i < this.CLOItems.Count - 1; i++)
        {
            var current = this.CLOItems[i];
            var next = this.CLOItems[i + 1];
            // Percentages must not fall from one row to the next. For example, rows at 100 then 90
            // flag both rows, while equal values pass.
            if (current.Percentage > next.Percentage)
            {
                current.HasRangeError = true;
                next.HasRangeError = true;
            }
        }
    }

    public string CheckAfterCompleting()
    {
        var res = NFCProtocol.Instance.ReadIntelligentClo();
        if (res.Enable != (Enabled == true ? 1 : 0))
            return "Error in writing the IntelligentCLO (Enable)";
        // The tag keeps the difference offset by 60, so a shown difference of 10 must read back as
        // 70.
        if (res.Difference != TemperatureDifference + 60)
            return "Error in writing the IntelligentCLO (TemperatureDifference)";
        // The guard keeps indexing in range should the settable CLOItems be replaced with a
        // shorter collection.
        if (CLOItems.Count >= 7)
        {
            if (res.Temperature1 != CLOItems[0].Percentage || res.LifeTime1 != CLOItems[0].Time)
                return "Error in writing the IntelligentCLO (Item 1)";
            if (res.Temperature2 != CLOItems[1].Percentage || res.LifeTime2 != CLOItems[1].Time)
                return "Error in writing the IntelligentCLO (Item 2)";
            if (res.Temperature3 != CLOItems[2].Percentage || res.LifeTime3 != CLOItems[2].Time)
                return "Error in writing the IntelligentCLO (Item 3)";
            if (res.Temperature4 != CLOItems[3].Percentage || res.LifeTime4 != CLOItems[3].Time)
                return "Error in writing the IntelligentCLO (Item 4)";
            if (res.Temperature5 != CLOItems[4].Percentage || res.LifeTime5 != CLOItems[4].Time)
                return "Error in writing the IntelligentCLO (Item 5)";
            if (res.Temperature6 != CLOItems[5].Percentage || res.LifeTime6 != CLOItems[5].Time)
                return "Error in writing the IntelligentCLO (Item 6)";
            if (res.Temperature7 != CLOItems[6].Percentage || res.LifeTime7 != CLOItems[6].Time)
                return "Error in writing the IntelligentCLO (Item 7)";
        }

        return string.Empty;
    }

    public bool Reading(ReadingParameters item)
    {
        var res = NFCProtocol.Instance.ReadIntelligentClo();
        Enabled = res.Enable == 1;
        // Undoes the offset of 60. For example, a stored 70 shows as 10 and a stored 40 shows as
        // -20.
        TemperatureDifference = res.Difference - 60;
        if (CLOItems.Count >= 7)
        {
            CLOItems[0].Percentage = res.Temperature1;
            CLOItems[0].Time = res.LifeTime1;

            CLOItems[1].Percentage = res.Temperature2;
            CLOItems[1].Time = res.LifeTime2;

            CLOItems[2].Percentage = res.Temperature3;
            CLOItems[2].Time = res.LifeTime3;

            CLOItems[3].Percentage = res.Temperature4;
            CLOItems[3].Time = res.LifeTime4;

            CLOItems[4].Percentage = res.Temperature5;
            CLOItems[4].Time = res.LifeTime5;

            CLOItems[5].Percentage = res.Temperature6;
            CLOItems[5].Time = res.LifeTime6;

            CLOItems[6].Percentage = res.Temperature7;
            CLOItems[6].Time = res.LifeTime7;
        }

        return true;
    }

    public ValidationMessage Validate()
    {
        ValidateCLODelgate(null);
        // HasRangeError comes from the checks just run, and HasError is also honoured. Either flag
        // on any row blocks the write.
        var hasError = CLOItems.Any(x => x.HasRangeError || x.HasError);
        return new ValidationMessage { IsValid = !hasError };
    }

    public List<ParamItemType> Writing()
    {
        // Every row needs a Time and a Percentage here, because .Value on a null throws. Values
        // are cast to byte, and a Percentage of up to 150 fits.
        var info = new IntelligentCloResponse()
        {
            Enable = Enabled ? (byte)1 : (byte)0,
            Temperature1 = (byte)CLOItems[0].Percentage!.Value,
            LifeTime1 = (byte)CLOItems[0].Time!.Value,
            Temperature2 = (byte)CLOItems[1].Percentage!.Value,
            LifeTime2 = (byte)CLOItems[1].Time!.Value,
            Temperature3 = (byte)CLOItems[2].Percentage!.Value,
            LifeTime3 = (byte)CLOItems[2].Time!.Value,
            Temperature4 = (byte)CLOItems[3].Percentage!.Value,
            LifeTime4 = (byte)CLOItems[3].Time!.Value,
            Temperature5 = (byte)CLOItems[4].Percentage!.Value,
            LifeTime5 = (byte)CLOItems[4].Time!.Value,
            Temperature6 = (byte)CLOItems[5].Percentage!.Value,
            LifeTime6 = (byte)CLOItems[5].Time!.Value,
            Temperature7 = (byte)CLOItems[6].Percentage!.Value,
            LifeTime7 = (byte)CLOItems[6].Time!.Value,
            Difference = (byte)(TemperatureDifference + 60)
        };
        NFCProtocol.Instance.WriteIntelligentClo(info);
        return new();
    }
}
