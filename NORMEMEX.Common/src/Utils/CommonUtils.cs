using System.Text.RegularExpressions;

namespace NORMEMEX.Common.Utils
{
    public class CommonUtils
    {
        /// <summary>
        /// Prints a list of raw bytes to the console
        /// </summary>
        /// <param name="byteArray"></param>
        public static void PrintByteArray(byte[] byteArray)
        {
            // Colored banners mark the start and end of the dump; bytes are printed four per line.
            Console.ForegroundColor = ConsoleColor.DarkYellow;
            Console.WriteLine("************************* Start Print Bytes *************************");
            Console.ResetColor();
            Console.WriteLine();
            for (int i = 0; i < byteArray.Length; i++)
            {
                Console.Write("0x{0:X2} ", byteArray[i]);
                if ((i + 1) % 4 == 0 )
                {
                    Console.WriteLine();
                }
            }
            Console.WriteLine();
            Console.ForegroundColor = ConsoleColor.DarkYellow;
            Console.WriteLine("************************* Finish Print Bytes *************************");
            Console.ResetColor();
        }


        /// <summary>
        /// 取出 value 第 pos 位的 bit 值 (0 或 1)
        /// </summary>
        /// <param name="value"></param>
        /// <param name="pos"></param>
        /// <returns></returns>
        public static int GetBitValueFromInt(int value, int pos)
        {
            // Returns 0 or 1; pos must be 0..31, since C# masks the shift count to its low five
            // bits.
            int mask = 1 << pos;
            return (mask & value) >> pos;
        }

        /// <summary>
        /// Strips the prefix plus one separator, then splits at the first underscore, e.g.
        /// "nfc_data_addr_led_max_level" gives TypeName LED and DataName MAX_LEVEL. A name with no
        /// underscore makes the second Substring throw.
        /// </summary>
        public static NFCDataNameToken NFCDataNameHumanized(string name)
        {
            string prefix = "nfc_data_addr";
            if(name.StartsWith(prefix) && name.Length > prefix.Length + 1)
            {
                name = name.Substring(prefix.Length + 1);
            }

            var TypeName = name.Substring(0,name.Split("_")[0].Length).ToUpper();
            var DataName = name.Substring(name.Split("_")[0].Length + 1).ToUpper();

            return new NFCDataNameToken { 
                TypeName = TypeName,
                DataName = DataName
            };
        }

        public struct NFCDataNameToken
        {
            public string TypeName;
            public string DataName;
        }
        /// <summary>
        /// Convert byte array to string
        /// </summary>
        /// <param name="bytes"></param>
        /// <returns></returns>
        public static string BytesToString(byte[] bytes)
        {
            List<string> vals = new List<string>();
            for (int i = 0; i < bytes.Length; i++)
            {
                // Produces "0x0A,0xFF" style text; an empty array gives an empty string.
                vals.Add(string.Format("0x{0:X2}", bytes[i]));
            }

            return string.Join(",", vals);
        }

        /// <summary>
        /// get current year formatted by YY, i.e. 25
        /// </summary>
        /// <returns></returns>
        public static int GetCurrentYearShort()
        {
            // Drops the first two digits of the year, e.g. 2025 gives 25.
            return Convert.ToInt32(DateTime.Now.Year.ToString().Substring(2));

        }

        /// <summary>
        /// get current week of year formated as WW, i.e. 05
        /// </summary>
        /// <returns></returns>
        public static int GetCurrentWeekOfYear()
        {
            DateTime currentDate = DateTime.Now;
            System.Globalization.Calendar cal = new System.Globalization.CultureInfo("en-US").Calendar;

            // Week 1 is the week holding January 1, with weeks starting Monday, so this is not ISO
            // week numbering.
            int week = cal.GetWeekOfYear(currentDate, System.Globalization.CalendarWeekRule.FirstDay, DayOfWeek.Monday);

            return week;
        }

