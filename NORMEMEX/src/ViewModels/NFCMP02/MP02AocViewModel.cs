/*
 * Handles the AOC current setting of an NFC device. Reading fetches the current value and the
 * device maximum from the protocol singleton and, on success, copies the product's current limits
 * from the interface view model. Writing sends AOCCurrentValue to the device, and
 * CheckAfterCompleting reads the device again to confirm the value was stored.
 */
using NORMEMEX.Interfaces;
using NORMEMEX.Common.Config;
using ReactiveUI.Fody.Helpers;
using System.Collections.Generic;
using System.Linq;
using NORMEMEX.Common.Protocols.TwoWire;
using NORMEMEX.ViewModels.Interfaces;

namespace NORMEMEX.ViewModels.NFCMP02
{
    public class MP02AocViewModel : ViewModelBase, IFunction
    {
        #region IFunction implement

        public FunctionNames FunctionName => FunctionNames.Aoc;

        public byte? Bit => 0;

        [Reactive]
        public bool IsChecked { get; set; }

        [Reactive]
        public bool IsSupport { get; set; }

        [Reactive]
        public int MaxCurrent { get; set; }
        [Reactive]
        public int MinCurrent { get; set; }

        public int AocMaxCurrent { get; set; }

        #endregion
        public string MapAddress { get; set; }

        [Reactive]
        public int AOCCurrentValue { get; set; }
        /// <summary>
        /// write the device
        /// </summary>

        public List<ParamItemType> Writing()
        {
            // The value goes straight to the device, so no parameter items are returned.
            NFCProtocol.Instance.WriteAocCurrent(AOCCurrentValue);

            return [];
        }



        public bool Reading(ReadingParameters item)
        {
            (AOCCurrentValue, AocMaxCurrent ) = NFCProtocol.Instance.ReadAocCurrent();



            // A read of -1 or 0 counts as a failure, and MaxCurrent and MinCurrent then keep their
            // previous values.
            if (AOCCurrentValue == -1 || AOCCurrentValue == 0)
            {
                return false;
            }

            // If no interface view model is resolved, the limits keep their previous values but
            // the read still succeeds.
            var mp02InterfaceViewModel = App.NFCMP02ServiceProvider.GetService<MP02InterfaceViewModel>();
            if (mp02InterfaceViewModel != null)
            {
                // get min and max current from product basic info
                MaxCurrent = mp02InterfaceViewModel.ProductBasicInfo.MaxCurrent;
                MinCurrent = mp02InterfaceViewModel.ProductBasicInfo.MinCurrent;

            }

            return true;
        }

        public ValidationMessage Validate()
        {
            // Always reports valid, whatever AOCCurrentValue holds.
            return new ValidationMessage
            {
                IsValid = true
            };
        }

        public string CheckAfterCompleting()
        {
            // Only the current value (Item1) of a fresh read is compared; the maximum is ignored.
            var value = NFCProtocol.Instance.ReadAocCurrent().Item1;

            if(value!= AOCCurrentValue)
            {
                // A non-empty string signals failure, and an empty string means the written value
                // matched.
                return "Error in writing the AOC";
            }
            return string.Empty;
        }
    }
}
