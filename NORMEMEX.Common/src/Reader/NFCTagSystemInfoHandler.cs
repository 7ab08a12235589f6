/*
 * Turns JSON text into TagSystemInfo objects through a source-generated System.Text.Json context
 * that supplies the type metadata.
 */
namespace NORMEMEX.Common.Reader
{
    using static NativeReader;

    using System.Text.Json;
    using System.Text.Json.Serialization;

    [JsonSerializable(typeof(TagSystemInfo))]
    public partial class NFCTagSystemInfoHandler : JsonSerializerContext
    {
        public static TagSystemInfo ParseInfo(string jsonStr)
        {
            // Default.TagSystemInfo is the generated metadata for TagSystemInfo, and malformed
            // JSON throws JsonException.
            return JsonSerializer.Deserialize(jsonStr, Default.TagSystemInfo);
        }

        /// <summary>
        /// Reads JSON into a TagSystemInfo exactly as ParseInfo does, and writes no JSON.
        /// </summary>
        public static TagSystemInfo Serialize(string jsonStr)
        {
            return JsonSerializer.Deserialize(jsonStr, Default.TagSystemInfo);
        }
    }
}
