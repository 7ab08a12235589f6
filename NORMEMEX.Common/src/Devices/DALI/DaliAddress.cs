/*
 * Converts between DALI address bytes and plain short-address or group numbers, and sorts a byte
 * into its address kind. GetDaliAddressByType puts the number in bits 1 and up with a low selector
 * bit, DaliAddressToNumeric shifts it back out, and GetDaliAddressInfo uses that reverse step to
 * build names such as "A5" or "G2".
 */
using NORMEMEX.Common.Utils;

namespace NORMEMEX.Common.Devices.DALI
{
	public class DaliAddress
	{
		public class DaliAddrInfo
		{
			public DaliAddressType Type { get; set; } = DaliAddressType.NONE;
			public string Description { get; set; } = string.Empty;
			public string AddressName { get; set; } = string.Empty;
		}

		/// <summary>
		/// Drops the low selector bit; for groups it also keeps only bits 1 to 4, so 133
		/// (0b10000101) gives 4 &gt;&gt; 1 = 2.
		/// </summary>
		public static int DaliAddressToNumeric(int daliAddr, DaliAddressType addrType = DaliAddressType.SHORT_ADDRESS)
		{
			if (addrType == DaliAddressType.SHORT_ADDRESS)
			{
				return daliAddr >> 1;
			}
			else if (addrType == DaliAddressType.GROUP)
			{
				return (daliAddr & 0b00011110) >> 1;
			}
			// Any other type gets the input back unchanged.
			return daliAddr;
		}

		public static DaliAddrInfo GetDaliAddressInfo(byte daliAddr)
		{
			DaliAddrInfo result = new();
			// Bit 7 clear covers bytes 0 to 127, e.g. 11 gives "A5".
			if (CommonUtils.GetBitValueFromInt(daliAddr, 7) == 0)
			{
				result.Description = "SHORT_ADDRESS";
				result.AddressName = $"A{DaliAddressToNumeric(daliAddr, DaliAddressType.SHORT_ADDRESS)}";
				result.Type = DaliAddressType.SHORT_ADDRESS;
				return result;
			}
			else if (CommonUtils.GetBitValueFromInt(daliAddr, 7) == 1 && CommonUtils.GetBitValueFromInt(daliAddr, 6) == 0 && CommonUtils.GetBitValueFromInt(daliAddr, 5) == 0)
			{
				// Reached for bytes 128 to 159, whose top three bits are 100.
				result.Description = "GROUP";
				result.AddressName = $"G{DaliAddressToNumeric(daliAddr, DaliAddressType.GROUP)}";
				result.Type = DaliAddressType.GROUP;
				return result;
			}
			else if (daliAddr is 253 or 252)
			{
				result.Description = "UNADDRESSED";
				result.AddressName = $"UNADDRESSED";
				result.Type = DaliAddressType.UNADDRESSED;
				return result;
			}
			else if (daliAddr is 255 or 254)
			{
				result.Description = "BROADCAST";
				result.AddressName = $"BROADCAST";
				result.Type = DaliAddressType.ALL;
				return result;
			}
			else if (daliAddr >= 160 && daliAddr <= 0b11001011)
			{
				// Covers bytes 160 to 203.
				result.Description = "SPECIAL_COMMAND";
				result.AddressName = $"*";
				result.Type = DaliAddressType.SPECIAL_COMMAND;
				return result;
			}
			else if (daliAddr >= 204 && daliAddr <= 251)
			{
				result.Description = "RESERVED";
				result.AddressName = $"RESERVED";
				result.Type = DaliAddressType.RESERVED;
				return result;
			}
			result.Description = "UNKNOWN";
			result.AddressName = $"UNKNOWN";
			result.Type = DaliAddressType.NONE;
			return result;
		}

		public static int GetDaliAddressByType(int addr, DaliAddressType addrType = DaliAddressType.SHORT_ADDRESS, bool isDACP = false)
		{
			if ((addrType == DaliAddressType.GROUP) && addr >= 0 && addr <= 15)
			{
				// isDACP leaves the low bit clear, otherwise it is set; group 3 without DACP gives
				// 0x80 | 1 | 6 = 135.
				int daliAddr = 0b10000000 | (isDACP ? 0b00000000 : 0b00000001);
				daliAddr |= addr << 1;
				return daliAddr;
			}
			else if ((addrType == DaliAddressType.SHORT_ADDRESS) && addr >= 0 && addr <= 63)
			{
				int daliAddr = 0b00000000 | (isDACP ? 0b00000000 : 0b00000001);
				daliAddr |= addr << 1;
				return daliAddr;
			}
			else if (addrType == DaliAddressType.UNADDRESSED)
			{
				return isDACP ? 252 : 253;
			}
			else if (addrType == DaliAddressType.ALL)
			{
				return isDACP ? 254 : 255;
			}
			// Out-of-range numbers and other types return 255, the same byte as non-DACP
			// broadcast.
			return 255;
		}
	}
}
