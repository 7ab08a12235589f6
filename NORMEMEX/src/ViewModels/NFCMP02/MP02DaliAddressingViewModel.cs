/*
 * Links the channel 1 DALI short address to the device over NFC. Writing sends the address
 * selected in BaseVM, CheckAfterCompleting reads it back and compares it, and Reading selects the
 * matching entry in BaseVM's address list.
 */
using NORMEMEX.ViewModels.Controls.Configs;
using NORMEMEX.ViewModels.Controls.Models;
using System.Collections.Generic;
using System.Linq;
using NORMEMEX.Interfaces;
using NORMEMEX.ViewModels.Interfaces;
using NORMEMEX.Common.Protocols.TwoWire;
using NORMEMEX.Common.Config;
using ReactiveUI.Fody.Helpers;

namespace NORMEMEX.ViewModels.NFCMP02
{
    public class MP02DaliAddressingViewModel : ViewModelBase, IFunction
    {
        #region IFunction interface
        public FunctionNames FunctionName => FunctionNames.DaliAddressing;
        public byte? Bit => 0;
        [Reactive] public bool IsChecked { get; set; }
        [Reactive] public bool IsSupport { get; set; }
        public string MapAddress { get; set; } = null!;
        #endregion

        public string CheckAfterCompleting()
        {
            var response = NFCProtocol.Instance.ReadDaliAddress();

            // Only the short address is verified; a missing selection is expected as 0, matching
            // what Writing sends.
            if (response.Channel1ShortAddress != (byte)(BaseVM.Channel01VM.DALIAddress?.Value ?? 0))
                return "Error writing DALI addressing (short)";
            return string.Empty;
        }
        public bool Reading(ReadingParameters item)
        {
            var response = NFCProtocol.Instance.ReadDaliAddress();

            // If the read address has no entry in AddressList, the previous selection is left in
            // place.
            var fItem = BaseVM.Channel01VM.AddressList.FirstOrDefault(x => x.Value == response.Channel1ShortAddress);
            if (fItem != null)
            {
                BaseVM.Channel01VM.DALIAddress = fItem;
            }
            return true;
        }
        public ValidationMessage Validate()
        {
            // Validation is handed to the shared subpage view model, so its rules decide whether
            // this function may be written.
            return BaseVM.Validate();
        }
        public List<ParamItemType> Writing()
        {
            var nFCProtocol = NFCProtocol.Instance;
            var daliAddressResponse = new DaliAddressResponse();
            daliAddressResponse.Channel1ShortAddress = (byte)(BaseVM.Channel01VM.DALIAddress?.Value ?? 0);
            // The group address is always written as 0 and is not part of the check.
            daliAddressResponse.Channel1GroupAddress = 0;
            nFCProtocol.WriteDaliAddress(daliAddressResponse);
            return new();
        }
        #region Private

        #region ATTRIBUTE
        public DALIAddressingSubpageViewModel BaseVM { get; set; } = new DALIAddressingSubpageViewModel(true);
        #endregion
        #endregion
    }
}
