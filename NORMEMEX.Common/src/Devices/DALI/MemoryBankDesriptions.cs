/*
 * Supplies label tables for DALI memory bank 0 and bank 1, pairing a byte index with a text label.
 * Each getter builds a fresh list on every call, so a caller can alter its copy without affecting
 * later calls. Bank 0 has one entry for every index from 0 to 26. Bank 1 has one entry for every
 * index from 0 to 35, then only the endpoints of longer fields and a few high indexes, so an index
 * such as 40 has no entry. Multi-byte values take consecutive indexes, with the MSB first where
 * the label marks it.
 */
using System;
using System.Collections.Generic;

namespace NORMEMEX.Common.Devices.DALI;

/// <summary>
/// Holds no state; everything is reached through the two static getters.
/// </summary>
public class MemoryBankDesriptions
{
    /// <summary>
    /// One table row: index is the byte position in the bank, and descrition is its label.
    /// </summary>
    public class MBDescItem
    {
        /// <summary>
        /// Byte offset within the bank, up to 255 in bank 1 and up to 26 in bank 0.
        /// </summary>
        public int index;
        /// <summary>
        /// The label text is empty by default, and every row built here sets it.
        /// </summary>
        public string descrition = string.Empty;

    }
    /// <summary>
    /// Returns 43 rows: every index from 0 to 35, then the pairs 36/59 and 60/119 for the first and
    /// last bytes of the 24-byte colour and 60-byte identification fields, then 120 and 254 at
    /// either end of the manufacturer-specific area, and finally 255. Searching this list for index
    /// 50 finds nothing.
    /// </summary>
    public static List<MBDescItem> GetMemoryBank1Descriptions()
    {
        // Nominal light output spans three indexes, 29 to 31, and only the outer two are labelled
        // MSB and LSB.
        return new()
        {
            new MBDescItem(){ index=0,descrition="Last Accesible Memory Location"},
            new MBDescItem(){ index=1,descrition="Reserved"},
            new MBDescItem(){ index=2,descrition="Defined Byte"},

            new MBDescItem(){ index=3,descrition="OEM GTIN Byte 0"},
            new MBDescItem(){ index=4,descrition="OEM GTIN Byte 1"},
            new MBDescItem(){ index=5,descrition="OEM GTIN Byte 2"},
            new MBDescItem(){ index=6,descrition="OEM GTIN Byte 3"},
            new MBDescItem(){ index=7,descrition="OEM GTIN Byte 4"},
            new MBDescItem(){ index=8,descrition="OEM GTIN Byte 5"},

            new MBDescItem(){ index=9,descrition="OEM Identification Number Byte 0"},
            new MBDescItem(){ index=10,descrition="OEM Identification Number Byte 1"},
            new MBDescItem(){ index=11,descrition="OEM Identification Number Byte 2"},
            new MBDescItem(){ index=12,descrition="OEM Identification Number Byte 3"},
            new MBDescItem(){ index=13,descrition="OEM Identification Number Byte 4"},
            new MBDescItem(){ index=14,descrition="OEM Identification Number Byte 5"},
            new MBDescItem(){ index=15,descrition="OEM Identification Number Byte 6"},
            new MBDescItem(){ index=16,descrition="OEM Identification Number Byte 7"},

            new MBDescItem(){ index=17,descrition="Content Format ID(MSB)"},
            new MBDescItem(){ index=18,descrition="Content Format ID(LSB)"},
            new MBDescItem(){ index=19,descrition="Luminaire Year of Manufacture(YY)"},
            new MBDescItem(){ index=20,descrition="Luminaire Year of Manufacture(MM)"},
            new MBDescItem(){ index=21,descrition="Nominal Input Power(MSB)"},
            new MBDescItem(){ index=22,descrition="Nominal Input Power(LSB)"},

            new MBDescItem(){ index=23,descrition="Power at Minimum Dimming Level(MSB)"},
            new MBDescItem(){ index=24,descrition="Power at Minimum Dimming Level(LSB)"},
            new MBDescItem(){ index=25,descrition="Nominal Minimum AC Mains Voltage(MSB)"},
            new MBDescItem(){ index=26,descrition="Nominal Minimum AC Mains Voltage(LSB)"},
            new MBDescItem(){ index=27,descrition="Nominal Maximum AC Mains Voltage(MSB)"},
            new MBDescItem(){ index=28,descrition="Nominal Maximum AC Mains Voltage(LSB)"},

            new MBDescItem(){ index=29,descrition="Nominal Light Output(MSB)"},
            new MBDescItem(){ index=30,descrition="Nominal Light Output"},
            new MBDescItem(){ index=31,descrition="Nominal Light Output(LSB)"},

            new MBDescItem(){ index=32,descrition="CRI"},

            new MBDescItem(){ index=33,descrition="CCT(MSB)"},
            new MBDescItem(){ index=34,descrition="CCT(LSB)"},

            new MBDescItem(){ index=35,descrition="Light Distribution Type"},

            new MBDescItem(){ index=36,descrition="Luminaire Color [0]"},
            new MBDescItem(){ index=59,descrition="Luminaire Color [23]"},

            new MBDescItem(){ index=60,descrition="Luminaire Identification [0]"},
            new MBDescItem(){ index=119,descrition="Luminaire Identification [59]"},

            new MBDescItem(){ index=120,descrition="Manafacturer Specific"},

            new MBDescItem(){ index=254,descrition="Manafacturer Specific"},
            new MBDescItem(){ index=255,descrition="Reserved"},
        };
    }


