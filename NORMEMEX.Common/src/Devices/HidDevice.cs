/*
 * Deserializes DALI device information from JSON through a source-generated serializer context,
 * and declares a plain struct holding an NFC device's name, presence flag, ID and count.
 */
using NORMEMEX.Common;
using static NORMEMEX.Common.Devices.NFCDevice;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace NORMEMEX.Common.Devices
{
    [JsonSerializable(typeof(DALIDeviceJsonInfoType))]
    [JsonSerializable(typeof(DALIDeviceBasicInfoType))]

    public partial class DALIHostDevice : JsonSerializerContext
    {
        public static DALIDeviceJsonInfoType Parse(string json)
        {
            // Uses the generated metadata for this type rather than runtime reflection; malformed
            // JSON makes Deserialize throw a JsonException.
            DALIDeviceJsonInfoType item = JsonSerializer.Deserialize<DALIDeviceJsonInfoType>(json, DALIHostDevice.Default.DALIDeviceJsonInfoType)!;
            return item;
        }
    }

    public struct NFCDeviceJsonInfo
    {
        public int count { get; set; }
        public string DeviceName { get; set; }
        public bool IsPresent { get; set; }
        public int DeviceID { get; set; }
    }


}
