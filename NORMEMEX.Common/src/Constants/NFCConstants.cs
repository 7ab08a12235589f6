using System;

namespace NORMEMEX.Common.Constants
{
    /// <summary>
    /// Four-byte markers that identify tag content at the validation address.
    /// </summary>
    public class NFCConstants
    {
        /// <summary>
        /// Validation bytes begin at this tag address.
        /// </summary>
        public static readonly int NFC_VALIDATION_BYTES_ADDRESS = 496; // tag Byte at address 496 (1 byte)
        public static readonly byte[] NFC_VALIDATION_DALI_BYTES = { 0x44, 0x4E, 0x4C, 0x44 }; // tag DALI_DALI_BYTES valid NFC bytes array (DNLD) (4 bytes)
        public static readonly byte[] NFC_VALIDATION_NFC_A_BYTES = { 0x44, 0x4E, 0x43, 0x4D }; // tag CMND valid NFC bytes array (DNCM) (4 bytes)
        public static readonly byte[] NFC_VALIDATION_NFC_B_BYTES = { 0x44, 0x57, 0x50, 0x4E }; // tag DWPN valid NFC bytes array (DWPN) (4 bytes)
    }
}