    /// <summary>
    /// Returns 27 rows, one for every index from 0 to 26 with no gaps, so each row's position in
    /// the list equals its index.
    /// </summary>
    public static List<MBDescItem> GetMemoryBank0Descriptions()
    {
        // The GTIN takes six bytes at 3–8 and the identification number eight bytes at 11–18, each
        // labelled from byte 0 upward.
        return new()
        {
            new MBDescItem(){ index=0,descrition="Last Accesible Memory Location"},
            new MBDescItem(){ index=1,descrition="Reserved"},
            new MBDescItem(){ index=2,descrition="Last Accesible Memory Bank"},

            new MBDescItem(){ index=3, descrition = "GTIN BYTE 0" },
            new MBDescItem(){ index=4,descrition="GTIN BYTE 1"},
            new MBDescItem(){ index=5,descrition="GTIN BYTE 2"},
            new MBDescItem(){ index=6,descrition="GTIN BYTE 3"},
            new MBDescItem(){ index=7,descrition="GTIN BYTE 4"},
            new MBDescItem(){ index=8,descrition="GTIN BYTE 5"},

            new MBDescItem(){ index=9,descrition="Firmware Version (Major)"},
            new MBDescItem(){ index=10,descrition="Firmware Version (Minor)"},


            new MBDescItem(){ index=11,descrition="Identification Number Byte 0"},
            new MBDescItem(){ index=12,descrition="Identification Number Byte 1"},
            new MBDescItem(){ index=13,descrition="Identification Number Byte 2"},
            new MBDescItem(){ index=14,descrition="Identification Number Byte 3"},
            new MBDescItem(){ index=15,descrition="Identification Number Byte 4"},
            new MBDescItem(){ index=16,descrition="Identification Number Byte 5"},
            new MBDescItem(){ index=17,descrition="Identification Number Byte 6"},
            new MBDescItem(){ index=18,descrition="Identification Number Byte 7"},

            new MBDescItem(){ index=19,descrition="Hardware Version (Major)"},
            new MBDescItem(){ index=20,descrition="Hardware Version (Minor)"},

            new MBDescItem(){ index=21,descrition="101 Version Number"},
            new MBDescItem(){ index=22,descrition="102 Version Number"},
            new MBDescItem(){ index=23,descrition="103 Version Number"},

            new MBDescItem(){ index=24,descrition="Number of Logical Control Devices"},
            new MBDescItem(){ index=25,descrition="Number of Logical Control Geares"},

            new MBDescItem(){ index=26,descrition="Index of Logical Control Gear"},
        };
    }
}
