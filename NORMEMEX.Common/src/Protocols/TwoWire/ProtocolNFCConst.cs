/*
 * Holds framing and firmware-update constants: a two-byte prefix, an interface type, command codes
 * 21-26 in sequence, and sizes. One 240-byte block splits evenly into five 48-byte fragments.
 */
namespace NORMEMEX.Common.Protocols.TwoWire
{
    public static class ProtocolNFCConst
    {
        public const byte Prefix1 = 0xAA;
        public const byte Prefix2 = 0x55;
        public const byte NFCInterfaceType = 1;

        public const byte VendorFwUpdateInit = 21;
        public const byte VendorFwUpdateCommit = 22;
        public const byte VendorFwBlockStart = 23;
        public const byte VendorFwBlockPush = 24;
        public const byte VendorFwFragment = 25;
        public const byte VendorFwSignal = 26;

        public const int MaxFragmentDataLength = 48;
        public const uint BlockSize = 240u;
    }
}
