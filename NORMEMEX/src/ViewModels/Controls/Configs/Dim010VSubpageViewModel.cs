/*
 * Holds the settings for 0-10V dimming on a subpage, lets the user edit them, and draws the
 * resulting output-versus-voltage curve with OxyPlot. Changing the curve type, a voltage or the
 * minimum output calls GenerateCurve, which builds a new PlotModel with the logarithmic, linear or
 * sigmoid builder. GetParams turns the values into integer props and readable report rows. Update
 * reads those props back through the same setters, so every loaded prop also redraws the curve.
 * Validate passes the current values to Dim010VSettingValidator.
 */
using Avalonia.Controls;
using Avalonia.Media.Imaging;
using DynamicData;
using OxyPlot;
using OxyPlot.Annotations;
using OxyPlot.Axes;
using OxyPlot.Series;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reactive;
using System.Security.Authentication;
using NORMEMEX.Common.Config;
using NORMEMEX.Common.Constants;
using NORMEMEX.Common.Mapping;
using NORMEMEX.ViewModels.Controls.Models;
using NORMEMEX.ViewModels.Interfaces;
using PropItemType = NORMEMEX.Common.Config.PropItemType;

namespace NORMEMEX.ViewModels.Controls.Configs;

/// <summary>
/// One choice in the curve list. Name is the text shown and written to the report. Value is the
/// code sent as dimming_curve, and GenerateCurve uses it to pick a builder: 0 is logarithmic, 1 is
/// linear and any other value is sigmoid.
/// </summary>
public class DimmingCureveItem
{
    public string Name { get; set; }
    public int Value { get; set; }
}

public class DimSettingFor010VSubpageViewModel : ViewModelBase, ISubpageViewModel, IValidation
{
    private bool _IsSupport;

    public bool IsSupport
    {
        get => _IsSupport;

        set => this.RaiseAndSetIfChanged(ref _IsSupport, value);
    }

    private DimmingCureveItem _dimmingCurveSelectedItem;

    /// <summary>
    /// Redraws on every set, even when the same item is set again. While this is null,
    /// GenerateCurve draws nothing.
    /// </summary>
    public DimmingCureveItem DimmingCurveSelectedItem
    {
        get => _dimmingCurveSelectedItem;

        set
        {
            this.RaiseAndSetIfChanged(ref _dimmingCurveSelectedItem, value);

            GenerateCurve();
        }
    }

    /// <summary>
    /// The constructor fills this with codes 0 and 1 only. Update looks up loaded curve codes in
    /// this list.
    /// </summary>
    [Reactive] public ObservableCollection<DimmingCureveItem> DimmingCurveSelections { get; set; }

    /// <summary>
    /// Series of the most recently built model. GenerateCurve clears it before building a new one.
    /// </summary>
    private OxyPlot.Series.LineSeries _series;

    /// <summary>
    /// Each builder assigns a new PlotModel here rather than changing the old one, so the property
    /// raises a change notification.
    /// </summary>
    [Reactive] public PlotModel PlotModel { get; set; }

    private double? _maxDimVol;

    /// <summary>
    /// Voltage at which the curve reaches 100% output. It is written scaled by 100. The old value
    /// is compared so that setting the same value does not rebuild the plot.
    /// </summary>
    public double? MaxDimVol
    {
        get => _maxDimVol;

        set
        {
            var oldValue = _maxDimVol;

            this.RaiseAndSetIfChanged(ref _maxDimVol, value);

            if (oldValue != value)
                GenerateCurve();
        }
    }

    private double? _minDimVol;

    public double? MinDimVol
    {
        get => _minDimVol;

        set
        {
            var oldValue = _minDimVol;

            this.RaiseAndSetIfChanged(ref _minDimVol, value);

            if (oldValue != value)
                GenerateCurve();
        }
    }

    private double? _minOutput;

    public double? MinOutput
    {
        get => _minOutput;

        set
        {
            var oldValue = _minOutput;

            this.RaiseAndSetIfChanged(ref _minOutput, value);

            if (oldValue != value)
                GenerateCurve();
        }
    }

