/*
 * Backs the 0–10 V dimming settings: it holds the dimming voltages, minimum output, dim-to-zero
 * flag and lamp on/off thresholds, and redraws an OxyPlot output-versus-voltage curve when most of
 * them change. GenerateCurve picks the logarithmic, linear or S-curve builder from the selected
 * curve item's Value. Each builder then replaces PlotModel with a fresh model and keeps its series
 * in _series so the next redraw can clear it. Writing scales voltages to hundredths of a volt and
 * output to tenths of a percent before sending them through TwoWireProtocol. Reading divides
 * device values by the same factors and pushes them back through the setters, and
 * CheckAfterCompleting re-reads the device to compare.
 */
using NORMEMEX.Common.Config;
using NORMEMEX.Common.Helpers;
using NORMEMEX.Common.Protocols.TwoWire;
using NORMEMEX.Interfaces;
using NORMEMEX.ViewModels.Controls.Configs;
using NORMEMEX.ViewModels.Interfaces;
using DynamicData;
using OxyPlot;
using OxyPlot.Axes;
using OxyPlot.Series;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reactive.Linq;

namespace NORMEMEX.ViewModels.NFCMP02
{
    public class MP02Dim010vViewModel : ViewModelBase, IFunction
    {
        public FunctionNames FunctionName => FunctionNames.Dim_010V;

        public byte? Bit => 0x08;

        private DimmingCureveItem _dimmingCurveSelectedItem;
        /// <summary>
        /// Series of the last built curve; GenerateCurve empties it before a rebuild, and each
        /// builder replaces it with a new one.
        /// </summary>
        private LineSeries _series;

        /// <summary>
        /// Defaults used until a read: full output at 9 V, dimming from 1.5 V, 1 % minimum output,
        /// lamp thresholds 0.9 V on and 0.7 V off. A null in any of the five values the builders
        /// check makes them return without drawing.
        /// </summary>
        private double? _maxDimVol = 9;
        private double? _minDimVol = 1.5;
        private double? _minOutput = 1;
        private double? _minOutPutMinimum = 0.1;
        private bool _dimToZero = true;
        private double? _lampOnVol = 0.9;
        private double? _lampOffVol = 0.7;

        [Reactive] public bool IsChecked { get; set; } = true;
        [Reactive] public bool IsSupport { get; set; }
        public DimmingCureveItem DimmingCurveSelectedItem
        {
            get => _dimmingCurveSelectedItem;
            // Redraws even when the same item is set again; a null selection leaves the plot
            // empty.
            set
            {
                this.RaiseAndSetIfChanged(ref _dimmingCurveSelectedItem, value);
                GenerateCurve();
            }
        }
        /// <summary>
        /// Each item's Value is the curve code sent to the device and tested by GenerateCurve: 0
        /// logarithmic, 1 linear, 2 S-curve.
        /// </summary>
        [Reactive] public ObservableCollection<DimmingCureveItem> DimmingCurveSelections { get; set; } = new ObservableCollection<DimmingCureveItem>() { new DimmingCureveItem() { Name = "Logarithmic Curve", Value = 0 }, new DimmingCureveItem() { Name = "Linear Curve", Value = 1 }, new DimmingCureveItem() { Name = "S-Curve", Value = 2 } };

