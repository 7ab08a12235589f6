/*
 * Structs that mirror an address map: named blocks with a start address and byte count. Each block
 * holds items laid over byte offsets or single bits, under a version, byte order and capacity.
 */
namespace NORMEMEX.Common.Mapping;
public struct AddressMappingItemsObjBitsType
{
    public string name { get; set; }
    public string dataType { get; set; }
    public int bit { get; set; }
}

public struct AddressMappingItemsObjType
{
    public string name { get; set; }
    public string dataType { get; set; }
    public List<int> bytes { get; set; }
    public List<AddressMappingItemsObjBitsType> bits { get; set; }
}

public struct AddressMappingItemType
{
    public string name { get; set; }
    public string startAddress { get; set; }
    public int byteCount { get; set; }
    public List<AddressMappingItemsObjType> items { get; set; }
}

public struct AddressMappingType
{
    public string version { get; set; }
    public string byteOrder { get; set; }
    public int capacity { get; set; }
    public string type { get; set; }
    public List<AddressMappingItemType> mapping { get; set; }

    /// <summary>
    /// Scans every block named blockName and reports whether any of its items is named propName. A
    /// default struct, whose mapping or items list is null, throws NullReferenceException.
    /// </summary>
    public bool Exists(string blockName, string propName)
    {
        bool exists = false;
        mapping.ForEach(mapItem =>
        {
            if (mapItem.name == blockName)
            {
                mapItem.items.ForEach(item =>
                {
                    if (item.name == propName)
                    {
                        exists = true;
                    }
                });
            }
        });
        return exists;
    }
}
