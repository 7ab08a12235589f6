/*
 * One named property value, given as a number, as array text or as an optional bit, plus an
 * InterfaceType from HIDCommand.
 */
using static NORMEMEX.Common.Protocols.HIDCommand;

namespace NORMEMEX.Common.Mapping
{
    public class PropJsonType
    {
        public long value { get; set; } = 0;
        public string propName { get; set; } = string.Empty;
        public string? arrayValue { get; set; }
        public int? bitValue { get; set; }
        public InterfaceType InterfaceType { get; set; }
    }
}
