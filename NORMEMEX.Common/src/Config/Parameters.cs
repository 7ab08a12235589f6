/*
 * Holds one parsed configuration document and classifies it by its type string. Load parses the
 * text into ParametersObj and compares its type field with the names in ConfigTypeName to set
 * Type. Loaded becomes true only when one of the five product names matches. The static helpers
 * move property data between the nested ParamItemType shape and flat PropJsonType lists, and build
 * a ParamItemType from mapping items. Load must run before Type or ParametersObj describe real
 * input.
 */
using NORMEMEX.Common.Helpers;
using NORMEMEX.Common.Mapping;
using NORMEMEX.Common.Utils;
using System;
using System.Collections.Generic;
using System.Text.Json.Serialization;
using System.Text.Json;

namespace NORMEMEX.Common.Config
{
    /// <summary>
    /// 配置参数
    /// </summary>
    public class Parameters
    {
        public const string NAME_KEY = "name";
        public const string PARAMETERS_KEY = "parameters";
        public const string VALUE_KEY = "value";
        public const string ARRAY_VALUE_KEY = "arrayValue";
        public const string BITS_KEY = "bits";
        public const string PRODUCT_KEY = "product";
        public const string MAP_TYPE_KEY = "MapType";
        public const string CAPACITY_KEY = "capacity";

        /// <summary>
        /// Load sets these values from the lowercase names in ConfigTypeName. NONE stays only while
        /// no successful Load has run.
        /// </summary>
        public enum ConfigType
        {
            /// <summary>
            /// 默认选项
            /// </summary>
            NONE = 0,
            /// <summary>
            /// DMX
            /// </summary>
            DMX,
            /// <summary>
            /// DALI
            /// </summary>
            DALI,
            /// <summary>
            /// NFC模块
            /// </summary>
            NFCA,
            /// <summary>
            /// NFC模块
            /// </summary>
            NFCB,
            /// <summary>
            /// 落地灯
            /// </summary>
            FLOORLAMP
        }

        /// <summary>
        /// Starts as an empty instance. Each Load call replaces it with whatever the parser
        /// returns.
        /// </summary>
        public ParametersType ParametersObj { get; set; } = new();

        /// <summary>
        /// A failed Load clears only Loaded, so Type keeps the value from any earlier successful
        /// load.
        /// </summary>
        public ConfigType Type { get; set; } = ConfigType.NONE;
        public bool Loaded { get; set; }

        /// <summary>
        /// Load compares these names to ParametersObj.type with ordinal, case-sensitive equality. A
        /// type of "none", or any unlisted string, matches no branch and leaves Loaded false.
        /// </summary>
        public class ConfigTypeName {
            static public readonly string NO_PRODUCT = "none";
            static public readonly string DMX_NAME = "dmx";
            static public readonly string NFCA_NAME = "nfca";
            static public readonly string NFCB_NAME = "nfcb";
            static public readonly string DALI_NAME = "dali";
            static public readonly string FLOORLAMP_NAME = "floorlamp";
        }

        /// <summary>
        /// Flattens one item's props into write entries. A prop with a non-null bits list becomes
        /// one entry per bit, carrying only the bit name and its value as bitValue. Any other prop
        /// becomes one entry with its value and arrayValue. For example, bits [a=1, b=0] yield
        /// entries "a" with bitValue 1 and "b" with bitValue 0.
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
        /// Rebuilds an item from flat entries. Only propName, value and arrayValue are copied back,
        /// so bit entries come back as plain props with no bits. The reports list is stored as the
        /// same reference the caller passed in.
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
        /// Same shape as WritePropsToParamItem, but it takes mapping items as the source. The
        /// section field is left unset.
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
        /// Returns Loaded so callers can check the result directly.
        /// </summary>
        public bool Load(string content)
        {
            ParametersObj = ParametersTypeJsonHelper.ParseFrom(content);

            // Loaded is set first so that each matching branch only has to set Type. The final
            // else clears it again. The null-conditional comparisons send a null parse result to
            // that else branch.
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


    [System.Text.Json.Serialization.JsonSerializable(typeof(ParametersType))]
    public partial class ParametersTypeContext : JsonSerializerContext
    {
    }
}