    /// <summary>
    /// Unlike the other numeric settings, changing this does not redraw the curve.
    /// </summary>
    private double? _minOutPutMinimum;

    public double? MinOutPutMinimum
    {
        get => _minOutPutMinimum;
        set
        {
            this.RaiseAndSetIfChanged(ref _minOutPutMinimum, value);
        }
    }

    private bool _dimToZero;

    /// <summary>
    /// Moves the allowed range of MinDimVol: 0.8 to 1.7 when enabled, 0.75 to 1.25 when disabled.
    /// It always redraws, because there is no old-value check here.
    /// </summary>
    public bool DimToZero
    {
        get => _dimToZero;

        set
        {
            this.RaiseAndSetIfChanged(ref _dimToZero, value);

            if (value)
            {
                this.MinDimVolMaxValue = 1.7;
                this.MinDimVolMinValue = 0.8;
            }
            else
            {
                this.MinDimVolMaxValue = 1.25;
                this.MinDimVolMinValue = 0.75;
            }

            GenerateCurve();
        }
    }

    private double? _lampOnVol;

    /// <summary>
    /// A real change also makes the new value the upper limit of LampOffVol and resets LampOffVol
    /// to 0.5. That reset redraws once, then this setter redraws again. So if lamp_on_vol is
    /// applied after lamp_off_vol, the loaded off voltage is replaced.
    /// </summary>
    public double? LampOnVol
    {
        get => _lampOnVol;

        set
        {
            var oldValue = _lampOnVol;

            this.RaiseAndSetIfChanged(ref _lampOnVol, value);

            if (oldValue != value)
            {
                LampOffVolMaxValue = value;
                LampOffVol = 0.5;

                GenerateCurve();
            }
        }
    }

    private double? _lampOffVol;

    public double? LampOffVol
    {
        get => _lampOffVol;

        set
        {
            var oldValue = _lampOffVol;

            this.RaiseAndSetIfChanged(ref _lampOffVol, value);

            if (oldValue != value)
            {
                GenerateCurve();
            }
        }
    }

    /// <summary>
    /// Limits for the MinDimVol and LampOffVol inputs. They are set here or by the DimToZero and
    /// LampOnVol setters.
    /// </summary>
    [Reactive]
    public double? MinDimVolMaxValue { get; set; }

    [Reactive]
    public double? MinDimVolMinValue { get; set; }

    [Reactive]
    public double? LampOffVolMaxValue { get; set; }

    /// <summary>
    /// Clears the old series before rebuilding. If the chosen builder returns early because a value
    /// is null, PlotModel still holds the previous model, and its series is now empty.
    /// </summary>
    private void GenerateCurve()
    {
        _series?.Points.Clear();

        if (DimmingCurveSelectedItem != null)
        {
            if (DimmingCurveSelectedItem.Value == 0)
                SwitchToLogarithmicAxis();
            else if (DimmingCurveSelectedItem.Value == 1)
                SwitchToLinearAxis();
            else
                SwitchToSigmoid();
        }
    }

    /// <summary>
    /// Backing fields are set directly so that no setter side effects or redraws run. No plot is
    /// built until a curve item is selected.
    /// </summary>
    public DimSettingFor010VSubpageViewModel()
    {
        _IsSupport = true;

        DimmingCurveSelections = new ObservableCollection<DimmingCureveItem>()
        {
            new DimmingCureveItem()
            {
                Name = "Logarithmic Curve",
                Value = 0
            },
            new DimmingCureveItem()
            {
                Name = "Linear Curve",
                Value = 1
            },
        };

        PlotModel = new PlotModel();

        _maxDimVol = 9;
        _minDimVol = 1.5;
        _minOutput = 1;
        _minOutPutMinimum = 0.1;
        _dimToZero = true;
        _lampOnVol = 0.9;
        _lampOffVol = 0.7;

        // These match the DimToZero = true range that the DimToZero setter would apply, and the
        // LampOffVol limit starts at 0.8.
        MinDimVolMaxValue = 1.7;
        MinDimVolMinValue = 0.8;
        LampOffVolMaxValue = 0.8;
    }

