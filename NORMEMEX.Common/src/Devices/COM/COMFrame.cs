/*
 * Holds frame payload bytes; ParseResponseFrame returns a frame with empty Data for any input.
 */
using System;

namespace NORMEMEX.Common.Devices.COM
{
    public class COMFrame
    {
        public static COMFrame ParseResponseFrame(byte[] frameData)
        {
            return new COMFrame();
        }

        public byte[] Data { get; set; } = Array.Empty<byte>();
    }
}
