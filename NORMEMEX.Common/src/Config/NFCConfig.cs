/*
 * Holds an NFC configuration's version, format, identity, GTIN, timestamp and parameter block,
 * each with a default; Timestamp defaults to local time at construction.
 */
namespace NORMEMEX.Common.Config;

public class NFCConfig
{
    public int VersionCode { get; set; }
    public string VersionName { get; set; } = string.Empty;
    public string Format { get; set; } = string.Empty;
    public Guid Id { get; set; } = Guid.Empty;
    public ulong GTIN { get; set; } = 0;
    public DateTime Timestamp { get; set; } = DateTime.Now;
    public ParametersType Params { get; set; } = new ParametersType();
}
