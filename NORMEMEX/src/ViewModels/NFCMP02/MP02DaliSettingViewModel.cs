/*
 * Moves a device's DALI settings over NFC. Writing first saves each value, exactly as it will be
 * sent, into the _written fields and then writes them. CheckAfterCompleting compares a fresh read
 * against those saved values rather than against the live properties, so edits made after Writing
 * do not affect the check. Reading unpacks the read record into the properties and splits the
 * combined fade byte into its two parts.
 */
using System.Collections.Generic;
using NORMEMEX.Interfaces;
using NORMEMEX.Common.Protocols.TwoWire;
using NORMEMEX.ViewModels.Interfaces;
using NORMEMEX.Common.Config;
using ReactiveUI.Fody.Helpers;

namespace NORMEMEX.ViewModels.NFCMP02
{
    public class MP02DaliSettingViewModel : ViewModelBase, IFunction
    {
        #region IFunction interface
        public FunctionNames FunctionName => FunctionNames.DaliSetting;
        public byte? Bit => null;
        [Reactive] public bool IsChecked { get; set; }
        [Reactive] public bool IsSupport { get; set; }
        public string MapAddress { get; set; } = null!;
        #endregion

        #region ATTRIBUTE
        [Reactive] public int DimmingCurve { get; set; }
        [Reactive] public int FadeTime { get; set; }
        [Reactive] public int FadeRate { get; set; }
        [Reactive] public int PowerOnLevel { get; set; }
        [Reactive] public int SystemFailureLevel { get; set; }
        [Reactive] public int PowerOnColorTemperature { get; set; }
        [Reactive] public int SystemFailureColorTemperature { get; set; }
        #endregion

        #region Private
        /// <summary>
        /// These hold the last values passed to WriteDaliSetting. Before any Writing they hold 0,
        /// which is what a check would then expect.
        /// </summary>
        private byte _writtenDimmingCurve;
        private byte _writtenFadeTimeFadeRate;
        private byte _writtenPowerOnLevel;
        private byte _writtenSystemFailureLevel;
        private ushort _writtenPowerOnColorTemperature;
        private ushort _writtenSystemFailureColorTemperature;
        #endregion

        /// <summary>
        /// Returns the message for the first field that differs, or an empty string when all six
        /// match.
        /// </summary>
        public string CheckAfterCompleting()
        {
            var readBack = NFCProtocol.Instance.ReadDaliSetting();
            if (readBack.DimmingCurve != _writtenDimmingCurve)
                return "Error in writing the DaliSetting (DimmingCurve)";

            if (readBack.FadeTimeFadeRate != _writtenFadeTimeFadeRate)
                return "Error in writing the DaliSetting (FadeTimeFadeRate)";

            if (readBack.PowerOnLevel != _writtenPowerOnLevel)
                return "Error in writing the DaliSetting (PowerOnLevel)";

            if (readBack.SystemFailureLevel != _writtenSystemFailureLevel)
                return "Error in writing the DaliSetting (SystemFailureLevel)";

            if (readBack.PowerOnColorTemperature != _writtenPowerOnColorTemperature)
                return "Error in writing the DaliSetting (PowerOnColorTemperature)";

            if (readBack.SystemFailureColorTemperature != _writtenSystemFailureColorTemperature)
                return "Error in writing the DaliSetting (SystemFailureColorTemperature)";
            return string.Empty;
        }
        public bool Reading(ReadingParameters item)
        {
            var response = NFCProtocol.Instance.ReadDaliSetting();

            DimmingCurve = response.DimmingCurve;
            // The combined byte carries the fade time in its upper four bits and the fade rate in
            // its lower four: 0x37 reads as FadeTime 3 and FadeRate 7.
            FadeTime = ((response.FadeTimeFadeRate >> 4) & 0xF);
            FadeRate = (response.FadeTimeFadeRate & 0xF);
            PowerOnLevel = response.PowerOnLevel;
            SystemFailureLevel = response.SystemFailureLevel;
            PowerOnColorTemperature = response.PowerOnColorTemperature;
            SystemFailureColorTemperature = response.SystemFailureColorTemperature;
            return true;
        }
        public ValidationMessage Validate()
        {
            // Always valid; range limits are applied only by the casts in Writing.
            return new ValidationMessage { IsValid = true };
        }
        public List<ParamItemType> Writing()
        {
            _writtenDimmingCurve = (byte)DimmingCurve;
            // Packing reverses that split: FadeTime 3 and FadeRate 7 give (3 << 4) | 7 = 0x37. A
            // FadeRate above 15 spills into the upper bits, and any FadeTime bits shifted past bit
            // 7 are dropped by the byte cast.
            _writtenFadeTimeFadeRate = (byte)((FadeTime << 4) | FadeRate);
            _writtenPowerOnLevel = (byte)PowerOnLevel;
            _writtenSystemFailureLevel = (byte)SystemFailureLevel;
            _writtenPowerOnColorTemperature = (ushort)PowerOnColorTemperature;
            _writtenSystemFailureColorTemperature = (ushort)SystemFailureColorTemperature;

            // Each color temperature goes out as two bytes: 4000 (0x0FA0) becomes high 0x0F and
            // low 0xA0. Shift binds tighter than &, so each high byte is (value >> 8) & 0xFF.
            DaliSettingResponse daliSettingResponse = new()
            {
                DimmingCurve = _writtenDimmingCurve,
                FadeTimeFadeRate = _writtenFadeTimeFadeRate,
                PowerOnLevel = _writtenPowerOnLevel,
                SystemFailureLevel = _writtenSystemFailureLevel,
                PowerOnColorTemperatureHigh = (byte)((int)_writtenPowerOnColorTemperature >> 8 & 0xFF),
                PowerOnColorTemperatureLow = (byte)((int)_writtenPowerOnColorTemperature & 0xFF),
                SystemFailureColorTemperatureHigh = (byte)((int)_writtenSystemFailureColorTemperature >> 8 & 0xFF),
                SystemFailureColorTemperatureLow = (byte)((int)_writtenSystemFailureColorTemperature & 0xFF)
            };

            NFCProtocol.Instance.WriteDaliSetting(daliSettingResponse);
            
            return new();
        }
    }
}