    /// <summary>
    /// Draws straight segments. With the defaults (MinDimVol 1.5, MaxDimVol 9, MinOutput 1), output
    /// is 1% at 1.5 V, rises linearly to 100% at 9 V and stays at 100% up to 10 V.
    /// </summary>
    public void SwitchToLinearAxis()
    {
        // All five values are needed for the points. If any is null, nothing is built.
        if (!LampOffVol.HasValue ||
            !LampOnVol.HasValue ||
            !MinDimVol.HasValue ||
            !MaxDimVol.HasValue ||
            !MinOutput.HasValue)
            return;

        var myModel = new PlotModel();

        _series = new OxyPlot.Series.LineSeries()
        {
            MarkerType = OxyPlot.MarkerType.Circle,
            Background = OxyPlot.OxyColors.White,
            Color = OxyColors.Blue,
        };

        // The dim-to-zero part draws 0% up to LampOffVol, a step at LampOffVol up to MinOutput, a
        // run across to LampOnVol, and a drop to 0 and back up at LampOnVol. Without dim to zero,
        // output is MinOutput from 0.01 V.
        if (DimToZero)
        {
            _series.Points.Add(new DataPoint(0.01, 0));
            _series.Points.Add(new DataPoint(LampOffVol.Value, 0));
            _series.Points.Add(new DataPoint(LampOffVol.Value, MinOutput.Value));
            _series.Points.Add(new DataPoint(LampOnVol.Value, MinOutput.Value));
            _series.Points.Add(new DataPoint(LampOnVol.Value, 0));
            _series.Points.Add(new DataPoint(LampOnVol.Value, MinOutput.Value));
        }
        else
            _series.Points.Add(new DataPoint(0.01, MinOutput.Value));

        // From MinDimVol the curve joins the flat starting part to the rising part.
        _series.Points.Add(new DataPoint(MinDimVol.Value, MinOutput.Value));
        _series.Points.Add(new DataPoint(MaxDimVol.Value, 100));
        _series.Points.Add(new DataPoint(10, 100));

        // Both axes are fixed: 0 to 10 V across and 0 to 100% up, with grid lines every 20%.
        var xAxis = new OxyPlot.Axes.LinearAxis()
        {
            Position = AxisPosition.Bottom,
            Minimum = 0,
            Maximum = 10,
            Title = "Voltage (V)",
            MajorGridlineThickness = 1,
            MajorGridlineStyle = LineStyle.Solid,
            MajorGridlineColor = OxyColors.Gray,
        };

        var yAxis = new OxyPlot.Axes.LinearAxis()
        {
            Position = AxisPosition.Left,
            Minimum = 0,
            Maximum = 100,
            Title = "Output (%)",

            MajorGridlineThickness = 1,
            MajorGridlineStyle = LineStyle.Solid,
            MajorGridlineColor = OxyColors.Gray,
            MajorStep = 20
        };

        myModel.Axes.Add(xAxis);
        myModel.Axes.Add(yAxis);

        myModel.Series.Add(_series);

        PlotModel = myModel;
    }

