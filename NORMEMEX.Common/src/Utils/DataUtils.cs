/*
 * Converts raw device bytes into numbers and display strings, and numbers back into bytes. Several
 * readers treat the top two raw values as markers, shown as "TMASK" and "-": 254 and 255 for one
 * byte, or all-ones minus one and all-ones for multi-byte values. Multi-byte helpers read
 * big-endian unless littleEndian is set.
 */
namespace NORMEMEX.Common.Utils
{
    public class DataUtils
    {
        /// <summary>
        /// Both fields are 4-bit values in the range 0..15.
        /// </summary>
        public struct FadeTimeRate
        {
            public byte rate { get; set; }
            public byte time { get; set; }
        }
        /// <summary>
        /// 分割出淡入淡出時間和速率
        /// </summary>
        /// <param name="combineValue"></param>
        /// <returns></returns>
        public static FadeTimeRate SplitFadeTimeRate(int combineValue)
        {
            // The low nibble is the rate and the high nibble the time: 0x37 gives time 3 and rate
            // 7; bits above 7 are ignored.
            var rate = Convert.ToByte(combineValue & 0x0F);
            var time = Convert.ToByte((combineValue >> 4) & 0x0F);
            return new FadeTimeRate { 
                rate = rate,
                time = time,
            };
        }

        /// <summary>
        /// 計算亮度的 {value} 佔比 %
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static double CalculateLevelPercentage(int value, int dimCurve = 0)
        {
            if (value == 0) return 0;
            // Curve 0 is logarithmic: 1 gives 10^-1 = 0.1 and 254 gives 10^2 = 100. Other curves
            // are linear, with 127 giving 50.
            if (dimCurve == 0) { 
                return Math.Pow(10, ((value - 1) * 3) / (253d) - 1);
            }
            else
            {
                return Convert.ToDouble(value / 254d) * 100;
            }
        }

        public static byte[] CalcMD5Hash(string key) {
            System.Security.Cryptography.MD5 md5 = System.Security.Cryptography.MD5.Create();
            // ASCII encoding turns non-ASCII characters into '?' before they are hashed into 16
            // bytes.
            byte[] data = System.Text.Encoding.ASCII.GetBytes(key);
            byte[] hash = md5.ComputeHash(data);
            return hash;
        }

        /// <summary>
        /// 大於 unsigned byte 的值要用多個 byte 存儲，例如 unsigned long 要由 8 個 byte 組成
        /// </summary>
        /// <param name="value"></param>
        /// <param name="littleEndian"></param>
        /// <returns></returns>
        public static byte[] UnsignedLongToMultilBytes(ulong value, bool littleEndian = false)
        {
            // Always 8 bytes, most significant first; littleEndian reverses them, so 0x0102 ends
            // in 01 02 or starts with 02 01.
            var byteArr = new byte[8];
            byteArr[0] = (byte)((value >> 56) & 0xFF);
            byteArr[1] = (byte)((value >> 48) & 0xFF);
            byteArr[2] = (byte)((value >> 40) & 0xFF);
            byteArr[3] = (byte)((value >> 32) & 0xFF);
            byteArr[4] = (byte)((value >> 24) & 0xFF);
            byteArr[5] = (byte)((value >> 16) & 0xFF);
            byteArr[6] = (byte)((value >> 8) & 0xFF);
            byteArr[7] = (byte)(value & 0xFF);

            if (littleEndian) 
            {
                return byteArr.Reverse().ToArray();
            }

            return byteArr;
        }

        public static string ByteToTemperature(byte value)
        {
            string maskStr = "TMASK";
            string rawMaskStr = "-";

            if (value == 254) return maskStr;
            if (value == 255) return rawMaskStr;
            // Other values are offset by 60: 0 gives "-60" and 85 gives "25".
            return (value - 60).ToString();
        }

