/*
 * Holds light source diagnostics and fills them from one received byte frame whose first byte is
 * 0x20 and fourth byte is 0x01; other frames are ignored. Most fields are display strings that
 * start as "-". The resettable start counter and on-time are kept as int and decimal instead, so
 * they read 0 until the first frame. DataUtils decodes each field from a fixed offset, and the
 * reactive properties notify the view.
 */
using NORMEMEX.Common.Utils;
using NORMEMEX.ViewModels;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using System;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;

namespace NORMEMEX.ViewModels.Controls.Configs.DataModels
{
    public class DiagnosticLightSourceDataViewModel : ViewModelBase
    {
        [Reactive] public int StartCounterResettable { get; set; }
        [Reactive] public string StartCounter { get; set; }
        [Reactive] public decimal OnTimeResettable { get; set; }
        [Reactive] public string OnTime { get; set; }                 // hour
        [Reactive] public string LightSourceVoltage { get; set; }
        [Reactive] public string LightSourceCurrent { get; set; }
        [Reactive] public string OverallFailureCondition { get; set; }
        [Reactive] public string OverallFailureConditionCounter { get; set; }
        [Reactive] public string Temperature { get; set; }             // °C
        [Reactive] public string ShortCircuit { get; set; }
        [Reactive] public string ShortCircuitCounter { get; set; }
        [Reactive] public string OpenCircuit { get; set; }
        [Reactive] public string OpenCircuitCounter { get; set; }
        [Reactive] public string ThermalDerating { get; set; }
        [Reactive] public string ThermalDeratingCounter { get; set; }
        [Reactive] public string ThermalShutdown { get; set; }
        [Reactive] public string ThermalShutdownCounter { get; set; }

        public ReactiveCommand<string, Unit> ChangeResettableValueCommand { get; set; }

        public DiagnosticLightSourceDataViewModel()
        {
            StartCounter = "-";
            OnTime = "-";
            LightSourceVoltage = "-";
            LightSourceCurrent = "-";
            OverallFailureCondition = "-";
            OverallFailureConditionCounter = "-";
            Temperature = "-";
            ShortCircuit = "-";
            ShortCircuitCounter = "-";
            OpenCircuit = "-";
            OpenCircuitCounter = "-";
            ThermalDerating = "-";
            ThermalDeratingCounter = "-";
            ThermalShutdown = "-";
            ThermalShutdownCounter = "-";

            ChangeResettableValueCommand = ReactiveCommand.CreateFromTask<string>(async (name) =>
            {
                if (name == "STARTCOUNTER")
                {
                }
                else if (name == "ONTIME")
                {
                }
            });
        }

        /// <summary>
        /// A matching frame needs at least 33 bytes (indexes 0 to 32), and any frame at least 4,
        /// because indexes are read directly.
        /// </summary>
        public void UpdateParams(byte[] data)
        {
            if (data[0] == 0x20 && data[3] == 0x01)
            {
                // Each counter comes twice: the resettable copy from bytes 4 to 6 and 10 to 13,
                // and the plain copy from 7 to 9 and 14 to 17. Both on-time slices pass 3600 with
                // two decimals, and Convert.ToInt32 rounds the start-counter decimal to the
                // nearest whole number.
                StartCounterResettable = Convert.ToInt32(DataUtils.MultiBytesToDecimal(data.Skip(4).Take(3).ToArray(), 1.0m, 0));
                StartCounter = DataUtils.MultiBytesToDoubleStringValue(data.Skip(7).Take(3).ToArray(), 1, 0);
                OnTimeResettable = DataUtils.MultiBytesToDecimal(data.Skip(10).Take(4).ToArray(), 3600, 2);
                OnTime = DataUtils.MultiBytesToDoubleStringValue(data.Skip(14).Take(4).ToArray(), 3600, 2);
                // Voltage is two bytes from index 18 with factor 10 and one decimal; current is
                // two bytes from index 20 with factor 1 and no decimals.
                LightSourceVoltage = DataUtils.MultiBytesToDoubleStringValue(data.Skip(18).Take(2).ToArray(), 10, 1);
                LightSourceCurrent = DataUtils.MultiBytesToDoubleStringValue(data.Skip(20).Take(2).ToArray(), 1, 0);
                // Bytes 22 to 31 are condition and counter pairs, with the condition read using
                // the flag true and its counter using false; byte 32 is the temperature.
                OverallFailureCondition = DataUtils.ByteToValue(data[22], true, 0);
                OverallFailureConditionCounter = DataUtils.ByteToValue(data[23], false, 0);
                ShortCircuit = DataUtils.ByteToValue(data[24], true, 0);
                ShortCircuitCounter = DataUtils.ByteToValue(data[25], false, 0);
                OpenCircuit = DataUtils.ByteToValue(data[26], true, 0);
                OpenCircuitCounter = DataUtils.ByteToValue(data[27], false, 0);
                ThermalDerating = DataUtils.ByteToValue(data[28], true, 0);
                ThermalDeratingCounter = DataUtils.ByteToValue(data[29], false, 0);
                ThermalShutdown = DataUtils.ByteToValue(data[30], true, 0);
                ThermalShutdownCounter = DataUtils.ByteToValue(data[31], false, 0);
                Temperature = DataUtils.ByteToTemperature(data[32]);
            }
        }
    }
}
