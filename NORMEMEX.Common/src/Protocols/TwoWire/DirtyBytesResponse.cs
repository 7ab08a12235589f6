/*
 * Ten-byte reply with no padding: six reserved bytes, then Bit1 to Bit4 at offsets 6-9, each a
 * full byte field rather than a single bit.
 */
using System.Runtime.InteropServices;

namespace NORMEMEX.Common.Protocols.TwoWire
{
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct DirtyBytesResponse
    {
        public byte Reserved; // 0
        public byte Reserved2; // 1
        public byte Reserved3; // 2
        public byte Reserved4; // 3
        public byte Reserved5; // 4
        public byte Reserved6; // 5
        public byte Bit1; // 6
        public byte Bit2; // 7
        public byte Bit3; // 8
        public byte Bit4; // 9
    }
}
