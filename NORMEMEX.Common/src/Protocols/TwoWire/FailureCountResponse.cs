/*
 * Eleven-byte reply: after reserved bytes 0-5 and Version at 6, the driver's peak temperature and
 * three fault counters fill offsets 7-10. Each is one unsigned byte, so its range is 0-255 with no
 * negatives.
 */
using System.Runtime.InteropServices;

namespace NORMEMEX.Common.Protocols.TwoWire
{
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct FailureCountResponse
    {
        public byte Reserved; // 0
        public byte Reserved2; // 1
        public byte Reserved3; // 2
        public byte Reserved4; // 3
        public byte Reserved5; // 4
        public byte Reserved6; // 5
        public byte Version; // 6
        public byte DriverHighestTemperature; // 7(摄氏度)
        public byte DriverOverTempCount; // 8
        public byte LoadOpenCurrentCount; // 9(开路)
        public byte LoadShortCurrentCount; // 10(短路)
    }
}
