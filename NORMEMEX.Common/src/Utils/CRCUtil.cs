/*
 * Computes checksums bit by bit without lookup tables. It offers an MSB-first CRC-16 with
 * polynomial 0x8005 starting at 0xFFFF, and the reflected CRC-32 with polynomial 0xEDB88320;
 * GetCrc32Low8 returns the CRC-32's low byte.
 */
namespace NORMEMEX.Common.Utils
{
    public class CRCUtil
    {
        private const uint CRC_POLY = 0xEDB88320;
        private static readonly UInt16 UART_FRAME_CRC16_INIT_VAL = 65535;
        private static readonly UInt16 CRC16_POLYNOMIAL = 0x8005;

        public static UInt16 ChecksumCalcCRC16(byte[] data)
        {
            UInt16 crc = UART_FRAME_CRC16_INIT_VAL;
            for (int i = 0; i < data.Length; ++i)
                crc = _CalcCRC16(data[i], crc);
            return crc;
        }

        private static UInt16 _CalcCRC16(byte data, UInt16 crc)
        {
            for (byte byteCounter = 0; byteCounter < 8; byteCounter++)
            {
                // Compares the CRC's top bit, moved to bit 7, with the data byte's top bit; when
                // they differ, the polynomial is applied after the shift. The 16-bit type drops
                // the bit shifted out.
                if ((((crc & 0x8000) >> 8) ^ (data & 0x80)) != 0)
                    crc = (UInt16)((crc << 1) ^ CRC16_POLYNOMIAL);
                else
                    crc <<= 1;
                data <<= 1;
            }
            return crc;
        }

        public static uint ComputeCrc32(uint initialCrc, byte[] data, int offset, int size)
        {
            uint crc = initialCrc;
            // Inverting on entry and on exit lets a previous result be passed as initialCrc to
            // continue over more data; a size of 0 returns initialCrc unchanged.
            crc = ~crc;
            for (int index = offset, end = offset + size; index < end; ++index)
            {
                uint temp = (crc ^ data[index]) & 0xff;
                for (int i = 0; i < 8; i++)
                {
                    // Shifts right and XORs in the polynomial when the dropped bit was 1.
                    temp = (temp >> 1) ^ ((temp & 1) * CRC_POLY);
                }
                crc = temp ^ (crc >> 8);
            }
            return ~crc;
        }

        public static uint ComputeCrc32(byte[] data)
        {
            return ComputeCrc32(0, data, 0, data.Length);
        }

        /// <summary>
        /// Calculate the 8 bit length check code
        /// </summary>
        /// <param name="initialCrc"></param>
        /// <param name="data"></param>
        /// <param name="offset"></param>
        /// <param name="size"></param>
        /// <returns></returns>
        public static byte GetCrc32Low8(uint initialCrc, byte[] data, int offset, int size)
        {
            uint crc32 = ComputeCrc32(initialCrc, data, offset, size);
            return (byte)(crc32 & 0xff);
        }

    }
}
