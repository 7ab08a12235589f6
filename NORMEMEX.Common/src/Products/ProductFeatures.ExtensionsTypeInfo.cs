/*
 * Supplies System.Text.Json source-generated metadata and fast-path writers for several extension
 * DMO types, as part of the ProductFeatures serializer context. A DMO's support is split into
 * parts. A public accessor caches its JsonTypeInfo, fetched through Options. A Create_ method
 * builds object metadata unless the runtime-converter check supplies one. A PropInit method lists
 * getters and setters for the reader side. A SerializeHandler writes the object straight to a
 * Utf8JsonWriter. In the shown property lists and handlers, the type's own properties come first,
 * followed by gtin, driver_type and driver_subtype inherited from BaseDMO. The PropInit order and
 * the handler order are kept in step.
 */
using NORMEMEX.Common.DMOs;
using System;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Text.Json.Serialization.Metadata;

namespace NORMEMEX.Common.Products
{
    public partial class ProductFeatures : JsonSerializerContext, IJsonTypeInfoResolver
    {
        /// <summary>
        /// Fast-path writer for DALIExtensionsDMO that emits every property as one JSON object in a
        /// fixed order, without consulting per-property metadata. Adding a property to the DMO
        /// means adding a write here and a matching PropInit entry, or the two paths will disagree.
        /// </summary>
        private void DALIExtensionsDMOSerializeHandler(Utf8JsonWriter writer, NORMEMEX.Common.DMOs.DALIExtensionsDMO? value)
        {
            // A null instance becomes the JSON literal null rather than an empty object, so
            // callers can round-trip an absent extension.
            if (value == null)
            {
                writer.WriteNullValue();
                return;
            }

            // Start and end must stay paired; any early return between them would leave the writer
            // with an unclosed object.
            writer.WriteStartObject();

            // Utf8JsonWriter.WriteString writes a JSON null when the string value is null, so a
            // missing channel name is still emitted as a key.
            writer.WriteString(PropName_channel_01, value.channel_01);
            writer.WriteString(PropName_channel_02, value.channel_02);
            // The dt6 current and level values go out as JSON numbers exactly as stored, with no
            // scaling or range check here.
            writer.WriteNumber(PropName_dt6_min_current, value.dt6_min_current);
            writer.WriteNumber(PropName_dt6_max_current, value.dt6_max_current);
            writer.WriteNumber(PropName_dt6_total_current, value.dt6_total_current);
            writer.WriteNumber(PropName_log_min_level, value.log_min_level);
            writer.WriteNumber(PropName_linear_min_level, value.linear_min_level);
            // The support_ flags are written as JSON true or false, one key per flag, including
            // when false, so readers always see the full flag set.
            writer.WriteBoolean(PropName_support_aoc, value.support_aoc);
            writer.WriteBoolean(PropName_support_clo, value.support_clo);
            writer.WriteBoolean(PropName_support_lamp_on_time, value.support_lamp_on_time);
            writer.WriteBoolean(PropName_support_dc_emergency, value.support_dc_emergency);
            writer.WriteBoolean(PropName_support_diagnostics, value.support_diagnostics);
            writer.WriteBoolean(PropName_support_dimming_limit, value.support_dimming_limit);
            writer.WriteBoolean(PropName_support_dali_percentage_limit, value.support_dali_percentage_limit);
            writer.WriteBoolean(PropName_support_tunable_white, value.support_tunable_white);
            writer.WriteBoolean(PropName_support_addressing, value.support_addressing);
            writer.WriteBoolean(PropName_support_dali_setting, value.support_dali_setting);
            writer.WriteBoolean(PropName_support_corridor, value.support_corridor);
            writer.WriteBoolean(PropName_support_mb1, value.support_mb1);
            writer.WriteBoolean(PropName_support_mb207, value.support_mb207);
            writer.WriteBoolean(PropName_support_vaux, value.support_vaux);
            writer.WriteBoolean(PropName_support_dtl, value.support_dtl);
            writer.WriteBoolean(PropName_support_owp, value.support_owp);
            writer.WriteBoolean(PropName_support_start_up_time, value.support_start_up_time);
            writer.WriteBoolean(PropName_support_end_of_life, value.support_end_of_life);
            writer.WriteBoolean(PropName_support_integrated_dali_power, value.support_integrated_dali_power);
            writer.WriteBoolean(PropName_support_luminaire_temperature, value.support_luminaire_temperature);
            writer.WriteBoolean(PropName_support_ac_amplitude_dimming, value.support_ac_amplitude_dimming);
            writer.WriteBoolean(PropName_support_night_energy_saving_mode, value.support_night_energy_saving_mode);
            // The inherited fields gtin, driver_type and driver_subtype are written last, after
            // all of the type's own properties, in the same order as in the other handlers.
            writer.WriteString(PropName_gtin, value.gtin);
            writer.WriteNumber(PropName_driver_type, value.driver_type);
            writer.WriteNumber(PropName_driver_subtype, value.driver_subtype);

            writer.WriteEndObject();
        }

