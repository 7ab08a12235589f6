/*
 * Pairs a code from a fixed device-type enumeration with a display name, and supplies a default
 * list of types.
 */
using System.Collections.Generic;

namespace NORMEMEX.Common.Devices.DALI
{
    public class DaliDevType
    {
        public enum DevTypeEnumeration
        {
            FLUORESCENT_LAMP = 0,
            SELF_CONTAINED_EMERGENCY = 0x01,
            DISCHARGE_LAMP = 0x02,
            LOW_VOLTAG_EHALOGEN_LAMP = 0x03,
            INCANDESCENT_LAMP_DIMMER = 0x04,
            CONVERSION_TO_DC_VOLTAGE = 0x05,
            LED_LAMP = 0x06,
            SWITCHING = 0x07,
            COLOUR = 0x08,
            LOAD_REFERENCING = 0x0F,
            THERMAL_GEAR_PROTECTION = 0x10,
            DALI_POWER_SUPPLY = 0x31,
            UNKNOWN = 0xFF
        }

        public DevTypeEnumeration TypeID { get; set; }

        /// <summary>
        /// Defaults to an empty string rather than null.
        /// </summary>
        public string Name { get; set; } = string.Empty;

        /// <summary>
        /// Returns a new list on each call holding only three of the enumerated types: emergency
        /// lighting, LED lamp and colour. No other member, including UNKNOWN, is listed.
        /// </summary>
        public static List<DaliDevType> GetDefaultList()
        {
            List<DaliDevType> deviceList = new List<DaliDevType>();
            deviceList.Add(new DaliDevType() { TypeID = DevTypeEnumeration.SELF_CONTAINED_EMERGENCY, Name = "Emergency Lighting" });
            deviceList.Add(new DaliDevType() { TypeID = DevTypeEnumeration.LED_LAMP, Name = "LED Lamp" });
            deviceList.Add(new DaliDevType() { TypeID = DevTypeEnumeration.COLOUR, Name = "Colour" });
            return deviceList;
        }
    }
}
