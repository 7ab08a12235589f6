/*
 * Moves channel 1's DC emergency settings between the device, over NFCProtocol, and the shared
 * BaseVM.Channel01VM. Reading copies the device's fields into the view model. Writing packs the
 * same fields into a DCEmergencyResponse and sends it. CheckAfterCompleting reads the device again
 * and compares it with whatever the view model holds at that moment.
 */
using NORMEMEX.Common.Config;
using NORMEMEX.Common.Protocols.TwoWire;
using NORMEMEX.Interfaces;
using NORMEMEX.ViewModels.Controls.Configs;
using NORMEMEX.ViewModels.Interfaces;
using Avalonia.Controls;
using Avalonia.Threading;
using ReactiveUI.Fody.Helpers;
using System.Collections.Generic;
using System.Formats.Asn1;
using System.Reactive;

namespace NORMEMEX.ViewModels.NFCMP02
{
    public class MP02DCEmergencyViewModel : ViewModelBase, IFunction
    {
        public FunctionNames FunctionName => FunctionNames.DC_Emergency;
        public byte? Bit => 0;

        [Reactive] public bool IsChecked { get; set; }
        [Reactive] public bool IsSupport { get; set; }
        public string MapAddress { get; set; }
        /// <summary>
        /// Compares the fields in a fixed order and returns only the first mismatch. An empty
        /// string means all five matched. A null level or colour temperature is compared as 0, the
        /// same default Writing sends.
        /// </summary>
        public string CheckAfterCompleting()
        {
            var resp = NFCProtocol.Instance.ReadDcEmergency();

            // A flag counts as set only when the device returns exactly 1. Any other value is
            // treated as off, here and in Reading.
            if((resp.Enable == 1) != BaseVM.Channel01VM.Enabled)
            {
                return "Error writing DC Emergency (enable)";
            }
            else if((resp.DCLightLevelLocked == 1) != BaseVM.Channel01VM.EnableDCLightLevelLocked)
            {
                return "Error writing DC Emergency (light lock)";
            }
            else if ((resp.DALIParameterLocked == 1) != BaseVM.Channel01VM.EnableDCLigtParameterLocked)
            {
                return "Error writing DC Emergency (dali lock)";
            }
            else if(resp.EmergencyLevel != (byte)(BaseVM.Channel01VM.EmergencyLevelVM.Value ?? 0))
            {
                return "Error writing DC Emergency (level)";
            }
            else if(resp.EmergencyColorTemp != (byte)(BaseVM.Channel01VM.EmergencyColorTemperatureVM.Value ?? 0))
            {
                return "Error writing DC Emergency (color)";
            }

            return string.Empty;
        }

        public bool Reading(ReadingParameters item)
        {
            var resp = NFCProtocol.Instance.ReadDcEmergency();

            var vm = BaseVM.Channel01VM;
            // Any flag value other than 1, such as 2, is shown as off.
            vm.Enabled = resp.Enable == 1;
            vm.EnableDCLightLevelLocked = resp.DCLightLevelLocked == 1;
            vm.EnableDCLigtParameterLocked = resp.DALIParameterLocked == 1;
            vm.EmergencyLevelVM.Value = resp.EmergencyLevel;
            vm.EmergencyColorTemperatureVM.Value = resp.EmergencyColorTemp;

            return true;
        }

        public ValidationMessage Validate()
        {
            return BaseVM.Validate();
        }

        public List<ParamItemType> Writing()
        {
            var protocol = NFCProtocol.Instance;
            var resp = new DCEmergencyResponse();
            var vm = BaseVM.Channel01VM;
            resp.Enable = (byte)(vm.Enabled ? 1 : 0);
            resp.DCLightLevelLocked = (byte)(vm.EnableDCLightLevelLocked ? 1 : 0);
            resp.DALIParameterLocked = (byte)(vm.EnableDCLigtParameterLocked ? 1 : 0);
            resp.EmergencyLevel = (byte)(vm.EmergencyLevelVM.Value ?? 0);
            resp.EmergencyColorTemp = (byte)(vm.EmergencyColorTemperatureVM.Value ?? 0);
            // The second colour temperature field is always sent as 0, and no view model value
            // feeds it.
            resp.EmergencyColorTemp2 = 0;

            protocol.WriteDcEmergency(resp);

            // No parameter items are reported back, since the write has already gone out directly
            // through the protocol.
            return new List<ParamItemType>();
        }

		/// <summary>
		/// This single instance is the state that Reading, Writing, Validate and
		/// CheckAfterCompleting all share.
		/// </summary>
		public DCEmergencySubpageViewModel BaseVM { get; set; } = new DCEmergencySubpageViewModel();
    }
}
