/*
 * Holds two groups of rated-life values, each a lifetime, a reference temperature and a 16-bit
 * start count, and moves them between the UI and the NFC protocol's memory bank 207 calls. Reading
 * loads the bank into the bindable int properties, joining each start count from its high and low
 * bytes. Writing narrows the properties to bytes, keeps those bytes in private fields and sends
 * them as one block. CheckAfterCompleting reads the bank back and compares it against those kept
 * bytes, so it only means something after Writing has run in the same instance.
 */
using System.Collections.Generic;
using NORMEMEX.Interfaces;
using NORMEMEX.ViewModels.Interfaces;

using NORMEMEX.Common.Config;
using NORMEMEX.Common.Protocols.TwoWire;
using ReactiveUI.Fody.Helpers;

namespace NORMEMEX.ViewModels.NFCMP02
{
    public class MP02MemoryBank207ViewModel : ViewModelBase, IFunction
    {
        public FunctionNames FunctionName => FunctionNames.MemoryBank207;
        
        public byte? Bit => null;
        
        [Reactive] public bool IsChecked { get; set; } 

        [Reactive] public bool IsSupport { get; set; }
        
        public string MapAddress { get; set; }
        
        [Reactive] public string MemoryBank207TagTitle { get; set; }
        
        [Reactive] public int RatedMedianUsefulLifeOfLuminaire0 { get; set; }
        
        [Reactive] public int InternalControlGearReferenceTemperature0 { get; set; }
        
        [Reactive] public int RatedMedianUsefulLightSourceStarts0 { get; set; }
        
        [Reactive] public int RatedMedianUsefulLifeOfLuminaire1 { get; set; }
        
        [Reactive] public int InternalControlGearReferenceTemperature1 { get; set; }
        
        [Reactive] public int RatedMedianUsefulLightSourceStarts1 { get; set; }

        /// <summary>
        /// Exact bytes sent by the last Writing call, kept so CheckAfterCompleting compares against
        /// what was actually transmitted rather than the current properties, which the UI may have
        /// changed since; all are 0 until Writing runs.
        /// </summary>
        private byte _writtenRatedMedianUsefulLifeOfLuminaire0;
        private byte _writtenInternalControlGearReferenceTemperature0;
        private byte _writtenRatedMedianUsefulLightSourceStarts0High;
        private byte _writtenRatedMedianUsefulLightSourceStarts0Low;
        private byte _writtenRatedMedianUsefulLifeOfLuminaire1;
        private byte _writtenInternalControlGearReferenceTemperature1;
        private byte _writtenRatedMedianUsefulLightSourceStarts1High;
        private byte _writtenRatedMedianUsefulLightSourceStarts1Low;

        /// <summary>
        /// Re-reads the bank and checks the fields in send order, returning a message naming the
        /// first one that differs, or an empty string when all match.
        /// </summary>
        public string CheckAfterCompleting()
        {
            

            var res = NFCProtocol.Instance.ReadMemoryBank207();
            if (res.RatedMedianUsefulLifeOfLuminaire0 != _writtenRatedMedianUsefulLifeOfLuminaire0)
            {
                return "Error in writing the MemoryBank207 (RatedMedianUsefulLifeOfLuminaire0)";
            }
            if (res.InternalControlGearReferenceTemperature0 != _writtenInternalControlGearReferenceTemperature0)
            {
                return "Error in writing the MemoryBank207 (InternalControlGearReferenceTemperature0)";
            }
            // The start count is compared as two bytes, so a mismatch in either half reports the
            // whole count.
            if (res.RatedMedianUsefulLightSourceStarts0High != _writtenRatedMedianUsefulLightSourceStarts0High ||
                res.RatedMedianUsefulLightSourceStarts0Low != _writtenRatedMedianUsefulLightSourceStarts0Low)
            {
                return "Error in writing the MemoryBank207 (RatedMedianUsefulLightSourceStarts0)";
            }
            if (res.RatedMedianUsefulLifeOfLuminaire1 != _writtenRatedMedianUsefulLifeOfLuminaire1)
            {
                return "Error in writing the MemoryBank207 (RatedMedianUsefulLifeOfLuminaire1)";
            }
            if (res.InternalControlGearReferenceTemperature1 != _writtenInternalControlGearReferenceTemperature1)
            {
                return "Error in writing the MemoryBank207 (InternalControlGearReferenceTemperature1)";
            }
            if (res.RatedMedianUsefulLightSourceStarts1High != _writtenRatedMedianUsefulLightSourceStarts1High ||
                res.RatedMedianUsefulLightSourceStarts1Low != _writtenRatedMedianUsefulLightSourceStarts1Low)
            {
                return "Error in writing the MemoryBank207 (RatedMedianUsefulLightSourceStarts1)";
            }
            // Empty string means every byte matched.
            return string.Empty;
        }

