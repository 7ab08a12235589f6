/*
 * Numbers the opcodes and label indices used on the serial link; members without a value count up
 * from the one before, so OP_PONG is 2 and the firmware update codes run from 34 to 39.
 */
namespace NORMEMEX.Common.Devices.COM
{
	public enum COMOpCodes
	{
		OP_PING = 1,
		OP_PONG,
		OP_INIT,
		OP_SET_FRIMWARE_VERSION = 0x1C,
		OP_READ_DRIVER_PARAMETER = 0x42,
		OP_WRITE_DRIVER_PARAMETER = 67,
		// 固件升级命令
		OP_VENDOR_FIRMWARE_UPDATE_INIT = 34,
        OP_VENDOR_FIRMWARE_UPDATE_COMMIT,
        OP_VENDOR_FIRMWARE_BLOCK_START,
        OP_VENDOR_FIRMWARE_BLOCK_PUSH,
        OP_VENDOR_FIRMWARE_FRAGMENT,
		OP_VENDOR_FIRMWARE_SIGNAL,
	}
	public enum COMLabels
	{
		LABEL_GTIN = 0,
		LABEL_AOC = 1,
	}
}
