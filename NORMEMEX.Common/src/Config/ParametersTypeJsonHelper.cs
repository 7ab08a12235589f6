/*
 * Converts a configuration tree to and from JSON with System.Text.Json, building every piece of
 * type metadata by hand instead of by reflection. The tree is a ParametersType holding a list of
 * ParamItemType; each ParamItemType holds props and reports lists, and each prop holds a bits
 * list. The class is a JsonSerializerContext that also serves as the type resolver for its own
 * options, so a lookup through Options comes back to the explicit GetTypeInfo at the end of the
 * class. That method sends each of its thirteen types to a Create_ method, and the typed
 * properties cache what comes back. ParseFrom and ToJsonString do all their work through the
 * shared Default instance.
 */
#pragma warning disable CS0162 // Unreachable code detected
#pragma warning disable CS0219 // Variable is assigned but its value is never used
#pragma warning disable IDE0001
#pragma warning disable IDE0004
#pragma warning disable IDE1006
#pragma warning disable IDE0160
#pragma warning disable IDE0161
#pragma warning disable IDE1005
namespace NORMEMEX.Common.Config
{
    using global::System;
    using global::System.Collections.Generic;
    using global::System.Globalization;
    using global::System.Runtime.CompilerServices;
    using global::System.Text.Json;
    using global::System.Text.Json.Nodes;
    using global::System.Text.Json.Serialization;
    using global::System.Text.Json.Serialization.Metadata;

    /// <summary>
    /// The JsonSerializable attribute names ParametersType as the root type; every other type the
    /// resolver answers for is reached through a property of that root or of its nested items.
    /// </summary>
    [global::System.Text.Json.Serialization.JsonSerializable(typeof(global::NORMEMEX.Common.Config.ParametersType))]
    [global::System.CodeDom.Compiler.GeneratedCode("System.Text.Json.SourceGeneration", "8.0.14.16921")]
    public class ParametersTypeJsonHelper : global::System.Text.Json.Serialization.JsonSerializerContext, global::System.Text.Json.Serialization.Metadata.IJsonTypeInfoResolver
    {
        /// <summary>
        /// Each of these fields is a per-instance cache behind the matching public property; it
        /// stays null until that property is first read, then keeps the info the options returned
        /// so later reads skip the lookup.
        /// </summary>
        private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<bool>? _Boolean;
        private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::NORMEMEX.Common.Config.ParametersType>? _ParametersType;
        private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::NORMEMEX.Common.Config.ParamItemType>? _ParamItemType;
        private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::NORMEMEX.Common.Config.PropBitsItemType>? _PropBitsItemType;
        private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::NORMEMEX.Common.Config.PropItemType>? _PropItemType;
        private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::NORMEMEX.Common.Config.PropReportItemType>? _PropReportItemType;
        /// <summary>
        /// The nullable annotation on the element type does not exist at runtime, so this field and
        /// the three after it hold metadata for the plain List of each item type.
        /// </summary>
        private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::System.Collections.Generic.List<global::NORMEMEX.Common.Config.ParamItemType?>>? _ListParamItemType;
        private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::System.Collections.Generic.List<global::NORMEMEX.Common.Config.PropBitsItemType?>>? _ListPropBitsItemType;
        private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::System.Collections.Generic.List<global::NORMEMEX.Common.Config.PropItemType?>>? _ListPropItemType;
        private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::System.Collections.Generic.List<global::NORMEMEX.Common.Config.PropReportItemType?>>? _ListPropReportItemType;
        /// <summary>
        /// The three primitive caches exist because capacity is an int, the value of bits and props
        /// items is a long, and most other members are strings.
        /// </summary>
        private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<int>? _Int32;
        private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<long>? _Int64;
        private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<string>? _String;

        /// <summary>
        /// Every setting is left at the library default: property names match case-sensitively,
        /// numbers must be JSON numbers and not quoted strings, unknown members are skipped, and
        /// output is not indented. This instance is what GeneratedSerializerOptions reports, and
        /// Default works on a copy of it.
        /// </summary>
        private static readonly global::System.Text.Json.JsonSerializerOptions s_defaultOptions = new global::System.Text.Json.JsonSerializerOptions();

        /// <summary>
        /// These names are encoded once and reused by every serialize handler, so the writer does
        /// not escape them again on each call. The text of each must equal the PropertyName given
        /// in the PropInit methods; if "capacity" here were changed to "cap", ToJsonString would
        /// write "cap", and reading that output back would skip the key and leave capacity as the
        /// constructor set it.
        /// </summary>
        private static readonly global::System.Text.Json.JsonEncodedText PropName_version = global::System.Text.Json.JsonEncodedText.Encode("version");
        private static readonly global::System.Text.Json.JsonEncodedText PropName_type = global::System.Text.Json.JsonEncodedText.Encode("type");
        private static readonly global::System.Text.Json.JsonEncodedText PropName_capacity = global::System.Text.Json.JsonEncodedText.Encode("capacity");
        private static readonly global::System.Text.Json.JsonEncodedText PropName_parameters = global::System.Text.Json.JsonEncodedText.Encode("parameters");
        /// <summary>
        /// "name" is written by the ParamItemType, PropBitsItemType, PropItemType and
        /// PropReportItemType handlers, and "section" by ParamItemType and PropReportItemType, so
        /// changing one of these renames the member in every type that uses it.
        /// </summary>
        private static readonly global::System.Text.Json.JsonEncodedText PropName_name = global::System.Text.Json.JsonEncodedText.Encode("name");
        private static readonly global::System.Text.Json.JsonEncodedText PropName_alias = global::System.Text.Json.JsonEncodedText.Encode("alias");
        private static readonly global::System.Text.Json.JsonEncodedText PropName_section = global::System.Text.Json.JsonEncodedText.Encode("section");
        private static readonly global::System.Text.Json.JsonEncodedText PropName_selectable = global::System.Text.Json.JsonEncodedText.Encode("selectable");
        private static readonly global::System.Text.Json.JsonEncodedText PropName_enabled = global::System.Text.Json.JsonEncodedText.Encode("enabled");
        private static readonly global::System.Text.Json.JsonEncodedText PropName_props = global::System.Text.Json.JsonEncodedText.Encode("props");
        private static readonly global::System.Text.Json.JsonEncodedText PropName_reports = global::System.Text.Json.JsonEncodedText.Encode("reports");
        /// <summary>
        /// Shared by three handlers with different value kinds: PropBitsItemType and PropItemType
        /// write it as a JSON number from a long, while PropReportItemType writes it as a JSON
        /// string.
        /// </summary>
        private static readonly global::System.Text.Json.JsonEncodedText PropName_value = global::System.Text.Json.JsonEncodedText.Encode("value");
        private static readonly global::System.Text.Json.JsonEncodedText PropName_arrayValue = global::System.Text.Json.JsonEncodedText.Encode("arrayValue");
        private static readonly global::System.Text.Json.JsonEncodedText PropName_bits = global::System.Text.Json.JsonEncodedText.Encode("bits");

        /// <summary>
        /// The shared instance used by ParseFrom and ToJsonString. It is given its own copy of
        /// s_defaultOptions, and passing that copy to the base constructor makes this context the
        /// copy's resolver, while s_defaultOptions itself is never bound to Default.
        /// </summary>
        public static global::NORMEMEX.Common.Config.ParametersTypeJsonHelper Default { get; } = new global::NORMEMEX.Common.Config.ParametersTypeJsonHelper(new global::System.Text.Json.JsonSerializerOptions(s_defaultOptions));

