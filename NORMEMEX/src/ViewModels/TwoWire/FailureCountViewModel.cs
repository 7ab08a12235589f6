/*
 * Shows four failure counters read from the driver over the two-wire protocol as display strings.
 * It writes nothing to the device, and its validation and completion check always pass. Its Bit is
 * null, so it adds no bit to the dirty-byte mask. Writing, Reading and Validate are explicit
 * interface members, so callers reach them only through IFunction.
 */
using NORMEMEX.Common.Config;
using NORMEMEX.Common.Protocols.TwoWire;
using NORMEMEX.Common.Utils;
using NORMEMEX.Interfaces;
using NORMEMEX.ViewModels.Interfaces;
using ReactiveUI.Fody.Helpers;
using System;
using System.Collections.Generic;
using static SkiaSharp.HarfBuzz.SKShaper;


namespace NORMEMEX.ViewModels.TwoWire
{
    public class FailureCountViewModel : ViewModelBase, IFunction
    {
        public byte? Bit => null;

        [Reactive]
        public string DriverHighestTemperature { get; set; }

        [Reactive]
        public string DriverOverTempCount { get; set; }

        [Reactive]
        public string LoadOpenCurrentCount { get; set; }

        [Reactive]
        public string LoadShortCurrentCount { get; set; }

        public FunctionNames FunctionName => FunctionNames.FailureCount;

        [Reactive]
        public bool IsChecked { get; set; } = true;

        [Reactive]
        public bool IsSupport { get; set; } = true;

        public string MapAddress { get => throw new System.NotImplementedException(); set => throw new System.NotImplementedException(); }

        /// <summary>
        /// No counter is written back, so an empty list is returned.
        /// </summary>
        List<ParamItemType> IFunction.Writing()
        {
            var items = new List<ParamItemType>();
            return items;
        }

        bool IFunction.Reading(ReadingParameters item)
        {
            // Each counter arrives as a single byte and goes through ToStr before it is shown.
            FailureCountResponse failureCountData = TwoWireProtocol.Instance.ReadFailureCount();

            DriverHighestTemperature = ToStr(failureCountData.DriverHighestTemperature);

            DriverOverTempCount = ToStr(failureCountData.DriverOverTempCount);

            LoadOpenCurrentCount = ToStr(failureCountData.LoadOpenCurrentCount);

            LoadShortCurrentCount = ToStr(failureCountData.LoadShortCurrentCount);


            return true;
        }

        /// <summary>
        /// A byte of 0xFF is shown as "-" rather than 255; any other value, including 0, is shown
        /// as its decimal number.
        /// </summary>
        private string ToStr(byte bt)
        {
            if (bt == 0xFF)
            {
                return "-";
            }
            else
            {
                return bt.ToString();
            }
        }

        ValidationMessage IFunction.Validate()
        {
            return new ValidationMessage { IsValid = true };
        }

        public string CheckAfterCompleting()
        {
            return string.Empty;
        }
    }
}
