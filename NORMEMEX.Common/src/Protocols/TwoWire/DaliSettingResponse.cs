/*
 * Maps the 18-byte DALI setting reply with Pack = 1: the six reserved header bytes come first,
 * then one byte per field at the offsets noted. Only the two colour temperatures span two bytes
 * and are joined by the getters; the levels and the fade byte stay raw.
 */
using System.Runtime.InteropServices;

namespace NORMEMEX.Common.Protocols.TwoWire
{
    /// <summary>
    /// Parameter 0x2F as WriteDaliSetting sends it after its six zero header bytes; colour
    /// temperatures are high byte first.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct DaliSettingResponse
    {
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 6)]
        public byte[] Reserved; // 0
        public byte DimmingCurve; // 6
        public byte FadeTimeFadeRate; // 7
        public byte Reserve; // 8
        public byte Reserve2; // 9
        public byte PowerOnLevel; // 10
        public byte PowerOnColorTemperatureHigh; // 11
        public byte PowerOnColorTemperatureLow; // 12
        public byte Reserve3; // 13
        public byte SystemFailureLevel; // 14
        public byte SystemFailureColorTemperatureHigh; // 15
        public byte SystemFailureColorTemperatureLow; // 16
        public byte Reserve4; // 17

        /// <summary>
        /// High 0x0F and low 0xA0 give 4000.
        /// </summary>
        public ushort PowerOnColorTemperature => (ushort)(PowerOnColorTemperatureHigh << 8 | PowerOnColorTemperatureLow);
        public ushort SystemFailureColorTemperature => (ushort)(SystemFailureColorTemperatureHigh << 8 | SystemFailureColorTemperatureLow);
    }
}
