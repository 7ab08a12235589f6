/*
 * One template parameter with its props and reports. NfcXmlCapabilityChecker only considers it
 * while enabled is true, which is the default.
 */
namespace NORMEMEX.Common.Config
{
    public class ParamItemType
    {
        public string name { get; set; } = string.Empty;
        public string alias { get; set; } = string.Empty;
        public string section { get; set; } = string.Empty;
        public List<PropItemType> props { get; set; } = new List<PropItemType>();
        public List<PropReportItemType> reports { get; set; } = new List<PropReportItemType>();
        public bool selectable { get; set; } = true;
        public bool enabled { get; set; } = true;
    }
}