        /// <summary>
        /// Lazily caches the metadata on first read through ??=. The explicit cast assumes Options
        /// returns the generic info for exactly this type; a mismatched resolver would throw
        /// InvalidCastException here.
        /// </summary>
        public JsonTypeInfo<NORMEMEX.Common.DMOs.DMXExtensionsDMO> DMXExtensionsDMO => _DMXExtensionsDMO ??= (JsonTypeInfo<NORMEMEX.Common.DMOs.DMXExtensionsDMO>)Options.GetTypeInfo(typeof(NORMEMEX.Common.DMOs.DMXExtensionsDMO));

        /// <summary>
        /// Builds the metadata for DMXExtensionsDMO against the given options. It ends by marking
        /// this context as the info's origin whichever branch produced it.
        /// </summary>
        private JsonTypeInfo<NORMEMEX.Common.DMOs.DMXExtensionsDMO> Create_DMXExtensionsDMO(JsonSerializerOptions options)
        {
            // When the helper reports success, its info is used as-is and the generated object
            // metadata below is skipped entirely.
            if (!TryGetTypeInfoForRuntimeCustomConverter<NORMEMEX.Common.DMOs.DMXExtensionsDMO>(options, out JsonTypeInfo<NORMEMEX.Common.DMOs.DMXExtensionsDMO> jsonTypeInfo))
            {
                // ObjectCreator uses the parameterless constructor, and the constructor-parameter
                // fields are null, so deserialization creates an empty instance and fills it
                // through the property setters.
                var objectInfo = new JsonObjectInfoValues<NORMEMEX.Common.DMOs.DMXExtensionsDMO>
                {
                    ObjectCreator = static () => new NORMEMEX.Common.DMOs.DMXExtensionsDMO(),
                    ObjectWithParameterizedConstructorCreator = null,
                    PropertyMetadataInitializer = _ => DMXExtensionsDMOPropInit(options),
                    ConstructorParameterMetadataInitializer = null,
                    SerializeHandler = DMXExtensionsDMOSerializeHandler
                };

                // CreateObjectInfo combines the creator, property initializer and fast-path
                // handler into one JsonTypeInfo bound to these options.
                jsonTypeInfo = JsonMetadataServices.CreateObjectInfo<NORMEMEX.Common.DMOs.DMXExtensionsDMO>(options, objectInfo);
                // Null leaves number handling to the options instead of setting a type-level
                // override.
                jsonTypeInfo.NumberHandling = null;
            }

            // Setting OriginatingResolver ties the returned info to this context, including info
            // that came from the runtime-converter branch.
            jsonTypeInfo.OriginatingResolver = this;
            return jsonTypeInfo;
        }

        /// <summary>
        /// Returns the ordered property descriptors used when JsonSerializer reads or writes
        /// DMXExtensionsDMO through metadata rather than the fast path.
        /// </summary>
        private static JsonPropertyInfo[] DMXExtensionsDMOPropInit(JsonSerializerOptions options)
        {
            // The array length must equal the number of infoN blocks below. Adding a property
            // without growing it throws IndexOutOfRangeException, and growing it without filling
            // the slot leaves a null entry.
            var properties = new JsonPropertyInfo[5];

            // Each descriptor pairs a static getter and setter that cast the boxed object back to
            // its declaring type. PropertyName is the CLR name, and a null JsonPropertyName means
            // no attribute-supplied JSON name overrides it.
            var info0 = new JsonPropertyInfoValues<string>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(NORMEMEX.Common.DMOs.DMXExtensionsDMO),
                Converter = null,
                Getter = static obj => ((NORMEMEX.Common.DMOs.DMXExtensionsDMO)obj).channel_01,
                Setter = static (obj, value) => ((NORMEMEX.Common.DMOs.DMXExtensionsDMO)obj).channel_01 = value ,
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "channel_01",
                JsonPropertyName = null
            };

            // The null-forgiving operator asserts CreatePropertyInfo returned a value; the result
            // is stored by index, so slot order is the property order.
            properties[0] = JsonMetadataServices.CreatePropertyInfo<string>(options, info0)!;

