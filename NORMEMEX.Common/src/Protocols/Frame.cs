/*
 * Holds one frame's parts: interface type, flag and opcode bytes, and parameter and data arrays.
 */
using static NORMEMEX.Common.Protocols.HIDCommand;

namespace NORMEMEX.Common.Protocols
{
    public class Frame
    {
        public InterfaceType InterfaceType { get; set; }
        public Byte Flags { get; set; }
        public Byte OpCode { get; set; }

        public byte[] Parameter { get; set; }
        public byte[] Data { get; set; }
    }
}
