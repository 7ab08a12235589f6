/*
 * Edits the start-up time, a single byte the NFC protocol stores as SlowLightTime. Reading loads
 * it into StartUpTime, Writing sends it, and CheckAfterCompleting reads it back and compares it
 * with the current property.
 */
using System.Collections.Generic;
using NORMEMEX.Interfaces;
using NORMEMEX.ViewModels.Interfaces;

using NORMEMEX.Common.Config;
using NORMEMEX.Common.Protocols.TwoWire;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;

namespace NORMEMEX.ViewModels.NFCMP02
{
    public class MP02StartUpTimeViewModel : ViewModelBase, IFunction
    {
        //**********************************
        // properties - read/write parameters
        //**********************************
        public string MapAddress { get; set; } = string.Empty;

        public FunctionNames FunctionName => FunctionNames.StartUpTime;
        
        public byte? Bit => (byte)0;
        
        [Reactive] public bool IsChecked { get; set; } 

        [Reactive] public bool IsSupport { get; set; }
        
        private int? _StartUpTime = 0;
        /// <summary>
        /// Null from the UI, such as a cleared input box, is stored as 0 rather than kept as null.
        /// </summary>
        public int? StartUpTime
        {
            get => _StartUpTime;
            set
            {
                if (!value.HasValue)
                {
                    // When the value is already 0, setting 0 alone would raise no change, so it
                    // briefly goes to 1 and back to 0 to make bound views refresh and show 0.
                    if (_StartUpTime == 0)
                    {
                        this.RaiseAndSetIfChanged(ref _StartUpTime, 1);
                    }
                    this.RaiseAndSetIfChanged(ref _StartUpTime, 0);
                    return;
                }
                this.RaiseAndSetIfChanged(ref _StartUpTime, value);
            }
        }

        public string CheckAfterCompleting()
        {
            var responseBytes = NFCProtocol.Instance.ReadStartUpTime();
            
            // Compares against the current property, not a stored copy of the written value, so
            // edits made after Writing cause a mismatch.
            if (responseBytes.SlowLightTime != (byte)StartUpTime.GetValueOrDefault())
                return "Error in writing the StartUpTime (SlowLightTime)";  
            return string.Empty;
        }

        public bool Reading(ReadingParameters item)
        {
            var responseBytes = NFCProtocol.Instance.ReadStartUpTime();

            StartUpTime = responseBytes.SlowLightTime;

            return true;
        }

        public ValidationMessage Validate()
        {
            return new ValidationMessage() { IsValid = true };
        }

        public List<ParamItemType> Writing()
        { 
            var param = new StartUpTimeResponse();
            
            // Null is sent as 0, and values above 255 keep only their low 8 bits, e.g. 300 is sent
            // as 44.
            param.SlowLightTime = (byte)StartUpTime.GetValueOrDefault(); 
            
            NFCProtocol.Instance.WriteStartUpTime(param);
            
            return new List<ParamItemType>();
        } 
    } //MP02_StartUpTime
}
