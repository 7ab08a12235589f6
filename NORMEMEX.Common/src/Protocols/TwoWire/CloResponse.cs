/*
 * Maps a 46-byte reply onto named fields. Sequential layout with Pack = 1 places each byte field
 * directly after the previous one with no padding, so Marshal can copy a byte buffer straight into
 * the struct. Bytes 0-13 hold header and settings, and sixteen Time/Percentage pairs fill offsets
 * 14-45.
 */
using System.Runtime.InteropServices;

namespace NORMEMEX.Common.Protocols.TwoWire
{
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct CloResponse
    {
        public byte Reserved;  // 0
        public byte Reserved2; // 1
        public byte Reserved3; // 2
        public byte Reserved4; // 3
        public byte Reserved5; // 4
        public byte Reserved6; // 5
        /// <summary>
        /// Version sits at offset 6, right after the six reserved bytes.
        /// </summary>
        public byte Version; // 6
        public byte Reserved7; // 7
        public byte Reserved8; // 8
        public byte Reserved9; // 9
        public byte Reserved10; // 10
        public byte Reserved11; // 11
        public byte Reserved12; // 12
        public byte Enable; // 13

        /* Dynamic period (0:off 1:on) / Time0(hour,max 16), Percentage0(%)*/
        public byte Time0; // 14
        public byte Percentage0; // 15

        /* 保留16种可能 */
        public byte Time1;
        /// <summary>
        /// Pair n starts at 14 + 2n: Time1 is at 16 and Percentage1 at 17, while Time15 is at 44
        /// and Percentage15 at 45, the last byte.
        /// </summary>
        public byte Percentage1;
        public byte Time2;
        public byte Percentage2;
        public byte Time3;
        public byte Percentage3;
        public byte Time4;
        public byte Percentage4;
        public byte Time5;
        public byte Percentage5;
        public byte Time6;
        public byte Percentage6;
        public byte Time7;
        public byte Percentage7;
        public byte Time8;
        public byte Percentage8;
        public byte Time9;
        public byte Percentage9;
        public byte Time10;
        public byte Percentage10;
        public byte Time11;
        public byte Percentage11;
        public byte Time12;
        public byte Percentage12;
        public byte Time13;
        public byte Percentage13;
        public byte Time14;
        public byte Percentage14;
        public byte Time15;
        public byte Percentage15;
    }
}
