/*
 * Describes the capabilities reply as a packed 12-byte layout: six reserved bytes, then six
 * one-byte flags read in declaration order.
 */
using System.Runtime.InteropServices;

namespace NORMEMEX.Common.Protocols.TwoWire
{
    /// <summary>
    /// Reply to parameter 0x07 (read only): one byte per supported function, non-zero meaning
    /// supported.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct CapabilitiesOptions
    {
        /// <summary>
        /// Six reserved bytes put the first flag at offset 6, so changing this size shifts every
        /// flag below.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 6)]
        public byte[] Reserved; // 0
        /// <summary>
        /// U1 keeps each bool at one byte, because default bool marshalling uses four bytes and
        /// would shift the offsets.
        /// </summary>
        [MarshalAs(UnmanagedType.U1)] public bool AOCSupported; // 6
        [MarshalAs(UnmanagedType.U1)] public bool Dali_Dim_010v_Supported; // 7
        [MarshalAs(UnmanagedType.U1)] public bool Dim_Setting_010v_Supported; // 8
        [MarshalAs(UnmanagedType.U1)] public bool CLOSupported; // 9
        [MarshalAs(UnmanagedType.U1)] public bool EndOfLifeSupported; // 10
        [MarshalAs(UnmanagedType.U1)] public bool DaliAddressSupported; // 11
    }
}
