/*
 * Reads and writes named NFC properties, either on a tag through the native reader or, when the
 * tag pointer is zero, on the in-memory byte image LocalBins. For each property, the native
 * mapping returns JSON describing where the data sits: a start address and a count of 4-byte
 * blocks. The code gathers those blocks and decodes them through the mapping. For a write, it
 * merges the new values into the existing bytes and stores them back, and on a tag it reads each
 * block back to check it. The class is also a source-generated JSON context, and its Default
 * instance supplies the type info for every serialize and deserialize call. Exceptions are printed
 * to the console in red and become an empty list or false.
 */
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Text.Json.Serialization.Metadata;
using NORMEMEX.Common;
using NORMEMEX.Common.Config;
using NORMEMEX.Common.Constants;
using NORMEMEX.Common.Devices;
using NORMEMEX.Common.Devices.NFC;
using NORMEMEX.Common.Mapping;
using static NORMEMEX.Common.Protocols.HIDCommand;
using NORMEMEX.Common.Traces;
using NORMEMEX.Common.Utils;

namespace NORMEMEX.Common.Reader
{
    [JsonSerializable(typeof(List<JsonDataItemType>))]
    [JsonSerializable(typeof(PropInfoJsonType))]
    [JsonSerializable(typeof(List<PropInfoJsonType>))]
    [JsonSerializable(typeof(List<PropJsonType>))]
    public partial class ReaderModule : JsonSerializerContext, Devices.NFC.NFCReader.IReader
    {
        /// <summary>
        /// Turns the mapping's JSON output into data items. A null result or any parse exception
        /// gives an empty list, so callers never receive null.
        /// </summary>
        public static List<JsonDataItemType> ParseReadJson(string dataJson)
        {
            try
            {
                return JsonSerializer.Deserialize(dataJson, Default.ListJsonDataItemType) ?? new();
            }
            catch (System.Exception err)
            {
                // The colour is set only for the error text and reset right after, so later
                // console output keeps the default colour.
                Console.ForegroundColor = ConsoleColor.Red;
                Console.WriteLine(err.ToString());
                Console.ResetColor();
            }

            return new();
        }

        /// <summary>
        /// A zero pTag reads from LocalBins, and anything else reads blocks from the tag on the
        /// current reader. Every failure path returns an empty list instead of throwing.
        /// </summary>
        public List<JsonDataItemType> ReadDataByPropName(IntPtr pTag, IntPtr pMapping, string propName)
        {
            try
            {
                // A fresh uppercase hex id is passed to every log record of this call, so the
                // records of one read can be grouped together.
                var uuid = Guid.NewGuid().ToString("N").ToUpper();
                // The prefix only labels the log entry with the source: "local:" for the byte
                // image, "memory:" for the tag.
                var mappingType = pTag == IntPtr.Zero
                    ? $"local:{CommonUtils.NFCDataNameHumanized(propName).TypeName}"
                    : $"memory:{CommonUtils.NFCDataNameHumanized(propName).TypeName}";

                LogService.Record(uuid, LogService.LogLevel.INFO, LogService.LogType.READ_DATA_OPT, mappingType, CommonUtils.NFCDataNameHumanized(propName).DataName, null);

                var dataJson = NativeMapping.GetNFCProductPropertiesJsonByNameByInstance(pMapping, propName);
                var dataInfo = JsonSerializer.Deserialize(dataJson, Default.PropInfoJsonType);
                var dataBytes = new List<byte>();

                if (pTag == IntPtr.Zero)
                {
                    // The whole range must fit in the image. For example, startAddress 16 with
                    // normBlockCount 2 needs bytes 16 to 23, so LocalBins.Count must be at least
                    // 24.
                    if (LocalBins.Count == 0 || dataInfo.startAddress + ((dataInfo.normBlockCount) * 4) > LocalBins.Count)
                    {
                        return new();
                    }

                    dataBytes = LocalBins.Skip(dataInfo.startAddress).Take((dataInfo.normBlockCount) * 4).ToList();
                }
                else
                {
                    // Reads one 4-byte block per call, stepping the address by 4. For example,
                    // startAddress 8 and normBlockCount 3 read addresses 8, 12 and 16.
                    for (var i = 0; i < dataInfo.normBlockCount; i++)
                    {
                        int blockAddr = dataInfo.startAddress + (i * 4);
                        var bytes = NativeReader.ReadMultipleBlocks(NFCDevice.Instance.CurrentReaderPtr, pTag, blockAddr, 1);

                        // A short or failed block discards everything read so far, so partial data
                        // is never decoded. The resulting empty list takes the error path below.
                        if (bytes.Length != 4)
                        {
                            dataBytes.Clear();
                            break;
                        }

                        dataBytes.AddRange(bytes);
                    }
                }

                // An empty buffer covers both a failed tag read and a property whose
                // normBlockCount is zero.
                if (dataBytes.Count == 0)
                {
                    LogService.Record(uuid, LogService.LogLevel.ERROR, LogService.LogType.READ_DATA_OPT, "Read Bytes Data", dataJson, Array.Empty<byte>());
                    return new();
                }

                LogService.Record(uuid, LogService.LogLevel.INFO, LogService.LogType.READ_DATA_OPT, "Read Bytes Data", null, dataBytes.ToArray());

                // The mapping decodes the raw bytes of this property into a JSON list of values,
                // which ParseReadJson turns into items.
                var jsonStr = NativeMapping.GetJsonValuesFromDataByNameByInstance(pMapping, propName, dataBytes.ToArray());
                LogService.Record(uuid, LogService.LogLevel.INFO, LogService.LogType.READ_DATA_OPT, "Resovle Bytes Data", null, null);

                return ParseReadJson(jsonStr);
            }
            catch (System.Exception err)
            {
                Console.ForegroundColor = ConsoleColor.Red;
                Console.WriteLine(err.ToString());
                Console.ResetColor();
            }

            return new();
        }

