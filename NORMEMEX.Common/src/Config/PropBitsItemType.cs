/*
 * A named numeric value, used for the entries of PropItemType.bits.
 */
namespace NORMEMEX.Common.Config
{
    public class PropBitsItemType
    {
        public string name { get; set; } = string.Empty;
        public long value { get; set; }
    }
}
