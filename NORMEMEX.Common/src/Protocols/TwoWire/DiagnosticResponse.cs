/*
 * Unpacks a 17-byte reply: reserved bytes 0-5, version at 6, system on-time bytes 7-10, lamp
 * on-time bytes 11-14, and driver and lamp temperature bytes at 15 and 16. The four-byte times
 * stay split into separate fields.
 */
using System.Runtime.InteropServices;

namespace NORMEMEX.Common.Protocols.TwoWire
{
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct DiagnosticResponse
    {
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 6)]
        /* 保留 */
        public byte[] Reserved;
        public byte version;
        public byte system_on_time_0;
        public byte system_on_time_1;
        public byte system_on_time_2;
        public byte system_on_time_3;
        public byte lamp_on_time_0;
        public byte lamp_on_time_1;
        public byte lamp_on_time_2;
        public byte lamp_on_time_3;
        public byte temp_driver;
        public byte temp_lamp;
        
    }
}
