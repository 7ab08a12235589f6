/*
 * Ten-byte reply: Enable at offset 6 and LuminaireEndOfLife at 7. As a single byte, the
 * end-of-life value tops out at 255.
 */
using System.Runtime.InteropServices;

namespace NORMEMEX.Common.Protocols.TwoWire
{
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct EndOfLifeResponse
    {
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 6)]
        public byte[] Reserved; // 0
        public byte Enable; // 6(0:off 1: start)
        public byte LuminaireEndOfLife; // 7(单位小时)
        public byte Reserve1; // 8
        public byte Reserve2; // 9
    }
}