        [Reactive] public PlotModel PlotModel { get; set; } = new PlotModel();
        public double? MaxDimVol
        {
            get => _maxDimVol;
            set
            {
                // The old value is captured first because RaiseAndSetIfChanged stores the new one,
                // so the later comparison rebuilds the curve only on a real change.
                var oldval = _maxDimVol;

                this.RaiseAndSetIfChanged(ref _maxDimVol, value);
                if (oldval != value)
                {
                    GenerateCurve();
                }
            }
        }
        public double? MinDimVol
        {
            get => _minDimVol;
            set
            {
                var oldval = _minDimVol;

                this.RaiseAndSetIfChanged(ref _minDimVol, value);
                if (oldval != value)
                {
                    GenerateCurve();
                }
            }
        }
        public double? MinOutput
        {
            get => _minOutput;
            set
            {
                var oldval = _minOutput;

                this.RaiseAndSetIfChanged(ref _minOutput, value);
                if (oldval != value)
                {
                    GenerateCurve();
                }
            }
        }
        /// <summary>
        /// Only raises change notification; unlike the other values it does not redraw the curve.
        /// </summary>
        public double? MinOutPutMinimum { get => _minOutPutMinimum; set => this.RaiseAndSetIfChanged(ref _minOutPutMinimum, value); }
        public bool DimToZero
        {
            get => _dimToZero;
            set
            {
                this.RaiseAndSetIfChanged(ref _dimToZero, value);
                // Dim-to-zero publishes a MinDimVol band of 0.8–1.7 V, otherwise 0.75–1.25 V. Only
                // the bounds change; the current MinDimVol is not clamped to them.
                if (value)
                {
                    MinDimVolMaxValue = 1.7;
                    MinDimVolMinValue = 0.8;
                }
                else
                {
                    MinDimVolMaxValue = 1.25;
                    MinDimVolMinValue = 0.75;
                }
                // Always redraws, because the flag decides whether each builder adds the off/on
                // threshold points.
                GenerateCurve();
            }
        }
        public double? LampOnVol
        {
            get => _lampOnVol;
            set
            {
                var oldval = _lampOnVol;

                this.RaiseAndSetIfChanged(ref _lampOnVol, value);
                if (oldval != value)
                {
                    // The new on-threshold becomes the upper limit for the off-threshold, and the
                    // off-threshold resets to 0.5 V. That assignment redraws through LampOffVol's
                    // setter, and GenerateCurve below redraws again. Because of the reset, code
                    // loading both values must set LampOnVol first.
                    LampOffVolMaxValue = value;
                    LampOffVol = 0.5;
                    GenerateCurve();
                }
            }
        }
        public double? LampOffVol
        {
            get => _lampOffVol;
            set
            {
                var oldval = _lampOffVol;

                this.RaiseAndSetIfChanged(ref _lampOffVol, value);
                if (oldval != value)
                {
                    GenerateCurve();
                }
            }
        }
        /// <summary>
        /// Bounds for the input controls; the initial MinDimVol band matches the default DimToZero
        /// of true.
        /// </summary>
        [Reactive] public double? MinDimVolMaxValue { get; set; } = 1.7;
        [Reactive] public double? MinDimVolMinValue { get; set; } = 0.8;
        [Reactive] public double? LampOffVolMaxValue { get; set; } = 0.8;

        public string MapAddress { get; set; }

        /// <summary>
        /// Nothing is drawn at construction, since GenerateCurve returns early while no curve item
        /// is selected.
        /// </summary>
        public MP02Dim010vViewModel()
        {
        }

        private void GenerateCurve()
        {
            // Emptying the old series first means an early return below leaves a blank curve
            // rather than a stale one.
            _series?.Points.Clear();
            if (DimmingCurveSelectedItem == null)
            {
                return;
            }
            else if (DimmingCurveSelectedItem.Value == 0)
            {
                SwitchToLogarithmicAxis();
            }
            else if (DimmingCurveSelectedItem.Value == 1)
            {
                SwitchToLinearAxis();
            }
            else
            {
                // Any Value other than 0 or 1 falls through to the S-curve.
                SwitchToSigmoid();
            }
        }

        #region 线性坐标轴
        public void SwitchToLinearAxis()
        {
            // Returns without building a model, so after GenerateCurve has cleared the old series
            // the plot stays empty.
            if (LampOffVol is null || LampOnVol is null || MinDimVol is null || MaxDimVol is null || MinOutput is null)
            {
                return;
            }
            else
            {
                var plotModel = new PlotModel();
                _series = new LineSeries { MarkerType = MarkerType.Circle, Background = OxyColors.White, Color = OxyColors.Blue };

                // With dim-to-zero the trace sits at 0 % up to the off-threshold, jumps to the
                // minimum output, runs to the on-threshold, drops to 0 % and climbs back, drawing
                // the off/on band as a loop. With the defaults the points are (0.01,0), (0.7,0),
                // (0.7,1), (0.9,1), (0.9,0), (0.9,1). Without it, output holds at the minimum from
                // near 0 V.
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
                {
                    _series.Points.Add(new DataPoint(0.01, MinOutput.Value));
                }
                // The linear part is one straight segment from (MinDimVol, MinOutput) to
                // (MaxDimVol, 100 %), then flat at 100 % to 10 V.
                _series.Points.Add(new DataPoint(MinDimVol.Value, MinOutput.Value));
                _series.Points.Add(new DataPoint(MaxDimVol.Value, 100));
                _series.Points.Add(new DataPoint(10, 100));

                // Both axes have fixed limits, so every curve is shown on the same 0–10 V by 0–100
                // % frame.
                LinearAxis xAxis = new LinearAxis
                {
                    Position = AxisPosition.Bottom,
                    Minimum = 0,
                    Maximum = 10,
                    Title = $"Voltage (V)",
                    MajorGridlineThickness = 1,
                    MajorGridlineStyle = LineStyle.Solid,
                    MajorGridlineColor = OxyColors.Gray
                };

                LinearAxis yAxis = new LinearAxis
                {
                    Position = AxisPosition.Left,
                    Minimum = 0,
                    Maximum = 100,
                    Title = $"Output (%)",
                    MajorGridlineThickness = 1,
                    MajorGridlineStyle = LineStyle.Solid,
                    MajorGridlineColor = OxyColors.Gray,
                    MajorStep = 20,
                };

                plotModel.Axes.Add(xAxis);
                plotModel.Axes.Add(yAxis);
                plotModel.Series.Add(_series);

                // Assigning a new model, rather than changing the old one, raises the PlotModel
                // change notification.
                PlotModel = plotModel;
            }
        }
        #endregion

