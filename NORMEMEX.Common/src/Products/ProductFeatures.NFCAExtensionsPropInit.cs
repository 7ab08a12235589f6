/*
 * Supplies System.Text.Json with the property metadata it needs to read and write
 * NFCAExtensionsDMO objects, using typed delegates in place of reflection. The one method fills a
 * fixed 27-slot array. For each member it builds a JsonPropertyInfoValues record that names the
 * member and holds a casting getter and setter, then passes that record with the caller's options
 * to JsonMetadataServices.CreatePropertyInfo. Slots 0 to 23 hold members declared on
 * NFCAExtensionsDMO: six ints, then two strings, then sixteen bools. Slots 24 to 26 hold gtin,
 * driver_type and driver_subtype, which are declared on BaseDMO. No state is kept between calls,
 * so each call returns a new array bound to the options it was given.
 */
namespace NORMEMEX.Common.Products
{
    public partial class ProductFeatures : global::System.Text.Json.Serialization.JsonSerializerContext, global::System.Text.Json.Serialization.Metadata.IJsonTypeInfoResolver
    {
        /// <summary>
        /// Builds the property list for NFCAExtensionsDMO against one JsonSerializerOptions
        /// instance. Each JsonPropertyInfo it creates is tied to those options, so the array should
        /// be used only with the same options. The method has no branches: every call creates all
        /// 27 entries in the same order, whatever options are passed.
        /// </summary>
        private static global::System.Text.Json.Serialization.Metadata.JsonPropertyInfo[] NFCAExtensionsDMOPropInit(global::System.Text.Json.JsonSerializerOptions options)
        {
            // The length must equal the number of slots filled below. Adding a member without
            // raising 27 throws IndexOutOfRangeException at its assignment. Removing one without
            // shrinking the length leaves a null entry at the end of the returned array.
            var properties = new global::System.Text.Json.Serialization.Metadata.JsonPropertyInfo[27];

            // Each property is described by a generic JsonPropertyInfoValues<T>, where T is the
            // member's declared type. Here T is int, so the getter returns an int and the setter
            // takes one directly, with no boxing of the value.
            var info0 = new global::System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<int>
            {
                // IsProperty true marks the member as a property rather than a field. IsPublic
                // true lets the serializer use it without needing a JsonInclude attribute.
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::NORMEMEX.Common.DMOs.NFCAExtensionsDMO),
                Converter = null,
                Getter = static obj => ((global::NORMEMEX.Common.DMOs.NFCAExtensionsDMO)obj).tw_min_current,
                Setter = static (obj, value) => ((global::NORMEMEX.Common.DMOs.NFCAExtensionsDMO)obj).tw_min_current = value,
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "tw_min_current",
                JsonPropertyName = null
            };
            // The slot index sets the order of this member in the returned array, and the
            // serializer writes properties in that order. Under this layout, tw_min_current comes
            // first in the written JSON object.
            properties[0] = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo<int>(options, info0);

