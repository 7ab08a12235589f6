using System.Runtime.InteropServices;

namespace NORMEMEX.Common.Protocols.TwoWire
{
    /// <summary>
    /// Reply to parameter 0x05 (read only): maximum and minimum current, each high byte first.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct LEDResponse
    {
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 6)]
        public byte[] Reserved; // 0
        public byte MaximumHigh; // 6
        public byte MaximumLow; // 7
        public byte MinimumHigh; // 8
        public byte MinimumLow; // 9

        public ushort Maximum => (ushort)(MaximumHigh << 8 | MaximumLow);
        public ushort Minimum => (ushort)(MinimumHigh << 8 | MinimumLow);
    }
}
