/*
 * One named, typed value, held as a number in value or as text in arrayValue.
 */
namespace NORMEMEX.Common.Mapping;

public class JsonDataItemType
{
    public string dataType { get; set; } = string.Empty;
    public string name { get; set; } = string.Empty;
    public long value { get; set; }
    public string? arrayValue { get; set; }
}
