/*
 * Lays out a 14-byte reply byte by byte: six reserved bytes, then four channel short addresses at
 * offsets 6-9 and four channel group addresses at 10-13. Channel n is at 5 + n and 9 + n.
 */
using System.Runtime.InteropServices;

namespace NORMEMEX.Common.Protocols.TwoWire
{
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct DaliAddressResponse
    {
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 6)]
        public byte[] Reserved;
        /* 单色使用channel1,双色channel1,2,三色1-3,四色1-4 */
        public byte Channel1ShortAddress; // 6
        public byte Channel2ShortAddress; // 7
        public byte Channel3ShortAddress; // 8
        public byte Channel4ShortAddress; // 9
        public byte Channel1GroupAddress; // 10
        public byte Channel2GroupAddress; // 11
        public byte Channel3GroupAddress; // 12
        public byte Channel4GroupAddress; // 13
    }
}