        #region 对数坐标轴
        /// <summary>
        /// Uses the same threshold prefix as the linear curve, then replaces the straight segment
        /// with an exponential sampled every 0.01 V.
        /// </summary>
        public void SwitchToLogarithmicAxis()
        {
            if (LampOffVol is null || LampOnVol is null || MinDimVol is null || MaxDimVol is null || MinOutput is null) return;

            var plotModel = new PlotModel
            {
                Title = "",
                Background = OxyColors.White
            };

            // 创建曲线系列
            _series = new LineSeries
            {
                MarkerType = MarkerType.None,
                StrokeThickness = 2,
                Color = OxyColors.Blue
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
            {
                _series.Points.Add(new DataPoint(0.01, MinOutput.Value));
            }
            for (double vol = MinDimVol.Value; vol <= MaxDimVol.Value; vol += 0.01)
            {
                double dimRange = MaxDimVol.Value - MinDimVol.Value;
                // Rescales the position within the dimming band to 0–1000: (vol −
                // min)·100/(range/10) equals (vol − min)·1000/range, so with a 1.5–9 V band, 5.25
                // V gives 500.
                double dimVoltage = (vol - MinDimVol.Value) * 100 / (dimRange / 10);
                // The exponential is scaled by (100 − MinOutput)/100 and lifted by MinOutput on a
                // 0–1000 scale, then divided by 10 below to give percent. With MinOutput 1, the
                // band start gives (0.963 + 10 + 0.026)/10 ≈ 1.1 %. At the band end exp(6.935) ≈
                // 1028, so the result is ≈ (990 + 10.03)/10 ≈ 100 %.
                double dimm = 0.9731 * System.Math.Exp(0.006935 * dimVoltage) * ((100 - MinOutput.Value) / 100) + MinOutput.Value * 10 + 0.026;
                dimm = dimm / 10;
                _series.Points.Add(new DataPoint(vol, dimm));
            }
            // 创建坐标轴
            var xAxis = new LinearAxis
            {
                Position = AxisPosition.Bottom,
                Title = "Voltage (V)",
                Minimum = 0,
                Maximum = 10,
                MajorGridlineThickness = 1,
                MajorGridlineStyle = LineStyle.Solid,
                MajorGridlineColor = OxyColors.Gray
            };

            var yAxis = new LinearAxis
            {
                Position = AxisPosition.Left,
                Title = "Output (%)",
                Minimum = 0,
                Maximum = 100,
                MajorGridlineThickness = 1,
                MajorGridlineStyle = LineStyle.Solid,
                MajorGridlineColor = OxyColors.Gray,
                MajorStep = 20,
            };

            plotModel.Series.Add(_series);
            plotModel.Axes.Add(xAxis);
            plotModel.Axes.Add(yAxis);

            PlotModel = plotModel;
        }
        #endregion

        #region Sigmoid
        /// <summary>
        /// Uses the same threshold prefix, then a rise made of two parabolas across the dimming
        /// band, sampled every 0.1 V.
        /// </summary>
        public void SwitchToSigmoid()
        {
            if (LampOffVol is null || LampOnVol is null || MinDimVol is null || MaxDimVol is null || MinOutput is null) return;

            var plotModel = new PlotModel
            {
                Title = "",
                Background = OxyColors.White
            };
            _series = new LineSeries
            {
                MarkerType = MarkerType.None,
                StrokeThickness = 2,
                Color = OxyColors.Blue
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
            {
                _series.Points.Add(new DataPoint(0.01, MinOutput.Value));
            }
            // Works in tenths of a volt and tenths of a percent: vol steps by 1 (0.1 V) from
            // MinDimVol×10 to MaxDimVol×10, and output runs 0–1000 with OutputMin = MinOutput×10.
            for (double vol = MinDimVol.Value * 10; vol <= MaxDimVol.Value * 10; vol++)
            {
                double VoltageMin = MinDimVol.Value * 10;
                double VoltageMax = MaxDimVol.Value * 10;
                double OutputMin = MinOutput.Value * 10;

                double voltageMid = (VoltageMin + VoltageMax) / 2;
                double voltageG = 0;
                double voltageS = 0;

                // Below the midpoint output rises as a parabola from the band start; above it, an
                // inverted parabola approaches 1000 at the band end. S²/G²/500 with G = range/1000
                // equals 2000·S²/range², which is 500 at S = range/2. Both halves therefore meet
                // at 500 + OutputMin/2, keeping the curve continuous.
                if (vol < voltageMid)
                {
                    voltageG = (VoltageMax - VoltageMin) / 1000;
                    voltageS = vol - VoltageMin;
                    // With 1.5–9 V (15–90) and 1 % (OutputMin 10): vol 15 gives 10 (1 %). At vol
                    // 40, S = 25, so 2000·625/5625 ≈ 222.2 and output ≈ 222.2·0.99 + 10 ≈ 230 (23
                    // %).
                    voltageG = voltageS * voltageS / voltageG / voltageG / 500;
                    voltageS = voltageG * (1000 - OutputMin) / 1000 + OutputMin;
                }
                else
                {
                    voltageG = (VoltageMax - VoltageMin) / 1000;
                    voltageS = vol - VoltageMax;
                    voltageG = -voltageS * voltageS / voltageG / voltageG / 500;
                    // At vol equal to VoltageMax, S is 0 and output is exactly 1000 (100 %).
                    voltageS = voltageG * (1000 - OutputMin) / 1000 + 1000;
                }

                double Power = voltageS / 10;
                _series.Points.Add(new DataPoint(vol / 10, Power));
            }
            // These points end the trace at exactly (MaxDimVol, 100 %) even when the 0.1 V steps
            // miss it: for 9.05 V the loop stops at 90. The trace then holds 100 % to 10 V.
            _series.Points.Add(new DataPoint(MaxDimVol.Value, 100));
            _series.Points.Add(new DataPoint(10, 100));
            var xAxis = new LinearAxis
            {
                Position = AxisPosition.Bottom,
                Title = "Voltage (V)",
                Minimum = 0,
                Maximum = 10,
                MajorGridlineThickness = 1,
                MajorGridlineStyle = LineStyle.Solid,
                MajorGridlineColor = OxyColors.Gray
            };

            var yAxis = new LinearAxis
            {
                Position = AxisPosition.Left,
                Title = "Output (%)",
                Minimum = 0,
                Maximum = 100,
                MajorGridlineThickness = 1,
                MajorGridlineStyle = LineStyle.Solid,
                MajorGridlineColor = OxyColors.Gray,
                MajorStep = 20,
            };

            plotModel.Series.Add(_series);
            plotModel.Axes.Add(xAxis);
            plotModel.Axes.Add(yAxis);

            PlotModel = plotModel;
        }
        #endregion
        /// <summary>
        /// 删除S曲线
        /// </summary>
        public void RemoveSigmoidCurve(bool bo)
        {
            // True removes the Value 2 entry if present, and false appends one if missing, so
            // repeated calls never create duplicates; entries are matched by Value, not by name.
            if (bo)
            {
                var existingItem = DimmingCurveSelections.FirstOrDefault(x => x.Value == 2);
                if (existingItem != null)
                {
                    DimmingCurveSelections.Remove(existingItem);
                }
            }
            else
            {
                var existingItem = DimmingCurveSelections.FirstOrDefault(x => x.Value == 2);
                if (existingItem == null)
                {
                    DimmingCurveSelections.Add(new DimmingCureveItem { Name = "S-Curve", Value = 2 });
                }
            }
        }
        public List<NORMEMEX.Common.Config.ParamItemType> Writing()
        {
            // Returns null and sends nothing if any of these three is null. Lamp thresholds go out
            // as 0 when null, and a missing curve selection goes out as 0.
            if (MinDimVol is null || MaxDimVol is null || MinOutput is null) return null;
            // Each value becomes an integer split into low and high bytes with BytesHandler:
            // voltages in hundredths of a volt (9 V → 900, 1.5 V → 150), minimum output in tenths
            // of a percent (1 % → 10). Convert.ToInt32 rounds ties to even, like the Math.Round
            // calls in CheckAfterCompleting.
            DC010vSettingResponse data = new DC010vSettingResponse
            {
                DimmingCurve = (byte)(DimmingCurveSelectedItem?.Value ?? 0),
                MaxDimVolLow = BytesHandler.GetByteLow(Convert.ToInt32(MaxDimVol.Value * 100)),
                MaxDimVolHigh = BytesHandler.GetByteHigh(Convert.ToInt32(MaxDimVol.Value * 100)),
                MinDimVolLow = BytesHandler.GetByteLow(Convert.ToInt32(MinDimVol.Value * 100)),
                MinDimVolHigh = BytesHandler.GetByteHigh(Convert.ToInt32(MinDimVol.Value * 100)),
                MinOutputLow = BytesHandler.GetByteLow(Convert.ToInt32(MinOutput.Value * 10)),
                MinOutputHigh = BytesHandler.GetByteHigh(Convert.ToInt32(MinOutput.Value * 10)),
                DimToZeroByte = DimToZero ? (byte)1 : (byte)0,
                LampOnVolLow = BytesHandler.GetByteLow(Convert.ToInt32(LampOnVol.GetValueOrDefault() * 100)),
                LampOnVolHigh = BytesHandler.GetByteHigh(Convert.ToInt32(LampOnVol.GetValueOrDefault() * 100)),
                LampOffVolLow = BytesHandler.GetByteLow(Convert.ToInt32(LampOffVol.GetValueOrDefault() * 100)),
                LampOffVolHigh = BytesHandler.GetByteHigh(Convert.ToInt32(LampOffVol.GetValueOrDefault() * 100))
            };
            TwoWireProtocol.Instance.Write010vData(data);
            // After the write the caller gets an empty list, not null.
            return new List<ParamItemType>();
        }

        public bool Reading(ReadingParameters item)
        {
            var value = TwoWireProtocol.Instance.Read010vData();
            // A curve code with no matching entry, such as 2 after the S-curve was removed, leaves
            // the selection null and blanks the plot.
            var _selectedItem = DimmingCurveSelections.FirstOrDefault(x => x.Value == value.DimmingCurve);
            DimmingCurveSelectedItem = _selectedItem;
            // The divisions undo Writing's scaling. Each assignment goes through its setter and
            // may redraw the curve; DimToZero also resets the MinDimVol bounds.
            MaxDimVol = Convert.ToDouble(value.MaxDimVol) / 100;
            MinDimVol = Convert.ToDouble(value.MinDimVol) / 100;
            MinOutput = Convert.ToDouble(value.MinOutput) / 10;
            DimToZero = value.DimToZero;
            // LampOnVol must be assigned before LampOffVol, because a changed LampOnVol resets
            // LampOffVol to 0.5 V and would overwrite a value read earlier.
            LampOnVol = Convert.ToDouble(value.LampOnVol) / 100;
            LampOffVol = Convert.ToDouble(value.LampOffVol) / 100;
            return true;
        }

        public ValidationMessage Validate()
        {
            // Sends the label prefix and current values to the shared validator; a failure becomes
            // a ValidationMessage holding that one error message.
            var result = Dim010VSettingValidator.Validate(new Dim010VSettingValidationInput
            {
                LabelPrefix = "Dimming For 0-10V Setting",
                DimToZero = DimToZero,
                DimmingCurve = DimmingCurveSelectedItem?.Value,
                MaxDimVol = MaxDimVol,
                MinDimVol = MinDimVol,
                MinOutput = MinOutput,
                LampOnVol = LampOnVol,
                LampOffVol = LampOffVol
            });

            if (result.IsValid)
            {
                return new ValidationMessage() { IsValid = true };
            }

            return new ValidationMessage()
            {
                IsValid = false,
                Messages = new List<string>() { result.ErrorMessage }
            };
        }

        public string CheckAfterCompleting()
        {
            var data = TwoWireProtocol.Instance.Read010vData();
            // Compares the raw device values with the settings scaled by the same factors as
            // Writing. Null lamp thresholds compare as 0, as they were sent. A null MaxDimVol,
            // MinDimVol or MinOutput makes .Value throw InvalidOperationException instead of
            // reporting a mismatch.
            if (data.MaxDimVol != Math.Round((double)MaxDimVol!.Value * 100)
                || data.MinDimVol != Math.Round((double)MinDimVol!.Value * 100)
                || data.MinOutput != Math.Round((double)MinOutput.Value * 10)
                || data.DimToZero != DimToZero
                || data.LampOnVol != Math.Round(LampOnVol.GetValueOrDefault() * 100)
                || data.LampOffVol != Math.Round(LampOffVol.GetValueOrDefault() * 100)
                || data.DimmingCurve != DimmingCurveSelectedItem?.Value)
                return "Error in writing the 010v";
            // An empty string means every compared field matched.
            return string.Empty;
        }
    }
}