        public static string ByteToValue(byte data, bool booleanType = false, int percent = 0)
        {
            string maskStr = "TMASK";
            string rawMaskStr = "-";

            if (data == 254) return maskStr;
            if (data == 255) return rawMaskStr;
            if (booleanType)
            {
                // Any value other than 1 reads as NO.
                if (data == 1) return "YES";
                else return "NO";
            }
            else
            {
                if (1 == percent)
                {
                    return $"{data.ToString()}%";
                }
                else if (2 == percent)
                {
                    // Hundredths with two decimals in the current culture: 150 gives "1.50".
                    return (data / 100d).ToString($"f{2}");
                }
                else return data.ToString();
            }
        }

        public static ulong MultiBytesToUnsignedLong(byte[] data,bool littleEndian = false)
        {
            ulong result = 0;
            // More than 8 bytes cannot fit, so ulong.MaxValue is returned; an empty array returns
            // 0.
            if(data.Length > 8)
            {
                return ulong.MaxValue;
            }
            for (int i = 0; i < data.Length; i++)
            {
                var bitPos = 0;
                if (littleEndian) { bitPos = i * 8; }
                else {
                    // Big-endian puts the first byte highest: [0x01, 0x02] gives 258, and
                    // little-endian gives 513.
                    bitPos =  (data.Length - 1 - i) * 8;
                }
                result |= (ulong)data[i] << bitPos;
            }

            return result;
        }

        public static decimal MultiBytesToDecimal(byte[] intData, decimal cs = 1.0m, int percision = 0)
        {
            ulong maskValue = 0xFF;
            // An empty array throws here; with more than 8 bytes, the earliest bytes shift out of
            // the 64-bit value.
            ulong value = intData[0];
            for(int i = 1; i < intData.Length; i++)
            {
                value = (value << 8) + intData[i];
                maskValue = (maskValue << 8) + 0xFF;
            }

            if (cs != 0) 
                return Math.Round(Convert.ToDecimal(Convert.ToDecimal(value) / cs), percision);
            else 
                return value;
        }

        public static string MultiBytesToDoubleStringValue(byte[] intData, double cs = 1.0, int percision = 0)
        {
            ulong maskValue = 0xFF;
            ulong value = intData[0];
            for (int i = 1; i < intData.Length; i++)
            {
                value = (value << 8) + intData[i];
                maskValue = (maskValue << 8) + 0xFF;
            }
            // For two bytes maskValue is 0xFFFF, so 0xFFFE shows "TMASK" and 0xFFFF shows "-".
            if (value == maskValue - 1) {
                return "TMASK";
            }   
            if (value == maskValue)
            {
                return "-";
            }
            if(cs != 0)
                return Math.Round(Convert.ToDecimal(value / cs), percision).ToString();
            else
                return value.ToString();
        }

        public static double ScaleFactor(byte dat)
        {
            // Values 250..255 give 10^(256 - dat), so 250 gives 10^6 and 255 gives 10. Values 0..6
            // give 10^-dat, so 3 gives 0.001. Any other value gives 1.
            if (dat >= 250) return Math.Pow(10, 256 - dat);
            else if (dat <= 6) return Math.Pow(10, 0 - dat);
            else return 1;
        }


        /// <summary>
        /// Split data list with chunk size
        /// Call this function break down a list into several sub-lists
        /// </summary>
        /// <param name="data"></param>
        /// <param name="chunkSize"></param>
        /// <returns></returns>
        public static List<List<byte>> SplitDataByChunkSize(List<byte> data, int chunkSize)
        {
            List<List<byte>> chunks = new List<List<byte>>();
            // 10 bytes with a chunk size of 4 give three chunks of 4, 4 and 2; an empty list gives
            // none.
            double loops = Math.Ceiling(data.Count / (double)chunkSize);

            for (int i = 0; i < loops; i++)
            {
                int indexToSkip = i * chunkSize;
                int indexToPick = indexToSkip + chunkSize;
                if (indexToPick > data.Count)
                {
                    indexToPick = data.Count;
                }
                List<byte> segs = data.Skip(indexToSkip).Take(indexToPick - indexToSkip).ToList();
                chunks.Add(segs);
            }
            return chunks;
        }
    }
}
