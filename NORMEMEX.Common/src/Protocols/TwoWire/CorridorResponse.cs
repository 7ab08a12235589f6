/*
 * Describes the 22-byte corridor reply. Pack = 1 places one byte per field with no padding, so
 * when marshalled each member sits at the offset noted beside it. The first six bytes are reserved
 * and held as an inline array, and the getters join the two bytes of each of the three run-on
 * times.
 */
using System.Runtime.InteropServices;

namespace NORMEMEX.Common.Protocols.TwoWire
{
    /// <summary>
    /// Parameter 0x34, in the order WriteCorridor sends it; run-on times are high byte first.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct CorridorResponse
    {
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 6)]
        public byte[] Reserved; // 0
        public byte Enable; // 6
        public byte LockIntoCorridorMode; // 7
        public byte FadeOnTime; // 8
        public byte OnLevel1; // 9
        public byte RunOnTime1High; // 10
        public byte RunOnTime1Low; // 11
        public byte FadeDownTime1; // 12
        public byte OnLevel2; // 13
        public byte RunOnTime2High; // 14
        public byte RunOnTime2Low; // 15
        public byte FadeDownTime2; // 16
        public byte OnLevel3; // 17
        public byte RunOnTime3High; // 18
        public byte RunOnTime3Low; // 19
        public byte FadeDownTime3; // 20
        public byte OnLevel4; // 21

        /// <summary>
        /// The high byte is shifted up 8 and ORed with the low byte: 0x01 and 0x2C give 300.
        /// </summary>
        public ushort RunOnTime1 => (ushort)(RunOnTime1High << 8 | RunOnTime1Low);
        public ushort RunOnTime2 => (ushort)(RunOnTime2High << 8 | RunOnTime2Low);
        public ushort RunOnTime3 => (ushort)(RunOnTime3High << 8 | RunOnTime3Low);
    }
}
