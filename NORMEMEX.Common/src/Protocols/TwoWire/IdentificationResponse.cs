using System.Runtime.InteropServices;

namespace NORMEMEX.Common.Protocols.TwoWire
{
    /// <summary>
    /// Reply to parameter 0x01 (read only): the driver's type, family and firmware revision.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct IdentificationResponse
    {
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 6)]
        public byte[] Reserved; // 0
        public byte DeviceType; // 6
        public byte DeviceFamilyType; // 7
        public byte FirmwareRevisionLow; // 8
        public byte FirmwareRevisionHigh; // 9
    }
}