        /// <summary>
        /// Only ASCII digits count; an empty string, a sign or a decimal point all fail.
        /// </summary>
        public static bool IsNumeric(string value)
        {
            // Define a regular expression for numeric strings
            Regex regex = new Regex(@"^[0-9]+$");

            // Perform the regular expression match
            Match match = regex.Match(value);

            // Return true if the match is successful
            return match.Success;
        }

        /// <summary>
        /// Convert byte array to long value
        /// </summary>
        /// <param name="bytes">byte array to be converted.</param>
        /// <param name="littleEndian">determine the reading sequence, default as big-endian</param>
        /// <returns></returns>
        public static long BytesToLong(byte[] bytes, bool? littleEndian)
        {
            byte[] bytesData = bytes;
            //big-endian = false ; littleEndian = true;
            if(bytesData.Length < 4)
            {
                return 0;
            }
            if(littleEndian == true) {
                // Reversing the whole array means that for inputs longer than four bytes the last
                // four are read; in big-endian mode only the first four are used.
                bytesData = bytes.Reverse().ToArray();
            }
            var value = (long)bytesData[3] | (long)((long)bytesData[2] << 8) | (long)((long)bytesData[1] << 16) | (long)((long)bytesData[0] << 24);
            return value;
        }

        /// <summary>
        /// Calc the block count which the number of bytes could be put in
        /// </summary>
        /// <param name="byteCount"></param>
        /// <returns></returns>
        public static int NormalizeByteCountToBlockCount(int byteCount)
        {
            // Rounds up to whole 4-byte blocks, e.g. 9 bytes gives 3 blocks.
            return (byteCount % 4 == 0) ? (byteCount / 4) : ((byteCount / 4) + 1);
        }

        /// <summary>
        /// Convert the target NFC start address to correct block number.
        /// For instance: 6 => 1
        /// 8 => 2
        /// 12 => 3,etc.
        /// </summary>
        /// <param name="targetAddress"></param>
        /// <returns></returns>
        public static int NormalizeAddressToBlockNum(int targetAddress)
        {
            // Integer division floors the address, so 6 and 4 both give block 1.
            return (targetAddress / 4);
        }

        /// <summary>
        /// return a byte array of 4 bytes size from the int32 value input
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static byte[] SpitInt32ToBytes(long value)
        {
            // Keeps only the low 32 bits of value, most significant byte first.
            return new byte[4] {
                        Convert.ToByte(value >> 24 & 0xFF),
                        Convert.ToByte(value >> 16 & 0xFF),
                        Convert.ToByte(value >> 8 & 0xFF),
                        Convert.ToByte(value & 0xFF)
            };
        }

        /// <summary>
        /// Drops everything before the first '{'. Control, space and 0x7F..0xA0 characters are
        /// removed, except spaces inside an odd quote count, which are kept. Escaped quotes still
        /// count toward that parity.
        /// </summary>
        public static string CompressJSON(string json)
        {
            bool isJsonContent = false;
            int openQuotationMarks = 0;
            List<char> json_arr = new List<char>();
            char[] chs = json.ToCharArray();
            for (int i = 0; i < json.Length; i++)
            {
                if (chs[i] == '"')
                { //find double quotes"
                    openQuotationMarks++;
                }
                if (!isJsonContent)
                {
                    if (chs[i] == '{')
                    {//find left curly brackets.
                        isJsonContent = true;
                    }
                    else
                    {
                        continue;
                    }
                }

                if ((chs[i] >= '\x0000' && chs[i] <= '\x0020') || (chs[i] >= '\x007F' && chs[i] <= '\x00A0'))
                {

                    if (chs[i] == '\x0020')
                    {
                        if (openQuotationMarks % 2 == 0)
                        { //Drops the spaces outside double quotes

                        }
                        else {
                            json_arr.Add(chs[i]);
                        }
                    }
                }
                else {

                    json_arr.Add(chs[i]);
                }
            }

            return new string(json_arr.ToArray());
        }
    }
}
