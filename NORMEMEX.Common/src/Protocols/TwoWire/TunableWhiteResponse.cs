/*
 * Maps the 19-byte tunable white reply with Pack = 1: six reserved bytes, then six 16-bit values
 * each split into a high and a low byte, then a raw mode byte at offset 18. Each getter rebuilds
 * one value as high << 8 | low; the shift binds tighter than the OR, so no brackets are needed.
 */
using System.Runtime.InteropServices;

namespace NORMEMEX.Common.Protocols.TwoWire
{
    /// <summary>
    /// Parameter 0x2B, in the order WriteTunableWhite sends it: six values high byte first, then
    /// the DT8 operation mode.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct TunableWhiteResponse
    {
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 6)]
        public byte[] Reserved; // 0
        public byte AocWarmWhiteHigh; // 6
        public byte AocWarmWhiteLow; // 7
        public byte AocCoolWhiteHigh; // 8
        public byte AocCoolWhiteLow; // 9
        public byte PhysicalWarmestHigh; // 10
        public byte PhysicalWarmestLow; // 11
        public byte PhysicalCoolestHigh; // 12
        public byte PhysicalCoolestLow; // 13
        public byte TcWarmestHigh; // 14
        public byte TcWarmestLow; // 15
        public byte TcCoolestHigh; // 16
        public byte TcCoolestLow; // 17
        public byte DT8OperationMode; // 18

        /// <summary>
        /// High 0x0B and low 0xB8 give 3000.
        /// </summary>
        public ushort AocWarmWhite => (ushort)(AocWarmWhiteHigh << 8 | AocWarmWhiteLow);
        public ushort AocCoolWhite => (ushort)(AocCoolWhiteHigh << 8 | AocCoolWhiteLow);
        public ushort PhysicalWarmest => (ushort)(PhysicalWarmestHigh << 8 | PhysicalWarmestLow);
        public ushort PhysicalCoolest => (ushort)(PhysicalCoolestHigh << 8 | PhysicalCoolestLow);
        public ushort TcWarmest => (ushort)(TcWarmestHigh << 8 | TcWarmestLow);
        public ushort TcCoolest => (ushort)(TcCoolestHigh << 8 | TcCoolestLow);
    }
}
