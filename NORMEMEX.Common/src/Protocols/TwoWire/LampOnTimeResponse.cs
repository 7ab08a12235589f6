/*
 * Maps a 30-byte reply: reserved bytes 0-5, version at 6, flags at 10-12, four-byte lamp-on and
 * driver-lifetime splits at 14-17 and 22-25, and emergency settings from 26.
 */
using System.Runtime.InteropServices;

namespace NORMEMEX.Common.Protocols.TwoWire
{
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct LampOnTimeResponse
    {
        public byte Reserved; // 0
        public byte Reserved2; // 1
        public byte Reserved3; // 2
        public byte Reserved4; // 3
        public byte Reserved5; // 4
        public byte Reserved6; // 5
        public byte version; // 6
        public byte reserve0; // 7
        public byte reserve1; // 8
        public byte reserve2; // 9
        public byte dc_light_level_locked; // 10
        public byte dali_parameter_locked; // 11
        public byte emergency_enable; // 12
        public byte set_lamp_on_values_cmd; // 13
        public byte set_lamp_on_time_0; // 14
        public byte set_lamp_on_time_1; // 15
        public byte set_lamp_on_time_2; // 16
        public byte set_lamp_on_time_3; // 17
        public byte reserve3; // 18
        public byte reserve4; // 19
        public byte reserve5; // 20
        public byte set_driver_lifetime_values_cmd; // 21
        public byte set_driver_lifetime_0; // 22
        public byte set_driver_lifetime_1; // 23
        public byte set_driver_lifetime_2; // 24
        public byte set_driver_lifetime_3; // 25
        public byte emergency_level; // 26
        /// <summary>
        /// With Pack = 1 this short stays unaligned at offsets 27-28 in host byte order, so on
        /// little-endian hosts byte 27 is the low byte. Because it is signed, raw values above
        /// 32767 read as negative, and reserve6 lands at 29.
        /// </summary>
        public short emergency_color_temperature; // 27
        public byte reserve6; // 29
    }
}