        /// <summary>
        /// NativeLibrarys 的寫入資料介面
        /// </summary>
        public bool WriteDataByPropName(IntPtr pTag, IntPtr pMapping, string propName, List<PropJsonType> dataList)
        {
            try
            {
                var uuid = Guid.NewGuid().ToString("N").ToUpper();
                // Works on a copy of the caller's list. In the dirty-bytes case below, the value
                // of each item in the copy is overwritten.
                var dataAsFreshness = new List<PropJsonType>(dataList);
                var mappingType = pTag == IntPtr.Zero
                    ? $"local:{CommonUtils.NFCDataNameHumanized(propName).TypeName}"
                    : $"memory:{CommonUtils.NFCDataNameHumanized(propName).TypeName}";

                LogService.Record(uuid, LogService.LogLevel.INFO, LogService.LogType.WRITE_DATA_OPT, mappingType, CommonUtils.NFCDataNameHumanized(propName).DataName, null);

                var dataJson = NativeMapping.GetNFCProductPropertiesJsonByNameByInstance(pMapping, propName);
                var dataInfo = JsonSerializer.Deserialize(dataJson, Default.PropInfoJsonType);

                LogService.Record(uuid, LogService.LogLevel.INFO, LogService.LogType.WRITE_DATA_OPT, "Writen Data Info", dataJson, null);

                // A negative byte count rejects the write before any bytes are read or changed.
                if (dataInfo.byteCount < 0)
                {
                    return false;
                }

                if (pTag == IntPtr.Zero)
                {
                    // 從 local byte 中 讀取 byte[]
                    if (LocalBins.Count == 0 || dataInfo.startAddress + ((dataInfo.normBlockCount) * 4) > LocalBins.Count)
                    {
                        return false;
                    }

                    var bins = LocalBins.Skip(dataInfo.startAddress).Take((dataInfo.normBlockCount) * 4).ToArray();
                    LogService.Record(uuid, LogService.LogLevel.INFO, LogService.LogType.WRITE_DATA_OPT, "Read Target Memory Data", "", bins);

                    // For the dirty-bytes property, the stored dirty_bytes_bits value is decoded
                    // from the current bytes and assigned to every incoming item. The write
                    // therefore keeps the stored value, not the caller's values. If no item has
                    // that name, the value used is 0.
                    if (propName == NFCDataNames.NFC_DATA_ADDR_COMMON_DIRTY_BYTES_NAME)
                    {
                        var propNameFixIs14443Dirty = NFCDataNames.NFC_DATA_ADDR_COMMON_DIRTY_BYTES_NAME;
                        var jsonStrFixIs14443Dirty = NativeMapping.GetJsonValuesFromDataByNameByInstance(pMapping, propNameFixIs14443Dirty, bins.ToArray());
                        var valuesFixIs14443Dirty = ParseReadJson(jsonStrFixIs14443Dirty);
                        var paramValues = Parameters.MappingToParamItem(propNameFixIs14443Dirty, "Dirty Bytes", valuesFixIs14443Dirty, new());
                        var oldValue = 0L;

                        paramValues.props.ForEach(item => {
                            if (item.name == "dirty_bytes_bits")
                            {
                                oldValue = item.value;
                            }
                        });

                        dataAsFreshness.ForEach(item => {
                            item.value = oldValue;
                        });
                    }

                    var newValuesJsonStr = JsonSerializer.Serialize(dataAsFreshness, Default.ListPropJsonType);
                    LogService.Record(uuid, LogService.LogLevel.INFO, LogService.LogType.WRITE_DATA_OPT, "Writen Data [Json Format]", "", null);
                    // The mapping merges the JSON values into the old bytes of this property's
                    // range and returns the updated bytes.
                    var newBins = NativeMapping.UpdateValuesFromOldDataByNameByInstance(pMapping, propName, newValuesJsonStr, bins, true, true);
                    LogService.Record(uuid, LogService.LogLevel.INFO, LogService.LogType.WRITE_DATA_OPT, "Resolve Json Data and Update to Memory Data", "", newBins);

                    // Copies the merged bytes back at the same offset. For example, startAddress
                    // 16 with 8 returned bytes overwrites LocalBins[16] to LocalBins[23].
                    for (var i = 0; i < newBins.Length; i++)
                    {
                        LocalBins[dataInfo.startAddress + i] = newBins[i];
                    }

                    // The local path reports success without any read-back check.
                    return true;
                }

                var dataBytes = new List<byte>();

                // The current tag bytes are needed as the base that the new values are merged
                // into, and they are read block by block exactly as in ReadDataByPropName.
                for (var i = 0; i < dataInfo.normBlockCount; i++)
                {
                    int blockAddr = dataInfo.startAddress + (i * 4);
                    var blockData = NativeReader.ReadMultipleBlocks(NFCDevice.Instance.CurrentReaderPtr, pTag, blockAddr, 1);

                    if (blockData.Length != 4)
                    {
                        dataBytes.Clear();
                        break;
                    }

                    dataBytes.AddRange(blockData);
                }

                LogService.Record(uuid, LogService.LogLevel.INFO, LogService.LogType.WRITE_DATA_OPT, "Read Target Memory Data", "", dataBytes.ToArray());

                // If a block read fails, the write is aborted before anything is written to the
                // tag.
                if (dataBytes.Count == 0)
                {
                    LogService.Record(uuid, LogService.LogLevel.ERROR, LogService.LogType.WRITE_DATA_OPT, "(Abort) Read Target Memory Data Error!!", "", null);
                    return false;
                }

                // Applies the same dirty-bytes rule as the local path, this time decoding from the
                // bytes just read off the tag.
                if (propName == NFCDataNames.NFC_DATA_ADDR_COMMON_DIRTY_BYTES_NAME)
                {
                    var propNameFixIs14443Dirty = NFCDataNames.NFC_DATA_ADDR_COMMON_DIRTY_BYTES_NAME;
                    var jsonStrFixIs14443Dirty = NativeMapping.GetJsonValuesFromDataByNameByInstance(pMapping, propNameFixIs14443Dirty, dataBytes.ToArray());
                    var valuesFixIs14443Dirty = ParseReadJson(jsonStrFixIs14443Dirty);
                    var paramValues = Parameters.MappingToParamItem(propNameFixIs14443Dirty, "Dirty Bytes", valuesFixIs14443Dirty, new());
                    var oldValueFixIs14443Dirty = 0L;

                    paramValues.props.ForEach(item => {
                        if (item.name == "dirty_bytes_bits")
                        {
                            oldValueFixIs14443Dirty = item.value;
                        }
                    });

                    dataAsFreshness.ForEach(item => {
                        item.value = oldValueFixIs14443Dirty;
                    });
                }

                var newFreshnessJsonStr = JsonSerializer.Serialize(dataAsFreshness, Default.ListPropJsonType);
                LogService.Record(uuid, LogService.LogLevel.INFO, LogService.LogType.WRITE_DATA_OPT, "Writen Data [Json Format]", "", null);
                var newFreshnessBins = NativeMapping.UpdateValuesFromOldDataByNameByInstance(pMapping, propName, newFreshnessJsonStr, dataBytes.ToArray(), true, true);
                LogService.Record(uuid, LogService.LogLevel.INFO, LogService.LogType.WRITE_DATA_OPT, "Resolve Json Data and Update to Memory Data", "", newFreshnessBins);

                // 1. write bytes
                var chunks = DataUtils.SplitDataByChunkSize(newFreshnessBins.ToList(), 4);
                // If the merged data yields no chunks, the loop never runs and the method returns
                // false.
                var writeSuccess = false;

                // Chunk i is written to startAddress + i*4. For example, 8 merged bytes become two
                // chunks, written at startAddress and at startAddress + 4.
                for (var i = 0; i < chunks.Count; i++)
                {
                    var blockAddress = dataInfo.startAddress + (i * 4);
                    writeSuccess = NativeReader.WriteMultipleBlocks(NFCDevice.Instance.CurrentReaderPtr, pTag, blockAddress, 1, chunks[i].ToArray()) == NativeReader.StatusCode.OK;

                    if (!writeSuccess)
                    {
                        break;
                    }

                    // Each block is read back and compared with the chunk just written. A failed
                    // write or a mismatch stops the loop, and blocks written before that point
                    // stay changed on the tag.
                    var verifyBytes = NativeReader.ReadMultipleBlocks(NFCDevice.Instance.CurrentReaderPtr, pTag, blockAddress, 1).ToList();

                    if (!verifyBytes.SequenceEqual(chunks[i]))
                    {
                        writeSuccess = false;
                        break;
                    }
                }

                // The final result is logged under the same id before it is returned.
                LogService.Record(uuid, LogService.LogLevel.INFO, LogService.LogType.WRITE_DATA_OPT, "Result of Write Bytes Data to Memory", writeSuccess.ToString(), null);
                return writeSuccess;
            }
            catch (System.Exception err)
            {
                // Any exception in the steps above, including native and JSON errors, ends here
                // and turns the result into false.
                Console.ForegroundColor = ConsoleColor.Red;
                Console.WriteLine(err.ToString());
                Console.ResetColor();
            }

            return false;
        }


        /// <summary>
        /// The byte image used whenever pTag is zero, indexed from each property's startAddress.
        /// While it is empty, local reads return an empty list and local writes return false.
        /// </summary>
        public List<byte> LocalBins { get; set; } = new();
    }
}
