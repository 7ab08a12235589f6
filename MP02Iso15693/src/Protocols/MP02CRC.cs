/*
 * Computes two checksums. The first is a bitwise CRC-16 with polynomial 0x8005 and initial value
 * 0xFFFF, processed most significant bit first with no final XOR; BuildFrame and
 * TransparentCommand append it low byte first. The second is a reflected CRC-32 using polynomial
 * 0xEDB88320, with the running value inverted on entry and on exit.
 */
namespace MP02Iso15693.Protocols
{
    /// <summary>
    /// MP02 CRC-16 implementation
    /// Uses XOR 0x8005 polynomial
    /// </summary>
    internal static class MP02CRC
    {
        private static readonly ushort UART_FRAME_CRC16_INIT_VAL = 0xFFFF;
        private static readonly ushort CRC16_POLYNOMIAL = 0x8005;
  

        public static ushort ChecksumCalcCRC16(byte[] data)
        {
            ushort crc = UART_FRAME_CRC16_INIT_VAL;
            for (int i = 0; i < data.Length; i++)
            {
                crc = _CalcCRC16(data[i], crc);
            }

            return crc;
        }

        private static ushort _CalcCRC16(byte data, ushort crc)
        {
            for (int i = 0; i < 8; i++)
            {
                // Shifting bit 15 right by 8 lines it up with data bit 7. When the two bits
                // differ, the shifted crc is XORed with the polynomial.
                if ((((crc & 0x8000) >> 8) ^ (data & 0x80)) != 0)
                {
                    crc = (ushort)((crc << 1) ^ CRC16_POLYNOMIAL);
                }
                else
                {
                    crc <<= 1;
                }

                data <<= 1;
            }

            return crc;
        }

        private const uint CRC_POLY = 0xEDB88320;

        public static uint ComputeCrc32(uint initialCrc, byte[] data, int offset, int size)
        {
            uint crc = initialCrc;
            // Inverting on entry and exit lets a previous result be passed back as initialCrc to
            // continue over more data. Starting from 0 gives the common CRC-32 value.
            crc = ~crc;

            int end = offset + size;
            for (int i = offset; i < end; i++)
            {
                uint val = (crc ^ data[i]) & 0xFF;
                for (int j = 0; j < 8; j++)
                {
                    // (val & 1) * CRC_POLY is either the polynomial or zero, so each bit step
                    // needs no branch.
                    val = (val >> 1) ^ ((val & 1) * CRC_POLY);
                }

                crc = (val ^ (crc >> 8));
            }

            return ~crc;
        }

        public static uint ComputeCrc32(byte[] data)
        {
            return ComputeCrc32(0, data, 0, data.Length);
        }

        public static byte GetCrc32Low8(uint initialCrc, byte[] data, int offset, int size)
        {
            uint crc = ComputeCrc32(initialCrc, data, offset, size);
            return (byte)(crc & 0xFF);
        }
    }
}
