/*
 * Byte constants: a two-byte prefix and interface codes matching the InterfaceType values.
 */
namespace NORMEMEX.Common.Protocols
{
    class ProtocolConst
    {
        public const byte Prefix1 = 0xAA;
        public const byte Prefix2 = 0x55;
        public const byte TwoWireInterfaceType = 0x02;
        public const byte NFCInterfaceType = 0x01;
    }
}