    /// <summary>
    /// Uses the same starting part as the linear builder, then samples an exponential every 0.01 V
    /// from MinDimVol to MaxDimVol. Unlike the other two builders, it adds no flat 100% segment up
    /// to 10 V.
    /// </summary>
    public void SwitchToLogarithmicAxis()
    {
        if (!LampOffVol.HasValue ||
            !LampOnVol.HasValue ||
            !MinDimVol.HasValue ||
            !MaxDimVol.HasValue ||
            !MinOutput.HasValue)
            return;

        var myModel = new PlotModel
        {
            Title = "", // Remove the default title
            Background = OxyColors.White,
        };

        _series = new OxyPlot.Series.LineSeries()
        {
            MarkerType = OxyPlot.MarkerType.None,
            StrokeThickness = 2, // Increase the line thickness
            Color = OxyColors.Blue,
        };

        if (DimToZero)
        {
            _series.Points.Add(new DataPoint(0.01, 0));
            _series.Points.Add(new DataPoint(LampOffVol.Value, 0));
            _series.Points.Add(new DataPoint(LampOffVol.Value, MinOutput.Value));
            _series.Points.Add(new DataPoint(LampOnVol.Value, MinOutput.Value));
            _series.Points.Add(new DataPoint(LampOnVol.Value, 0));
            _series.Points.Add(new DataPoint(LampOnVol.Value, MinOutput.Value));
        }
        else
            _series.Points.Add(new DataPoint(0.01, MinOutput.Value));

        // i is a running sum, so floating-point error can leave the last sample just short of
        // MaxDimVol. If MaxDimVol is below MinDimVol, no samples are added.
        for (var i = MinDimVol.Value; i <= MaxDimVol.Value; i += 0.01)
        {
            // Maps i onto 0 to 1000. For example, with MinDimVol 1.5 and MaxDimVol 9, the value at
            // 5.25 V is 3.75 * 100 / 0.75 = 500.
            var dutyCycle = (i - MinDimVol.Value) * 100 / ((MaxDimVol.Value - MinDimVol.Value) / 10);

            // With MinOutput 1, a dutyCycle of 0 gives 0.9731 * 0.99 + 10.026 ≈ 10.99. A dutyCycle
            // of 1000 gives about 0.9731 * 1027.6 * 0.99 + 10.026 ≈ 1000.
            var value = 0.9731 * System.Math.Exp(0.006935 * dutyCycle) * ((100 - MinOutput.Value) / 100) + MinOutput.Value * 10 + 0.026;

            // Brings the 0 to 1000 scale down to percent, so the example runs from about 1.1% to
            // about 100%.
            value /= 10;

            _series.Points.Add(new DataPoint(i, value));
        }

        // Add the axis
        var xAxis = new OxyPlot.Axes.LinearAxis()
        {
            Position = AxisPosition.Bottom, // Set the axis position to bottom
            Title = "Voltage (V)", // Set the axis title
            Minimum = 0,
            Maximum = 10,
            MajorGridlineThickness = 1,
            MajorGridlineStyle = LineStyle.Solid,
            MajorGridlineColor = OxyColors.Gray,
        };

        // Add the axis
        var yAxis = new OxyPlot.Axes.LinearAxis()
        {
            Position = AxisPosition.Left, // Set the axis position to left
            Title = "Output (%)", // Set the axis title
            Minimum = 0,
            Maximum = 100,
            MajorGridlineThickness = 1,
            MajorGridlineStyle = LineStyle.Solid,
            MajorGridlineColor = OxyColors.Gray,
            MajorStep = 20
        };

        // Add the series to the model
        myModel.Series.Add(_series);

        // Add the axis to the model
        myModel.Axes.Add(xAxis);
        myModel.Axes.Add(yAxis);

        // Set the model to the plot view
        PlotModel = myModel;
    }

