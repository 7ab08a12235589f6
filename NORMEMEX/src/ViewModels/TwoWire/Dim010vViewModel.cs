/*
 * Holds the 0–10 V dimming settings for a two-wire device, draws a preview of the chosen dimming
 * curve, and moves the settings to and from the device. Each curve-input setter calls
 * GenerateCurve, which picks one of three builders by the selected item's Value. Each builder
 * makes a fresh PlotModel and keeps its series in _series so the next regeneration can clear it.
 * Writing scales voltages by 100 and output by 10 into a response sent through the TwoWireProtocol
 * singleton. Reading reverses that scaling through the property setters, and CheckAfterCompleting
 * reads the device again to compare.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using NORMEMEX.Common.Config;
using NORMEMEX.Common.Helpers;
using NORMEMEX.Common.Protocols.TwoWire;
using NORMEMEX.Interfaces;
using NORMEMEX.ViewModels.Controls.Configs;
using NORMEMEX.ViewModels.Interfaces;
using OxyPlot;
using OxyPlot.Axes;
using OxyPlot.Series;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;

namespace NORMEMEX.ViewModels.TwoWire;

public class Dim010vViewModel : ViewModelBase, IFunction
{
    #region Fields
    private DimmingCureveItem _dimmingCurveSelectedItem;
    /// <summary>
    /// Series of the most recently built plot; GenerateCurve clears its points before any rebuild,
    /// so the plot stays empty when no curve is selected.
    /// </summary>
    private LineSeries _series;
    #endregion
    #region Properties
    #region Control Properties
    public FunctionNames FunctionName => FunctionNames.Dim_010V;
    [Reactive] public bool IsChecked { get; set; } = true;
    public byte? Bit => 8;
    [Reactive] public bool IsSupport { get; set; } = false;
    public DimmingCureveItem DimmingCurveSelectedItem
    {
        get => _dimmingCurveSelectedItem;
        set
        {
            // Unlike the voltage setters, this setter redraws even when the same item is assigned
            // again.
            this.RaiseAndSetIfChanged(ref _dimmingCurveSelectedItem, value);
            GenerateCurve();
        }
    }
    /// <summary>
    /// The Value of each item picks the GenerateCurve branch: 0 logarithmic, 1 linear, any other
    /// value the sigmoid builder.
    /// </summary>
    [Reactive] public ObservableCollection<DimmingCureveItem> DimmingCurveSelections { get; set; } = new()
    {
        new DimmingCureveItem { Name = "Logarithmic Curve", Value = 0 },
        new DimmingCureveItem { Name = "Linear Curve", Value = 1 },
        new DimmingCureveItem { Name = "S-Curve", Value = 2 }
    };
    [Reactive] public PlotModel PlotModel { get; set; } = new PlotModel();
    private double? _maxDimVol = 9.0;
    public double? MaxDimVol
    {
        get => _maxDimVol;
        set
        {
            // The old value is captured before RaiseAndSetIfChanged so the curve is rebuilt only
            // on a real change. MaxDimVol is the voltage at which every curve reaches 100 %
            // output.
            var oldValue = _maxDimVol;
            _ = this.RaiseAndSetIfChanged(ref _maxDimVol, value);
            if (oldValue != value)
            {
                GenerateCurve();
            }

        }
    }
    private double? _minDimVol = 1.50;
    public double? MinDimVol
    {
        get => _minDimVol;
        set
        {
            var oldValue = _minDimVol;
            _ = this.RaiseAndSetIfChanged(ref _minDimVol, value);
            if (oldValue != value)
            {
                GenerateCurve();
            }
        }
    }
    private double? _minOutput = 1;
    public double? MinOutput
    {
        get => _minOutput;
        set
        {
            var oldValue = _minOutput;
            _ = this.RaiseAndSetIfChanged(ref _minOutput, value);
            if (oldValue != value)
            {
                GenerateCurve();
            }
        }
    }
    /// <summary>
    /// Bounds exposed for the MinDimVol input; DimToZero rewrites both bounds, and
    /// LampOffVolMaxValue follows LampOnVol.
    /// </summary>
    [Reactive] public double? MinDimVolMaxValue { get; set; } = 1.70;
    [Reactive] public double? MinDimVolMinValue { get; set; } = 0.80;
    [Reactive] public double? LampOffVolMaxValue { get; set; } = 0.80;
    private double? _minOutPutMinimum = 0.1;
    public double? MinOutPutMinimum
    {
        get => _minOutPutMinimum;
        set => this.RaiseAndSetIfChanged(ref _minOutPutMinimum, value);
    }
    private bool _dimToZero = true;
    public bool DimToZero
    {
        get => _dimToZero;
        set
        {
            _ = this.RaiseAndSetIfChanged(ref _dimToZero, value);
            // Enabling DimToZero allows MinDimVol from 0.80 to 1.70, and disabling it allows 0.75
            // to 1.25. Only the side that can break is clamped: with DimToZero false and MinDimVol
            // 1.5, MinDimVol drops to 1.25, which redraws once through its own setter and again
            // below.
            if (value == true)
            {
                MinDimVolMaxValue = 1.70;
                MinDimVolMinValue = 0.80;
                if (MinDimVol < 0.80)
                {
                    MinDimVol = 0.80;
                }
            }
            else
            {
                MinDimVolMaxValue = 1.25;
                MinDimVolMinValue = 0.75;
                if (MinDimVol > 1.25)
                {
                    MinDimVol = 1.25;
                }
            }
            GenerateCurve();
        }
    }
    private double? _lampOnVol = 0.9;
    public double? LampOnVol
    {
        get => _lampOnVol;
        set
        {
            var tempValue = _lampOnVol;
            _ = this.RaiseAndSetIfChanged(ref _lampOnVol, value);
            // A real change caps LampOffVol at the new on-voltage and resets LampOffVol to 0.5, so
            // anything that sets both values must set LampOffVol after this one.
            if (tempValue != value)
            {
                LampOffVolMaxValue = value;
                LampOffVol = 0.5;
                GenerateCurve();
            }
        }
    }
    private double? _lampOffVol = 0.7;
    public double? LampOffVol
    {
        get => _lampOffVol;
        set
        {
            var tempValue = _lampOffVol;
            _ = this.RaiseAndSetIfChanged(ref _lampOffVol, value);
            if (tempValue != value)
            {
                GenerateCurve();
            }
        }
    }
    #endregion
    public string MapAddress { get; set; }
    #endregion
    /// <summary>
    /// Clears the old series first, then rebuilds through the builder that matches the selected
    /// curve; each builder replaces PlotModel with a new one.
    /// </summary>
    private void GenerateCurve()
    {
        _series?.Points.Clear();
        if (DimmingCurveSelectedItem != null)
        {
            if (DimmingCurveSelectedItem.Value == 0)
            {
                SwitchToLogarithmicAxis();
            }
            else if (DimmingCurveSelectedItem.Value == 1)
            {
                SwitchToLinearAxis();
            }
            else
            {
                SwitchToSigmoid();
            }
        }
    }
    /// <summary>
    /// 绘制线性曲线
    /// </summary>
    public void SwitchToLinearAxis()
    {
        // Returns without touching the plot if any input is empty, so the cleared old series stays
        // on screen.
        if (!LampOffVol.HasValue || !LampOnVol.HasValue || !MinDimVol.HasValue || !MaxDimVol.HasValue || !MinOutput.HasValue) return;
        // 创建 PlotModel
        PlotModel plotModel = new()
        {
        };

        // 创建 LineSeries（曲线）
        _series = new LineSeries
        {
            MarkerType = MarkerType.Circle,
            Background = OxyColors.White,
            Color = OxyColors.Blue
        };

        // 数据点
        if (DimToZero)
        {
            // With the defaults (off 0.7, on 0.9, MinOutput 1), the lamp-off segment runs
            // (0.01,0), (0.7,0), (0.7,1), (0.9,1), (0.9,0), (0.9,1), so the plot shows 0 % below
            // the off-voltage and a jump to MinOutput at the on-voltage.
            _series.Points.Add(new DataPoint(0.01, 0)); // 起点 (0, 0)
            _series.Points.Add(new DataPoint(LampOffVol.Value, 0)); // 点 (3, 0)          
            _series.Points.Add(new DataPoint(LampOffVol.Value, MinOutput.Value)); // 点 (3, 20)
            _series.Points.Add(new DataPoint(LampOnVol.Value, MinOutput.Value)); // 点 (8, 20)
            _series.Points.Add(new DataPoint(LampOnVol.Value, 0)); // 点 (8, 0)
            _series.Points.Add(new DataPoint(LampOnVol.Value, MinOutput.Value)); // 点 (9.5, 20)
        }
        else
        {
            _series.Points.Add(new DataPoint(0.01, MinOutput.Value)); // 起点 (0, 20)
        }
        // The linear ramp is a straight segment from (MinDimVol, MinOutput) to (MaxDimVol, 100),
        // held flat at 100 % up to 10 V.
        _series.Points.Add(new DataPoint(MinDimVol.Value, MinOutput.Value)); // 点 (9.5, 20)

        // 添加点 (9.5, 100)
        _series.Points.Add(new DataPoint(MaxDimVol.Value, 100));
        _series.Points.Add(new DataPoint(10, 100));

        // 定义 X 轴（横轴：0-10）
        LinearAxis xAxis = new LinearAxis
        {
            Position = AxisPosition.Bottom, // X 轴位于底部
            Minimum = 0,
            Maximum = 10,
            Title = "Voltage (V)",
            MajorGridlineThickness = 1,
            MajorGridlineStyle = LineStyle.Solid,
            MajorGridlineColor = OxyColors.Gray
        };
        // 定义 Y 轴（纵轴：0-100）
        LinearAxis yAxis = new LinearAxis
        {
            Position = AxisPosition.Left, // Y 轴位于左侧
            Minimum = 0,
            Maximum = 100,
            Title = "Output (%)",
            MajorGridlineThickness = 1,
            MajorGridlineStyle = LineStyle.Solid,
            MajorGridlineColor = OxyColors.Gray,
            MajorStep = 20,
        };
        // 配置 PlotModel
        plotModel.Axes.Add(xAxis);
        // Assigning the whole PlotModel raises a property change, which makes a bound view pick up
        // the new plot.
        plotModel.Axes.Add(yAxis);
        // 添加曲线到 PlotModel
        plotModel.Series.Add(_series);

        // 将 PlotModel 绑定到 PlotView
        PlotModel = plotModel;
    }
    /// <summary>
    /// 绘制对数曲线
    /// </summary>
    public void SwitchToLogarithmicAxis()
    {
        // Same guard and lamp-off segment as the linear builder; only the ramp between MinDimVol
        // and MaxDimVol differs.
        if (!LampOffVol.HasValue || !LampOnVol.HasValue || !MinDimVol.HasValue || !MaxDimVol.HasValue || !MinOutput.HasValue) return;
        // 创建 PlotModel
        PlotModel plotModel = new PlotModel
        {
            Title = "", // Set a title for the plot
            Background = OxyColors.White // Set the background color
        };

        // 创建 LineSeries（曲线）
        _series = new LineSeries
        {
            MarkerType = MarkerType.None,
            StrokeThickness = 2, // Set the line thickness
            Color = OxyColors.Blue
        };

        // 数据点
        if (DimToZero)
        {
            _series.Points.Add(new DataPoint(0.01, 0)); // 起点 (0, 0)
            _series.Points.Add(new DataPoint(LampOffVol.Value, 0)); // 点 (3, 0)          
            _series.Points.Add(new DataPoint(LampOffVol.Value, MinOutput.Value)); // 点 (3, 20)
            _series.Points.Add(new DataPoint(LampOnVol.Value, MinOutput.Value)); // 点 (8, 20)
            _series.Points.Add(new DataPoint(LampOnVol.Value, 0)); // 点 (8, 0)
            _series.Points.Add(new DataPoint(LampOnVol.Value, MinOutput.Value)); // 点 (9.5, 20)
        }
        else
        {
            _series.Points.Add(new DataPoint(0.01, MinOutput.Value)); // 起点 (0, 20)
        }

        // Samples every 0.01 V. Because the step accumulates in floating point, the last sample
        // may land just below MaxDimVol, and no point is added out to 10 V.
        for (double x = MinDimVol.Value; x <= MaxDimVol.Value; x += 0.01)
        {
            // Maps x onto 0..1000 across the dimming range: with min 1.5 and max 9.0, x = 5.25
            // gives (3.75 × 100) / 0.75 = 500.
            double y = (x - MinDimVol.Value) * 100 / ((MaxDimVol.Value - MinDimVol.Value) / 10);
            // The exponential term is about 0.97 at y = 0 and about 1000 at y = 1000, scaled by
            // (100 − MinOutput)/100 and raised by MinOutput × 10. With MinOutput 1, the endpoints
            // work out to about 10.99 and 1000.03, which becomes about 1.1 % and 100 % after
            // dividing by 10.
            double dpValue = (0.9731 * Math.Exp(0.006935 * y)) * ((100 - (double)MinOutput.Value) / 100d) + (double)MinOutput.Value * 10d + 0.026;
            dpValue = dpValue / 10d;
            _series.Points.Add(new DataPoint(x, dpValue));
        }

        // 定义 X 轴（横轴：0-10）
        LinearAxis xAxis = new LinearAxis
        {

            Position = AxisPosition.Bottom, // X 轴位于底部
            Title = "Voltage (V)",
            Minimum = 0,
            Maximum = 10,
            MajorGridlineThickness = 1,
            MajorGridlineStyle = LineStyle.Solid,
            MajorGridlineColor = OxyColors.Gray
        };

        // 定义 Y 轴（纵轴：0-100）
        LinearAxis yAxis = new LinearAxis
        {
            Position = AxisPosition.Left, // Y 轴位于左侧
            Title = "Output (%)",
            Minimum = 0,
            Maximum = 100,
            MajorGridlineThickness = 1,
            MajorGridlineStyle = LineStyle.Solid,
            MajorGridlineColor = OxyColors.Gray,
            MajorStep = 20,
        };


        // 配置 PlotModel
        plotModel.Series.Add(_series);
        plotModel.Axes.Add(xAxis);
        plotModel.Axes.Add(yAxis);

        // 将 PlotModel 绑定到 PlotView
        PlotModel = plotModel;
    }
    /// <summary>
    /// 绘制S型曲线
    /// </summary>
    public void SwitchToSigmoid()
    {
        if (!LampOffVol.HasValue || !LampOnVol.HasValue || !MinDimVol.HasValue || !MaxDimVol.HasValue || !MinOutput.HasValue) return;
        // 创建 PlotModel
        PlotModel plotModel = new PlotModel
        {
            Title = "", // Set a title for the plot
            Background = OxyColors.White // Set the background color
        };

        // 创建 LineSeries（曲线）
        _series = new LineSeries
        {
            MarkerType = MarkerType.None,
            StrokeThickness = 2, // Set the line thickness
            Color = OxyColors.Blue
        };

        // 数据点
        if (DimToZero)
        {
            _series.Points.Add(new DataPoint(0.01, 0)); // 起点 (0, 0)
            _series.Points.Add(new DataPoint(LampOffVol.Value, 0)); // 点 (3, 0)          
            _series.Points.Add(new DataPoint(LampOffVol.Value, MinOutput.Value)); // 点 (3, 20)
            _series.Points.Add(new DataPoint(LampOnVol.Value, MinOutput.Value)); // 点 (8, 20)
            _series.Points.Add(new DataPoint(LampOnVol.Value, 0)); // 点 (8, 0)
            _series.Points.Add(new DataPoint(LampOnVol.Value, MinOutput.Value)); // 点 (9.5, 20)
        }
        else
        {
            _series.Points.Add(new DataPoint(0.01, MinOutput.Value)); // 起点 (0, 20)
        }
        // 生成y点
        for (var i = MinDimVol.Value * 10; i <= MaxDimVol.Value * 10; i += 1)
        {
            // The loop works in tenths of a volt and per-mille output: with defaults, mmin = 15,
            // mmax = 90, mminOutput = 10, and middle = 52.5, so i steps 15, 16 … 90.
            var mmin = MinDimVol.Value * 10;
            var mmax = MaxDimVol.Value * 10;
            var mminOutput = MinOutput.Value * 10;
            var middle = (mmin + mmax) / 2;
            // Scale normalises the range so that offset²/scale²/500 reaches 500 at the middle,
            // whatever the width of the voltage range.
            double scale = (mmax - mmin) / 1000;
            double output;
            // The lower half is a parabola rising from mminOutput at mmin, and the upper half is
            // an inverted parabola reaching 1000 at mmax. Both give 500 + mminOutput/2 at the
            // middle, so the curve is continuous: with defaults it is 505, or 50.5 %.
            if (i < middle)
            {
                double offset = i - mmin;
                // Example with defaults: i = 30 gives offset 15, ratio 225 / 0.005625 / 500 = 80,
                // and output 80 × 990 / 1000 + 10 = 89.2, which plots as 8.92 %.
                double ratio = offset * offset / scale / scale / 500;
                output = ratio * (1000 - mminOutput) / 1000 + mminOutput;
            }
            else
            {
                double offset = i - mmax;
                double ratio = -offset * offset / scale / scale / 500;
                output = ratio * (1000 - mminOutput) / 1000 + 1000;
            }
            // Converts back to volts and percent for the axes.
            _series.Points.Add(new DataPoint(i / 10, output / 10));
        }
        // 添加最后一个点 (10, 100)
        _series.Points.Add(new DataPoint(MaxDimVol.Value, 100));
        // Closes the curve at full output out to the 10 V edge of the axis.
        _series.Points.Add(new DataPoint(10, 100));

        // 定义 X 轴（横轴：0-10）
        LinearAxis xAxis = new LinearAxis
        {
            Position = AxisPosition.Bottom, // X 轴位于底部
            Title = "Voltage (V)",
            Minimum = 0,
            Maximum = 10,
            MajorGridlineThickness = 1,
            MajorGridlineStyle = LineStyle.Solid,
            MajorGridlineColor = OxyColors.Gray
        };

        // 定义 Y 轴（纵轴：0-100）
        LinearAxis yAxis = new LinearAxis
        {
            Position = AxisPosition.Left, // Y 轴位于左侧
            Title = "Output (%)",
            Minimum = 0,
            Maximum = 100,
            MajorGridlineThickness = 1,
            MajorGridlineStyle = LineStyle.Solid,
            MajorGridlineColor = OxyColors.Gray,
            MajorStep = 20,
        };

        // 配置 PlotModel
        plotModel.Series.Add(_series);
        plotModel.Axes.Add(xAxis);
        plotModel.Axes.Add(yAxis);

        // 将 PlotModel 绑定到 PlotView
        PlotModel = plotModel;
    }
    /// <summary>
    /// 由于软件开发的时候并没有s曲线，后续又加上了，所以需要如果OPTIONS（第29位byte）里的normalCurveEnable为0时，可以移出s曲线选项
    /// </summary>
    /// <param name="bo"></param>
    public void RemoveSigmoidCurve(bool bo)
    {
        // 如果参数为 true，移除指定的项
        if (bo)
        {
            // 查找要移除的项
            DimmingCureveItem itemToRemove = DimmingCurveSelections.FirstOrDefault(x => x.Value == 2);
            // Removing is skipped when the S-Curve item is already absent, so repeated calls are
            // harmless.
            if (itemToRemove != null)
            {
                DimmingCurveSelections.Remove(itemToRemove);  // 移除该项
            }
        }
        else
        {
            // 如果不存在，则添加它
            DimmingCureveItem itemToAdd = DimmingCurveSelections.FirstOrDefault(x => x.Value == 2);
            // The S-Curve item is re-added only if missing, and it goes to the end of the list.
            if (itemToAdd == null)
            {
                DimmingCurveSelections.Add(new DimmingCureveItem { Name = "S-Curve", Value = 2 });  // 添加该项
            }
        }
    }
    #region Operator
    public List<ParamItemType> Writing()
    {
        // Returns null, without writing anything, when a required value is empty; empty lamp
        // voltages are written as 0 through GetValueOrDefault.
        if (!MinDimVol.HasValue || !MaxDimVol.HasValue || !MinOutput.HasValue) return null;
        // Voltages are sent in hundredths and output in tenths, split into low and high parts by
        // BytesHandler. For example, MaxDimVol 9.0 becomes 900 and MinOutput 1 becomes 10;
        // Convert.ToInt32 rounds to the nearest integer. If no curve is selected, curve 0 is
        // written.
        DC010vSettingResponse response = new DC010vSettingResponse()
        {
            DimmingCurve = (byte)(DimmingCurveSelectedItem?.Value ?? 0),
            MaxDimVolLow = BytesHandler.GetByteLow(Convert.ToInt32(MaxDimVol.Value * 100)),
            MaxDimVolHigh = BytesHandler.GetByteHigh(Convert.ToInt32(MaxDimVol.Value * 100)),
            MinDimVolLow = BytesHandler.GetByteLow(Convert.ToInt32(MinDimVol.Value * 100)),
            MinDimVolHigh = BytesHandler.GetByteHigh(Convert.ToInt32(MinDimVol.Value * 100)),
            MinOutputLow = BytesHandler.GetByteLow(Convert.ToInt32(MinOutput.Value * 10)),
            MinOutputHigh = BytesHandler.GetByteHigh(Convert.ToInt32(MinOutput.Value * 10)),
            DimToZeroByte = (byte)(DimToZero == false ? 0 : 1),
            LampOnVolLow = BytesHandler.GetByteLow(Convert.ToInt32(LampOnVol.GetValueOrDefault() * 100)),
            LampOnVolHigh = BytesHandler.GetByteHigh(Convert.ToInt32(LampOnVol.GetValueOrDefault() * 100)),
            LampOffVolLow = BytesHandler.GetByteLow(Convert.ToInt32(LampOffVol.GetValueOrDefault() * 100)),
            LampOffVolHigh = BytesHandler.GetByteHigh(Convert.ToInt32(LampOffVol.GetValueOrDefault() * 100)),
        };
        TwoWireProtocol.Instance.Write010vData(response);

        // On success the caller receives an empty list rather than null.
        return new List<ParamItemType>();
    }
    /// <summary>
    /// The parameter is not used; values always come from a fresh device read, and the method
    /// returns true once they are applied.
    /// </summary>
    public bool Reading(ReadingParameters item)
    {
        var item2 = TwoWireProtocol.Instance.Read010vData();
        // The selection becomes null if the device reports a curve code that is not in
        // DimmingCurveSelections, for example 2 after RemoveSigmoidCurve(true).
        var curItem = DimmingCurveSelections.FirstOrDefault(x => x.Value == item2.DimmingCurve);
        DimmingCurveSelectedItem = curItem;
        MaxDimVol = Convert.ToDouble(item2.MaxDimVol) / 100;
        MinDimVol = Convert.ToDouble(item2.MinDimVol) / 100;
        MinOutput = Convert.ToDouble(item2.MinOutput) / 10;
        // DimToZero is applied after MinDimVol, so its clamp can change the value just read: a
        // stored 0.75 becomes 0.80 when DimToZero is true.
        DimToZero = item2.DimToZero;
        // LampOnVol must come before LampOffVol, because its setter resets LampOffVol to 0.5 when
        // it changes.
        LampOnVol = Convert.ToDouble(item2.LampOnVol) / 100;
        LampOffVol = Convert.ToDouble(item2.LampOffVol) / 100;
        return true;
    }
    /// <summary>
    /// Delegates all range and ordering rules to Dim010VSettingValidator and wraps its single error
    /// message, under the given label prefix, into a ValidationMessage.
    /// </summary>
    public ValidationMessage Validate()
    {

        var item = Dim010VSettingValidator.Validate(new Dim010VSettingValidationInput()
        {
            LabelPrefix = "Dimming For 0-10V Setting",
            DimToZero = DimToZero,
            DimmingCurve = this.DimmingCurveSelectedItem?.Value,
            MaxDimVol = this.MaxDimVol,
            MinDimVol = this.MinDimVol,
            MinOutput = this.MinOutput,
            LampOnVol = this.LampOnVol,
            LampOffVol = this.LampOffVol,
        });
        if (item.IsValid)
        {
            return new ValidationMessage()
            {
                IsValid = true,
            };
        }
        else
        {
            return new ValidationMessage()
            {
                IsValid = false,
                Messages = [item.ErrorMessage]
            };
        }
    }
    #endregion
    /// <summary>
    /// Reads the device again and compares each field using the same scaling as Writing, returning
    /// an error text on any mismatch and an empty string when all fields match.
    /// </summary>
    public string CheckAfterCompleting()
    {
        var resp = TwoWireProtocol.Instance.Read010vData();
        // Math.Round mirrors the rounding in Writing, so 9.0 V compares as 900. The explicit casts
        // need MaxDimVol, MinDimVol and MinOutput to have values, and a null curve selection
        // always counts as a mismatch.
        if (resp.MaxDimVol != Math.Round((double)MaxDimVol * 100) || resp.MinDimVol != Math.Round((double)MinDimVol * 100) ||
            resp.MinOutput != Math.Round((double)MinOutput * 10) || resp.DimToZero != DimToZero || resp.LampOnVol != Math.Round(LampOnVol.GetValueOrDefault() * 100) ||
            resp.LampOffVol != Math.Round(LampOffVol.GetValueOrDefault() * 100) || resp.DimmingCurve != DimmingCurveSelectedItem?.Value)
        {
            return "Error in writing the 010v";
        }
        else
        {
            return string.Empty;
        }
    }

}
