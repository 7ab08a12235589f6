/*
 * Describes where a block lies and how large it is: byte count, start block and address, block
 * count, and version.
 */
namespace NORMEMEX.Common.Mapping
{
    public struct PropInfoJsonType
    {
        public int byteCount { get; set; }
        public string name { get; set; }
        public int normBlockCount { get; set; }
        public int startBlockNum { get; set; }
        public int startAddress { get; set; }
        public string version { get; set; }
    }
}
