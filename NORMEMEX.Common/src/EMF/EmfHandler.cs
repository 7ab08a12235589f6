/*
 * Packs a list of byte arrays into one container and unpacks it again. Encode writes a 16-byte
 * header of eight 0xFF bytes, a flag byte, padding, three version bytes and an item count. Next
 * comes a table of 8-byte start and inclusive end offsets, then every item as base64 text, then
 * the trailer EF BB BF FF. Decode checks the trailer, reads the same positions, base64-decodes
 * each item and, when the flag byte is 1, AES-decrypts it with the caller's key and IV.
 */
using NORMEMEX.Common.Helpers;
using NORMEMEX.Common.Utils;

namespace NORMEMEX.Common.EMF
{
    public class EmfHandler
    {
        public struct EmfObject
        {
            public string version { get; set; }

            public int docCount { get; set; }

            public bool isEncrypted { get; set; }

            public List<string> base64Contents { get; set; }

            public List<string> plainContents { get; set; }

            public List<byte[]> rawBase64Datas { get; set; }

            public List<byte[]> rawPlainDatas { get; set; }
        }

        /// <summary>
        /// Returns empty lists and a null version when the input is under four bytes or the trailer
        /// does not match. If any later step throws, it returns a default EmfObject whose lists are
        /// all null, so callers must handle both shapes.
        /// </summary>
        public static EmfObject Decode(byte[] data, byte[] key, byte[] iv)
        {
            EmfObject result = new EmfObject();
            result.base64Contents = new List<string>();
            result.plainContents = new List<string>();
            result.rawBase64Datas = new List<byte[]>();
            result.rawPlainDatas = new List<byte[]>();

            List<byte> lstData = data.ToList();
            if (lstData.Count < 4)
            {
                return result;
            }
            List<byte> eofBytes = lstData.Skip(lstData.Count - 4).Take(4).ToList();
            if (eofBytes[0] != 0xEF || eofBytes[1] != 0xBB || eofBytes[2] != 0xBF || eofBytes[3] != 0xFF)
            {
                Console.ForegroundColor = ConsoleColor.Red;
                Console.WriteLine("Valid EMF file failed.");
                Console.ResetColor();
                return result;
            }

            try
            {
                // Bytes 0–7 are not checked; only byte 8 decides encryption, compared with the
                // value 1.
                bool isEncrypted = lstData[8] == '\u0001';
                result.isEncrypted = isEncrypted;

                List<byte> versionBytes = lstData.Skip(12).Take(4).ToList();
                int major = versionBytes[0];
                int minor = versionBytes[1];
                int build = versionBytes[2];
                string version = $"{major}.{minor}.{build}";
                result.version = version;
                int docCount = versionBytes[3];
                result.docCount = docCount;

                List<byte> tocBytes = lstData.Skip(16).Take(docCount * 8).ToList();

                for (int i = 0; i < docCount; i++)
                {
                    int startPos = (tocBytes[i * 8] & 0xFF) << 24 | (tocBytes[i * 8 + 1] & 0xFF) << 16 | (tocBytes[i * 8 + 2] & 0xFF) << 8 | tocBytes[i * 8 + 3] & 0xFF;
                    int endPos = (tocBytes[i * 8 + 4] & 0xFF) << 24 | (tocBytes[i * 8 + 5] & 0xFF) << 16 | (tocBytes[i * 8 + 6] & 0xFF) << 8 | tocBytes[i * 8 + 7] & 0xFF;
                    // End offsets are inclusive, so an entry of 32 and 39 covers eight bytes. Skip
                    // and Take do not throw past the end, so an out-of-range entry yields short or
                    // empty content.
                    int size = endPos - startPos + 1;

                    byte[] rawContentBytes = lstData.Skip(startPos).Take(size).ToArray();

                    result.rawBase64Datas.Add(rawContentBytes);

                    string content = System.Text.Encoding.UTF8.GetString(rawContentBytes);

                    result.base64Contents.Add(content);

                    byte[] decodedText = Convert.FromBase64String(content);
                    if ( isEncrypted)
                    {
                        // Decryption yields a string, so the raw plain bytes of encrypted items
                        // are its UTF-8 re-encoding.
                        string plainText = CipherHelper.DecryptStringFromBytesAES(decodedText, key, iv);
                        result.rawPlainDatas.Add(System.Text.Encoding.UTF8.GetBytes(plainText));
                        result.plainContents.Add(plainText);
                    }
                    else
                    {
                        result.plainContents.Add(System.Text.Encoding.UTF8.GetString(decodedText));
                        result.rawPlainDatas.Add(decodedText);
                    }
                }
            }
            catch (Exception)
            {
                EmfObject invalidEmfObject = new EmfObject();
                return invalidEmfObject;
            }

            return result;
        }

        /// <summary>
        /// Always writes 1 as the flag byte but only base64-encodes each item, so Decode will
        /// decrypt every item; the arrays passed in must already be in the encrypted form Decode
        /// expects.
        /// </summary>
        public static byte[] Encode(List<byte[]> rawBytes, string version)
        {
            List<byte> data = new List<byte>();

            // 8-byte placeholder
            byte[] placeholder = new byte[8] { 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF };
            data.AddRange(placeholder);

            // Encoded flag followed by padding
            data.Add(0x01);
            data.Add(0x00);
            data.Add(0xFF);
            data.Add(0xFF);

            // Version sub-fields
            string[] versionSplited = version.Split(".");
            // Only the first three parts are used, and each must parse as 0–255 or Convert.ToByte
            // throws. Fewer than three parts write FF FF FF, which Decode reads as 255.255.255.
            if (versionSplited.Length >= 3)
            {
                data.Add(Convert.ToByte(versionSplited[0]));
                data.Add(Convert.ToByte(versionSplited[1]));
                data.Add(Convert.ToByte(versionSplited[2]));
            }
            else
            {
                data.Add(0xFF);
                data.Add(0xFF);
                data.Add(0xFF);
            }

            // Number of items (TOC entries)
            int itemCount = rawBytes.Count;
            // Only the low byte of the count is stored, so 256 items would read back as zero.
            data.Add((byte)(itemCount & 0xFF));

            // Start position for content
            int pos = data.Count;
            int cnt = rawBytes.Count;
            int tocStart = pos;
            // Offsets assume SpitInt32ToBytes gives four bytes each, which Decode reads as
            // big-endian. With two items of 8 and 12 base64 bytes, content starts at 32, the
            // entries are 32–39 and 40–51, and the file totals 56 bytes.
            int fileContentPos = tocStart + cnt * 8;
            List<byte> fileContents = new List<byte>();

            for (int i = 0; i < cnt; i++)
            {
                string decodedBase64 = Convert.ToBase64String(rawBytes[i]);
                byte[] converted = System.Text.Encoding.UTF8.GetBytes(decodedBase64);
                fileContents.AddRange(converted);

                data.AddRange(CommonUtils.SpitInt32ToBytes(fileContentPos));
                int endPos = fileContentPos + converted.Length - 1;
                data.AddRange(CommonUtils.SpitInt32ToBytes(endPos));
                fileContentPos += converted.Length;
            }

            data.AddRange(fileContents.ToArray());

            // EOF Flag
            data.AddRange([0xEF, 0xBB, 0xBF, 0xFF]);

            return data.ToArray();
        }
    }
}
