/*
 * Converts between JSON and byte data for named properties, using a source-generated
 * System.Text.Json context so each type listed in the JsonSerializable attributes gets its own
 * type-info property on Default. ParseMemoryData turns a JSON array into item objects, while
 * ParsePropItems asks the native mapping instance for a property's layout, builds a zero-filled
 * buffer of that size and has the native side update it with the given values.
 */
using NORMEMEX.Common.Config;
using NORMEMEX.Common.Protocols;
using MP02Iso15693;
using System;
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace NORMEMEX.Common.Mapping
{
    /// <summary>
    /// 写入数据映射助手
    /// </summary>
    [JsonSerializable(typeof(List<JsonDataItemType>))]
    [JsonSerializable(typeof(PropInfoJsonType))]
    [JsonSerializable(typeof(List<PropInfoJsonType>))]
    [JsonSerializable(typeof(List<PropJsonType>))]
    public partial class MappingHelper : JsonSerializerContext
    {
        /// <summary>
        /// 解析数据
        /// </summary>
        /// <param name="dataJson"></param>
        /// <returns></returns>
        public static List<JsonDataItemType> ParseMemoryData(string dataJson)
        {
            var result = System.Text.Json.JsonSerializer.Deserialize<List<JsonDataItemType>>(dataJson, MappingHelper.Default.ListJsonDataItemType);
            // A JSON literal null makes the deserializer return null, so callers get an empty list
            // instead.
            return result ?? new List<JsonDataItemType>();
        }

        /// <summary>
        /// 解析属性列表
        /// </summary>
        /// <param name="pMapping"></param>
        /// <param name="name"></param>
        /// <param name="dataList"></param>
        /// <returns></returns>
        public static byte[] ParsePropItems(nint pMapping, string name, List<PropItemType> dataList)
        {
            var propsJsonTypes = new List<PropJsonType>();

            var propInfoJson = NativeMapping.GetNFCProductPropertiesJsonByNameByInstance(pMapping, name);
            var propInfo = System.Text.Json.JsonSerializer.Deserialize<PropInfoJsonType>(propInfoJson, MappingHelper.Default.PropInfoJsonType);
            // The byteCount from the native layout sets the buffer length, so the native update
            // starts from all zeros.
            var oldData = new byte[propInfo.byteCount];
            Array.Fill<byte>(oldData, 0);

            dataList.ForEach(item =>
            {
                var prop = new PropJsonType()
                {
                    propName = item.name,
                    value = item.value,
                    arrayValue = item.arrayValue
                };
                propsJsonTypes.Add(prop);
            });

            // Each item keeps its name, value and arrayValue, and the whole list is passed to the
            // native update as one JSON array.
            var json = System.Text.Json.JsonSerializer.Serialize(propsJsonTypes, MappingHelper.Default.ListPropJsonType);
            var newData = NativeMapping.UpdateValuesFromOldDataByNameByInstance(pMapping, name, json, oldData, false, false);
            return newData;
        }
    }
}
