using NORMEMEX.Common.Helpers;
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
        /// <summary>
        /// These key strings are the JSON member names that the configuration properties below
        /// deserialize from.
        /// </summary>
        public const string NAME_KEY = "name";
        public const string PARAMETERS_KEY = "parameters";
        public const string VALUE_KEY = "value";
        public const string ARRAY_VALUE_KEY = "arrayValue";
        public const string BITS_KEY = "bits";
        public const string PRODUCT_KEY = "product";
        public const string MAP_TYPE_KEY = "MapType";
        public const string CAPACITY_KEY = "capacity";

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

        public ParametersType ParametersObj { get; set; } = new();

        public ConfigType Type { get; set; } = ConfigType.NONE;
        /// <summary>
        /// Returns true only for a recognised product. On empty content it returns false, leaving
        /// no parameters and a capacity of 64.
        /// </summary>
        public bool Load(string content)
        {
            ParametersObj.Clear();
            if (string.IsNullOrEmpty(content))
            {
                return false;
            }

            // The whole object is replaced, so the Clear above matters only when deserialization
            // yields null.
            ParametersObj = JsonSerializer.Deserialize(content, ParametersTypeContext.Default.ParametersType) ?? new ParametersType();

            // 计算哪些参数有写入
            var validParam = new List<ParamItemType>();
            // Only properties that were actually set are kept. A parameter with no set property is
            // dropped entirely, so it is not written into the image.
            ParametersObj.parameters.ForEach(parameter =>
            {
                bool hasWrite = false;
                var validParameter = new ParamItemType();
                parameter.props.ForEach(prop =>
                {
                    if (prop.hasSetValue)
                    {
                        validParameter.props.Add(prop);
                        hasWrite = true;
                    }
                });
                if (hasWrite)
                {
                    validParameter.name = parameter.name;
                    validParam.Add(validParameter);
                }
            });

            ParametersObj.parameters = validParam;


            // Product names must match exactly, including case. Any other name returns false and
            // leaves Type as it was.
            if (ParametersObj.product == "DMX")
            {
                Type = ConfigType.DMX;
                return true;
            }
            if (ParametersObj.product == "DALI")
            {
                Type = ConfigType.DALI;
                return true;
            }
            if (ParametersObj.product == "NFCA")
            {
                Type = ConfigType.NFCA;
                return true;
            }
            if (ParametersObj.product == "NFCB")
            {
                Type = ConfigType.NFCB;
                return true;
            }
            if (ParametersObj.product == "FLOORLAMP")
            {
                Type = ConfigType.FLOORLAMP;
                return true;
            }
            return false;
        }

    }


    public partial class ParametersType
    {
        public string product { get; set; } = "DMX";
        public int capacity { get; set; } = 64;
        public List<ParamItemType> parameters { get; set; } = new();

        /// <summary>
        /// This resets only capacity and the list. The product keeps its current value.
        /// </summary>
        internal void Clear()
        {
            capacity = 64;
            parameters.Clear();
        }
    }

    public partial class ParamItemType
    {
        public string name { get; set; } = "";
        public List<PropItemType> props { get; set; } = new();
    }

    public partial class PropItemType
    {
        public string name { get; set; } = "";
        /// <summary>
        /// 0xFF is the "not set" marker, so a plain value of 255 counts as set only when arrayValue
        /// is also non-blank.
        /// </summary>
        public long value { get; set; } = 0xFF;
        public string arrayValue { get; set; } = "";
        public List<PropBitsItemType>? bits { get; set; } = new();
        public bool hasSetValue => (value != 0xFF || !string.IsNullOrEmpty(arrayValue.Trim()));
    }
    public partial class PropBitsItemType
    {
        public string name { get; set; } = "";
        public long value { get; set; } = 0;
    }

    [System.Text.Json.Serialization.JsonSerializable(typeof(ParametersType))]
    public partial class ParametersTypeContext : JsonSerializerContext
    {
    }
}
