/*
 * Holds three luminaire ratings as display strings, with backing fields and RaiseAndSetIfChanged
 * so the view sees each change. The constructor sets each to "-", and UpdateParams overwrites them
 * only from a frame whose first byte is 0x07 and fourth byte is 0x01.
 */
using NORMEMEX.Common.Utils;
using ReactiveUI;
using System.Linq;

namespace NORMEMEX.ViewModels.Controls.Configs.DataModels
{
    public class DiagnosticLuminaireDataViewModel : ViewModelBase
    {
        private string ratedMedianUsefulLifeOfLuminaire;
        public string RatedMedianUsefulLifeOfLuminaire
        {
            get { return ratedMedianUsefulLifeOfLuminaire; }
            set { this.RaiseAndSetIfChanged(ref ratedMedianUsefulLifeOfLuminaire, value); }
        }

        private string internalControlGearRefrenceTemperature;
        public string InternalControlGearRefrenceTemperature
        {
            get { return internalControlGearRefrenceTemperature; }
            set { this.RaiseAndSetIfChanged(ref internalControlGearRefrenceTemperature, value); }
        }

        private string ratedMedianUsefulLightSourceStarts;
        public string RatedMedianUsefulLightSourceStarts
        {
            get { return ratedMedianUsefulLightSourceStarts; }
            set { this.RaiseAndSetIfChanged(ref ratedMedianUsefulLightSourceStarts, value); }
        }


        /// <summary>
        /// A matching frame must hold at least 8 bytes. Byte 4 is one value, byte 5 is a
        /// temperature, and bytes 6 and 7 form a two-byte value passed with factor 0.01 and no
        /// decimals.
        /// </summary>
        public void UpdateParams(byte[] data)
        {
            if (data[0] != 0x07 || data[3] != 0x01)
                return;

            RatedMedianUsefulLifeOfLuminaire = DataUtils.ByteToValue(data[4], false, 0);
            InternalControlGearRefrenceTemperature = DataUtils.ByteToTemperature(data[5]);
            RatedMedianUsefulLightSourceStarts = DataUtils.MultiBytesToDoubleStringValue(data.Skip(6).Take(2).ToArray(), 0.01, 0);
        }

        public DiagnosticLuminaireDataViewModel()
        {
            RatedMedianUsefulLifeOfLuminaire = "-";
            InternalControlGearRefrenceTemperature = "-";
            RatedMedianUsefulLightSourceStarts = "-";
        }
    }
}