        /// <summary>
        /// Always returns true; the item parameter is not used.
        /// </summary>
        public bool Reading(ReadingParameters item)
        {
            var res = NFCProtocol.Instance.ReadMemoryBank207();
            RatedMedianUsefulLifeOfLuminaire0 = res.RatedMedianUsefulLifeOfLuminaire0;
            InternalControlGearReferenceTemperature0 =res.InternalControlGearReferenceTemperature0;
            // Rebuilds the 16-bit count big-endian, e.g. high 0x03 and low 0xE8 give (3 << 8) |
            // 232 = 1000.
            RatedMedianUsefulLightSourceStarts0 = (res.RatedMedianUsefulLightSourceStarts0High << 8) | res.RatedMedianUsefulLightSourceStarts0Low;
            RatedMedianUsefulLifeOfLuminaire1 = res.RatedMedianUsefulLifeOfLuminaire1;
            InternalControlGearReferenceTemperature1 = res.InternalControlGearReferenceTemperature1;
            RatedMedianUsefulLightSourceStarts1 = (res.RatedMedianUsefulLightSourceStarts1High << 8) | res.RatedMedianUsefulLightSourceStarts1Low;
            return true;
        }

        public ValidationMessage Validate()
        {
            return new ValidationMessage() { IsValid = true };
        }

        /// <summary>
        /// Sends the current property values and returns an empty list.
        /// </summary>
        public List<ParamItemType> Writing()
        { 
            // The byte casts keep only the low 8 bits, so an out-of-range value such as 300 is
            // sent and stored as 44, and the later check compares against 44.
            _writtenRatedMedianUsefulLifeOfLuminaire0 = (byte)RatedMedianUsefulLifeOfLuminaire0;
            _writtenInternalControlGearReferenceTemperature0 = (byte)InternalControlGearReferenceTemperature0;
            // Splits the start count into two bytes, e.g. 1000 (0x03E8) becomes high 3 and low
            // 232; bits above 16 are dropped.
            _writtenRatedMedianUsefulLightSourceStarts0High = (byte)((RatedMedianUsefulLightSourceStarts0 >> 8) & 0xFF);
            _writtenRatedMedianUsefulLightSourceStarts0Low = (byte)(RatedMedianUsefulLightSourceStarts0 & 0x00FF);
            _writtenRatedMedianUsefulLifeOfLuminaire1 =  (byte)RatedMedianUsefulLifeOfLuminaire1;
            _writtenInternalControlGearReferenceTemperature1 = (byte)InternalControlGearReferenceTemperature1;
            _writtenRatedMedianUsefulLightSourceStarts1High = (byte)((RatedMedianUsefulLightSourceStarts1 >> 8) & 0xFF);
            _writtenRatedMedianUsefulLightSourceStarts1Low = (byte)(RatedMedianUsefulLightSourceStarts1 & 0x00FF);
             
            List<byte> dataList = new List<byte>();
             
            // Six zero bytes come before the data, so the block is 14 bytes with the values at
            // offsets 6 through 13 in this order.
            dataList.AddRange( new byte[6] );
            dataList.Add(_writtenRatedMedianUsefulLifeOfLuminaire0 );
            dataList.Add(_writtenInternalControlGearReferenceTemperature0);
            dataList.Add(_writtenRatedMedianUsefulLightSourceStarts0High ); // High
            dataList.Add(_writtenRatedMedianUsefulLightSourceStarts0Low);  // Low
            dataList.Add(_writtenRatedMedianUsefulLifeOfLuminaire1);
            dataList.Add(_writtenInternalControlGearReferenceTemperature1);
            dataList.Add(_writtenRatedMedianUsefulLightSourceStarts1High);  // High
            dataList.Add(_writtenRatedMedianUsefulLightSourceStarts1Low);  // Low
            NFCProtocol.Instance.WriteMemoryBank207(dataList.ToArray()); 
            return new List<ParamItemType>();
        } 
    } //MemoryBank207
}
