/*
 * Holds one monitor row as strings, each defaulting to empty, and can turn it into a
 * semicolon-separated line.
 */
namespace NORMEMEX.ViewModels.IDALI.DataModels
{
    public class DaliMonitorItem
    {
        public string DataIndex { get; set; } = string.Empty;
        public string HexData { get; set; } = string.Empty;
        public string Address { get; set; } = string.Empty;
        public string AddressType { get; set; } = string.Empty;
        public string CommandName { get; set; } = string.Empty;
        public string CommandType { get; set; } = string.Empty;
        public string TimeString { get; set; } = string.Empty;
        public string DateString { get; set; } = string.Empty;
        public string Description { get; set; } = string.Empty;

        /// <summary>
        /// Writes seven fields in this fixed order; AddressType and Description are not included.
        /// </summary>
        public string ToLine() {
            return $"{DataIndex};{CommandType};{HexData};{Address};{CommandName};{TimeString};{DateString}";
        }
    }
}
