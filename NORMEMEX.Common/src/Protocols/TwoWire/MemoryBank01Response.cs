/*
 * Maps a 126-byte memory bank reply with no padding. Every multi-byte value stays a raw byte
 * array, so byte order and decoding are left to whoever reads the struct.
 */
using System.Runtime.InteropServices;

namespace NORMEMEX.Common.Protocols.TwoWire
{
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct MemoryBank01Response
    {
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 6)]
        public byte[] Reserved;

        /// <summary>
        /// GTIN occupies offsets 6-11 and ManufactureNumber occupies 12-19.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 6)]
        public byte[] ManufactureGTIN;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
        public byte[] ManufactureNumber;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
        public byte[] FormatId;

        /// <summary>
        /// Year and week sit at offsets 22 and 23, after FormatId at 20-21.
        /// </summary>
        public byte YearOfManufacture;
        public byte WeekOfManufacture;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
        public byte[] InputPower;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
        public byte[] PowerAtMinimumDimLevel;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
        public byte[] MinimumVoltage;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
        public byte[] MaxVoltage;

        /// <summary>
        /// Three bytes at offsets 32-34, followed by Cri at 35 and Cct at 36-37.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
        public byte[] LightOutPut;

        public byte Cri;
        
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
        public byte[] Cct;

        public byte DistributionType;

        /// <summary>
        /// Colour spans offsets 39-62 and identification spans 63-122, which leaves Reserved2 at
        /// 123-125.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 24)]
        public byte[] LuminaireColor;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 60)]
        public byte[] LuminaireIdentification;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
        public byte[] Reserved2;
    }
}
