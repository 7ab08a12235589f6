/*
 * Holds a success flag, reply bytes defaulting to empty, and reply text.
 */
namespace NORMEMEX.Common.Protocols.TwoWire
{
    public class ResponseFrame
    {
        public bool Success { get; set; }
        public byte[] Data { get; set; } = System.Array.Empty<byte>();

        public string Resonse { get; set; } = string.Empty;

    }
}