            var info1 = new JsonPropertyInfoValues<string>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(NORMEMEX.Common.DMOs.DMXExtensionsDMO),
                Converter = null,
                Getter = static obj => ((NORMEMEX.Common.DMOs.DMXExtensionsDMO)obj).channel_02,
                Setter = static (obj, value) => ((NORMEMEX.Common.DMOs.DMXExtensionsDMO)obj).channel_02 = value ,
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "channel_02",
                JsonPropertyName = null
            };

            properties[1] = JsonMetadataServices.CreatePropertyInfo<string>(options, info1)!;

            // gtin is declared on BaseDMO, so DeclaringType and the casts in its getter and setter
            // use the base class. This works because DMXExtensionsDMO instances are passed in.
            var info2 = new JsonPropertyInfoValues<string>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(NORMEMEX.Common.DMOs.BaseDMO),
                Converter = null,
                Getter = static obj => ((NORMEMEX.Common.DMOs.BaseDMO)obj).gtin,
                Setter = static (obj, value) => ((NORMEMEX.Common.DMOs.BaseDMO)obj).gtin = value ,
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "gtin",
                JsonPropertyName = null
            };

            properties[2] = JsonMetadataServices.CreatePropertyInfo<string>(options, info2)!;

            // driver_type and driver_subtype are int-valued, so their descriptors use
            // JsonPropertyInfoValues<int> and CreatePropertyInfo<int>; a type change on BaseDMO
            // must be mirrored in each DMO's list.
            var info3 = new JsonPropertyInfoValues<int>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(NORMEMEX.Common.DMOs.BaseDMO),
                Converter = null,
                Getter = static obj => ((NORMEMEX.Common.DMOs.BaseDMO)obj).driver_type,
                Setter = static (obj, value) => ((NORMEMEX.Common.DMOs.BaseDMO)obj).driver_type = value,
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "driver_type",
                JsonPropertyName = null
            };

            properties[3] = JsonMetadataServices.CreatePropertyInfo<int>(options, info3)!;

            var info4 = new JsonPropertyInfoValues<int>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(NORMEMEX.Common.DMOs.BaseDMO),
                Converter = null,
                Getter = static obj => ((NORMEMEX.Common.DMOs.BaseDMO)obj).driver_subtype,
                Setter = static (obj, value) => ((NORMEMEX.Common.DMOs.BaseDMO)obj).driver_subtype = value,
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "driver_subtype",
                JsonPropertyName = null
            };

            properties[4] = JsonMetadataServices.CreatePropertyInfo<int>(options, info4)!;

            return properties;
        }

        /// <summary>
        /// Property names are encoded once into JsonEncodedText and reused on every write, so the
        /// handlers avoid per-call name escaping.
        /// </summary>
        private static readonly JsonEncodedText PropName_max_trigger_time = JsonEncodedText.Encode("max_trigger_time");
        private static readonly JsonEncodedText PropName_support_cct = JsonEncodedText.Encode("support_cct");

        /// <summary>
        /// Fast-path writer for DMXExtensionsDMO. It writes the same five keys in the same order as
        /// DMXExtensionsDMOPropInit, so metadata-based and fast-path output look alike.
        /// </summary>
        private void DMXExtensionsDMOSerializeHandler(Utf8JsonWriter writer, NORMEMEX.Common.DMOs.DMXExtensionsDMO? value)
        {
            if (value == null)
            {
                writer.WriteNullValue();
                return;
            }

            writer.WriteStartObject();

            // For example, channel_01 "A", channel_02 null, gtin "G", driver_type 3 and
            // driver_subtype 0 produce
            // {"channel_01":"A","channel_02":null,"gtin":"G","driver_type":3,"driver_subtype":0}.
            writer.WriteString(PropName_channel_01, value.channel_01);
            writer.WriteString(PropName_channel_02, value.channel_02);
            writer.WriteString(PropName_gtin, value.gtin);
            writer.WriteNumber(PropName_driver_type, value.driver_type);
            writer.WriteNumber(PropName_driver_subtype, value.driver_subtype);

            writer.WriteEndObject();
        }

        /// <summary>
        /// Same lazy caching and cast as the DMX accessor, here for FloorlampExtensionsDMO.
        /// </summary>
        public JsonTypeInfo<NORMEMEX.Common.DMOs.FloorlampExtensionsDMO> FloorlampExtensionsDMO => _FloorlampExtensionsDMO ??= (JsonTypeInfo<NORMEMEX.Common.DMOs.FloorlampExtensionsDMO>)Options.GetTypeInfo(typeof(NORMEMEX.Common.DMOs.FloorlampExtensionsDMO));

        /// <summary>
        /// Mirrors Create_DMXExtensionsDMO: a runtime-converter check first, then generated object
        /// info with a parameterless creator and the floor-lamp property list and handler.
        /// </summary>
        private JsonTypeInfo<NORMEMEX.Common.DMOs.FloorlampExtensionsDMO> Create_FloorlampExtensionsDMO(JsonSerializerOptions options)
        {
            // On success, the helper's info is used and only OriginatingResolver is set on it
            // below.
            if (!TryGetTypeInfoForRuntimeCustomConverter<NORMEMEX.Common.DMOs.FloorlampExtensionsDMO>(options, out JsonTypeInfo<NORMEMEX.Common.DMOs.FloorlampExtensionsDMO> jsonTypeInfo))
            {
                var objectInfo = new JsonObjectInfoValues<NORMEMEX.Common.DMOs.FloorlampExtensionsDMO>
                {
                    ObjectCreator = static () => new NORMEMEX.Common.DMOs.FloorlampExtensionsDMO(),
                    ObjectWithParameterizedConstructorCreator = null,
                    PropertyMetadataInitializer = _ => FloorlampExtensionsDMOPropInit(options),
                    ConstructorParameterMetadataInitializer = null,
                    SerializeHandler = FloorlampExtensionsDMOSerializeHandler
                };

                jsonTypeInfo = JsonMetadataServices.CreateObjectInfo<NORMEMEX.Common.DMOs.FloorlampExtensionsDMO>(options, objectInfo);
                // Number handling stays unset at the type level, so the options decide how
                // max_trigger_time is read and written.
                jsonTypeInfo.NumberHandling = null;
            }

            jsonTypeInfo.OriginatingResolver = this;
            return jsonTypeInfo;
        }

        /// <summary>
        /// Produces five descriptors: the floor lamp's own max_trigger_time and support_cct, then
        /// the three BaseDMO fields.
        /// </summary>
        private static JsonPropertyInfo[] FloorlampExtensionsDMOPropInit(JsonSerializerOptions options)
        {
            // The size must match the five slots filled below; see the note on the DMX array.
            var properties = new JsonPropertyInfo[5];

            // max_trigger_time is an int with no converter or number handling of its own, so it is
            // read and written as a plain JSON number.
            var info0 = new JsonPropertyInfoValues<int>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(NORMEMEX.Common.DMOs.FloorlampExtensionsDMO),
                Converter = null,
                Getter = static obj => ((NORMEMEX.Common.DMOs.FloorlampExtensionsDMO)obj).max_trigger_time,
                Setter = static (obj, value) => ((NORMEMEX.Common.DMOs.FloorlampExtensionsDMO)obj).max_trigger_time = value ,
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "max_trigger_time",
                JsonPropertyName = null
            };

            properties[0] = JsonMetadataServices.CreatePropertyInfo<int>(options, info0)!;

            // support_cct is a bool, so its descriptor and CreatePropertyInfo call use bool as the
            // type argument.
            var info1 = new JsonPropertyInfoValues<bool>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(NORMEMEX.Common.DMOs.FloorlampExtensionsDMO),
                Converter = null,
                Getter = static obj => ((NORMEMEX.Common.DMOs.FloorlampExtensionsDMO)obj).support_cct,
                Setter = static (obj, value) => ((NORMEMEX.Common.DMOs.FloorlampExtensionsDMO)obj).support_cct = value ,
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "support_cct",
                JsonPropertyName = null
            };

            properties[1] = JsonMetadataServices.CreatePropertyInfo<bool>(options, info1)!;

            // The inherited BaseDMO fields repeat the same descriptors as in the DMX list, casting
            // through BaseDMO.
            var info2 = new JsonPropertyInfoValues<string>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(NORMEMEX.Common.DMOs.BaseDMO),
                Converter = null,
                Getter = static obj => ((NORMEMEX.Common.DMOs.BaseDMO)obj).gtin,
                Setter = static (obj, value) => ((NORMEMEX.Common.DMOs.BaseDMO)obj).gtin = value ,
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "gtin",
                JsonPropertyName = null
            };

            properties[2] = JsonMetadataServices.CreatePropertyInfo<string>(options, info2)!;

            var info3 = new JsonPropertyInfoValues<int>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(NORMEMEX.Common.DMOs.BaseDMO),
                Converter = null,
                Getter = static obj => ((NORMEMEX.Common.DMOs.BaseDMO)obj).driver_type,
                Setter = static (obj, value) => ((NORMEMEX.Common.DMOs.BaseDMO)obj).driver_type = value,
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "driver_type",
                JsonPropertyName = null
            };

            properties[3] = JsonMetadataServices.CreatePropertyInfo<int>(options, info3)!;

            var info4 = new JsonPropertyInfoValues<int>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(NORMEMEX.Common.DMOs.BaseDMO),
                Converter = null,
                Getter = static obj => ((NORMEMEX.Common.DMOs.BaseDMO)obj).driver_subtype,
                Setter = static (obj, value) => ((NORMEMEX.Common.DMOs.BaseDMO)obj).driver_subtype = value,
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "driver_subtype",
                JsonPropertyName = null
            };

            properties[4] = JsonMetadataServices.CreatePropertyInfo<int>(options, info4)!;

            return properties;
        }

        /// <summary>
        /// Fast-path writer for FloorlampExtensionsDMO. Its key order matches
        /// FloorlampExtensionsDMOPropInit.
        /// </summary>
        private void FloorlampExtensionsDMOSerializeHandler(Utf8JsonWriter writer, NORMEMEX.Common.DMOs.FloorlampExtensionsDMO? value)
        {
            if (value == null)
            {
                writer.WriteNullValue();
                return;
            }

            writer.WriteStartObject();

            // For example, max_trigger_time 30 and support_cct true start the object as
            // {"max_trigger_time":30,"support_cct":true, followed by the three inherited keys.
            writer.WriteNumber(PropName_max_trigger_time, value.max_trigger_time);
            writer.WriteBoolean(PropName_support_cct, value.support_cct);
            writer.WriteString(PropName_gtin, value.gtin);
            writer.WriteNumber(PropName_driver_type, value.driver_type);
            writer.WriteNumber(PropName_driver_subtype, value.driver_subtype);

            writer.WriteEndObject();
        }

        /// <summary>
        /// Lazily caches NFCAExtensionsDMO metadata with the same ??= and cast pattern as the
        /// accessors above.
        /// </summary>
        public JsonTypeInfo<NORMEMEX.Common.DMOs.NFCAExtensionsDMO> NFCAExtensionsDMO => _NFCAExtensionsDMO ??= (JsonTypeInfo<NORMEMEX.Common.DMOs.NFCAExtensionsDMO>)Options.GetTypeInfo(typeof(NORMEMEX.Common.DMOs.NFCAExtensionsDMO));

        /// <summary>
        /// Builds NFCAExtensionsDMO metadata following the same two-branch pattern as the other
        /// Create_ methods in this part.
        /// </summary>
        private JsonTypeInfo<NORMEMEX.Common.DMOs.NFCAExtensionsDMO> Create_NFCAExtensionsDMO(JsonSerializerOptions options)
        {
            if (!TryGetTypeInfoForRuntimeCustomConverter<NORMEMEX.Common.DMOs.NFCAExtensionsDMO>(options, out JsonTypeInfo<NORMEMEX.Common.DMOs.NFCAExtensionsDMO> jsonTypeInfo))
            {
                // Deserialization starts from the parameterless constructor. Properties come from
                // NFCAExtensionsDMOPropInit using the captured options, and writes go through
                // NFCAExtensionsDMOSerializeHandler.
                var objectInfo = new JsonObjectInfoValues<NORMEMEX.Common.DMOs.NFCAExtensionsDMO>
                {
                    ObjectCreator = static () => new NORMEMEX.Common.DMOs.NFCAExtensionsDMO(),
                    ObjectWithParameterizedConstructorCreator = null,
                    PropertyMetadataInitializer = _ => NFCAExtensionsDMOPropInit(options),
                    ConstructorParameterMetadataInitializer = null,
                    SerializeHandler = NFCAExtensionsDMOSerializeHandler
                };

                // Object info is created only when no runtime-converter info was found, and its
                // type-level number handling is then cleared to null.
                jsonTypeInfo = JsonMetadataServices.CreateObjectInfo<NORMEMEX.Common.DMOs.NFCAExtensionsDMO>(options, objectInfo);
                jsonTypeInfo.NumberHandling = null;
            }

            // Both branches reach this line, so the returned info always reports this context as
            // its originating resolver.
            jsonTypeInfo.OriginatingResolver = this;
            return jsonTypeInfo;
        }
    }
}
