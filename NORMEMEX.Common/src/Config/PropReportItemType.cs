/*
 * A named report entry whose value is kept as text and tagged with a section.
 */
namespace NORMEMEX.Common.Config
{
    public class PropReportItemType
    {
        public string name { get; set; } = string.Empty;
        public string value { get; set; } = string.Empty;
        public string section { get; set; } = string.Empty;
    }
}
