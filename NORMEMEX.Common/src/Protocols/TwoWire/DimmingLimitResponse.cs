/*
 * Nine-byte reply: after six reserved bytes come Enable at 6 and the minimum and maximum dim
 * percentages at 7 and 8.
 */
using System.Runtime.InteropServices;

namespace NORMEMEX.Common.Protocols.TwoWire
{
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct DimmingLimitResponse
    {
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 6)]
        public byte[] Reserved;
        public byte Enable; // 6
        public byte MinDimPercentage; // 7
        public byte MaxDimPercentage; // 8
    }
}
