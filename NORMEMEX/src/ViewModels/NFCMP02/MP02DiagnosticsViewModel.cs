/*
 * Reads two four-byte running-time counters from the device over TwoWireProtocol and shows each
 * divided by 3600. Nothing is written or checked. Writing sends nothing, Validate always passes,
 * CheckAfterCompleting always reports success, and the function starts checked.
 */
using NORMEMEX.Common.Config;
using NORMEMEX.Common.Protocols.TwoWire;
using NORMEMEX.Common.Utils;
using NORMEMEX.Interfaces;
using NORMEMEX.ViewModels.Interfaces;
using ReactiveUI.Fody.Helpers;
using System.Collections.Generic;

namespace NORMEMEX.ViewModels.NFCMP02
{
    public class MP02DiagnosticsViewModel : ViewModelBase, IFunction
    {
        [Reactive] public double? SystemOnTime { get; set; }
        [Reactive] public double? TotalLampOnTime { get; set; }
        public byte? Bit => null;
        public FunctionNames FunctionName => FunctionNames.Diagnostices;
        [Reactive] public bool IsChecked { get; set; }

        [Reactive] public bool IsSupport { get; set; }
        public string MapAddress { get; set; }

        public List<ParamItemType> Writing()
        {
            return [];
        }

        public bool Reading(ReadingParameters item)
        {
            var resp = TwoWireProtocol.Instance.ReadDiagnostic();

            // The bytes go to CommonUtils.BytesToLong in field order 0 to 3. Dividing by 3600.0
            // keeps the fraction, so a counter of 5400 shows as 1.5.
            var bytes = new byte[] { resp.system_on_time_0, resp.system_on_time_1, resp.system_on_time_2, resp.system_on_time_3 };
            var longDiagnosticValue = CommonUtils.BytesToLong(bytes, false);
            SystemOnTime = longDiagnosticValue / 3600.0;

            var bytes4 = new byte[] { resp.lamp_on_time_0, resp.lamp_on_time_1, resp.lamp_on_time_2, resp.lamp_on_time_3 };
            var longDiagnosticValue2 = CommonUtils.BytesToLong(bytes4, false);
            TotalLampOnTime = longDiagnosticValue2 / 3600.0;

            return true;
        }

        public ValidationMessage Validate()
        {
            return new ValidationMessage()
            {
                IsValid = true,
            };
        }

        public string CheckAfterCompleting()
        {
            return string.Empty;
        }

        public MP02DiagnosticsViewModel()
        {
            // Starts checked, while the DC emergency function leaves IsChecked at its default of
            // false.
            this.IsChecked = true;
        }
    }
}
