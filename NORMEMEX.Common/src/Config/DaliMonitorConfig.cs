/*
 * Builds and parses a versioned JSON payload of DALI frame packages through a System.Text.Json
 * source-generated context, so no runtime reflection is needed. Serialize wraps a frame list in a
 * config object, and Deserialize reads the same shape back.
 */
using static NORMEMEX.Common.Devices.DALI.DaliFrame;
using System.Text.Json;
using System.Text.Json.Serialization;


namespace NORMEMEX.Common.Config
{
    // Classe de configuração (payload)
    public class DaliMonitorConfig
    {
        public string VersionName { get; set; } = "0.0.1";
        /// <summary>
        /// The leading zeros do not change the value, so this is the integer 1 and is written to
        /// JSON as 1.
        /// </summary>
        public int VersionCode { get; set; } = 00001;
        public string Format { get; set; } = "DALI";
        public Guid Id { get; set; }
        public DateTime Timestamp { get; set; }
        public List<FramePackage> FramePackages { get; set; } = new();
    }

    // JsonSerializerContext para AOT/source gen
    [JsonSerializable(typeof(DaliMonitorConfig))]
    [JsonSerializable(typeof(List<FramePackage>))]
    [JsonSerializable(typeof(FramePackage))]
    public partial class DaliMonitorConfigHelper : JsonSerializerContext
    {
        public static string Serialize(List<FramePackage> frames)
        {
            var config = new DaliMonitorConfig
            {
                VersionName = "0.0.1",
                FramePackages = frames
            };
            // Default.DaliMonitorConfig is the metadata generated from the JsonSerializable
            // attributes above, which keeps this call working under AOT trimming.
            return JsonSerializer.Serialize(config, Default.DaliMonitorConfig);
        }

        public static DaliMonitorConfig Deserialize(string json)
        {
            // A JSON literal null yields a null result, and malformed JSON throws JsonException.
            return JsonSerializer.Deserialize(json, Default.DaliMonitorConfig);
        }
    }
}
