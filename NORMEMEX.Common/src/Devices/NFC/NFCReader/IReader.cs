/*
 * Reads or writes a tag property's JSON data by name, given two native-sized handles; writes
 * return success.
 */
using NORMEMEX.Common.Mapping;

namespace NORMEMEX.Common.Devices.NFC.NFCReader
{
    public interface IReader
    {
        List<JsonDataItemType> ReadDataByPropName(nint pTag, nint pMapping, string propName);

        /**
         * write data by propName in param
         */
        bool WriteDataByPropName(nint pTag, nint pMapping, string propName, List<PropJsonType> dataList);
    }
}
