/*
 * Holds driver diagnostics as display strings and fills them from one received byte frame. Every
 * field starts as "-" and stays so until UpdateParams gets a frame whose first byte is 0x1C and
 * fourth byte is 0x01; other frames are ignored and leave earlier values in place. DataUtils
 * decodes each field from a fixed byte offset, and the reactive properties notify the view when
 * they change.
 */
using NORMEMEX.ViewModels;
using ReactiveUI.Fody.Helpers;
using NORMEMEX.Common.Utils;
using System.Linq;

namespace NORMEMEX.ViewModels.Controls.Configs.DataModels
{
    public class DiagnosticDriverDataViewModel : ViewModelBase
    {
        [Reactive] public string OperatingTime { get; set; }          // Hours
        [Reactive] public string StartCounter { get; set; }           // Starts
        [Reactive] public string SupplyVoltage { get; set; }          // V(RMS)
        [Reactive] public string SupplyVoltageFrequency { get; set; } // Hz
        [Reactive] public string PowerFactor { get; set; }            
        [Reactive] public string OverallFailureCondition { get; set; }
        [Reactive] public string OverallFailureConditionCounter { get; set; }
        [Reactive] public string SupplyUnderVoltage { get; set; }
        [Reactive] public string SupplyUnderVoltageCounter { get; set; }
        [Reactive] public string SupplyOverVoltage { get; set; }
        [Reactive] public string SupplyOverVoltageCounter { get; set; }
        [Reactive] public string OutputPowerLimitation { get; set; }
        [Reactive] public string OutputPowerLimitationCounter { get; set; }
        [Reactive] public string ThermalDerating { get; set; }
        [Reactive] public string ThermalDeratingCounter { get; set; }
        [Reactive] public string ThermalShutdown { get; set; }
        [Reactive] public string ThermalShutdownCounter { get; set; }
        [Reactive] public string Temperature { get; set; }             // °C
        [Reactive] public string OutputCurrentPercentage { get; set; } // %

        /// <summary>
        /// The placeholders keep the view showing "-" before the first frame.
        /// </summary>
        public DiagnosticDriverDataViewModel()
        {
            OperatingTime = "-";
            StartCounter = "-";
            SupplyVoltage = "-";
            SupplyVoltageFrequency = "-";
            PowerFactor = "-";
            OverallFailureCondition = "-";
            OverallFailureConditionCounter = "-";
            SupplyUnderVoltage = "-";
            SupplyUnderVoltageCounter = "-";
            Temperature = "-";
            SupplyOverVoltage = "-";
            SupplyOverVoltageCounter = "-";
            OutputPowerLimitation = "-";
            OutputPowerLimitationCounter = "-";
            ThermalDerating = "-";
            ThermalDeratingCounter = "-";
            ThermalShutdown = "-";
            ThermalShutdownCounter = "-";
            OutputCurrentPercentage = "-";
        }

        /// <summary>
        /// Indexes are read directly, so a matching frame must hold at least 29 bytes (indexes 0 to
        /// 28), and any frame at least 4, or an IndexOutOfRangeException is thrown.
        /// </summary>
        public void UpdateParams(byte[] data)
        {
            if (data[0] == 0x1C && data[3] == 0x01)
            {
                // The first three fields span several bytes: four from index 4 for operating time,
                // three from 8 for starts and two from 11 for supply voltage. Each slice goes to
                // DataUtils with a factor and a decimal count, and the property comments give the
                // units as hours, starts and volts.
                OperatingTime = DataUtils.MultiBytesToDoubleStringValue(data.Skip(4).Take(4).ToArray(), 3600, 2).ToString();
                StartCounter = DataUtils.MultiBytesToDoubleStringValue(data.Skip(8).Take(3).ToArray(), 1, 0).ToString();
                SupplyVoltage = DataUtils.MultiBytesToDoubleStringValue(data.Skip(11).Take(2).ToArray(), 10, 1).ToString();
                SupplyVoltageFrequency = DataUtils.ByteToValue(data[13], false, 0);
                PowerFactor = DataUtils.ByteToValue(data[14], false, 2);
                // Bytes 15 to 26 come in pairs: a condition byte decoded with the flag true, then
                // its counter byte decoded with the flag false.
                OverallFailureCondition = DataUtils.ByteToValue(data[15], true, 0);
                OverallFailureConditionCounter = DataUtils.ByteToValue(data[16], false, 0);
                SupplyUnderVoltage = DataUtils.ByteToValue(data[17], true, 0);
                SupplyUnderVoltageCounter = DataUtils.ByteToValue(data[18], false, 0);
                SupplyOverVoltage = DataUtils.ByteToValue(data[19], true, 0);
                SupplyOverVoltageCounter = DataUtils.ByteToValue(data[20], false, 0);
                OutputPowerLimitation = DataUtils.ByteToValue(data[21], true, 0);
                OutputPowerLimitationCounter = DataUtils.ByteToValue(data[22], false, 0);
                ThermalDerating = DataUtils.ByteToValue(data[23], true, 0);
                ThermalDeratingCounter = DataUtils.ByteToValue(data[24], false, 0);
                ThermalShutdown = DataUtils.ByteToValue(data[25], true, 0);
                ThermalShutdownCounter = DataUtils.ByteToValue(data[26], false, 0);
                // Temperature uses its own conversion rather than ByteToValue.
                Temperature = DataUtils.ByteToTemperature(data[27]);
                OutputCurrentPercentage = DataUtils.ByteToValue(data[28], false, 1);
            }
        }
    }
}
