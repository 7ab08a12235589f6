using System.Runtime.InteropServices;

namespace NORMEMEX.Common.Protocols.TwoWire
{
    /// <summary>
    /// Reply to parameter 0x15: the AOC current (as WriteAocCurrent sends it) and the maximum the
    /// driver allows, each high byte first.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct AocResponse
    {
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 6)]
        public byte[] Reserved; // 0
        public byte AocCurrentHigh; // 6
        public byte AocCurrentLow; // 7
        public byte AocMaxCurrentHigh; // 8
        public byte AocMaxCurrentLow; // 9

        public ushort AocCurrent => (ushort)(AocCurrentHigh << 8 | AocCurrentLow);
        public ushort AocMaxCurrent => (ushort)(AocMaxCurrentHigh << 8 | AocMaxCurrentLow);
    }
}
