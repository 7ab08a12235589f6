/*
 * Placeholder function for the OEM view: Reading always returns false, Writing sends nothing and
 * returns an empty list, Validate always passes and CheckAfterCompleting always reports no error.
 */
using System.Collections.Generic;
using NORMEMEX.Interfaces;
using NORMEMEX.ViewModels.Interfaces;

using NORMEMEX.Common.Config;
using NORMEMEX.Common.Protocols.TwoWire;
using ReactiveUI.Fody.Helpers;

namespace NORMEMEX.ViewModels.NFCMP02
{
    public class MP02OEMViewModel : ViewModelBase, IFunction
    {
        /// <summary>
        /// Reports PasswordProtection as its function name, not a separate OEM entry.
        /// </summary>
        public FunctionNames FunctionName => FunctionNames.PasswordProtection;
        
        public byte? Bit => null;
        
        [Reactive] public bool IsChecked { get; set; } 

        [Reactive] public bool IsSupport { get; set; }
        
        public string MapAddress { get; set; }

        public string CheckAfterCompleting()
        {
            return string.Empty;
        }

        public bool Reading(ReadingParameters item)
        {
            return false;
        }

        public ValidationMessage Validate()
        {
            return new ValidationMessage() { IsValid = true };
        }

        public List<ParamItemType> Writing()
        {
            return new List<ParamItemType>();
        } 
    } //MP02OEM
}
