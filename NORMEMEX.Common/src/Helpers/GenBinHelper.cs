/*
 * Turns configuration text into a flat byte image for a product's memory layout.
 * GenBinFromConfigContent loads the text through Parameters and chooses a mapping type from
 * Parameters.Type. It activates that type on the initializer's memory layout mapping, then passes
 * the native mapping pointer and an address mapping to GenBinFromConfig. GenBinFromConfig sizes a
 * 0xFF-filled buffer from the furthest end address among the configured parameters. It gathers
 * each parameter's props into a list of write entries. For each parameter, it asks the native
 * mapping for the address range and the updated bytes, then copies them into the buffer. The class
 * is also the source-generated JSON context for the types exchanged with the native calls.
 */
using NORMEMEX.Common.Config;
using NORMEMEX.Common.Mapping;
using NORMEMEX.Common.Products;
using NORMEMEX.Common.Programs;
using NORMEMEX.Common.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Versioning;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace NORMEMEX.Common.Helpers
{
    [System.Text.Json.Serialization.JsonSerializable(typeof(PropInfoJsonType))]
    [System.Text.Json.Serialization.JsonSerializable(typeof(List<PropJsonType>))]
    public partial class GenBinHelper : JsonSerializerContext
    {
#pragma warning disable CA2252
        /// <summary>
        /// When Load fails on this fresh Parameters object, Type stays NONE, no branch runs, and an
        /// empty array is returned.
        /// </summary>
        public static byte[] GenBinFromConfigContent(ProgramInitializer programInitializer, string content)
        {
            var param = new Parameters();
            var bytes = new List<byte>();
            var success = param.Load(content);

            if (param.Type == Parameters.ConfigType.DMX)
            {
                // The layout is activated before its NFCMappingInstancePtr and mapping are passed
                // on, so the native calls in GenBinFromConfig work against the selected type.
                programInitializer.MemLayoutMappingInstance.Activate(MemoryLayoutMapping.MappingType.DMX);
                bytes.AddRange(GenBinFromConfig(programInitializer.MemLayoutMappingInstance.NFCMappingInstancePtr, programInitializer.MemLayoutMappingInstance.DMXMapping, param.ParametersObj));
            }
            else if (param.Type == Parameters.ConfigType.DALI)
            {
                programInitializer.MemLayoutMappingInstance.Activate(MemoryLayoutMapping.MappingType.DALI);
                bytes.AddRange(GenBinFromConfig(programInitializer.MemLayoutMappingInstance.NFCMappingInstancePtr, programInitializer.MemLayoutMappingInstance.DALIMapping, param.ParametersObj));
            }
            else if (param.Type == Parameters.ConfigType.NFCA)
            {
                programInitializer.MemLayoutMappingInstance.Activate(MemoryLayoutMapping.MappingType.NFC_A);
                bytes.AddRange(GenBinFromConfig(programInitializer.MemLayoutMappingInstance.NFCMappingInstancePtr, programInitializer.MemLayoutMappingInstance.DALIMapping, param.ParametersObj));
            }
            else if (param.Type == Parameters.ConfigType.FLOORLAMP)
            {
                programInitializer.MemLayoutMappingInstance.Activate(MemoryLayoutMapping.MappingType.FLOOR_LAMP);
                bytes.AddRange(GenBinFromConfig(programInitializer.MemLayoutMappingInstance.NFCMappingInstancePtr, programInitializer.MemLayoutMappingInstance.FLMapping, param.ParametersObj));
            }
            else if (param.Type == Parameters.ConfigType.NFCB)
            {
                programInitializer.MemLayoutMappingInstance.Activate(MemoryLayoutMapping.MappingType.NFC_B);
                bytes.AddRange(GenBinFromConfig(programInitializer.MemLayoutMappingInstance.NFCMappingInstancePtr, programInitializer.MemLayoutMappingInstance.NFCBMapping, param.ParametersObj));
            }

            return bytes.ToArray();
        }

        /// <summary>
        /// Builds the image in two passes. The first pass finds the buffer length from the mapping
        /// entries that match configured parameters. The second pass lets the native mapping
        /// rewrite each parameter's block inside that buffer.
        /// </summary>
        public static byte[] GenBinFromConfig(nint pMapping, AddressMappingType mapping, ParametersType parameters)
        {
            // A capacity of zero or less returns an empty image before any mapping lookup.
            if (parameters.capacity <= 0)
            {
                return System.Array.Empty<byte>();
            }

            // 计算数组长度
            var endAddresses = new List<int>();
            // Only mapping entries whose name equals a configured parameter name add an end
            // address. Duplicate matches just add the same end again.
            mapping.mapping.ForEach(x =>
            {
                // 遍历参数列表
                parameters.parameters.ForEach(prop =>
                {
                    if (prop.name == x.name)
                    {
                        // 转换
                        var startAddressInt = Convert.ToInt32(x.startAddress, 16);
                        int blockCount = CommonUtils.NormalizeByteCountToBlockCount(x.byteCount);
                        var calcEndAddress = startAddressInt + blockCount * 4;
                        endAddresses.Add(calcEndAddress);
                    }
                });
            });
            // use whichever is larger
            var maxAddr = endAddresses.Max();

            // 数组长度决定了最大容量
            var data = new byte[maxAddr];
            // Bytes that no property block covers keep the 0xFF fill in the returned image.
            Array.Fill(data, byte.MaxValue);

            // 属性列表
            var writeProps = new List<WritePropType>();

            // 合并Bits属性
            // 原生代码根据PropName操作具体的属性修改!
            parameters.parameters.ForEach(parameter =>
            {
                // Each parameter becomes one WritePropType. Its name is the key that the native
                // calls below look up.
                var propName = parameter.name;
                var props = parameter.props;
                var values = new List<PropJsonType>();
                props.ForEach(prop =>
                {
                    var propValue = prop.value;
                    var arrayValue = prop.arrayValue;
                    // A null arrayValue is replaced with an empty string, so a plain entry carries
                    // "" rather than null.
                    if (arrayValue == null)
                    {
                        arrayValue = "";
                    }
                    else
                    {
                        // 校正arrayValue的长度
                        mapping.mapping.ForEach(mapItem =>
                        {
                            mapItem.items?.ForEach(it =>
                            {
                                if ((it.dataType == "array") && (it.name == prop.name))
                                {
                                    // The array length is taken from the mapping item's byte
                                    // range. For example, bytes [4, 11] give 8 elements. When the
                                    // comma-separated value has a different element count, it is
                                    // replaced by the result of
                                    // ConvertStringToCharCodesWithFixedSize with that length.
                                    var arrayLength = it.bytes[1] - it.bytes[0] + 1;
                                    var values = arrayValue.Split(",");
                                    if (values.Length != arrayLength)
                                    {
                                        arrayValue = DataHelper.ConvertStringToCharCodesWithFixedSize(arrayValue, arrayLength);
                                    }
                                }
                            });
                        });
                    }


                    // Bit props expand to one entry per bit, named "prop.bit" (for example
                    // "mode.enable"). Each entry shares the prop's value, has a null arrayValue,
                    // and takes bitValue from the bit.
                    if (prop.bits != null && prop.bits.Count != 0)
                    {
                        // 独立bit打开
                        prop.bits?.ForEach(bit =>
                        {
                            values.Add(new PropJsonType()
                            {
                                propName = $"{prop.name}.{bit.name}",
                                value = propValue,
                                arrayValue = null,
                                bitValue = (int)bit.value
                            });
                        });
                    }
                    else
                    {
                        // 单种属性
                        values.Add(new PropJsonType()
                        {
                            propName = prop.name,
                            value = propValue,
                            arrayValue = arrayValue,
                            bitValue = 0
                        });
                    }
                });
                // Entries stay grouped per parameter, so one native update call covers all of a
                // parameter's props and bits.
                writeProps.Add(new WritePropType()
                {
                    name = propName,
                    data = values
                });
            });

            // 直接修改数组
            writeProps.ForEach(prop =>
            {
                // The native call returns JSON describing the property. Its startAddress and
                // normBlockCount give the byte range that is rewritten below.
                var propInfoText = NativeMapping.GetNFCProductPropertiesJsonByNameByInstance(pMapping, prop.name);
                var propInfo = JsonSerializer.Deserialize(propInfoText, Default.PropInfoJsonType);
                var oldDataSlice = data.Skip(propInfo.startAddress).Take((propInfo.startAddress + propInfo.normBlockCount * 4)).ToArray();
                // The native mapping returns the property's updated bytes. It works from the
                // serialized entry list and the current buffer contents.
                var newData = NativeMapping.UpdateValuesFromOldDataByNameByInstance(pMapping, prop.name, JsonSerializer.Serialize(prop.data, Default.ListPropJsonType), oldDataSlice, false, false);
                var start = propInfo.startAddress;
                var end = propInfo.startAddress + propInfo.normBlockCount * 4;
                // Copies the returned bytes over the range from start to start + normBlockCount *
                // 4, so newData must hold at least that many bytes.
                for (int i = start; i < end; i++)
                {
                    data[i] = newData[i - start];
                }
            });
            return data;
        }
    }
}
