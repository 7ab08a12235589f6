/*
 * Reads the driver's lamp-on time in seconds and shows it as hours, truncated to one decimal. An
 * edited value is written back as whole seconds, then reread to confirm the device holds what was
 * written. Reading must run before Writing, because Writing puts the seconds bytes into the _data
 * record that Reading loaded and sends that whole record. Bit 4 makes this function set 0x10 in
 * the dirty-byte mask when it is checked and supported.
 */
using NORMEMEX.Common.Config;
using NORMEMEX.Common.Protocols.TwoWire;
using NORMEMEX.Common.Utils;
using NORMEMEX.Interfaces;
using NORMEMEX.ViewModels.Interfaces;
using ReactiveUI.Fody.Helpers;
using System;
using System.Collections.Generic;
using static System.Runtime.InteropServices.JavaScript.JSType;
using static SkiaSharp.HarfBuzz.SKShaper;

namespace NORMEMEX.ViewModels.TwoWire
{
    public class LampOnTimeViewModel : ViewModelBase, IFunction
    {
        /// <summary>
        /// Exact seconds from the last read, kept so that an unedited hours value loses no
        /// precision on write.
        /// </summary>
        long LampOnTimeInSeconds;
        LampOnTimeResponse _data;

        public FunctionNames FunctionName => FunctionNames.LampOnTime;

        public byte? Bit => 4;

        [Reactive]
        public double? LampOnTimeInHours { get; set; }

        [Reactive]
        public bool IsChecked { get; set; } = true;

        [Reactive]
        public bool IsSupport { get; set; } = true;

        public string MapAddress { get => throw new System.NotImplementedException(); set => throw new System.NotImplementedException(); }

        public List<ParamItemType> Writing()
        {
            // A null hours value writes 1 hour, which is 3600 s. For example, 5000 s reads as 1.3
            // h, and leaving 1.3 in place writes 5000 s rather than 4680 s.
            var seconds = (LampOnTimeInHours ?? 1) * 60 * 60;
            // An hours value left as read keeps the exact seconds that were read.
            if (LampOnTimeInHours == Math.Floor(LampOnTimeInSeconds / (3600.0) * 10) / 10)
                seconds = LampOnTimeInSeconds;

            // 1.Write Lamp / Life Time
            var seconBytes = CommonUtils.SpitInt32ToBytes(Convert.ToInt32(seconds));
            // Convert.ToInt32 rounds to the nearest integer and throws OverflowException above
            // int.MaxValue seconds. These four bytes replace the ones in the record read earlier.
            _data.set_lamp_on_time_0 = seconBytes[0];
            _data.set_lamp_on_time_1 = seconBytes[1];
            _data.set_lamp_on_time_2 = seconBytes[2];
            _data.set_lamp_on_time_3 = seconBytes[3];


            TwoWireProtocol.Instance.WriteLampOnTime(_data);


            var items = new List<ParamItemType>();
            return items;
        }

        public bool Reading(ReadingParameters item)
        {
            _data = TwoWireProtocol.Instance.ReadLampOnTime();
            var lampTimeBytes = new byte[] { _data.set_lamp_on_time_0, _data.set_lamp_on_time_1, _data.set_lamp_on_time_2, _data.set_lamp_on_time_3 };
            LampOnTimeInSeconds = CommonUtils.BytesToLong(lampTimeBytes, false);
            var lampOnTimeInHours = LampOnTimeInSeconds / (3600.0);
            // Truncates rather than rounds: 5000 s is 1.388 h and shows as 1.3.
            LampOnTimeInHours = Math.Floor(lampOnTimeInHours * 10) / 10;
            return true;
        }

        public ValidationMessage Validate()
        {
            return new ValidationMessage { IsValid = true };
        }

        /// <summary>
        /// Compares the seconds that Writing stored in _data with a fresh read from the device. It
        /// returns an error message when they differ, and an empty string otherwise.
        /// </summary>
        public string CheckAfterCompleting()
        {
            var lampTimeBytes = new byte[] { _data.set_lamp_on_time_0, _data.set_lamp_on_time_1, _data.set_lamp_on_time_2, _data.set_lamp_on_time_3 };
            var lampTime = CommonUtils.BytesToLong(lampTimeBytes, false);

            var res = TwoWireProtocol.Instance.ReadLampOnTime();
            var lampAfterBytes = new byte[] { res.set_lamp_on_time_0, res.set_lamp_on_time_1, res.set_lamp_on_time_2, res.set_lamp_on_time_3 };
            var lampTimeAfter = CommonUtils.BytesToLong(lampAfterBytes, false);

            if (lampTime != lampTimeAfter)
            {
                return $"Error in writing the Lamp/Life Time";

            }
            return string.Empty;
        }
    }
}
