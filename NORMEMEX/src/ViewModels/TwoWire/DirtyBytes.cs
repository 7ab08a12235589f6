/*
 * Marks which functions were written to the device. When writing, it sends a check command, then
 * folds the Bit of every checked and supported function service into one 32-bit mask, and sends
 * that mask as four little-endian bytes. After completion it issues the two dirty-byte reads;
 * reading and validation do nothing. Its own Bit is null, so it adds no bit to the mask.
 */
using NORMEMEX.Common.Config;
using NORMEMEX.Common.Protocols.TwoWire;
using NORMEMEX.Interfaces;
using NORMEMEX.ViewModels.Interfaces;
using System.Collections.Generic;
using static SkiaSharp.HarfBuzz.SKShaper;

namespace NORMEMEX.ViewModels.TwoWire
{
    public class DirtyBytes : IFunction
    {
        public FunctionNames FunctionName => FunctionNames.DirtyBytes;

        public byte? Bit => null;

        public bool IsChecked { get; set; } = true;

        public bool IsSupport { get; set; } = true;

        public string MapAddress { get => throw new System.NotImplementedException(); set => throw new System.NotImplementedException(); }

        public string CheckAfterCompleting()
        {

            TwoWireProtocol.Instance.ReadDirtyByte();


            // Both read results are discarded and an empty string is returned, so this check never
            // reports an error.
            TwoWireProtocol.Instance.ReadDirtyByteCheck();
            return string.Empty;
        }

        public bool Reading(ReadingParameters item)
        {
            return true;
        }



        public ValidationMessage Validate()
        {
            return new ValidationMessage { IsValid = true };
        }

        public List<ParamItemType> Writing()
        {
            TwoWireProtocol.Instance.WriteDirtyByteCheck();

            int res = 0;

            foreach (var item in App.ServiceProvider.GetFunctionServices())
            {
                // A service with Bit 4, such as the lamp-on-time function, sets 0x10; services
                // with a null Bit are skipped.
                if (item.IsChecked && item.IsSupport && item.Bit != null)
                {
                    res |= ((1 << item.Bit.Value));
                }
            }

            // false selects little-endian order, so a mask of 0x10 becomes {0x10, 0, 0, 0}.
            byte[] bytes = SplitIntTo4Bytes(res, false);

            TwoWireProtocol.Instance.WriteDirtyBytes(bytes);


            return new List<ParamItemType>();
        }

        /// <summary>
        /// Splits value into its four bytes, most significant first when isBigEndian is true:
        /// 0x12345678 gives {0x12, 0x34, 0x56, 0x78}, otherwise {0x78, 0x56, 0x34, 0x12}. Masking
        /// each shifted value with 0xFF turns a negative input into its two's-complement bytes.
        /// </summary>
        public static byte[] SplitIntTo4Bytes(int value, bool isBigEndian = true)
        {
            byte[] bytes = new byte[4];

            // 提取整数的四个字节（按32位有符号整数处理）
            byte b0 = (byte)((value >> 24) & 0xFF); // 最高字节 (most significant)
            byte b1 = (byte)((value >> 16) & 0xFF); // 第三个字节
            byte b2 = (byte)((value >> 8) & 0xFF);  // 第二个字节
            byte b3 = (byte)(value & 0xFF);         // 最低字节 (least significant)

            if (isBigEndian)
            {
                // 大端序：高位存最前面
                bytes = new byte[] { b0, b1, b2, b3 };
            }
            else
            {
                // 小端序：低位存最前面
                bytes = new byte[] { b3, b2, b1, b0 };
            }

            return bytes;
        }


    }
}