        /// <summary>
        /// Tells the library which settings the hand-written serialize handlers assume; the library
        /// calls those handlers directly only when the options in use are compatible with these,
        /// and otherwise writes through the property metadata from the PropInit methods.
        /// </summary>
        protected override global::System.Text.Json.JsonSerializerOptions? GeneratedSerializerOptions { get; } = s_defaultOptions;

        /// <summary>
        /// Never lets an exception reach the caller and never returns null. A null argument, an
        /// empty string, malformed JSON, or a value of the wrong kind or range all end in the catch
        /// block; the JSON literal null ends at the null-coalescing return. In each of these cases
        /// the caller receives a newly constructed ParametersType, which cannot be told apart from
        /// a real configuration holding constructor values, except by the console message.
        /// </summary>
        public static global::NORMEMEX.Common.Config.ParametersType ParseFrom(string json)
        {
            try
            {
                // Reading this property on the first call builds and caches the root metadata
                // through Options; later calls reuse the cached info.
                var info = global::NORMEMEX.Common.Config.ParametersTypeJsonHelper.Default.ParametersType;
                // Reads with the metadata from the PropInit methods: keys must match member names
                // exactly, so "Version" is skipped as unknown; missing keys leave the
                // constructor's values in place; and a capacity of 3000000000 exceeds the int
                // maximum of 2147483647 and throws a JsonException that the catch below absorbs.
                var parameters = System.Text.Json.JsonSerializer.Deserialize<NORMEMEX.Common.Config.ParametersType?>(json, info);
                // The only case in this block where Deserialize returns null is a document whose
                // root is the literal null, and it is replaced with a fresh instance so callers
                // never have to check for null.
                return parameters ?? new NORMEMEX.Common.Config.ParametersType();
            } catch (Exception)
            {
                // Catches every exception type, including the ArgumentNullException for a null
                // argument. The message written here carries no exception text, and ResetColor
                // runs afterwards so later console output is not left red.
                Console.ForegroundColor = ConsoleColor.Red;
                Console.WriteLine($"Parse Parameters JSON File occures an error.");
                Console.ResetColor();
            }

            // Reached only after the catch block has run; the successful path always returns from
            // inside the try block.
            return new NORMEMEX.Common.Config.ParametersType();
        }

        /// <summary>
        /// Writes compact JSON with the members in the order the root serialize handler fixes:
        /// version, type, capacity, parameters. Passing null produces the text "null" rather than
        /// an exception.
        /// </summary>
        public static string ToJsonString(NORMEMEX.Common.Config.ParametersType? parameters)
        {
            // Uses the same cached root metadata as ParseFrom, so text written here reads back
            // through ParseFrom with the same member names.
            var info = global::NORMEMEX.Common.Config.ParametersTypeJsonHelper.Default.ParametersType;
            return System.Text.Json.JsonSerializer.Serialize(parameters, info);
        }

        /// <summary>
        /// The first read calls Options.GetTypeInfo, which runs the explicit resolver below and so
        /// Create_Boolean. The result is cast to the typed info and stored, so later reads return
        /// the stored instance without going through the options.
        /// </summary>
        public global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<bool> Boolean
        {
            get => _Boolean ?? (_Boolean = (global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<bool>)Options.GetTypeInfo(typeof(bool)));
        }

        /// <summary>
        /// Builds the metadata for bool, which ParamItemType uses for selectable and enabled. A
        /// matching converter registered in the options takes precedence; otherwise the library's
        /// built-in bool converter is used, which accepts only the JSON tokens true and false.
        /// </summary>
        private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<bool> Create_Boolean(global::System.Text.Json.JsonSerializerOptions options)
        {
            if (!TryGetTypeInfoForRuntimeCustomConverter<bool>(options, out global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<bool> jsonTypeInfo))
            {
                jsonTypeInfo = (global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<bool>)global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreateValueInfo<bool>(options, global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.BooleanConverter);
            }

            // Records this context as the resolver that produced the info; each Create_ method
            // ends with the same two steps, whichever branch built the info.
            jsonTypeInfo.OriginatingResolver = this;
            return jsonTypeInfo;
        }

        /// <summary>
        /// Cached entry point for the root type, read by ParseFrom and ToJsonString; on first use
        /// it resolves through Options into Create_ParametersType.
        /// </summary>
        public global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::NORMEMEX.Common.Config.ParametersType> ParametersType
        {
            get => _ParametersType ?? (_ParametersType = (global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::NORMEMEX.Common.Config.ParametersType>)Options.GetTypeInfo(typeof(global::NORMEMEX.Common.Config.ParametersType)));
        }

        /// <summary>
        /// Builds the root metadata from four parts: a constructor delegate, a property list built
        /// on demand, no constructor parameters, and the serialize handler below. If a converter in
        /// the options claims ParametersType, all of that is skipped and the converter alone reads
        /// and writes the whole object.
        /// </summary>
        private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::NORMEMEX.Common.Config.ParametersType> Create_ParametersType(global::System.Text.Json.JsonSerializerOptions options)
        {
            if (!TryGetTypeInfoForRuntimeCustomConverter<global::NORMEMEX.Common.Config.ParametersType>(options, out global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::NORMEMEX.Common.Config.ParametersType> jsonTypeInfo))
            {
                var objectInfo = new global::System.Text.Json.Serialization.Metadata.JsonObjectInfoValues<global::NORMEMEX.Common.Config.ParametersType>
                {
                    // Deserialization always starts from the parameterless constructor and then
                    // fills members through the setters, because no parameterized constructor
                    // delegate is supplied.
                    ObjectCreator = static () => new global::NORMEMEX.Common.Config.ParametersType(),
                    ObjectWithParameterizedConstructorCreator = null,
                    PropertyMetadataInitializer = _ => global::NORMEMEX.Common.Config.ParametersTypeJsonHelper.ParametersTypePropInit(options),
                    ConstructorParameterMetadataInitializer = null,
                    SerializeHandler = ParametersTypeSerializeHandler
                };

                // Combines the creator, property initializer and handler into object metadata for
                // the given options.
                jsonTypeInfo = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreateObjectInfo<global::NORMEMEX.Common.Config.ParametersType>(options, objectInfo);
                // Leaves number handling unset, so the options' setting applies; with the
                // defaults, a quoted number such as "5" for capacity is rejected.
                jsonTypeInfo.NumberHandling = default;
            }

            jsonTypeInfo.OriginatingResolver = this;
            return jsonTypeInfo;
        }

        /// <summary>
        /// Returns the four root members in the order version, type, capacity, parameters. This
        /// list drives all reading, and writing too whenever the handwritten handler is not used; a
        /// member added to ParametersType is neither read nor written until it appears both here
        /// and in ParametersTypeSerializeHandler.
        /// </summary>
        private static global::System.Text.Json.Serialization.Metadata.JsonPropertyInfo[] ParametersTypePropInit(global::System.Text.Json.JsonSerializerOptions options)
        {
            var properties = new global::System.Text.Json.Serialization.Metadata.JsonPropertyInfo[4];

            // Maps "version" to a string member. The null-forgiving operator in the setter has no
            // effect at runtime, so a JSON null here stores null in the member.
            var info0 = new global::System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<string>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::NORMEMEX.Common.Config.ParametersType),
                Converter = null,
                Getter = static obj => ((global::NORMEMEX.Common.Config.ParametersType)obj).version,
                Setter = static (obj, value) => ((global::NORMEMEX.Common.Config.ParametersType)obj).version = value!,
                IgnoreCondition = default,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = default,
                PropertyName = "version",
                JsonPropertyName = null
            };

