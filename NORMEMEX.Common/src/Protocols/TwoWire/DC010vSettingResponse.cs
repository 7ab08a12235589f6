/*
 * Maps the 18-byte setting reply field by field with Pack = 1, so after six reserved bytes each
 * member sits at the offset noted beside it. The getters join the high and low bytes of each
 * 16-bit value and turn the dim-to-zero byte into a flag.
 */
using System.Runtime.InteropServices;

namespace NORMEMEX.Common.Protocols.TwoWire
{
    /// <summary>
    /// Parameter 0x2F in the order Write010vData sends it; voltages (x100) and the minimum output
    /// (x10) are high byte first.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct DC010vSettingResponse
    {
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 6)]
        public byte[] Reserved; // 0
        public byte DimmingCurve; // 6
        public byte MaxDimVolHigh; // 7
        public byte MaxDimVolLow; // 8
        public byte MinDimVolHigh; // 9
        public byte MinDimVolLow; // 10
        public byte MinOutputHigh; // 11
        public byte MinOutputLow; // 12
        public byte DimToZeroByte; // 13
        public byte LampOnVolHigh; // 14
        public byte LampOnVolLow; // 15
        public byte LampOffVolHigh; // 16
        public byte LampOffVolLow; // 17

        /// <summary>
        /// For example, high 0x03 and low 0xE8 give 1000, which at x100 is 10.00 V.
        /// </summary>
        public ushort MaxDimVol => (ushort)(MaxDimVolHigh << 8 | MaxDimVolLow);
        public ushort MinDimVol => (ushort)(MinDimVolHigh << 8 | MinDimVolLow);
        public ushort MinOutput => (ushort)(MinOutputHigh << 8 | MinOutputLow);
        /// <summary>
        /// Any nonzero byte reads as true, not only 1.
        /// </summary>
        public bool DimToZero => DimToZeroByte != 0;
        public ushort LampOnVol => (ushort)(LampOnVolHigh << 8 | LampOnVolLow);
        public ushort LampOffVol => (ushort)(LampOffVolHigh << 8 | LampOffVolLow);
    }
}