            var info1 = new global::System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<int>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::NORMEMEX.Common.DMOs.NFCAExtensionsDMO),
                Converter = null,
                Getter = static obj => ((global::NORMEMEX.Common.DMOs.NFCAExtensionsDMO)obj).tw_max_current,
                Setter = static (obj, value) => ((global::NORMEMEX.Common.DMOs.NFCAExtensionsDMO)obj).tw_max_current = value,
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "tw_max_current",
                JsonPropertyName = null
            };
            // Slot 1 is tw_max_current, an int read and written through the same cast to
            // NFCAExtensionsDMO as slot 0. Its key is also derived from PropertyName and any
            // naming policy in the options.
            properties[1] = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo<int>(options, info1);

            var info2 = new global::System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<int>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::NORMEMEX.Common.DMOs.NFCAExtensionsDMO),
                Converter = null,
                Getter = static obj => ((global::NORMEMEX.Common.DMOs.NFCAExtensionsDMO)obj).tw_total_current,
                Setter = static (obj, value) => ((global::NORMEMEX.Common.DMOs.NFCAExtensionsDMO)obj).tw_total_current = value,
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "tw_total_current",
                JsonPropertyName = null
            };
            // Slot 2, tw_total_current, completes the three int members that share the tw_ prefix.
            // As with the others, the JSON value must be a number that fits in an int, or
            // deserialization fails.
            properties[2] = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo<int>(options, info2);

            var info3 = new global::System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<int>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::NORMEMEX.Common.DMOs.NFCAExtensionsDMO),
                Converter = null,
                Getter = static obj => ((global::NORMEMEX.Common.DMOs.NFCAExtensionsDMO)obj).dimming_min_level,
                Setter = static (obj, value) => ((global::NORMEMEX.Common.DMOs.NFCAExtensionsDMO)obj).dimming_min_level = value,
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "dimming_min_level",
                JsonPropertyName = null
            };
            // Slot 3, dimming_min_level, is one of three int level members in slots 3 to 5 that
            // share the same defaults. A change to NumberHandling in the options affects all three
            // at once.
            properties[3] = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo<int>(options, info3);

            var info4 = new global::System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<int>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::NORMEMEX.Common.DMOs.NFCAExtensionsDMO),
                Converter = null,
                Getter = static obj => ((global::NORMEMEX.Common.DMOs.NFCAExtensionsDMO)obj).log_min_level,
                Setter = static (obj, value) => ((global::NORMEMEX.Common.DMOs.NFCAExtensionsDMO)obj).log_min_level = value,
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "log_min_level",
                JsonPropertyName = null
            };
            // Slot 4 holds log_min_level. It is laid out like slot 3 and differs only in the
            // member its getter and setter touch and in its PropertyName.
            properties[4] = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo<int>(options, info4);

            var info5 = new global::System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<int>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::NORMEMEX.Common.DMOs.NFCAExtensionsDMO),
                Converter = null,
                Getter = static obj => ((global::NORMEMEX.Common.DMOs.NFCAExtensionsDMO)obj).linear_min_level,
                Setter = static (obj, value) => ((global::NORMEMEX.Common.DMOs.NFCAExtensionsDMO)obj).linear_min_level = value,
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "linear_min_level",
                JsonPropertyName = null
            };
            // Slot 5, linear_min_level, is the last int member declared on NFCAExtensionsDMO. The
            // entries that follow switch to string and then bool.
            properties[5] = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo<int>(options, info5);

            // From here on T is string. Because string is a reference type, a JSON null is
            // accepted and stored as null in channel_01, whereas the int members reject null.
            var info6 = new global::System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<string>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::NORMEMEX.Common.DMOs.NFCAExtensionsDMO),
                Converter = null,
                Getter = static obj => ((global::NORMEMEX.Common.DMOs.NFCAExtensionsDMO)obj).channel_01,
                Setter = static (obj, value) => ((global::NORMEMEX.Common.DMOs.NFCAExtensionsDMO)obj).channel_01 = value,
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "channel_01",
                JsonPropertyName = null
            };
            // Slot 6 uses CreatePropertyInfo<string>. The type argument must match the one on
            // info6, because the generic parameter ties the record's typed delegates to the
            // converter resolved for string.
            properties[6] = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo<string>(options, info6);

            var info7 = new global::System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<string>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::NORMEMEX.Common.DMOs.NFCAExtensionsDMO),
                Converter = null,
                Getter = static obj => ((global::NORMEMEX.Common.DMOs.NFCAExtensionsDMO)obj).channel_02,
                Setter = static (obj, value) => ((global::NORMEMEX.Common.DMOs.NFCAExtensionsDMO)obj).channel_02 = value,
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "channel_02",
                JsonPropertyName = null
            };
            // Slot 7 is channel_02, the second of the two string members. It has the same null
            // behaviour as channel_01.
            properties[7] = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo<string>(options, info7);

            // Slots 8 to 23 are all bool members with identical defaults. Each expects a JSON true
            // or false, and a JSON null fails because bool cannot hold null.
            var info8 = new global::System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<bool>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::NORMEMEX.Common.DMOs.NFCAExtensionsDMO),
                Converter = null,
                Getter = static obj => ((global::NORMEMEX.Common.DMOs.NFCAExtensionsDMO)obj).support_aoc,
                Setter = static (obj, value) => ((global::NORMEMEX.Common.DMOs.NFCAExtensionsDMO)obj).support_aoc = value,
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "support_aoc",
                JsonPropertyName = null
            };
            // Slot 8 is support_aoc. Its default bool converter comes from the options, since
            // Converter is null.
            properties[8] = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo<bool>(options, info8);

            var info9 = new global::System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<bool>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::NORMEMEX.Common.DMOs.NFCAExtensionsDMO),
                Converter = null,
                Getter = static obj => ((global::NORMEMEX.Common.DMOs.NFCAExtensionsDMO)obj).support_clo,
                Setter = static (obj, value) => ((global::NORMEMEX.Common.DMOs.NFCAExtensionsDMO)obj).support_clo = value,
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "support_clo",
                JsonPropertyName = null
            };
            // Slot 9 is support_clo, following the same bool pattern as slot 8 with only the
            // member and name changed.
            properties[9] = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo<bool>(options, info9);

            var info10 = new global::System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<bool>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::NORMEMEX.Common.DMOs.NFCAExtensionsDMO),
                Converter = null,
                Getter = static obj => ((global::NORMEMEX.Common.DMOs.NFCAExtensionsDMO)obj).support_lamp_on_time,
                Setter = static (obj, value) => ((global::NORMEMEX.Common.DMOs.NFCAExtensionsDMO)obj).support_lamp_on_time = value,
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "support_lamp_on_time",
                JsonPropertyName = null
            };
            // Slot 10 is support_lamp_on_time. Its PropertyName is written in snake_case, so a
            // naming policy set in the options is applied to this text as it stands.
            properties[10] = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo<bool>(options, info10);

            var info11 = new global::System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<bool>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::NORMEMEX.Common.DMOs.NFCAExtensionsDMO),
                Converter = null,
                Getter = static obj => ((global::NORMEMEX.Common.DMOs.NFCAExtensionsDMO)obj).support_dc_emergency,
                Setter = static (obj, value) => ((global::NORMEMEX.Common.DMOs.NFCAExtensionsDMO)obj).support_dc_emergency = value,
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "support_dc_emergency",
                JsonPropertyName = null
            };
            // Slot 11 holds support_dc_emergency. Like every entry here, it is created against the
            // same options object that was passed into the method.
            properties[11] = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo<bool>(options, info11);

            var info12 = new global::System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<bool>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::NORMEMEX.Common.DMOs.NFCAExtensionsDMO),
                Converter = null,
                Getter = static obj => ((global::NORMEMEX.Common.DMOs.NFCAExtensionsDMO)obj).support_diagnostics,
                Setter = static (obj, value) => ((global::NORMEMEX.Common.DMOs.NFCAExtensionsDMO)obj).support_diagnostics = value,
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "support_diagnostics",
                JsonPropertyName = null
            };
            // Slot 12 holds support_diagnostics. The getter and setter are static lambdas, so they
            // capture nothing and depend only on the object they receive.
            properties[12] = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo<bool>(options, info12);

            var info13 = new global::System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<bool>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::NORMEMEX.Common.DMOs.NFCAExtensionsDMO),
                Converter = null,
                Getter = static obj => ((global::NORMEMEX.Common.DMOs.NFCAExtensionsDMO)obj).support_dimming_limit,
                Setter = static (obj, value) => ((global::NORMEMEX.Common.DMOs.NFCAExtensionsDMO)obj).support_dimming_limit = value,
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "support_dimming_limit",
                JsonPropertyName = null
            };
            // Slot 13 is support_dimming_limit, and slot 14 is support_percentage_limit. Renaming
            // either member requires updating both its delegates and its PropertyName.
            properties[13] = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo<bool>(options, info13);

            var info14 = new global::System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<bool>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::NORMEMEX.Common.DMOs.NFCAExtensionsDMO),
                Converter = null,
                Getter = static obj => ((global::NORMEMEX.Common.DMOs.NFCAExtensionsDMO)obj).support_percentage_limit,
                Setter = static (obj, value) => ((global::NORMEMEX.Common.DMOs.NFCAExtensionsDMO)obj).support_percentage_limit = value,
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "support_percentage_limit",
                JsonPropertyName = null
            };
            // Slot 14 is placed before support_tunable_white. Moving this assignment would change
            // the order in which the members are written to JSON.
            properties[14] = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo<bool>(options, info14);

            var info15 = new global::System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<bool>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::NORMEMEX.Common.DMOs.NFCAExtensionsDMO),
                Converter = null,
                Getter = static obj => ((global::NORMEMEX.Common.DMOs.NFCAExtensionsDMO)obj).support_tunable_white,
                Setter = static (obj, value) => ((global::NORMEMEX.Common.DMOs.NFCAExtensionsDMO)obj).support_tunable_white = value,
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "support_tunable_white",
                JsonPropertyName = null
            };
            // Slot 15 is support_tunable_white. Its PropertyName and member name match, and the
            // same holds for every other slot in the array.
            properties[15] = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo<bool>(options, info15);

            var info16 = new global::System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<bool>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::NORMEMEX.Common.DMOs.NFCAExtensionsDMO),
                Converter = null,
                Getter = static obj => ((global::NORMEMEX.Common.DMOs.NFCAExtensionsDMO)obj).support_corridor,
                Setter = static (obj, value) => ((global::NORMEMEX.Common.DMOs.NFCAExtensionsDMO)obj).support_corridor = value,
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "support_corridor",
                JsonPropertyName = null
            };
            // Slot 16 is support_corridor, a bool member declared on NFCAExtensionsDMO like the
            // other support_ entries.
            properties[16] = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo<bool>(options, info16);

            var info17 = new global::System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<bool>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::NORMEMEX.Common.DMOs.NFCAExtensionsDMO),
                Converter = null,
                Getter = static obj => ((global::NORMEMEX.Common.DMOs.NFCAExtensionsDMO)obj).support_owp,
                Setter = static (obj, value) => ((global::NORMEMEX.Common.DMOs.NFCAExtensionsDMO)obj).support_owp = value,
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "support_owp",
                JsonPropertyName = null
            };
            // Slot 17 is support_owp. It follows the same bool pattern, with nothing about it set
            // beyond the member name.
            properties[17] = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo<bool>(options, info17);

            var info18 = new global::System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<bool>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::NORMEMEX.Common.DMOs.NFCAExtensionsDMO),
                Converter = null,
                Getter = static obj => ((global::NORMEMEX.Common.DMOs.NFCAExtensionsDMO)obj).support_start_up_time,
                Setter = static (obj, value) => ((global::NORMEMEX.Common.DMOs.NFCAExtensionsDMO)obj).support_start_up_time = value,
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "support_start_up_time",
                JsonPropertyName = null
            };
            // Slot 18 is support_start_up_time, and slots 19 and 20 are support_mb1 and
            // support_mb207. All three keep the shared defaults.
            properties[18] = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo<bool>(options, info18);

            var info19 = new global::System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<bool>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::NORMEMEX.Common.DMOs.NFCAExtensionsDMO),
                Converter = null,
                Getter = static obj => ((global::NORMEMEX.Common.DMOs.NFCAExtensionsDMO)obj).support_mb1,
                Setter = static (obj, value) => ((global::NORMEMEX.Common.DMOs.NFCAExtensionsDMO)obj).support_mb1 = value,
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "support_mb1",
                JsonPropertyName = null
            };
            // Slot 19, support_mb1, uses the same cast and default handling as the bool entries
            // before it.
            properties[19] = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo<bool>(options, info19);

            var info20 = new global::System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<bool>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::NORMEMEX.Common.DMOs.NFCAExtensionsDMO),
                Converter = null,
                Getter = static obj => ((global::NORMEMEX.Common.DMOs.NFCAExtensionsDMO)obj).support_mb207,
                Setter = static (obj, value) => ((global::NORMEMEX.Common.DMOs.NFCAExtensionsDMO)obj).support_mb207 = value,
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "support_mb207",
                JsonPropertyName = null
            };
            // Slot 20, support_mb207, has a digit suffix in its name. The naming policy in the
            // options decides how that suffix appears in the JSON key.
            properties[20] = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo<bool>(options, info20);

            var info21 = new global::System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<bool>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::NORMEMEX.Common.DMOs.NFCAExtensionsDMO),
                Converter = null,
                Getter = static obj => ((global::NORMEMEX.Common.DMOs.NFCAExtensionsDMO)obj).support_end_of_life,
                Setter = static (obj, value) => ((global::NORMEMEX.Common.DMOs.NFCAExtensionsDMO)obj).support_end_of_life = value,
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "support_end_of_life",
                JsonPropertyName = null
            };
            // Slot 21 is support_end_of_life. It is still declared on NFCAExtensionsDMO, as shown
            // by its DeclaringType.
            properties[21] = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo<bool>(options, info21);

            var info22 = new global::System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<bool>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::NORMEMEX.Common.DMOs.NFCAExtensionsDMO),
                Converter = null,
                Getter = static obj => ((global::NORMEMEX.Common.DMOs.NFCAExtensionsDMO)obj).support_luminaire_temperature,
                Setter = static (obj, value) => ((global::NORMEMEX.Common.DMOs.NFCAExtensionsDMO)obj).support_luminaire_temperature = value,
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "support_luminaire_temperature",
                JsonPropertyName = null
            };
            // Slot 22 is support_luminaire_temperature. Like the others, its value passes through
            // the bool converter resolved from the options.
            properties[22] = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo<bool>(options, info22);

            var info23 = new global::System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<bool>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::NORMEMEX.Common.DMOs.NFCAExtensionsDMO),
                Converter = null,
                Getter = static obj => ((global::NORMEMEX.Common.DMOs.NFCAExtensionsDMO)obj).support_dim_setting,
                Setter = static (obj, value) => ((global::NORMEMEX.Common.DMOs.NFCAExtensionsDMO)obj).support_dim_setting = value,
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "support_dim_setting",
                JsonPropertyName = null
            };
            // Slot 23, support_dim_setting, is the last member declared on NFCAExtensionsDMO. The
            // remaining three slots come from BaseDMO.
            properties[23] = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo<bool>(options, info23);

            // The final three entries describe members declared on BaseDMO. They sit at the end of
            // the array, so they are written after all the NFCAExtensionsDMO members.
            var info24 = new global::System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<string>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::NORMEMEX.Common.DMOs.BaseDMO),
                Converter = null,
                Getter = static obj => ((global::NORMEMEX.Common.DMOs.BaseDMO)obj).gtin,
                Setter = static (obj, value) => ((global::NORMEMEX.Common.DMOs.BaseDMO)obj).gtin = value,
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "gtin",
                JsonPropertyName = null
            };
            // Slot 24 is gtin, a string, so a JSON null is stored as null just as for the channel
            // members.
            properties[24] = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo<string>(options, info24);

            // Slot 25 is driver_type, an int on BaseDMO. It follows the same rules as the int
            // members in slots 0 to 5, including rejecting a JSON null.
            var info25 = new global::System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<int>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::NORMEMEX.Common.DMOs.BaseDMO),
                Converter = null,
                Getter = static obj => ((global::NORMEMEX.Common.DMOs.BaseDMO)obj).driver_type,
                Setter = static (obj, value) => ((global::NORMEMEX.Common.DMOs.BaseDMO)obj).driver_type = value,
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "driver_type",
                JsonPropertyName = null
            };
            // Slot 25 is driver_type and slot 26 is driver_subtype. This order means driver_type
            // is written before driver_subtype in the JSON.
            properties[25] = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo<int>(options, info25);

            var info26 = new global::System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<int>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::NORMEMEX.Common.DMOs.BaseDMO),
                Converter = null,
                Getter = static obj => ((global::NORMEMEX.Common.DMOs.BaseDMO)obj).driver_subtype,
                Setter = static (obj, value) => ((global::NORMEMEX.Common.DMOs.BaseDMO)obj).driver_subtype = value,
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "driver_subtype",
                JsonPropertyName = null
            };
            // Slot 26 fills the last index of the 27-element array. The array is therefore
            // complete here and holds no null entries.
            properties[26] = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo<int>(options, info26);
            // The caller receives a new array on every call. Any caching or reuse of the result
            // for the same options happens outside this method.
            return properties;
        }
    }
}
