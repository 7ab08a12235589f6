/*
 * Declares COM command types; ParseCmdData does nothing with its input, and GetCmdData returns an
 * empty array for any type.
 */
using System;

namespace NORMEMEX.Common.Devices.COM
{
    public class COMCmdMap
    {
        public enum CmdType
        {
            None = 0, AOC = 1
        }
        public static void ParseCmdData(byte[] data)
        {
        }

        public static byte[] GetCmdData(CmdType type)
        {
            return Array.Empty<byte>();
        }
    }
}
