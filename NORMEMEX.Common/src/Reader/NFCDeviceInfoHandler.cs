/*
 * Turns JSON text into the reader's device-info types, using source-generated System.Text.Json
 * metadata. The JsonSerializable attributes make the generator emit the Default type-info
 * properties that both parse methods pass to JsonSerializer.
 */
using System;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace NORMEMEX.Common.Reader;

[JsonSerializable(typeof(NativeReader.DeviceInfoJsonType))]
[JsonSerializable(typeof(NativeReader.DeviceInfoType[]))]
public partial class NFCDeviceInfoHandler : JsonSerializerContext
{
    public static NativeReader.DeviceInfoJsonType ParseInfo(string jsonStr)
        => JsonSerializer.Deserialize(jsonStr, Default.DeviceInfoJsonType);
    /// <summary>
    /// A JSON null literal produces an empty array rather than null, so callers can loop over the
    /// result directly. Malformed JSON still throws JsonException.
    /// </summary>
    public static NativeReader.DeviceInfoType[] ParseInfoArray(string jsonStr)
        => JsonSerializer.Deserialize(jsonStr, Default.DeviceInfoTypeArray)
           ?? Array.Empty<NativeReader.DeviceInfoType>();
}
