namespace NORMEMEX.Common.Products
{
    using System;
    using System.Collections.Generic;
    using System.Text.Json.Serialization.Metadata;
    using NORMEMEX.Common.DMOs;
    using NORMEMEX.Common.Product;
    using BaseProductModel;



    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Text.Json.SourceGeneration", "8.0.14.16921")]
    [global::System.Text.Json.Serialization.JsonSerializable(typeof(global::NORMEMEX.Common.Product.FeatureJsonIdent))]
    [global::System.Text.Json.Serialization.JsonSerializable(typeof(global::BaseProductModel.BaseFeatureModel<global::NORMEMEX.Common.DMOs.DALIExtensionsDMO>))]
    [global::System.Text.Json.Serialization.JsonSerializable(typeof(global::BaseProductModel.BaseFeatureModel<global::NORMEMEX.Common.DMOs.DMXExtensionsDMO>))]
    [global::System.Text.Json.Serialization.JsonSerializable(typeof(global::BaseProductModel.BaseFeatureModel<global::NORMEMEX.Common.DMOs.NFCAExtensionsDMO>))]
    [global::System.Text.Json.Serialization.JsonSerializable(typeof(global::BaseProductModel.BaseFeatureModel<global::NORMEMEX.Common.DMOs.NFCBExtensionsDMO>))]
    [global::System.Text.Json.Serialization.JsonSerializable(typeof(global::BaseProductModel.BaseFeatureModel<global::NORMEMEX.Common.DMOs.FloorlampExtensionsDMO>))]
    /// <summary>
    /// Provides a source generated context for System.Text.Json.
    /// </summary>
    public partial class ProductFeatures : global::System.Text.Json.Serialization.JsonSerializerContext
        , global::System.Text.Json.Serialization.Metadata.IJsonTypeInfoResolver
    {
        private static readonly global::System.Text.Json.JsonSerializerOptions s_defaultOptions = new global::System.Text.Json.JsonSerializerOptions();

        private static readonly global::System.Text.Json.JsonEncodedText PropName_channel_01 = global::System.Text.Json.JsonEncodedText.Encode("channel_01");
        private static readonly global::System.Text.Json.JsonEncodedText PropName_channel_02 = global::System.Text.Json.JsonEncodedText.Encode("channel_02");
        private static readonly global::System.Text.Json.JsonEncodedText PropName_dt6_min_current = global::System.Text.Json.JsonEncodedText.Encode("dt6_min_current");
        private static readonly global::System.Text.Json.JsonEncodedText PropName_dt6_max_current = global::System.Text.Json.JsonEncodedText.Encode("dt6_max_current");
        private static readonly global::System.Text.Json.JsonEncodedText PropName_dt6_total_current = global::System.Text.Json.JsonEncodedText.Encode("dt6_total_current");
        private static readonly global::System.Text.Json.JsonEncodedText PropName_log_min_level = global::System.Text.Json.JsonEncodedText.Encode("log_min_level");
        private static readonly global::System.Text.Json.JsonEncodedText PropName_linear_min_level = global::System.Text.Json.JsonEncodedText.Encode("linear_min_level");
        private static readonly global::System.Text.Json.JsonEncodedText PropName_support_aoc = global::System.Text.Json.JsonEncodedText.Encode("support_aoc");
        private static readonly global::System.Text.Json.JsonEncodedText PropName_support_clo = global::System.Text.Json.JsonEncodedText.Encode("support_clo");
        private static readonly global::System.Text.Json.JsonEncodedText PropName_support_lamp_on_time = global::System.Text.Json.JsonEncodedText.Encode("support_lamp_on_time");
        private static readonly global::System.Text.Json.JsonEncodedText PropName_support_dc_emergency = global::System.Text.Json.JsonEncodedText.Encode("support_dc_emergency");
        private static readonly global::System.Text.Json.JsonEncodedText PropName_support_diagnostics = global::System.Text.Json.JsonEncodedText.Encode("support_diagnostics");
        private static readonly global::System.Text.Json.JsonEncodedText PropName_support_dimming_limit = global::System.Text.Json.JsonEncodedText.Encode("support_dimming_limit");
        private static readonly global::System.Text.Json.JsonEncodedText PropName_support_dali_percentage_limit = global::System.Text.Json.JsonEncodedText.Encode("support_dali_percentage_limit");
        private static readonly global::System.Text.Json.JsonEncodedText PropName_support_tunable_white = global::System.Text.Json.JsonEncodedText.Encode("support_tunable_white");
        private static readonly global::System.Text.Json.JsonEncodedText PropName_support_addressing = global::System.Text.Json.JsonEncodedText.Encode("support_addressing");
        private static readonly global::System.Text.Json.JsonEncodedText PropName_support_dali_setting = global::System.Text.Json.JsonEncodedText.Encode("support_dali_setting");
        private static readonly global::System.Text.Json.JsonEncodedText PropName_support_corridor = global::System.Text.Json.JsonEncodedText.Encode("support_corridor");
        private static readonly global::System.Text.Json.JsonEncodedText PropName_support_mb1 = global::System.Text.Json.JsonEncodedText.Encode("support_mb1");
        private static readonly global::System.Text.Json.JsonEncodedText PropName_support_mb207 = global::System.Text.Json.JsonEncodedText.Encode("support_mb207");
        private static readonly global::System.Text.Json.JsonEncodedText PropName_support_vaux = global::System.Text.Json.JsonEncodedText.Encode("support_vaux");
        private static readonly global::System.Text.Json.JsonEncodedText PropName_support_dtl = global::System.Text.Json.JsonEncodedText.Encode("support_dtl");
        private static readonly global::System.Text.Json.JsonEncodedText PropName_support_owp = global::System.Text.Json.JsonEncodedText.Encode("support_owp");
        private static readonly global::System.Text.Json.JsonEncodedText PropName_support_start_up_time = global::System.Text.Json.JsonEncodedText.Encode("support_start_up_time");
        private static readonly global::System.Text.Json.JsonEncodedText PropName_support_end_of_life = global::System.Text.Json.JsonEncodedText.Encode("support_end_of_life");
        private static readonly global::System.Text.Json.JsonEncodedText PropName_support_integrated_dali_power = global::System.Text.Json.JsonEncodedText.Encode("support_integrated_dali_power");
        private static readonly global::System.Text.Json.JsonEncodedText PropName_support_luminaire_temperature = global::System.Text.Json.JsonEncodedText.Encode("support_luminaire_temperature");
        private static readonly global::System.Text.Json.JsonEncodedText PropName_support_ac_amplitude_dimming = global::System.Text.Json.JsonEncodedText.Encode("support_ac_amplitude_dimming");
        private static readonly global::System.Text.Json.JsonEncodedText PropName_support_night_energy_saving_mode = global::System.Text.Json.JsonEncodedText.Encode("support_night_energy_saving_mode");
        private static readonly global::System.Text.Json.JsonEncodedText PropName_gtin = global::System.Text.Json.JsonEncodedText.Encode("gtin");
        private static readonly global::System.Text.Json.JsonEncodedText PropName_driver_type = global::System.Text.Json.JsonEncodedText.Encode("driver_type");
        private static readonly global::System.Text.Json.JsonEncodedText PropName_driver_subtype = global::System.Text.Json.JsonEncodedText.Encode("driver_subtype");
        private static readonly global::System.Text.Json.JsonEncodedText PropName_max_trigger_time = global::System.Text.Json.JsonEncodedText.Encode("max_trigger_time");
        private static readonly global::System.Text.Json.JsonEncodedText PropName_support_cct = global::System.Text.Json.JsonEncodedText.Encode("support_cct");
        private static readonly global::System.Text.Json.JsonEncodedText PropName_tw_min_current = global::System.Text.Json.JsonEncodedText.Encode("tw_min_current");
        private static readonly global::System.Text.Json.JsonEncodedText PropName_tw_max_current = global::System.Text.Json.JsonEncodedText.Encode("tw_max_current");
        private static readonly global::System.Text.Json.JsonEncodedText PropName_tw_total_current = global::System.Text.Json.JsonEncodedText.Encode("tw_total_current");
        private static readonly global::System.Text.Json.JsonEncodedText PropName_dimming_min_level = global::System.Text.Json.JsonEncodedText.Encode("dimming_min_level");
        private static readonly global::System.Text.Json.JsonEncodedText PropName_support_percentage_limit = global::System.Text.Json.JsonEncodedText.Encode("support_percentage_limit");
        private static readonly global::System.Text.Json.JsonEncodedText PropName_support_dim_setting = global::System.Text.Json.JsonEncodedText.Encode("support_dim_setting");
        private static readonly global::System.Text.Json.JsonEncodedText PropName_name = global::System.Text.Json.JsonEncodedText.Encode("name");
        private static readonly global::System.Text.Json.JsonEncodedText PropName_type = global::System.Text.Json.JsonEncodedText.Encode("type");
        private static readonly global::System.Text.Json.JsonEncodedText PropName_data = global::System.Text.Json.JsonEncodedText.Encode("data");
        private static readonly global::System.Text.Json.JsonEncodedText PropName_current_unit = global::System.Text.Json.JsonEncodedText.Encode("current_unit");
        private static readonly global::System.Text.Json.JsonEncodedText PropName_voltage_unit = global::System.Text.Json.JsonEncodedText.Encode("voltage_unit");
        private static readonly global::System.Text.Json.JsonEncodedText PropName_chip_model = global::System.Text.Json.JsonEncodedText.Encode("chip_model");
        private static readonly global::System.Text.Json.JsonEncodedText PropName_product_model = global::System.Text.Json.JsonEncodedText.Encode("product_model");
        private static readonly global::System.Text.Json.JsonEncodedText PropName_min_current = global::System.Text.Json.JsonEncodedText.Encode("min_current");
        private static readonly global::System.Text.Json.JsonEncodedText PropName_max_current = global::System.Text.Json.JsonEncodedText.Encode("max_current");
        private static readonly global::System.Text.Json.JsonEncodedText PropName_min_voltage = global::System.Text.Json.JsonEncodedText.Encode("min_voltage");
        private static readonly global::System.Text.Json.JsonEncodedText PropName_max_voltage = global::System.Text.Json.JsonEncodedText.Encode("max_voltage");
        private static readonly global::System.Text.Json.JsonEncodedText PropName_extensions = global::System.Text.Json.JsonEncodedText.Encode("extensions");

        /// <summary>
        /// The default <see cref="global::System.Text.Json.JsonSerializerContext"/> instance.
        /// </summary>
        public static global::NORMEMEX.Common.Products.ProductFeatures Default { get; } =
            new global::NORMEMEX.Common.Products.ProductFeatures(new global::System.Text.Json.JsonSerializerOptions(s_defaultOptions));

        /// <summary>
        /// The source-generated options associated with this context.
        /// </summary>
        protected override global::System.Text.Json.JsonSerializerOptions? GeneratedSerializerOptions { get; } = s_defaultOptions;

        /// <summary>
        /// Initializes a new instance of the <see cref="ProductFeatures"/> class.
        /// </summary>
        public ProductFeatures() : base(null)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ProductFeatures"/> class.
        /// </summary>
        public ProductFeatures(global::System.Text.Json.JsonSerializerOptions options) : base(options)
        {
        }

        private static bool TryGetTypeInfoForRuntimeCustomConverter<TJsonMetadataType>(global::System.Text.Json.JsonSerializerOptions options, out global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<TJsonMetadataType> jsonTypeInfo)
        {
            global::System.Text.Json.Serialization.JsonConverter? runtimeConverter = GetRuntimeConverterForType(typeof(TJsonMetadataType), options);
            if (runtimeConverter != null)
            {
                jsonTypeInfo = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreateValueInfo<TJsonMetadataType>(options, runtimeConverter);
                return true;
            }

            jsonTypeInfo = null;
            return false;
        }

        private static global::System.Text.Json.Serialization.JsonConverter? GetRuntimeConverterForType(global::System.Type type, global::System.Text.Json.JsonSerializerOptions options)
        {
            for (int i = 0; i < options.Converters.Count; i++)
            {
                global::System.Text.Json.Serialization.JsonConverter? converter = options.Converters[i];
                if (converter?.CanConvert(type) == true)
                {
                    return ExpandConverter(type, converter, options, validateCanConvert: false);
                }
            }

            return null;
        }

        private static global::System.Text.Json.Serialization.JsonConverter ExpandConverter(global::System.Type type, global::System.Text.Json.Serialization.JsonConverter converter, global::System.Text.Json.JsonSerializerOptions options, bool validateCanConvert = true)
        {
            if (validateCanConvert && !converter.CanConvert(type))
            {
                throw new global::System.InvalidOperationException(string.Format("The converter '{0}' is not compatible with the type '{1}'.", converter.GetType(), type));
            }

            if (converter is global::System.Text.Json.Serialization.JsonConverterFactory factory)
            {
                converter = factory.CreateConverter(type, options);
                if (converter is null || converter is global::System.Text.Json.Serialization.JsonConverterFactory)
                {
                    throw new global::System.InvalidOperationException(string.Format("The converter '{0}' cannot return null or a JsonConverterFactory instance.", factory.GetType()));
                }
            }

            return converter;
        }

        /// <inheritdoc/>
        public override global::System.Text.Json.Serialization.Metadata.JsonTypeInfo GetTypeInfo(global::System.Type type)
        {
            Options.TryGetTypeInfo(type, out global::System.Text.Json.Serialization.Metadata.JsonTypeInfo? typeInfo);
            return typeInfo!;
        }

        global::System.Text.Json.Serialization.Metadata.JsonTypeInfo? global::System.Text.Json.Serialization.Metadata.IJsonTypeInfoResolver.GetTypeInfo(global::System.Type type, global::System.Text.Json.JsonSerializerOptions options)
        {
            if (type == typeof(bool))
            {
                return Create_Boolean(options);
            }
            if (type == typeof(global::NORMEMEX.Common.DMOs.DALIExtensionsDMO))
            {
                return Create_DALIExtensionsDMO(options);
            }
            if (type == typeof(global::NORMEMEX.Common.DMOs.DMXExtensionsDMO))
            {
                return Create_DMXExtensionsDMO(options);
            }
            if (type == typeof(global::NORMEMEX.Common.DMOs.FloorlampExtensionsDMO))
            {
                return Create_FloorlampExtensionsDMO(options);
            }
            if (type == typeof(global::NORMEMEX.Common.DMOs.NFCAExtensionsDMO))
            {
                return Create_NFCAExtensionsDMO(options);
            }
            if (type == typeof(global::NORMEMEX.Common.DMOs.NFCBExtensionsDMO))
            {
                return Create_NFCBExtensionsDMO(options);
            }
            if (type == typeof(global::NORMEMEX.Common.Product.FeatureJsonIdent))
            {
                return Create_FeatureJsonIdent(options);
            }
            if (type == typeof(global::BaseProductModel.BaseFeatureModel<global::NORMEMEX.Common.DMOs.DALIExtensionsDMO>))
            {
                return Create_BaseFeatureModelDALIExtensionsDMO(options);
            }
            if (type == typeof(global::BaseProductModel.BaseFeatureModel<global::NORMEMEX.Common.DMOs.DMXExtensionsDMO>))
            {
                return Create_BaseFeatureModelDMXExtensionsDMO(options);
            }
            if (type == typeof(global::BaseProductModel.BaseFeatureModel<global::NORMEMEX.Common.DMOs.FloorlampExtensionsDMO>))
            {
                return Create_BaseFeatureModelFloorlampExtensionsDMO(options);
            }
            if (type == typeof(global::BaseProductModel.BaseFeatureModel<global::NORMEMEX.Common.DMOs.NFCAExtensionsDMO>))
            {
                return Create_BaseFeatureModelNFCAExtensionsDMO(options);
            }
            if (type == typeof(global::BaseProductModel.BaseFeatureModel<global::NORMEMEX.Common.DMOs.NFCBExtensionsDMO>))
            {
                return Create_BaseFeatureModelNFCBExtensionsDMO(options);
            }
            if (type == typeof(global::BaseProductModel.DataModel<global::NORMEMEX.Common.DMOs.DALIExtensionsDMO>))
            {
                return Create_DataModelDALIExtensionsDMO(options);
            }
            if (type == typeof(global::BaseProductModel.DataModel<global::NORMEMEX.Common.DMOs.DMXExtensionsDMO>))
            {
                return Create_DataModelDMXExtensionsDMO(options);
            }
            if (type == typeof(global::BaseProductModel.DataModel<global::NORMEMEX.Common.DMOs.FloorlampExtensionsDMO>))
            {
                return Create_DataModelFloorlampExtensionsDMO(options);
            }
            if (type == typeof(global::BaseProductModel.DataModel<global::NORMEMEX.Common.DMOs.NFCAExtensionsDMO>))
            {
                return Create_DataModelNFCAExtensionsDMO(options);
            }
            if (type == typeof(global::BaseProductModel.DataModel<global::NORMEMEX.Common.DMOs.NFCBExtensionsDMO>))
            {
                return Create_DataModelNFCBExtensionsDMO(options);
            }
            if (type == typeof(global::System.Collections.Generic.List<global::BaseProductModel.DataModel<global::NORMEMEX.Common.DMOs.DALIExtensionsDMO>>))
            {
                return Create_ListDataModelDALIExtensionsDMO(options);
            }
            if (type == typeof(global::System.Collections.Generic.List<global::BaseProductModel.DataModel<global::NORMEMEX.Common.DMOs.DMXExtensionsDMO>>))
            {
                return Create_ListDataModelDMXExtensionsDMO(options);
            }
            if (type == typeof(global::System.Collections.Generic.List<global::BaseProductModel.DataModel<global::NORMEMEX.Common.DMOs.FloorlampExtensionsDMO>>))
            {
                return Create_ListDataModelFloorlampExtensionsDMO(options);
            }
            if (type == typeof(global::System.Collections.Generic.List<global::BaseProductModel.DataModel<global::NORMEMEX.Common.DMOs.NFCAExtensionsDMO>>))
            {
                return Create_ListDataModelNFCAExtensionsDMO(options);
            }
            if (type == typeof(global::System.Collections.Generic.List<global::BaseProductModel.DataModel<global::NORMEMEX.Common.DMOs.NFCBExtensionsDMO>>))
            {
                return Create_ListDataModelNFCBExtensionsDMO(options);
            }
            if (type == typeof(int))
            {
                return Create_Int32(options);
            }
            if (type == typeof(string))
            {
                return Create_String(options);
            }

            return null;
        }

        /// <summary>
        /// Defines the source generated JSON serialization contract metadata for a given type.
        /// </summary>
        #pragma warning disable 8769 // Support for nullable reference types in generated code.
        public global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::System.Collections.Generic.List<global::BaseProductModel.DataModel<global::NORMEMEX.Common.DMOs.NFCAExtensionsDMO>>> ListDataModelNFCAExtensionsDMO
        {
            get => _ListDataModelNFCAExtensionsDMO ??= (global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::System.Collections.Generic.List<global::BaseProductModel.DataModel<global::NORMEMEX.Common.DMOs.NFCAExtensionsDMO>>>)Options.GetTypeInfo(typeof(global::System.Collections.Generic.List<global::BaseProductModel.DataModel<global::NORMEMEX.Common.DMOs.NFCAExtensionsDMO>>));
        }

        private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::System.Collections.Generic.List<global::BaseProductModel.DataModel<global::NORMEMEX.Common.DMOs.NFCAExtensionsDMO>>> Create_ListDataModelNFCAExtensionsDMO(global::System.Text.Json.JsonSerializerOptions options)
        {
            if (!TryGetTypeInfoForRuntimeCustomConverter<global::System.Collections.Generic.List<global::BaseProductModel.DataModel<global::NORMEMEX.Common.DMOs.NFCAExtensionsDMO>>>(options, out global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::System.Collections.Generic.List<global::BaseProductModel.DataModel<global::NORMEMEX.Common.DMOs.NFCAExtensionsDMO>>>? jsonTypeInfo))
            {
                global::System.Text.Json.Serialization.Metadata.JsonCollectionInfoValues<global::System.Collections.Generic.List<global::BaseProductModel.DataModel<global::NORMEMEX.Common.DMOs.NFCAExtensionsDMO>>> collectionInfo = new()
                {
                    ObjectCreator = static () => new global::System.Collections.Generic.List<global::BaseProductModel.DataModel<global::NORMEMEX.Common.DMOs.NFCAExtensionsDMO>>(),
                    SerializeHandler = ListDataModelNFCAExtensionsDMOSerializeHandler
                };

                jsonTypeInfo = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreateListInfo<global::System.Collections.Generic.List<global::BaseProductModel.DataModel<global::NORMEMEX.Common.DMOs.NFCAExtensionsDMO>>, global::BaseProductModel.DataModel<global::NORMEMEX.Common.DMOs.NFCAExtensionsDMO>>(options, collectionInfo);
                jsonTypeInfo.NumberHandling = null;
            }

            jsonTypeInfo.OriginatingResolver = this;
            return jsonTypeInfo;
        }

        private void ListDataModelNFCAExtensionsDMOSerializeHandler(global::System.Text.Json.Utf8JsonWriter writer, global::System.Collections.Generic.List<global::BaseProductModel.DataModel<global::NORMEMEX.Common.DMOs.NFCAExtensionsDMO>>? value)
        {
            if (value == null)
            {
                writer.WriteNullValue();
            }
            else
            {
                writer.WriteStartArray();

                for (int i = 0; i < value.Count; i++)
                {
                    DataModelNFCAExtensionsDMOSerializeHandler(writer, value[i]);
                }

                writer.WriteEndArray();
            }
        }

        /// <summary>
        /// Defines the source generated JSON serialization contract metadata for a given type.
        /// </summary>
        #pragma warning disable 8769 // Support for nullable reference types in generated code.
        public global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::System.Collections.Generic.List<global::BaseProductModel.DataModel<global::NORMEMEX.Common.DMOs.NFCBExtensionsDMO>>> ListDataModelNFCBExtensionsDMO
        {
            get => _ListDataModelNFCBExtensionsDMO ??= (global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::System.Collections.Generic.List<global::BaseProductModel.DataModel<global::NORMEMEX.Common.DMOs.NFCBExtensionsDMO>>>)Options.GetTypeInfo(typeof(global::System.Collections.Generic.List<global::BaseProductModel.DataModel<global::NORMEMEX.Common.DMOs.NFCBExtensionsDMO>>));
        }

        private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::System.Collections.Generic.List<global::BaseProductModel.DataModel<global::NORMEMEX.Common.DMOs.NFCBExtensionsDMO>>> Create_ListDataModelNFCBExtensionsDMO(global::System.Text.Json.JsonSerializerOptions options)
        {
            if (!TryGetTypeInfoForRuntimeCustomConverter<global::System.Collections.Generic.List<global::BaseProductModel.DataModel<global::NORMEMEX.Common.DMOs.NFCBExtensionsDMO>>>(options, out global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::System.Collections.Generic.List<global::BaseProductModel.DataModel<global::NORMEMEX.Common.DMOs.NFCBExtensionsDMO>>>? jsonTypeInfo))
            {
                global::System.Text.Json.Serialization.Metadata.JsonCollectionInfoValues<global::System.Collections.Generic.List<global::BaseProductModel.DataModel<global::NORMEMEX.Common.DMOs.NFCBExtensionsDMO>>> collectionInfo = new()
                {
                    ObjectCreator = static () => new global::System.Collections.Generic.List<global::BaseProductModel.DataModel<global::NORMEMEX.Common.DMOs.NFCBExtensionsDMO>>(),
                    SerializeHandler = ListDataModelNFCBExtensionsDMOSerializeHandler
                };

                jsonTypeInfo = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreateListInfo<global::System.Collections.Generic.List<global::BaseProductModel.DataModel<global::NORMEMEX.Common.DMOs.NFCBExtensionsDMO>>, global::BaseProductModel.DataModel<global::NORMEMEX.Common.DMOs.NFCBExtensionsDMO>>(options, collectionInfo);
                jsonTypeInfo.NumberHandling = null;
            }

            jsonTypeInfo.OriginatingResolver = this;
            return jsonTypeInfo;
        }

        private void ListDataModelNFCBExtensionsDMOSerializeHandler(global::System.Text.Json.Utf8JsonWriter writer, global::System.Collections.Generic.List<global::BaseProductModel.DataModel<global::NORMEMEX.Common.DMOs.NFCBExtensionsDMO>>? value)
        {
            if (value == null)
            {
                writer.WriteNullValue();
            }
            else
            {
                writer.WriteStartArray();

                for (int i = 0; i < value.Count; i++)
                {
                    DataModelNFCBExtensionsDMOSerializeHandler(writer, value[i]);
                }

                writer.WriteEndArray();
            }
        }

        /// <summary>
        /// Defines the source generated JSON serialization contract metadata for a given type.
        /// </summary>
        #pragma warning disable 8769 // Support for nullable reference types in generated code.
        public global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<int> Int32
        {
            get => _Int32 ??= (global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<int>)Options.GetTypeInfo(typeof(int));
        }

        private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<int> Create_Int32(global::System.Text.Json.JsonSerializerOptions options)
        {
            if (!TryGetTypeInfoForRuntimeCustomConverter<int>(options, out global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<int> jsonTypeInfo))
            {
                jsonTypeInfo = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreateValueInfo<int>(options, global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.Int32Converter);
            }
            jsonTypeInfo.OriginatingResolver = this;
            return jsonTypeInfo;
        }

        /// <summary>
        /// Defines the source generated JSON serialization contract metadata for a given type.
        /// </summary>
        #pragma warning disable 8769 // Support for nullable reference types in generated code.
        public global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<string> String
        {
            get => _String ??= (global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<string>)Options.GetTypeInfo(typeof(string));
        }

        private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<string> Create_String(global::System.Text.Json.JsonSerializerOptions options)
        {
            if (!TryGetTypeInfoForRuntimeCustomConverter<string>(options, out global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<string> jsonTypeInfo))
            {
                jsonTypeInfo = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreateValueInfo<string>(options, global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.StringConverter);
            }
            jsonTypeInfo.OriginatingResolver = this;
            return jsonTypeInfo;
        }

        #nullable disable annotations // Unannotated enables setting properties without null checks.

        /// <summary>
        /// Defines the source generated JSON serialization contract metadata for the corresponding type.
        /// </summary>
        public global::BaseProductModel.BaseFeatureModel<global::NORMEMEX.Common.DMOs.DALIExtensionsDMO> DALIFeatures { get; set; } = new global::BaseProductModel.BaseFeatureModel<global::NORMEMEX.Common.DMOs.DALIExtensionsDMO>();

        /// <summary>
        /// Defines the source generated JSON serialization contract metadata for the corresponding type.
        /// </summary>
        public global::BaseProductModel.BaseFeatureModel<global::NORMEMEX.Common.DMOs.DMXExtensionsDMO> DMXFeatures { get; set; } = new global::BaseProductModel.BaseFeatureModel<global::NORMEMEX.Common.DMOs.DMXExtensionsDMO>();

        /// <summary>
        /// Defines the source generated JSON serialization contract metadata for the corresponding type.
        /// </summary>
        public global::BaseProductModel.BaseFeatureModel<global::NORMEMEX.Common.DMOs.FloorlampExtensionsDMO> FLFeatures { get; set; } = new global::BaseProductModel.BaseFeatureModel<global::NORMEMEX.Common.DMOs.FloorlampExtensionsDMO>();

        /// <summary>
        /// Defines the source generated JSON serialization contract metadata for the corresponding type.
        /// </summary>
        public global::BaseProductModel.BaseFeatureModel<global::NORMEMEX.Common.DMOs.NFCAExtensionsDMO> NFCAFeatures { get; set; } = new global::BaseProductModel.BaseFeatureModel<global::NORMEMEX.Common.DMOs.NFCAExtensionsDMO>();

        /// <summary>
        /// Defines the source generated JSON serialization contract metadata for the corresponding type.
        /// </summary>
        public global::BaseProductModel.BaseFeatureModel<global::NORMEMEX.Common.DMOs.NFCBExtensionsDMO> NFCBFeatures { get; set; } = new global::BaseProductModel.BaseFeatureModel<global::NORMEMEX.Common.DMOs.NFCBExtensionsDMO>();
        #nullable restore

        private sealed partial class ProductsContainer<T>
        {
            public global::System.Collections.Generic.List<global::NORMEMEX.Common.DMOs.ProductsDMO>? products;
            public global::System.Collections.Generic.List<global::BaseProductModel.DataModel<T>>? data;
        }
    }
}