            // Each descriptor is turned into live property metadata against the same options,
            // which is how member converters resolve through this context.
            properties[0] = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo<string>(options, info0);

            var info1 = new global::System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<string>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::NORMEMEX.Common.Config.ParametersType),
                Converter = null,
                Getter = static obj => ((global::NORMEMEX.Common.Config.ParametersType)obj).type,
                Setter = static (obj, value) => ((global::NORMEMEX.Common.Config.ParametersType)obj).type = value!,
                IgnoreCondition = default,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = default,
                PropertyName = "type",
                JsonPropertyName = null
            };

            properties[1] = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo<string>(options, info1);

            // capacity is an int, so a JSON value must be an integer from -2147483648 to
            // 2147483647; a fraction such as 1.5 or a larger number fails the whole read.
            var info2 = new global::System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<int>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::NORMEMEX.Common.Config.ParametersType),
                Converter = null,
                Getter = static obj => ((global::NORMEMEX.Common.Config.ParametersType)obj).capacity,
                Setter = static (obj, value) => ((global::NORMEMEX.Common.Config.ParametersType)obj).capacity = value!,
                IgnoreCondition = default,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = default,
                PropertyName = "capacity",
                JsonPropertyName = null
            };

            properties[2] = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo<int>(options, info2);

            // The nested list is read with the List metadata from Create_ListParamItemType, and
            // its element metadata comes from Create_ParamItemType. A JSON null stores a null
            // list; an empty array stores an empty list.
            var info3 = new global::System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<global::System.Collections.Generic.List<global::NORMEMEX.Common.Config.ParamItemType?>>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::NORMEMEX.Common.Config.ParametersType),
                Converter = null,
                Getter = static obj => ((global::NORMEMEX.Common.Config.ParametersType)obj).parameters,
                Setter = static (obj, value) => ((global::NORMEMEX.Common.Config.ParametersType)obj).parameters = value!,
                IgnoreCondition = default,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = default,
                PropertyName = "parameters",
                JsonPropertyName = null
            };

            properties[3] = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo<global::System.Collections.Generic.List<global::NORMEMEX.Common.Config.ParamItemType?>>(options, info3);

            return properties;
        }

        /// <summary>
        /// Writes all four members on every call, even when their values are null: WriteString
        /// writes a JSON null for a null string, and the list handler writes null for a null list.
        /// A null root is written as a bare null.
        /// </summary>
        private void ParametersTypeSerializeHandler(global::System.Text.Json.Utf8JsonWriter writer, global::NORMEMEX.Common.Config.ParametersType? value)
        {
            if (value is null)
            {
                writer.WriteNullValue();
                return;
            }

            writer.WriteStartObject();

            writer.WriteString(PropName_version, value.version);
            writer.WriteString(PropName_type, value.type);
            writer.WriteNumber(PropName_capacity, value.capacity);
            // The property name is written first and the nested list handler then writes its
            // value, so the nested metadata is bypassed and the handlers call one another directly
            // down the tree.
            writer.WritePropertyName(PropName_parameters);
            ListParamItemTypeSerializeHandler(writer, value.parameters);

            writer.WriteEndObject();
        }

        /// <summary>
        /// Cached entry point for the metadata of one entry in the parameters list; it resolves
        /// through Options into Create_ParamItemType.
        /// </summary>
        public global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::NORMEMEX.Common.Config.ParamItemType> ParamItemType
        {
            get => _ParamItemType ?? (_ParamItemType = (global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::NORMEMEX.Common.Config.ParamItemType>)Options.GetTypeInfo(typeof(global::NORMEMEX.Common.Config.ParamItemType)));
        }

        /// <summary>
        /// Same pattern as the root: a converter in the options replaces everything; otherwise the
        /// item is built from its parameterless constructor, the seven-member property list and
        /// ParamItemTypeSerializeHandler.
        /// </summary>
        private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::NORMEMEX.Common.Config.ParamItemType> Create_ParamItemType(global::System.Text.Json.JsonSerializerOptions options)
        {
            if (!TryGetTypeInfoForRuntimeCustomConverter<global::NORMEMEX.Common.Config.ParamItemType>(options, out global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::NORMEMEX.Common.Config.ParamItemType> jsonTypeInfo))
            {
                var objectInfo = new global::System.Text.Json.Serialization.Metadata.JsonObjectInfoValues<global::NORMEMEX.Common.Config.ParamItemType>
                {
                    ObjectCreator = static () => new global::NORMEMEX.Common.Config.ParamItemType(),
                    ObjectWithParameterizedConstructorCreator = null,
                    PropertyMetadataInitializer = _ => global::NORMEMEX.Common.Config.ParametersTypeJsonHelper.ParamItemTypePropInit(options),
                    ConstructorParameterMetadataInitializer = null,
                    SerializeHandler = ParamItemTypeSerializeHandler
                };

                jsonTypeInfo = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreateObjectInfo<global::NORMEMEX.Common.Config.ParamItemType>(options, objectInfo);
                jsonTypeInfo.NumberHandling = default;
            }

            jsonTypeInfo.OriginatingResolver = this;
            return jsonTypeInfo;
        }

        /// <summary>
        /// Returns seven members in the order name, alias, section, selectable, enabled, props,
        /// reports, which is also the order the serialize handler writes them in.
        /// </summary>
        private static global::System.Text.Json.Serialization.Metadata.JsonPropertyInfo[] ParamItemTypePropInit(global::System.Text.Json.JsonSerializerOptions options)
        {
            var properties = new global::System.Text.Json.Serialization.Metadata.JsonPropertyInfo[7];

            // The three string members name, alias and section follow the same rule as version: a
            // JSON null stores null, and a JSON number or array is rejected.
            var info0 = new global::System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<string>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::NORMEMEX.Common.Config.ParamItemType),
                Converter = null,
                Getter = static obj => ((global::NORMEMEX.Common.Config.ParamItemType)obj).name,
                Setter = static (obj, value) => ((global::NORMEMEX.Common.Config.ParamItemType)obj).name = value!,
                IgnoreCondition = default,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = default,
                PropertyName = "name",
                JsonPropertyName = null
            };

            properties[0] = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo<string>(options, info0);

            var info1 = new global::System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<string>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::NORMEMEX.Common.Config.ParamItemType),
                Converter = null,
                Getter = static obj => ((global::NORMEMEX.Common.Config.ParamItemType)obj).alias,
                Setter = static (obj, value) => ((global::NORMEMEX.Common.Config.ParamItemType)obj).alias = value!,
                IgnoreCondition = default,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = default,
                PropertyName = "alias",
                JsonPropertyName = null
            };

            properties[1] = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo<string>(options, info1);

            var info2 = new global::System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<string>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::NORMEMEX.Common.Config.ParamItemType),
                Converter = null,
                Getter = static obj => ((global::NORMEMEX.Common.Config.ParamItemType)obj).section,
                Setter = static (obj, value) => ((global::NORMEMEX.Common.Config.ParamItemType)obj).section = value!,
                IgnoreCondition = default,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = default,
                PropertyName = "section",
                JsonPropertyName = null
            };

            properties[2] = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo<string>(options, info2);

            // selectable and enabled are bools; with default options the strings "true" or
            // "false", or the numbers 1 and 0, are rejected and end the whole read in ParseFrom's
            // catch block.
            var info3 = new global::System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<bool>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::NORMEMEX.Common.Config.ParamItemType),
                Converter = null,
                Getter = static obj => ((global::NORMEMEX.Common.Config.ParamItemType)obj).selectable,
                Setter = static (obj, value) => ((global::NORMEMEX.Common.Config.ParamItemType)obj).selectable = value!,
                IgnoreCondition = default,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = default,
                PropertyName = "selectable",
                JsonPropertyName = null
            };

            properties[3] = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo<bool>(options, info3);

            var info4 = new global::System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<bool>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::NORMEMEX.Common.Config.ParamItemType),
                Converter = null,
                Getter = static obj => ((global::NORMEMEX.Common.Config.ParamItemType)obj).enabled,
                Setter = static (obj, value) => ((global::NORMEMEX.Common.Config.ParamItemType)obj).enabled = value!,
                IgnoreCondition = default,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = default,
                PropertyName = "enabled",
                JsonPropertyName = null
            };

            properties[4] = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo<bool>(options, info4);

            // props is read through the PropItemType list metadata, so each element in turn reads
            // its own bits list; the nesting depth is three lists below the root.
            var info5 = new global::System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<global::System.Collections.Generic.List<global::NORMEMEX.Common.Config.PropItemType?>>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::NORMEMEX.Common.Config.ParamItemType),
                Converter = null,
                Getter = static obj => ((global::NORMEMEX.Common.Config.ParamItemType)obj).props,
                Setter = static (obj, value) => ((global::NORMEMEX.Common.Config.ParamItemType)obj).props = value!,
                IgnoreCondition = default,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = default,
                PropertyName = "props",
                JsonPropertyName = null
            };

            properties[5] = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo<global::System.Collections.Generic.List<global::NORMEMEX.Common.Config.PropItemType?>>(options, info5);

            // reports holds PropReportItemType entries, whose three members are all strings.
            var info6 = new global::System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<global::System.Collections.Generic.List<global::NORMEMEX.Common.Config.PropReportItemType?>>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::NORMEMEX.Common.Config.ParamItemType),
                Converter = null,
                Getter = static obj => ((global::NORMEMEX.Common.Config.ParamItemType)obj).reports,
                Setter = static (obj, value) => ((global::NORMEMEX.Common.Config.ParamItemType)obj).reports = value!,
                IgnoreCondition = default,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = default,
                PropertyName = "reports",
                JsonPropertyName = null
            };

            properties[6] = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo<global::System.Collections.Generic.List<global::NORMEMEX.Common.Config.PropReportItemType?>>(options, info6);

            return properties;
        }

        /// <summary>
        /// Writes the seven members in the fixed order, with nulls as JSON null; a null entry in
        /// the parameters list comes out as null in the array.
        /// </summary>
        private void ParamItemTypeSerializeHandler(global::System.Text.Json.Utf8JsonWriter writer, global::NORMEMEX.Common.Config.ParamItemType? value)
        {
            if (value is null)
            {
                writer.WriteNullValue();
                return;
            }

            writer.WriteStartObject();

            writer.WriteString(PropName_name, value.name);
            writer.WriteString(PropName_alias, value.alias);
            writer.WriteString(PropName_section, value.section);
            writer.WriteBoolean(PropName_selectable, value.selectable);
            writer.WriteBoolean(PropName_enabled, value.enabled);
            // props and reports are written by calling their list handlers directly after each
            // name, in the same way the root writes its parameters list.
            writer.WritePropertyName(PropName_props);
            ListPropItemTypeSerializeHandler(writer, value.props);
            writer.WritePropertyName(PropName_reports);
            ListPropReportItemTypeSerializeHandler(writer, value.reports);

            writer.WriteEndObject();
        }

        /// <summary>
        /// Cached entry point for the innermost item type, which appears only inside the bits list
        /// of PropItemType.
        /// </summary>
        public global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::NORMEMEX.Common.Config.PropBitsItemType> PropBitsItemType
        {
            get => _PropBitsItemType ?? (_PropBitsItemType = (global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::NORMEMEX.Common.Config.PropBitsItemType>)Options.GetTypeInfo(typeof(global::NORMEMEX.Common.Config.PropBitsItemType)));
        }

        /// <summary>
        /// Builds object metadata from the parameterless constructor, the two-member property list
        /// and PropBitsItemTypeSerializeHandler, unless a converter in the options claims the type.
        /// </summary>
        private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::NORMEMEX.Common.Config.PropBitsItemType> Create_PropBitsItemType(global::System.Text.Json.JsonSerializerOptions options)
        {
            if (!TryGetTypeInfoForRuntimeCustomConverter<global::NORMEMEX.Common.Config.PropBitsItemType>(options, out global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::NORMEMEX.Common.Config.PropBitsItemType> jsonTypeInfo))
            {
                var objectInfo = new global::System.Text.Json.Serialization.Metadata.JsonObjectInfoValues<global::NORMEMEX.Common.Config.PropBitsItemType>
                {
                    ObjectCreator = static () => new global::NORMEMEX.Common.Config.PropBitsItemType(),
                    ObjectWithParameterizedConstructorCreator = null,
                    PropertyMetadataInitializer = _ => global::NORMEMEX.Common.Config.ParametersTypeJsonHelper.PropBitsItemTypePropInit(options),
                    ConstructorParameterMetadataInitializer = null,
                    SerializeHandler = PropBitsItemTypeSerializeHandler
                };

                jsonTypeInfo = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreateObjectInfo<global::NORMEMEX.Common.Config.PropBitsItemType>(options, objectInfo);
                jsonTypeInfo.NumberHandling = default;
            }

            jsonTypeInfo.OriginatingResolver = this;
            return jsonTypeInfo;
        }

        /// <summary>
        /// Returns two members, name and value, in the order the serialize handler writes them.
        /// </summary>
        private static global::System.Text.Json.Serialization.Metadata.JsonPropertyInfo[] PropBitsItemTypePropInit(global::System.Text.Json.JsonSerializerOptions options)
        {
            var properties = new global::System.Text.Json.Serialization.Metadata.JsonPropertyInfo[2];

            var info0 = new global::System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<string>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::NORMEMEX.Common.Config.PropBitsItemType),
                Converter = null,
                Getter = static obj => ((global::NORMEMEX.Common.Config.PropBitsItemType)obj).name,
                Setter = static (obj, value) => ((global::NORMEMEX.Common.Config.PropBitsItemType)obj).name = value!,
                IgnoreCondition = default,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = default,
                PropertyName = "name",
                JsonPropertyName = null
            };

            properties[0] = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo<string>(options, info0);

            // value is a long, so integers from -9223372036854775808 to 9223372036854775807 are
            // accepted, while a fraction or a quoted number is rejected.
            var info1 = new global::System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<long>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::NORMEMEX.Common.Config.PropBitsItemType),
                Converter = null,
                Getter = static obj => ((global::NORMEMEX.Common.Config.PropBitsItemType)obj).value,
                Setter = static (obj, value) => ((global::NORMEMEX.Common.Config.PropBitsItemType)obj).value = value!,
                IgnoreCondition = default,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = default,
                PropertyName = "value",
                JsonPropertyName = null
            };

            properties[1] = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo<long>(options, info1);

            return properties;
        }

        /// <summary>
        /// Writes name as a string and value as a JSON number; a null entry in a bits list is
        /// written as null.
        /// </summary>
        private void PropBitsItemTypeSerializeHandler(global::System.Text.Json.Utf8JsonWriter writer, global::NORMEMEX.Common.Config.PropBitsItemType? value)
        {
            if (value is null)
            {
                writer.WriteNullValue();
                return;
            }

            writer.WriteStartObject();

            writer.WriteString(PropName_name, value.name);
            writer.WriteNumber(PropName_value, value.value);

            writer.WriteEndObject();
        }

        /// <summary>
        /// Cached entry point for one entry in a props list; it resolves through Options into
        /// Create_PropItemType.
        /// </summary>
        public global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::NORMEMEX.Common.Config.PropItemType> PropItemType
        {
            get => _PropItemType ?? (_PropItemType = (global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::NORMEMEX.Common.Config.PropItemType>)Options.GetTypeInfo(typeof(global::NORMEMEX.Common.Config.PropItemType)));
        }

        /// <summary>
        /// Object metadata for PropItemType from its parameterless constructor, four-member
        /// property list and handler, unless a converter in the options claims the type.
        /// </summary>
        private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::NORMEMEX.Common.Config.PropItemType> Create_PropItemType(global::System.Text.Json.JsonSerializerOptions options)
        {
            if (!TryGetTypeInfoForRuntimeCustomConverter<global::NORMEMEX.Common.Config.PropItemType>(options, out global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::NORMEMEX.Common.Config.PropItemType> jsonTypeInfo))
            {
                var objectInfo = new global::System.Text.Json.Serialization.Metadata.JsonObjectInfoValues<global::NORMEMEX.Common.Config.PropItemType>
                {
                    ObjectCreator = static () => new global::NORMEMEX.Common.Config.PropItemType(),
                    ObjectWithParameterizedConstructorCreator = null,
                    PropertyMetadataInitializer = _ => global::NORMEMEX.Common.Config.ParametersTypeJsonHelper.PropItemTypePropInit(options),
                    ConstructorParameterMetadataInitializer = null,
                    SerializeHandler = PropItemTypeSerializeHandler
                };

                jsonTypeInfo = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreateObjectInfo<global::NORMEMEX.Common.Config.PropItemType>(options, objectInfo);
                jsonTypeInfo.NumberHandling = default;
            }

            jsonTypeInfo.OriginatingResolver = this;
            return jsonTypeInfo;
        }

        /// <summary>
        /// Returns four members in the order name, value, arrayValue, bits.
        /// </summary>
        private static global::System.Text.Json.Serialization.Metadata.JsonPropertyInfo[] PropItemTypePropInit(global::System.Text.Json.JsonSerializerOptions options)
        {
            var properties = new global::System.Text.Json.Serialization.Metadata.JsonPropertyInfo[4];

            var info0 = new global::System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<string>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::NORMEMEX.Common.Config.PropItemType),
                Converter = null,
                Getter = static obj => ((global::NORMEMEX.Common.Config.PropItemType)obj).name,
                Setter = static (obj, value) => ((global::NORMEMEX.Common.Config.PropItemType)obj).name = value!,
                IgnoreCondition = default,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = default,
                PropertyName = "name",
                JsonPropertyName = null
            };

            properties[0] = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo<string>(options, info0);

            // This value is a long, unlike the string value of PropReportItemType, even though
            // both are written under the same "value" key.
            var info1 = new global::System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<long>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::NORMEMEX.Common.Config.PropItemType),
                Converter = null,
                Getter = static obj => ((global::NORMEMEX.Common.Config.PropItemType)obj).value,
                Setter = static (obj, value) => ((global::NORMEMEX.Common.Config.PropItemType)obj).value = value!,
                IgnoreCondition = default,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = default,
                PropertyName = "value",
                JsonPropertyName = null
            };

            properties[1] = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo<long>(options, info1);

            // arrayValue is typed as a string, so its JSON must be a string or null; a JSON array
            // in this position is rejected by the string converter and fails the read.
            var info2 = new global::System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<string>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::NORMEMEX.Common.Config.PropItemType),
                Converter = null,
                Getter = static obj => ((global::NORMEMEX.Common.Config.PropItemType)obj).arrayValue,
                Setter = static (obj, value) => ((global::NORMEMEX.Common.Config.PropItemType)obj).arrayValue = value!,
                IgnoreCondition = default,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = default,
                PropertyName = "arrayValue",
                JsonPropertyName = null
            };

            properties[2] = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo<string>(options, info2);

            // bits is read through the PropBitsItemType list metadata; JSON null stores a null
            // list, and [] stores an empty one.
            var info3 = new global::System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<global::System.Collections.Generic.List<global::NORMEMEX.Common.Config.PropBitsItemType?>>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::NORMEMEX.Common.Config.PropItemType),
                Converter = null,
                Getter = static obj => ((global::NORMEMEX.Common.Config.PropItemType)obj).bits,
                Setter = static (obj, value) => ((global::NORMEMEX.Common.Config.PropItemType)obj).bits = value!,
                IgnoreCondition = default,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = default,
                PropertyName = "bits",
                JsonPropertyName = null
            };

            properties[3] = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo<global::System.Collections.Generic.List<global::NORMEMEX.Common.Config.PropBitsItemType?>>(options, info3);

            return properties;
        }

        /// <summary>
        /// Writes the four members in fixed order; a null bits list becomes a JSON null rather than
        /// an empty array.
        /// </summary>
        private void PropItemTypeSerializeHandler(global::System.Text.Json.Utf8JsonWriter writer, global::NORMEMEX.Common.Config.PropItemType? value)
        {
            if (value is null)
            {
                writer.WriteNullValue();
                return;
            }

            writer.WriteStartObject();

            writer.WriteString(PropName_name, value.name);
            writer.WriteNumber(PropName_value, value.value);
            writer.WriteString(PropName_arrayValue, value.arrayValue);
            writer.WritePropertyName(PropName_bits);
            ListPropBitsItemTypeSerializeHandler(writer, value.bits);

            writer.WriteEndObject();
        }

        /// <summary>
        /// Cached entry point for one entry in a reports list; it resolves through Options into
        /// Create_PropReportItemType.
        /// </summary>
        public global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::NORMEMEX.Common.Config.PropReportItemType> PropReportItemType
        {
            get => _PropReportItemType ?? (_PropReportItemType = (global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::NORMEMEX.Common.Config.PropReportItemType>)Options.GetTypeInfo(typeof(global::NORMEMEX.Common.Config.PropReportItemType)));
        }

        /// <summary>
        /// Object metadata for PropReportItemType from its parameterless constructor, three-member
        /// property list and handler, unless a converter in the options claims the type.
        /// </summary>
        private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::NORMEMEX.Common.Config.PropReportItemType> Create_PropReportItemType(global::System.Text.Json.JsonSerializerOptions options)
        {
            if (!TryGetTypeInfoForRuntimeCustomConverter<global::NORMEMEX.Common.Config.PropReportItemType>(options, out global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::NORMEMEX.Common.Config.PropReportItemType> jsonTypeInfo))
            {
                var objectInfo = new global::System.Text.Json.Serialization.Metadata.JsonObjectInfoValues<global::NORMEMEX.Common.Config.PropReportItemType>
                {
                    ObjectCreator = static () => new global::NORMEMEX.Common.Config.PropReportItemType(),
                    ObjectWithParameterizedConstructorCreator = null,
                    PropertyMetadataInitializer = _ => global::NORMEMEX.Common.Config.ParametersTypeJsonHelper.PropReportItemTypePropInit(options),
                    ConstructorParameterMetadataInitializer = null,
                    SerializeHandler = PropReportItemTypeSerializeHandler
                };

                jsonTypeInfo = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreateObjectInfo<global::NORMEMEX.Common.Config.PropReportItemType>(options, objectInfo);
                jsonTypeInfo.NumberHandling = default;
            }

            jsonTypeInfo.OriginatingResolver = this;
            return jsonTypeInfo;
        }

        /// <summary>
        /// Returns three string members in the order name, value, section.
        /// </summary>
        private static global::System.Text.Json.Serialization.Metadata.JsonPropertyInfo[] PropReportItemTypePropInit(global::System.Text.Json.JsonSerializerOptions options)
        {
            var properties = new global::System.Text.Json.Serialization.Metadata.JsonPropertyInfo[3];

            var info0 = new global::System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<string>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::NORMEMEX.Common.Config.PropReportItemType),
                Converter = null,
                Getter = static obj => ((global::NORMEMEX.Common.Config.PropReportItemType)obj).name,
                Setter = static (obj, value) => ((global::NORMEMEX.Common.Config.PropReportItemType)obj).name = value!,
                IgnoreCondition = default,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = default,
                PropertyName = "name",
                JsonPropertyName = null
            };

            properties[0] = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo<string>(options, info0);

            // Here value is a string, so a JSON number such as 5 is rejected; it must be written
            // as "5".
            var info1 = new global::System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<string>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::NORMEMEX.Common.Config.PropReportItemType),
                Converter = null,
                Getter = static obj => ((global::NORMEMEX.Common.Config.PropReportItemType)obj).value,
                Setter = static (obj, value) => ((global::NORMEMEX.Common.Config.PropReportItemType)obj).value = value!,
                IgnoreCondition = default,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = default,
                PropertyName = "value",
                JsonPropertyName = null
            };

            properties[1] = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo<string>(options, info1);

            var info2 = new global::System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<string>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::NORMEMEX.Common.Config.PropReportItemType),
                Converter = null,
                Getter = static obj => ((global::NORMEMEX.Common.Config.PropReportItemType)obj).section,
                Setter = static (obj, value) => ((global::NORMEMEX.Common.Config.PropReportItemType)obj).section = value!,
                IgnoreCondition = default,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = default,
                PropertyName = "section",
                JsonPropertyName = null
            };

            properties[2] = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo<string>(options, info2);

            return properties;
        }

        /// <summary>
        /// Writes all three members as JSON strings, or as null where a member is null.
        /// </summary>
        private void PropReportItemTypeSerializeHandler(global::System.Text.Json.Utf8JsonWriter writer, global::NORMEMEX.Common.Config.PropReportItemType? value)
        {
            if (value is null)
            {
                writer.WriteNullValue();
                return;
            }

            writer.WriteStartObject();

            writer.WriteString(PropName_name, value.name);
            writer.WriteString(PropName_value, value.value);
            writer.WriteString(PropName_section, value.section);

            writer.WriteEndObject();
        }

        /// <summary>
        /// Cached metadata for the top-level parameters list; it resolves through Options into
        /// Create_ListParamItemType.
        /// </summary>
        public global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::System.Collections.Generic.List<global::NORMEMEX.Common.Config.ParamItemType?>> ListParamItemType
        {
            get => _ListParamItemType ?? (_ListParamItemType = (global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::System.Collections.Generic.List<global::NORMEMEX.Common.Config.ParamItemType?>>)Options.GetTypeInfo(typeof(global::System.Collections.Generic.List<global::NORMEMEX.Common.Config.ParamItemType?>)));
        }

        /// <summary>
        /// Describes the list as a collection, not an object: reading creates an empty list and
        /// appends elements in JSON order, and writing uses the handler below when the options
        /// allow it.
        /// </summary>
        private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::System.Collections.Generic.List<global::NORMEMEX.Common.Config.ParamItemType?>> Create_ListParamItemType(global::System.Text.Json.JsonSerializerOptions options)
        {
            if (!TryGetTypeInfoForRuntimeCustomConverter<global::System.Collections.Generic.List<global::NORMEMEX.Common.Config.ParamItemType?>>(options, out global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::System.Collections.Generic.List<global::NORMEMEX.Common.Config.ParamItemType?>> jsonTypeInfo))
            {
                var collectionInfo = new global::System.Text.Json.Serialization.Metadata.JsonCollectionInfoValues<global::System.Collections.Generic.List<global::NORMEMEX.Common.Config.ParamItemType?>>
                {
                    ObjectCreator = static () => new global::System.Collections.Generic.List<global::NORMEMEX.Common.Config.ParamItemType?>(),
                    SerializeHandler = ListParamItemTypeSerializeHandler
                };

                // The second type argument names the element type, whose metadata the library
                // resolves through this same context, which leads to Create_ParamItemType.
                jsonTypeInfo = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreateListInfo<global::System.Collections.Generic.List<global::NORMEMEX.Common.Config.ParamItemType?>, global::NORMEMEX.Common.Config.ParamItemType?>(options, collectionInfo);
                jsonTypeInfo.NumberHandling = default;
            }

            jsonTypeInfo.OriginatingResolver = this;
            return jsonTypeInfo;
        }

        /// <summary>
        /// Loops by index and hands each element to the item handler, so an empty list writes []
        /// and a list holding an item and then a null writes an object followed by null.
        /// </summary>
        private void ListParamItemTypeSerializeHandler(global::System.Text.Json.Utf8JsonWriter writer, global::System.Collections.Generic.List<global::NORMEMEX.Common.Config.ParamItemType?>? value)
        {
            if (value is null)
            {
                writer.WriteNullValue();
                return;
            }

            writer.WriteStartArray();

            for (int i = 0; i < value.Count; i++)
            {
                ParamItemTypeSerializeHandler(writer, value[i]);
            }

            writer.WriteEndArray();
        }

        /// <summary>
        /// Cached metadata for the bits list inside PropItemType.
        /// </summary>
        public global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::System.Collections.Generic.List<global::NORMEMEX.Common.Config.PropBitsItemType?>> ListPropBitsItemType
        {
            get => _ListPropBitsItemType ?? (_ListPropBitsItemType = (global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::System.Collections.Generic.List<global::NORMEMEX.Common.Config.PropBitsItemType?>>)Options.GetTypeInfo(typeof(global::System.Collections.Generic.List<global::NORMEMEX.Common.Config.PropBitsItemType?>)));
        }

        /// <summary>
        /// Collection metadata for the bits list; elements are read through the PropBitsItemType
        /// metadata and appended in JSON order.
        /// </summary>
        private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::System.Collections.Generic.List<global::NORMEMEX.Common.Config.PropBitsItemType?>> Create_ListPropBitsItemType(global::System.Text.Json.JsonSerializerOptions options)
        {
            if (!TryGetTypeInfoForRuntimeCustomConverter<global::System.Collections.Generic.List<global::NORMEMEX.Common.Config.PropBitsItemType?>>(options, out global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::System.Collections.Generic.List<global::NORMEMEX.Common.Config.PropBitsItemType?>> jsonTypeInfo))
            {
                var collectionInfo = new global::System.Text.Json.Serialization.Metadata.JsonCollectionInfoValues<global::System.Collections.Generic.List<global::NORMEMEX.Common.Config.PropBitsItemType?>>
                {
                    ObjectCreator = static () => new global::System.Collections.Generic.List<global::NORMEMEX.Common.Config.PropBitsItemType?>(),
                    SerializeHandler = ListPropBitsItemTypeSerializeHandler
                };

                jsonTypeInfo = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreateListInfo<global::System.Collections.Generic.List<global::NORMEMEX.Common.Config.PropBitsItemType?>, global::NORMEMEX.Common.Config.PropBitsItemType?>(options, collectionInfo);
                jsonTypeInfo.NumberHandling = default;
            }

            jsonTypeInfo.OriginatingResolver = this;
            return jsonTypeInfo;
        }

        /// <summary>
        /// Writes each bits entry with the PropBitsItemType handler; a null list is written as null
        /// and an empty list as [].
        /// </summary>
        private void ListPropBitsItemTypeSerializeHandler(global::System.Text.Json.Utf8JsonWriter writer, global::System.Collections.Generic.List<global::NORMEMEX.Common.Config.PropBitsItemType?>? value)
        {
            if (value is null)
            {
                writer.WriteNullValue();
                return;
            }

            writer.WriteStartArray();

            for (int i = 0; i < value.Count; i++)
            {
                PropBitsItemTypeSerializeHandler(writer, value[i]);
            }

            writer.WriteEndArray();
        }

        /// <summary>
        /// Cached metadata for the props list inside ParamItemType.
        /// </summary>
        public global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::System.Collections.Generic.List<global::NORMEMEX.Common.Config.PropItemType?>> ListPropItemType
        {
            get => _ListPropItemType ?? (_ListPropItemType = (global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::System.Collections.Generic.List<global::NORMEMEX.Common.Config.PropItemType?>>)Options.GetTypeInfo(typeof(global::System.Collections.Generic.List<global::NORMEMEX.Common.Config.PropItemType?>)));
        }

        /// <summary>
        /// Collection metadata for the props list; each element is read through the PropItemType
        /// metadata, which reads that element's bits list in turn.
        /// </summary>
        private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::System.Collections.Generic.List<global::NORMEMEX.Common.Config.PropItemType?>> Create_ListPropItemType(global::System.Text.Json.JsonSerializerOptions options)
        {
            if (!TryGetTypeInfoForRuntimeCustomConverter<global::System.Collections.Generic.List<global::NORMEMEX.Common.Config.PropItemType?>>(options, out global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::System.Collections.Generic.List<global::NORMEMEX.Common.Config.PropItemType?>> jsonTypeInfo))
            {
                var collectionInfo = new global::System.Text.Json.Serialization.Metadata.JsonCollectionInfoValues<global::System.Collections.Generic.List<global::NORMEMEX.Common.Config.PropItemType?>>
                {
                    ObjectCreator = static () => new global::System.Collections.Generic.List<global::NORMEMEX.Common.Config.PropItemType?>(),
                    SerializeHandler = ListPropItemTypeSerializeHandler
                };

                jsonTypeInfo = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreateListInfo<global::System.Collections.Generic.List<global::NORMEMEX.Common.Config.PropItemType?>, global::NORMEMEX.Common.Config.PropItemType?>(options, collectionInfo);
                jsonTypeInfo.NumberHandling = default;
            }

            jsonTypeInfo.OriginatingResolver = this;
            return jsonTypeInfo;
        }

        /// <summary>
        /// Writes each props entry with the PropItemType handler, keeping list order; null entries
        /// become JSON null.
        /// </summary>
        private void ListPropItemTypeSerializeHandler(global::System.Text.Json.Utf8JsonWriter writer, global::System.Collections.Generic.List<global::NORMEMEX.Common.Config.PropItemType?>? value)
        {
            if (value is null)
            {
                writer.WriteNullValue();
                return;
            }

            writer.WriteStartArray();

            for (int i = 0; i < value.Count; i++)
            {
                PropItemTypeSerializeHandler(writer, value[i]);
            }

            writer.WriteEndArray();
        }

        /// <summary>
        /// Cached metadata for the reports list inside ParamItemType.
        /// </summary>
        public global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::System.Collections.Generic.List<global::NORMEMEX.Common.Config.PropReportItemType?>> ListPropReportItemType
        {
            get => _ListPropReportItemType ?? (_ListPropReportItemType = (global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::System.Collections.Generic.List<global::NORMEMEX.Common.Config.PropReportItemType?>>)Options.GetTypeInfo(typeof(global::System.Collections.Generic.List<global::NORMEMEX.Common.Config.PropReportItemType?>)));
        }

        /// <summary>
        /// Collection metadata for the reports list; each element is read through the
        /// PropReportItemType metadata.
        /// </summary>
        private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::System.Collections.Generic.List<global::NORMEMEX.Common.Config.PropReportItemType?>> Create_ListPropReportItemType(global::System.Text.Json.JsonSerializerOptions options)
        {
            if (!TryGetTypeInfoForRuntimeCustomConverter<global::System.Collections.Generic.List<global::NORMEMEX.Common.Config.PropReportItemType?>>(options, out global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::System.Collections.Generic.List<global::NORMEMEX.Common.Config.PropReportItemType?>> jsonTypeInfo))
            {
                var collectionInfo = new global::System.Text.Json.Serialization.Metadata.JsonCollectionInfoValues<global::System.Collections.Generic.List<global::NORMEMEX.Common.Config.PropReportItemType?>>
                {
                    ObjectCreator = static () => new global::System.Collections.Generic.List<global::NORMEMEX.Common.Config.PropReportItemType?>(),
                    SerializeHandler = ListPropReportItemTypeSerializeHandler
                };

                jsonTypeInfo = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreateListInfo<global::System.Collections.Generic.List<global::NORMEMEX.Common.Config.PropReportItemType?>, global::NORMEMEX.Common.Config.PropReportItemType?>(options, collectionInfo);
                jsonTypeInfo.NumberHandling = default;
            }

            jsonTypeInfo.OriginatingResolver = this;
            return jsonTypeInfo;
        }

        /// <summary>
        /// Writes each reports entry with the PropReportItemType handler in list order; a null list
        /// is written as null.
        /// </summary>
        private void ListPropReportItemTypeSerializeHandler(global::System.Text.Json.Utf8JsonWriter writer, global::System.Collections.Generic.List<global::NORMEMEX.Common.Config.PropReportItemType?>? value)
        {
            if (value is null)
            {
                writer.WriteNullValue();
                return;
            }

            writer.WriteStartArray();

            for (int i = 0; i < value.Count; i++)
            {
                PropReportItemTypeSerializeHandler(writer, value[i]);
            }

            writer.WriteEndArray();
        }

        /// <summary>
        /// Cached int metadata, reached through Options like the other typed properties; capacity
        /// is the only int member.
        /// </summary>
        public global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<int> Int32
        {
            get => _Int32 ?? (_Int32 = (global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<int>)Options.GetTypeInfo(typeof(int)));
        }

        /// <summary>
        /// Uses a converter from the options if one claims int; otherwise uses the library's int
        /// converter, which rejects values outside the 32-bit range.
        /// </summary>
        private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<int> Create_Int32(global::System.Text.Json.JsonSerializerOptions options)
        {
            if (!TryGetTypeInfoForRuntimeCustomConverter<int>(options, out global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<int> jsonTypeInfo))
            {
                jsonTypeInfo = (global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<int>)global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreateValueInfo<int>(options, global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.Int32Converter);
            }

            jsonTypeInfo.OriginatingResolver = this;
            return jsonTypeInfo;
        }

        /// <summary>
        /// Cached long metadata, used by the value members of the bits and props items.
        /// </summary>
        public global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<long> Int64
        {
            get => _Int64 ?? (_Int64 = (global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<long>)Options.GetTypeInfo(typeof(long)));
        }

        /// <summary>
        /// Uses a converter from the options if one claims long; otherwise uses the library's
        /// 64-bit integer converter.
        /// </summary>
        private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<long> Create_Int64(global::System.Text.Json.JsonSerializerOptions options)
        {
            if (!TryGetTypeInfoForRuntimeCustomConverter<long>(options, out global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<long> jsonTypeInfo))
            {
                jsonTypeInfo = (global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<long>)global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreateValueInfo<long>(options, global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.Int64Converter);
            }

            jsonTypeInfo.OriginatingResolver = this;
            return jsonTypeInfo;
        }

        /// <summary>
        /// Cached string metadata, shared by every string member in the tree.
        /// </summary>
        public global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<string> String
        {
            get => _String ?? (_String = (global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<string>)Options.GetTypeInfo(typeof(string)));
        }

        /// <summary>
        /// A converter from the options that claims string would take over every string member,
        /// including version, type, name and section; otherwise the library's string converter is
        /// used.
        /// </summary>
        private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<string> Create_String(global::System.Text.Json.JsonSerializerOptions options)
        {
            if (!TryGetTypeInfoForRuntimeCustomConverter<string>(options, out global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<string> jsonTypeInfo))
            {
                jsonTypeInfo = (global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<string>)global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreateValueInfo<string>(options, global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.StringConverter);
            }

            jsonTypeInfo.OriginatingResolver = this;
            return jsonTypeInfo;
        }
        /// <summary>
        /// Passes no options to the base class, so no options object is bound to the instance when
        /// it is constructed.
        /// </summary>
        public ParametersTypeJsonHelper() : base(null)
        {
        }

        /// <summary>
        /// Binds the caller's options to this instance, as Default does with its copy. The
        /// Converters collection of these options is the one the Create_ methods search first.
        /// </summary>
        public ParametersTypeJsonHelper(JsonSerializerOptions options) : base(options)
        {
        }

        /// <summary>
        /// Lets a converter registered in the options replace this class's metadata for one type.
        /// When a converter matches, the type is handled as a single value by that converter, so
        /// the property list and serialize handler for the type are never used. The out value is
        /// meaningful only when the method returns true.
        /// </summary>
        private static bool TryGetTypeInfoForRuntimeCustomConverter<TJsonMetadataType>(JsonSerializerOptions options, out JsonTypeInfo<TJsonMetadataType> jsonTypeInfo)
        {
            JsonConverter? converter = GetRuntimeConverterForType(typeof(TJsonMetadataType), options);
            if (converter != null)
            {
                jsonTypeInfo = JsonMetadataServices.CreateValueInfo<TJsonMetadataType>(options, converter);
                return true;
            }

            // On failure the out parameter holds null; each caller then replaces it in its own
            // branch before using it.
            jsonTypeInfo = null!;
            return false;
        }

        /// <summary>
        /// Scans the registered converters in list order and returns the first that accepts the
        /// type; for example, with two converters that both accept int, the one at index 0 wins.
        /// Null entries are skipped because the conditional call yields null, which is not equal to
        /// true.
        /// </summary>
        private static JsonConverter? GetRuntimeConverterForType(Type type, JsonSerializerOptions options)
        {
            for (int i = 0; i < options.Converters.Count; i++)
            {
                JsonConverter? converter = options.Converters[i];
                if (converter?.CanConvert(type) == true)
                {
                    // The CanConvert check has just passed, so it is turned off here to avoid
                    // asking the converter a second time.
                    return ExpandConverter(type, converter, options, validateCanConvert: false);
                }
            }

            return null;
        }

        /// <summary>
        /// Turns a converter factory into a concrete converter for the type, and returns any other
        /// converter unchanged once it has been checked.
        /// </summary>
        private static JsonConverter ExpandConverter(Type type, JsonConverter converter, JsonSerializerOptions options, bool validateCanConvert = true)
        {
            if (validateCanConvert && !converter.CanConvert(type))
            {
                throw new InvalidOperationException(string.Format("The converter '{0}' is not compatible with the type '{1}'.", converter.GetType(), type));
            }

            if (converter is JsonConverterFactory factory)
            {
                converter = factory.CreateConverter(type, options)!;
                // A factory must produce a concrete converter; returning null or another factory
                // throws, which stops metadata creation for the type.
                if (converter is null || converter is JsonConverterFactory)
                {
                    throw new InvalidOperationException(string.Format("The converter '{0}' cannot return null or a JsonConverterFactory instance.", factory.GetType()));
                }
            }

            return converter;
        }

        /// <inheritdoc/>
        public override JsonTypeInfo? GetTypeInfo(Type type)
        {
            // Delegates to the options, which cache the info they resolve; a type this context
            // does not answer for comes back as null rather than throwing.
            JsonTypeInfo? info;
            Options.TryGetTypeInfo(type, out info);
            return info;
        }

        /// <summary>
        /// The central dispatch that Options calls for metadata. It compares the requested type
        /// exactly against each of the thirteen supported types and builds fresh info each time,
        /// leaving the caching to the options and the typed properties. Only exact matches count,
        /// so a base type or an array of one of these types gets null, and a new member type needs
        /// both a new branch here and a Create_ method.
        /// </summary>
        JsonTypeInfo? IJsonTypeInfoResolver.GetTypeInfo(Type type, JsonSerializerOptions options)
        {
            if (type == typeof(bool))
            {
                return Create_Boolean(options);
            }

            if (type == typeof(global::NORMEMEX.Common.Config.ParametersType))
            {
                return Create_ParametersType(options);
            }

            if (type == typeof(global::NORMEMEX.Common.Config.ParamItemType))
            {
                return Create_ParamItemType(options);
            }

            if (type == typeof(global::NORMEMEX.Common.Config.PropBitsItemType))
            {
                return Create_PropBitsItemType(options);
            }

            if (type == typeof(global::NORMEMEX.Common.Config.PropItemType))
            {
                return Create_PropItemType(options);
            }

            if (type == typeof(global::NORMEMEX.Common.Config.PropReportItemType))
            {
                return Create_PropReportItemType(options);
            }

            // Nullable annotations are erased at runtime, so this test also matches a plain List
            // of ParamItemType; the same holds for the other three list checks.
            if (type == typeof(global::System.Collections.Generic.List<global::NORMEMEX.Common.Config.ParamItemType?>))
            {
                return Create_ListParamItemType(options);
            }

            if (type == typeof(global::System.Collections.Generic.List<global::NORMEMEX.Common.Config.PropBitsItemType?>))
            {
                return Create_ListPropBitsItemType(options);
            }

            if (type == typeof(global::System.Collections.Generic.List<global::NORMEMEX.Common.Config.PropItemType?>))
            {
                return Create_ListPropItemType(options);
            }

            if (type == typeof(global::System.Collections.Generic.List<global::NORMEMEX.Common.Config.PropReportItemType?>))
            {
                return Create_ListPropReportItemType(options);
            }

            if (type == typeof(int))
            {
                return Create_Int32(options);
            }

            if (type == typeof(long))
            {
                return Create_Int64(options);
            }

            if (type == typeof(string))
            {
                return Create_String(options);
            }

            // Returning null marks every other type as unsupported for this context, so
            // serializing or reading it through these options fails instead of falling back to
            // reflection.
            return null;
        }
    }
}
#pragma warning restore CS0162 // Unreachable code detected
#pragma warning restore CS0219 // Variable is assigned but its value is never used
#pragma warning restore IDE0001
#pragma warning restore IDE0004
#pragma warning restore IDE1006
#pragma warning restore IDE0160
#pragma warning restore IDE0161
#pragma warning restore IDE1005
