using NORMEMEX.Common.Mapping;
using System.Text.Json;

namespace NORMEMEX.Common.Config
{
    /// <summary>
    /// prop name & value mapping related classes.
    /// this file maps device properties and parameters
    /// </summary>
    public class Parameters
    {
        public ParametersType? ParametersObj { get; set; }
        public ConfigType Type { get; set; }
        public bool Loaded { get; set; }

        public enum ConfigType
        {
            DMX = 0,
            NFCA = 1,
            NFCB = 2,
            DALI = 3,
            FLOORLAMP = 4
        }

        public class ConfigTypeName {
            static public readonly string NO_PRODUCT = "none";
            static public readonly string DMX_NAME = "dmx";
            static public readonly string NFCA_NAME = "nfca";
            static public readonly string NFCB_NAME = "nfcb";
            static public readonly string DALI_NAME = "dali";
            static public readonly string FLOORLAMP_NAME = "floorlamp";
        }

        /// <summary>
        /// Turns one template param into flat write entries. A prop that has bits becomes one entry
        /// per bit, and that prop's own value and arrayValue are then not written. Bit values go
        /// through Convert.ToInt32, which throws OverflowException outside int range. An empty bits
        /// list yields no entries for that prop.
        /// </summary>
        static public List<PropJsonType> ParamItemToWriteProps(ParamItemType paramItem)
        {
            List<PropJsonType> writeProps = new();

            paramItem.props.ForEach(item => {
                if (item.bits != null)
                {
                    item.bits.ForEach(bit =>
                    {
                        writeProps.Add(
                                new PropJsonType()
                                {
                                    propName = bit.name,
                                    bitValue = Convert.ToInt32(bit.value)
                                });
                    });
                }
                else
                {
                    writeProps.Add(
                            new PropJsonType()
                            {
                                propName = item.name,
                                value = item.value,
                                arrayValue = item.arrayValue
                            });
                }
            });

            return writeProps;
        }


        /// <summary>
        /// Inverse of ParamItemToWriteProps for non-bit props only: bitValue is not read, so
        /// bit-level writes do not round-trip. The reports list is stored by reference, not copied.
        /// </summary>
        static public ParamItemType WritePropsToParamItem(string name,
                                                    string alias,
                                                    string section,
                                                    List<PropJsonType> props,
                                                    List<PropReportItemType> reports)
        {
            ParamItemType _ParamItem = new();

            _ParamItem.name = name;
            _ParamItem.alias = alias;
            _ParamItem.section = section;

            _ParamItem.props = new List<PropItemType>();
            _ParamItem.reports = reports;

            props.ForEach(it => {
                _ParamItem.props.Add(new PropItemType() { 
                    name = it.propName,
                    value = it.value,
                    arrayValue = it.arrayValue
                });
            });
            return _ParamItem;
        }


        /// <summary>
        /// Unlike WritePropsToParamItem, section is left at its default empty string.
        /// </summary>
        static public ParamItemType MappingToParamItem(string name,
                                                    string alias,
                                                    List<JsonDataItemType> mappingItems,
                                                    List<PropReportItemType> reports)
        {
            ParamItemType _ParamItem = new();

            _ParamItem.name = name;
            _ParamItem.alias = alias;

            _ParamItem.props = new List<PropItemType>();
            _ParamItem.reports = reports;

            mappingItems.ForEach(x =>
            {
                _ParamItem.props.Add(new PropItemType()
                {
                    name = x.name,
                    value = x.value,
                    arrayValue = x.arrayValue
                });
            });

            return _ParamItem;
        }


        /// <summary>
        /// Returns true only when the parsed type is one of the five known names. Matching is
        /// case-sensitive. A null parse result or an unknown type leaves Loaded false and Type
        /// unchanged from its previous value, while ParametersObj still holds the parsed object.
        /// </summary>
        public bool Load(string content)
        {
            ParametersObj = ParametersTypeJsonHelper.ParseFrom(content);

            Loaded = true;
            if (ParametersObj?.type == ConfigTypeName.DMX_NAME)
            {
                Type = ConfigType.DMX;
            }
            else if (ParametersObj?.type == ConfigTypeName.NFCA_NAME)
            {
                Type = ConfigType.NFCA;
            }
            else if (ParametersObj?.type == ConfigTypeName.NFCB_NAME)
            {
                Type = ConfigType.NFCB;
            }
            else if (ParametersObj?.type == ConfigTypeName.FLOORLAMP_NAME)
            {
                Type = ConfigType.FLOORLAMP;
            }
            else if (ParametersObj?.type == ConfigTypeName.DALI_NAME)
            {
                Type = ConfigType.DALI;
            }
            else
            {
                Loaded = false;
            }
            return Loaded;
        }



    }
}