    /// <summary>
    /// Builds an S-shaped curve from two parabolas that meet halfway between MinDimVol and
    /// MaxDimVol. The loop works in tenths of a volt and steps one unit (0.1 V) at a time.
    /// </summary>
    public void SwitchToSigmoid()
    {
        if (!LampOffVol.HasValue ||
            !LampOnVol.HasValue ||
            !MinDimVol.HasValue ||
            !MaxDimVol.HasValue ||
            !MinOutput.HasValue)
            return;

        var myModel = new PlotModel
        {
            Title = "", // Remove the default title
            Background = OxyColors.White,
        };

        _series = new OxyPlot.Series.LineSeries()
        {
            MarkerType = OxyPlot.MarkerType.None,
            StrokeThickness = 2, // Increase the line thickness
            Color = OxyColors.Blue,
        };

        if (DimToZero)
        {
            _series.Points.Add(new DataPoint(0.01, 0));
            _series.Points.Add(new DataPoint(LampOffVol.Value, 0));
            _series.Points.Add(new DataPoint(LampOffVol.Value, MinOutput.Value));
            _series.Points.Add(new DataPoint(LampOnVol.Value, MinOutput.Value));
            _series.Points.Add(new DataPoint(LampOnVol.Value, 0));
            _series.Points.Add(new DataPoint(LampOnVol.Value, MinOutput.Value));
        }
        else
            _series.Points.Add(new DataPoint(0.01, MinOutput.Value));

        // Create the data points for the curve
        for (var j = MinDimVol.Value * 10; j <= MaxDimVol.Value * 10; j++)
        {
            // Voltages are multiplied by 10 to match j, and MinOutput is multiplied by 10 to reach
            // a 0 to 1000 scale. With the defaults: minDim 15, maxDim 90, middle 52.5, minOut 10.
            var minDim = MinDimVol.Value * 10;
            var maxDim = MaxDimVol.Value * 10;
            var minOut = MinOutput.Value * 10;
            var middle = (minDim + maxDim) / 2;

            // scale is 0.075 in the default example. At j = middle the offset equals 500 * scale,
            // so ratio reaches 500 and both halves give the same midway output. The curve is
            // therefore continuous.
            var scale = (maxDim - minDim) / 1000;
            double output;

            // The lower half rises from minOut at j = minDim. The upper half uses a negative ratio
            // measured back from maxDim, so it reaches exactly 1000 at j = maxDim.
            if (j < middle)
            {
                var offset = j - minDim;
                var ratio = offset * offset / scale / scale / 500;
                output = ratio * (1000 - minOut) / 1000 + minOut;
            }
            else
            {
                var offset = j - maxDim;
                var ratio = -offset * offset / scale / scale / 500;
                output = ratio * (1000 - minOut) / 1000 + 1000;
            }

            var value = output / 10;

            // j / 10 turns the position back into volts, and value is output as a percent. If
            // MinDimVol * 10 is not a whole number, the samples fall between the tenth-volt grid
            // lines.
            _series.Points.Add(new DataPoint(j / 10, value));
        }

        // Closes the curve with a flat 100% segment from MaxDimVol out to 10 V.
        _series.Points.Add(new DataPoint(MaxDimVol.Value, 100));
        _series.Points.Add(new DataPoint(10, 100));

        var xAxis = new OxyPlot.Axes.LinearAxis()
        {
            Position = AxisPosition.Bottom,
            Title = "Voltage (V)",
            Minimum = 0,
            Maximum = 10,
            MajorGridlineThickness = 1,
            MajorGridlineStyle = LineStyle.Solid,
            MajorGridlineColor = OxyColors.Gray,
        };

        var yAxis = new OxyPlot.Axes.LinearAxis()
        {
            Position = AxisPosition.Left,
            Title = "Output (%)",
            Minimum = 0,
            Maximum = 100,
            MajorGridlineThickness = 1,
            MajorGridlineStyle = LineStyle.Solid,
            MajorGridlineColor = OxyColors.Gray,
            MajorStep = 20
        };

        myModel.Series.Add(_series);

        myModel.Axes.Add(xAxis);
        myModel.Axes.Add(yAxis);

        PlotModel = myModel;
    }

