/*
 * Turns the bytes of a forward frame into readable text. A two-byte frame whose first byte is one
 * of four special commands becomes that command with its value. Otherwise the first byte is
 * decoded as an address and the second is named from DaliCommandIDs.DataList, and the two are
 * joined by a dash. Bytes after the second are ignored.
 */
using System.Linq;

namespace NORMEMEX.Common.Devices.DALI
{
    public static class DaliFrameDescriber
    {
        public static string Describe(byte[] frame)
        {
            if (frame.Length < 2)
                return string.Empty;

            // 特殊帧判断
            if (frame.Length == 2)
            {
                var special = GetSpecialCommandDescription(frame[0], frame[1]);
                // A two-byte frame with no special match falls through to address decoding.
                if (!string.IsNullOrEmpty(special)) return special;
            }

            byte addrByte = frame[0];
            byte commandByte = frame[1];

            string addrDesc = GetAddressDescription(addrByte);
            string commandDesc = GetCommandDescription(commandByte);

            return $"{addrDesc} — {commandDesc}";
        }

        // 特殊命令帧描述
        private static string GetSpecialCommandDescription(byte cmd, byte value)
        {
            return cmd switch
            {
                0xA3 => $"SET DTR0 = 0x{value:X2}",
                0xC1 => $"ENABLE DEVICE TYPE = 0x{value:X2}",
                0xC3 => $"SET DTR1 = 0x{value:X2}",
                0xC5 => $"SET DTR2 = 0x{value:X2}",
                _ => string.Empty
            };
        }

        // 地址字节解码
        private static string GetAddressDescription(byte addr)
        {
            if (addr == 0xFF) return "Broadcast";
            if (addr == 0xFE) return "Broadcast DAPC";
            if (addr == 0xFD) return "Unaddressed";
            if (addr == 0xFC) return "Unaddressed DAPC";

            // Group Address
            if ((addr & 0b1000_0000) == 0b1000_0000)
            {
                // The four fixed values above also have the top bit set, so they must be tested
                // first. For 0x85 the group is (0x85 >> 1) & 0x0F = 2.
                int group = (addr >> 1) & 0x0F;
                return $"Group {group}";
            }

            // Short Address
            int shortAddr = (addr >> 1) & 0x3F;
            // A clear lowest bit marks the DAPC form: 0x06 gives "Short Addr 3 DAPC" and 0x07
            // gives "Short Addr 3".
            return (addr & 0x01) == 0 ? $"Short Addr {shortAddr} DAPC" : $"Short Addr {shortAddr}";
        }

        // 命令字节解码
        private static string GetCommandDescription(byte cmd)
        {
            if (DaliCommandIDs.DataList != null)
            {
                // Takes the first list entry whose code equals the byte; with no match, or a null
                // list, the hex fallback is returned.
                var entry = DaliCommandIDs.DataList.FirstOrDefault(d => d.CommandData == cmd);
                if (entry != null) return entry.Name;
            }
            return $"Unknown Command (0x{cmd:X2})";
        }
    }
}
