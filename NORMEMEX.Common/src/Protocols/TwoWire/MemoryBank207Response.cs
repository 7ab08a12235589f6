/*
 * Maps a 14-byte reply: after six reserved bytes come two identical four-byte sets, suffix 0 at
 * offsets 6-9 and suffix 1 at 10-13. Each set splits its starts count into High and Low bytes.
 */
using System.Runtime.InteropServices;

namespace NORMEMEX.Common.Protocols.TwoWire
{
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct MemoryBank207Response
    {
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 6)]
        public byte[] Reserved;
        
        public byte RatedMedianUsefulLifeOfLuminaire0;
        public byte InternalControlGearReferenceTemperature0;
        public byte RatedMedianUsefulLightSourceStarts0High;
        public byte RatedMedianUsefulLightSourceStarts0Low;
        
        public byte RatedMedianUsefulLifeOfLuminaire1;
        public byte InternalControlGearReferenceTemperature1;
        public byte RatedMedianUsefulLightSourceStarts1High;
        public byte RatedMedianUsefulLightSourceStarts1Low;
    }
}