    /// <summary>
    /// Needs a selected curve item, because the first prop reads its Value. Voltages are stored as
    /// hundredths of a volt (9 becomes 900, 1.5 becomes 150) and MinOutput as tenths (1 becomes
    /// 10). Convert.ToInt32 rounds to the nearest integer, and a null nullable gives 0. Each prop
    /// has a matching report row with the unscaled text.
    /// </summary>
    public List<ParamItemType> GetParams()
    {
        var proptJsonTypes = new List<PropJsonType>();
        var reportTypes = new List<PropReportItemType>();

        proptJsonTypes.Add(new ()
        {
            propName = "dimming_curve",
            value = DimmingCurveSelectedItem.Value
        });

        reportTypes.Add(new()
        {
            name = "Dimming Curve",
            value = DimmingCurveSelectedItem.Name
        });

        proptJsonTypes.Add(new ()
        {
            propName = "max_dim_vol",
            value = Convert.ToInt32(MaxDimVol * 100)
        });

        reportTypes.Add(new ()
        {
            name = "Max Dim Vol",
            value = MaxDimVol.ToString()
        });

        proptJsonTypes.Add(new ()
        {
            propName = "min_dim_vol",
            value = Convert.ToInt32(MinDimVol * 100)
        });

        reportTypes.Add(new ()
        {
            name = "Min Dim Vol",
            value = MinDimVol.ToString()
        });

        proptJsonTypes.Add(new ()
        {
            propName = "min_output",
            value = Convert.ToInt32(MinOutput * 10)
        });

        reportTypes.Add(new ()
        {
            name = "Min Output",
            value = MinOutput.ToString()
        });

        proptJsonTypes.Add(new ()
        {
            propName = "dim_to_zero",
            value = DimToZero ? 1 : 0
        });

        reportTypes.Add(new ()
        {
            name = "Dim To Zero",
            value = DimToZero ? "Enable" : "Disable",
        });

        proptJsonTypes.Add(new ()
        {
            propName = "lamp_on_vol",
            value = Convert.ToInt32(LampOnVol * 100)
        });

        reportTypes.Add(new ()
        {
            name = "Lamp On Vol",
            value = LampOnVol.ToString()
        });

        proptJsonTypes.Add(new ()
        {
            propName = "lamp_off_vol",
            value = Convert.ToInt32(LampOffVol * 100)
        });

        reportTypes.Add(new ()
        {
            name = "Lamp Off Vol",
            value = LampOffVol.ToString()
        });

        // All props are grouped into one parameter item under the 0-10V dimming data name in the
        // default section.
        return new List<ParamItemType>()
        {
            Parameters.WritePropsToParamItem(
                NFCDataNames.NFC_DATA_ADDR_FUNC_DIM_010V_SETTING_NAME,
                "Dimming For 0-10V Setting",
                SectionNames.SECTION_DEFAULT,
                proptJsonTypes,
                reportTypes
            ),
        };
    }

    /// <summary>
    /// Reverses the scaling in GetParams, for example max_dim_vol 900 gives 9.0. Every assignment
    /// goes through its setter, so each one can redraw the curve and apply side effects such as the
    /// limit and reset changes. Props with other names are ignored.
    /// </summary>
    public void Update(ParamItemType item, bool? channel = false)
    {
        item.props.ForEach(a =>
        {
            if (a.name == "dimming_curve")
            {
                var value = (int)a.value;

                // First throws if no item in DimmingCurveSelections has the loaded code.
                DimmingCurveSelectedItem = DimmingCurveSelections.First(x => x.Value == value);
            }

            if (a.name == "max_dim_vol")
            {
                MaxDimVol = a.value / 100.0;
            }

            if (a.name == "min_dim_vol")
            {
                MinDimVol = a.value / 100.0;
            }

            if (a.name == "min_output")
            {
                MinOutput = a.value / 10.0;
            }

            if (a.name == "dim_to_zero")
            {
                DimToZero = (int)a.value == 1;
            }

            if (a.name == "lamp_on_vol")
            {
                LampOnVol = a.value / 100.0;
            }

            if (a.name == "lamp_off_vol")
            {
                LampOffVol = a.value / 100.0;
            }
        });
    }

    /// <summary>
    /// Turns the validator's result into a ValidationMessage. A failure carries exactly one
    /// message, the validator's error text. The curve code is passed as null when nothing is
    /// selected.
    /// </summary>
    public ValidationMessage Validate()
    {
        var result = Dim010VSettingValidator.Validate(new Dim010VSettingValidationInput
        {
            LabelPrefix = "Dimming For 0-10V Setting",
            DimToZero = DimToZero,
            DimmingCurve = DimmingCurveSelectedItem?.Value,
            MaxDimVol = MaxDimVol,
            MinDimVol = MinDimVol,
            MinOutput = MinOutput,
            LampOnVol = LampOnVol,
            LampOffVol = LampOffVol,
        });

        if (result.IsValid)
        {
            return new ValidationMessage
            {
                IsValid = true,
            };
        }

        return new ValidationMessage
        {
            IsValid = false,
            Messages = new List<string> { result.ErrorMessage },
        };
    }
}
