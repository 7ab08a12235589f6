/*
 * Pairs a property name with the JSON data to write.
 */
using NORMEMEX.Common.Mapping;
namespace NORMEMEX.Common.Helpers
{
    public struct WritePropType
    {
        /* name的值以\0结尾 */
        public string name;
        public List<PropJsonType> data;
    }
}
