/*
 * Seven bytes, marshalled sequentially by default: six reserved bytes, then SlowLightTime at
 * offset 6.
 */
using System.Runtime.InteropServices;

namespace NORMEMEX.Common.Protocols.TwoWire
{
    public struct StartUpTimeResponse
    {
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 6)]
        public byte[] Reserved; // 0
        public byte SlowLightTime; // 6
    }
}
