/*
 * Converts NFC configurations between JSON and two XML layouts, and reads either XML layout back
 * into a ParametersType. JSON goes through the source-generated System.Text.Json context that this
 * class itself is. XML export takes the config plus the parameter items the caller selected, drops
 * a fixed set of metadata-only items, and writes either a generic sectioned layout or a legacy
 * NFC_config layout whose element names and unit conversions are coded block by block. Import
 * picks the layout from the root element name, rebuilds parameter items and their properties, and
 * throws InvalidOperationException when a value fails a range or format check. Static dictionaries
 * map legacy element names to NFC address names and back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Text;
using System.Xml.Linq;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Text.RegularExpressions;
using NORMEMEX.Common.Constants;
using NORMEMEX.Common.Helpers;
using NORMEMEX.Common.Product.Items;

namespace NORMEMEX.Common.Config
{
    [JsonSerializable(typeof(NFCConfig))]
    [JsonSerializable(typeof(ParametersType))]
    public partial class NFCConfigHelper : JsonSerializerContext
    {
        /// <summary>
        /// Writes the whole NFCConfig as JSON using the generated type metadata
        /// NFCConfigHelper.Default.NFCConfig, so no reflection-based serializer options take part.
        /// The same metadata is used by Deserialize below, which keeps the two directions
        /// symmetric.
        /// </summary>
        public static string Serialize(NFCConfig config)
        {
            return JsonSerializer.Serialize(config, NFCConfigHelper.Default.NFCConfig);
        }
        /// <summary>
        /// Reads JSON produced by Serialize back into an NFCConfig through the same generated
        /// metadata. The JSON literal null yields a null result, and malformed JSON surfaces as the
        /// serializer's JsonException; nothing here catches it.
        /// </summary>
        public static NFCConfig Deserialize(string content)
        {
            return JsonSerializer.Deserialize(content, NFCConfigHelper.Default.NFCConfig);
        }

        // XML Serialization Methods
        /// <summary>
        /// Sanitizes a string by removing invalid XML characters
        /// </summary>
        private static string SanitizeXmlString(string? input)
        {
            // A null or empty input is handed back unchanged, so a null name or alias stays null.
            // XAttribute handling matters here: SetAttributeValue with a null value removes the
            // attribute, so such a parameter is written without that attribute rather than with an
            // empty one.
            if (string.IsNullOrEmpty(input))
                return input;

            // Remove invalid XML characters (control characters except tab, newline, carriage return)
            StringBuilder sb = new StringBuilder();
            foreach (char c in input)
            {
                if (IsValidXmlChar(c))
                {
                    sb.Append(c);
                }
            }
            return sb.ToString();
        }

        /// <summary>
        /// Checks if a character is valid in XML
        /// </summary>
        private static bool IsValidXmlChar(char c)
        {
            // Accepted chars are tab, line feed, carriage return, 0x20 through 0xD7FF and 0xE000
            // through 0xFFFD. Everything else that a char can hold, such as 0x00 through 0x1F
            // apart from the three listed, the surrogate block and 0xFFFE/0xFFFF, is rejected.
            return (c >= 0x20 && c <= 0xD7FF) || c == 0x09 || c == 0x0A || c == 0x0D || 
                   (c >= 0xE000 && c <= 0xFFFD) || (c >= 0x10000 && c <= 0x10FFFF);
        }


        /// <summary>
        /// List of known boolean field names
        /// </summary>
        private static readonly string[] boolFieldNames = new string[]
        {
            "enabled", "enable", "locked", "dim_to_zero", "lock_into_corridor_mode", 
            "on", "off", "active", "emergency_enable", "dali_parameter_locked", "dc_light_level_locked"
        };

        /// <summary>
        /// Checks if a field name is a known boolean field
        /// </summary>
        private static bool IsBoolField(string fieldName)
        {
            // Matches case-insensitively against boolFieldNames, so "Enabled" and "ENABLED" both
            // count. This single check decides whether the new XML layout writes a property as
            // true/false and whether the new-format reader tries bool.TryParse first, so adding a
            // name to boolFieldNames changes both directions at once.
            return boolFieldNames.Any(b => fieldName.Equals(b, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// Formats a value as boolean string if it's a known boolean field
        /// </summary>
        private static string FormatBoolValue(long value, string fieldName)
        {
            // For a listed boolean field only the exact value 1 becomes "true"; 0, 2 or -1 all
            // become "false". Any other field keeps its plain decimal text from long.ToString.
            if (IsBoolField(fieldName))
            {
                return value == 1 ? "true" : "false";
            }
            return value.ToString();
        }

        /// <summary>
        /// Parses a boolean string value (true/false/1/0) and converts to long (0 or 1)
        /// </summary>
        private static long ParseBoolValue(string value, string fieldName)
        {
            // For a boolean field, bool.TryParse accepts "true" or "false" in any letter case and
            // maps them to 1 or 0. Digits such as "1" fail that parse and fall through to the long
            // parse below. Text that is neither, such as "yes", ends up as 0 for any field.
            if (IsBoolField(fieldName))
            {
                if (bool.TryParse(value, out bool boolValue))
                {
                    return boolValue ? 1L : 0L;
                }
            }
            
            // Uses the current culture's integer rules; a decimal such as "1.5" does not parse and
            // therefore also yields 0.
            if (long.TryParse(value, out long longValue))
            {
                return longValue;
            }
            
            return 0L;
        }

        /// <summary>
        /// Serializes NFCConfig and selected parameters to XML format
        /// </summary>
        /// <param name="config">NFC configuration (ParametersType with all parameters, metadata)</param>
        /// <param name="selectedItems">List of selected ParamItemType items to serialize</param>
        /// <param name="legacyFormat">If true, outputs old format (legacy); if false, outputs new format</param>
        /// <returns>XML string</returns>
        public static string SerializeToXml(NFCConfig config, List<ParamItemType> selectedItems, bool legacyFormat = true)
        {
            // legacyFormat defaults to true, so callers that omit the argument get the NFC_config
            // layout and none of the code below runs for them.
            if (legacyFormat)
            {
                return SerializeToXmlLegacy(config, selectedItems);
            }

            // New format serialization
            XDocument doc = new XDocument();
            
            // The generic layout puts metadata first (Version, ID, Timestamp), then Type and
            // Capacity, then a Parameters tree grouped into named sections.
            XElement root = new XElement("NFCConfiguration");
            
            // Metadata
            root.Add(new XElement("Version", SanitizeXmlString(config.VersionName)));
            // The identifier's string form is upper-cased before it is written. ParseNewFormatXml
            // does not read ID, Version or Timestamp back, so these three elements are
            // informational for the reader in this class.
            root.Add(new XElement("ID", config.Id.ToString().ToUpper()));
            // The timestamp is converted to the machine's local time zone and written to the
            // second without any offset, so the same config exported on two machines in different
            // zones gives different text.
            root.Add(new XElement("Timestamp", config.Timestamp.ToLocalTime().ToString("yyyy-MM-dd HH:mm:ss")));
            
            // Add ParametersType information (without parameters list)
            if (config.Params != null)
            {
                // Type, Capacity and the Parameters section are written only when Params is
                // present; without it the document holds just the three metadata elements.
                root.Add(new XElement("Type", SanitizeXmlString(config.Params.type)));
                root.Add(new XElement("Capacity", config.Params.capacity));
                
                // Parameters section - use sections to organize parameters
                XElement parametersSection = new XElement("Parameters");
                
                // Filter selected items, excluding the items that are only used as metadata
                List<ParamItemType> filteredSelectedItems = selectedItems.Where(p => p.name != NFCDataNames.NFC_DATA_ADDR_COMMON_VALIDATION_BYTES_NAME 
                                                                              && p.name != NFCDataNames.NFC_DATA_ADDR_FUNC_CAPABILITIES_OPTIONS_NAME
                                                                              && p.name != NFCDataNames.NFC_DATA_ADDR_COMMON_DIRTY_BYTES_NAME
                                                                              && p.name != NFCDataNames.NFC_DATA_FUNC_PASSWORD_PROTECTION
                                                                              && p.name != NFCDataNames.NFC_DATA_ADDR_FUNC_DIAGNOSTICS_READ_NAME
                                                                              && p.name != NFCDataNames.NFC_DATA_ADDR_COMMON_DIRTY_BYTES_CHECK_NAME).ToList();
                
                // Group by section
                var sections = filteredSelectedItems.GroupBy(p => string.IsNullOrEmpty(p.section) ? "Default" : p.section);
                
                // Before grouping, selected items whose name equals any of the six NFCDataNames
                // constants in the filter are dropped. The rest are grouped by section, with a
                // null or empty section collected under "Default", and groups are emitted in
                // ascending key order so repeated exports of the same selection produce the same
                // element order.
                foreach (var section in sections.OrderBy(g => g.Key))
                {
                    // One Section element per group; its name attribute carries the group key, so
                    // items without a section appear under a section named "Default".
                    XElement sectionElement = new XElement("Section");
                    sectionElement.SetAttributeValue("name", SanitizeXmlString(section.Key));
                    
                    // Sort parameters within section by alias for consistent ordering
                    foreach (var param in section.OrderBy(p => p.alias))
                    {
                        // Parameters inside a section are ordered by alias, giving stable output
                        // regardless of the order in selectedItems.
                        XElement paramElement = new XElement("Parameter");
                        paramElement.SetAttributeValue("name", SanitizeXmlString(param.name));
                        paramElement.SetAttributeValue("alias", SanitizeXmlString(param.alias));
                        
                        // Properties
                        if (param.props != null && param.props.Count > 0)
                        {
                            // The Properties wrapper is added only when the item has at least one
                            // property; an item with a null or empty props list still produces an
                            // empty Parameter element carrying just name and alias.
                            XElement propertiesElement = new XElement("Properties");
                            foreach (var prop in param.props)
                            {
                                // Each Property carries its name and one value attribute; the
                                // numeric value is used only when arrayValue is null or empty.
                                XElement propElement = new XElement("Property");
                                propElement.SetAttributeValue("name", SanitizeXmlString(prop.name));
                                
                                // Check if it's a byte array (has arrayValue)
                                if (!string.IsNullOrEmpty(prop.arrayValue))
                                {
                                    // A non-empty arrayValue wins over the numeric value, which is
                                    // then not written at all. On import, a value attribute that
                                    // is not a whole number is stored back into arrayValue, so
                                    // text such as a comma-separated code list round-trips as an
                                    // array.
                                    propElement.SetAttributeValue("value", SanitizeXmlString(prop.arrayValue));
                                }
                                else
                                {
                                    // Use boolean format if it's a known boolean field
                                    propElement.SetAttributeValue("value", FormatBoolValue(prop.value, prop.name));
                                }
                                
                                // Bits
                                if (prop.bits != null && prop.bits.Count > 0)
                                {
                                    // Bits are written as child Bit elements whose name is an
                                    // attribute and whose value is the element text;
                                    // ParseNewFormatXml reads the text back with long.TryParse.
                                    XElement bitsElement = new XElement("Bits");
                                    foreach (var bit in prop.bits)
                                    {
                                        // The bit value is added as element content, so it is
                                        // written through its XML text conversion rather than
                                        // FormatBoolValue; bit names get sanitized but bit values
                                        // are never rendered as true/false.
                                        bitsElement.Add(new XElement("Bit",
                                            new XAttribute("name", SanitizeXmlString(bit.name)),
                                            bit.value));
                                    }
                                    // The Bits wrapper is attached only when the property has at
                                    // least one bit, so an empty bits list leaves no trace in the
                                    // output.
                                    propElement.Add(bitsElement);
                                }
                                
                                // Properties are appended in the order of param.props, unlike
                                // parameters which are re-sorted by alias.
                                propertiesElement.Add(propElement);
                            }
                            paramElement.Add(propertiesElement);
                        }
                        
                        // The parameter is added to its section after all of its properties have
                        // been built.
                        sectionElement.Add(paramElement);
                    }
                    
                    parametersSection.Add(sectionElement);
                }
                
                // The Parameters section is added even if no selected item survived the filter, in
                // which case it is empty.
                root.Add(parametersSection);
            }
            
            // The root is attached last so the whole tree is assembled before the document is
            // rendered.
            doc.Add(root);
            // XDocument.ToString renders indented XML without an XML declaration, unlike the
            // legacy path, which saves through a stream to keep one.
            return doc.ToString();
        }

        /// <summary>
        /// Serializes NFCConfig and selected parameters to XML format (legacy format for hardware compatibility)
        /// </summary>
        /// <param name="config">NFC configuration (ParametersType with all parameters, metadata)</param>
        /// <param name="selectedItems">List of selected ParamItemType items to serialize</param>
        /// <returns>XML string in legacy format</returns>
        public static string SerializeToXmlLegacy(NFCConfig config, List<ParamItemType> selectedItems)
        {
            // The legacy document declares version 1.0 and utf-8 with no standalone attribute;
            // that declaration survives only because the method saves through a MemoryStream at
            // the end instead of calling ToString.
            XDocument doc = new XDocument(new XDeclaration("1.0", "utf-8", null));
            XElement root = new XElement("NFC_config");

            // Check for special mode flags
            bool hasDimMode = false;
            // The two mode flags come from dt8_operation_mode on the selected
            // nfc_data_addr_func_ww_cw item: 0 sets hasAbsMode, 1 sets hasDimMode, and any other
            // value or a missing item or property leaves both false. Either flag makes the loop
            // below skip second-channel items; only hasAbsMode adds colour temperatures to
            // DALI_Setting.
            bool hasAbsMode = false;
            
            // Check WarmCoolWhite for DT8 operation mode (0 = ABS, 1 = DIM)
            ParamItemType? wwCwParam = selectedItems.FirstOrDefault(p => p.name == "nfc_data_addr_func_ww_cw");
            // Props is checked before searching so an item without properties simply leaves both
            // flags false.
            if (wwCwParam != null && wwCwParam.props != null)
            {
                PropItemType? opModeProp = wwCwParam.props.FirstOrDefault(p => p.name == "dt8_operation_mode");
                // The two value tests are independent, so at most one flag can become true for a
                // given value.
                if (opModeProp != null)
                {
                    if (opModeProp.value == 0)
                    {
                        hasAbsMode = true;
                    }
                    if (opModeProp.value == 1)
                    {
                        hasDimMode = true;
                    }
                }
            }
            
            // Check DALI Setting group for is_dim_percentage_limit flag
            bool hasIsDimPercentageLimit = false;
            // Both flags are read from the selected item named
            // nfc_data_addr_func_capabilities_options and are set only when the property value is
            // exactly 1. hasIsDimPercentageLimit chooses the element names for the dimming limit
            // block; hasMB207 gates the LightDistribution element in DALIMB1.
            bool hasMB207 = false;
            // The lookup runs on selectedItems before the metadata filter, so these flags are
            // available even though that filter removes items from the written output.
            ParamItemType? daliSettingParam = selectedItems.FirstOrDefault(x => x.name == "nfc_data_addr_func_capabilities_options");
            if (daliSettingParam != null && daliSettingParam.props != null)
            {
                // A missing property or any value other than 1 leaves the flag false.
                PropItemType? limitPercentageProp = daliSettingParam.props.FirstOrDefault(x => x.name == "is_dim_percentage_limit");
                if (limitPercentageProp != null && limitPercentageProp.value == 1)
                {
                    hasIsDimPercentageLimit = true;
                }
                
                // Same rule as above: only a value of exactly 1 enables the LightDistribution
                // output.
                PropItemType? my207Prop = daliSettingParam.props.FirstOrDefault(x => x.name == "dali_mb1_support_format4");
                if (my207Prop != null && my207Prop.value == 1)
                {
                    hasMB207 = true;
                }
            }
            
            // Get capacity and device type from the product identification item
            int productCapacity = 20; // Default
            // Device type and capacity are looked up in config.Params.parameters, not in
            // selectedItems, so they are found even when product identification was not selected.
            // Without that item, or with Params null, the defaults 20 and 0 are used. The long
            // property values are cast to int.
            int deviceType = 0; // Default device type
            // Null-conditional access means a config without Params or without a parameters list
            // falls back to the defaults rather than throwing.
            ParamItemType? productIdItem = config.Params?.parameters?.FirstOrDefault(p => p.name == "nfc_data_addr_common_product_identification");
            if (productIdItem?.props != null)
            {
                var subtypeProp = productIdItem.props.FirstOrDefault(p => p.name == "device_subtype");
                if (subtypeProp != null)
                {
                    // device_subtype becomes both Driver_sub_type and the capacity passed to the
                    // AOC conversion below.
                    productCapacity = (int)subtypeProp.value;
                }
                
                var deviceTypeProp = productIdItem.props.FirstOrDefault(p => p.name == "device_type");
                if (deviceTypeProp != null)
                {
                    // device_type chooses the Driver_type text and whether the NFC-B AOC
                    // conversion runs.
                    deviceType = (int)deviceTypeProp.value;
                }
            }
            
            // Legacy Driver_type: NFC-A / NFC-B / DALI-NFC only.
            string driverType = "DALI-NFC";
            // Device types 1 and 4 both write "NFC-A", 2 writes "DALI-NFC", 3 writes "NFC-B", and
            // every other value, including the default 0, keeps "DALI-NFC". ParseLegacyXml maps
            // "NFC-A" back to 1, so a device type of 4 is read back as 1.
            switch (deviceType)
            {
                case 1: driverType = "NFC-A"; break;
                case 2: driverType = "DALI-NFC"; break;
                case 3: driverType = "NFC-B"; break;
                case 4: driverType = "NFC-A"; break;
            }
            
            // Driver_type and Driver_sub_type are the first two children of NFC_config, ahead of
            // all parameter blocks.
            root.Add(new XElement("Driver_type", driverType));
            // Written even when the capacity is only the default 20.
            root.Add(new XElement("Driver_sub_type", productCapacity));
            
            // Filter selected items, excluding the items that are only used as metadata
            List<ParamItemType> filteredSelectedItems = selectedItems.Where(p => p.name != NFCDataNames.NFC_DATA_ADDR_COMMON_VALIDATION_BYTES_NAME 
                                                                          && p.name != NFCDataNames.NFC_DATA_ADDR_FUNC_CAPABILITIES_OPTIONS_NAME
                                                                          && p.name != NFCDataNames.NFC_DATA_ADDR_COMMON_DIRTY_BYTES_NAME
                                                                          && p.name != NFCDataNames.NFC_DATA_FUNC_PASSWORD_PROTECTION
                                                                          && p.name != NFCDataNames.NFC_DATA_ADDR_FUNC_DIAGNOSTICS_READ_NAME
                                                                          && p.name != NFCDataNames.NFC_DATA_ADDR_COMMON_DIRTY_BYTES_CHECK_NAME).ToList();
            
            // Items are emitted in alias order. Each NFC name is translated through
            // nfcToLegacyAddress, falling back to the NFC name itself; only names that land on one
            // of the legacy strings tested below produce output, so unmapped items and the
            // DALIMB1_LightDistribution mapping write nothing here.
            foreach (var param in filteredSelectedItems.OrderBy(p => p.alias))
            {
                // Convert address to legacy format
                string legacyAddress = nfcToLegacyAddress.TryGetValue(param.name, out string? legacyAddressName) ? legacyAddressName : param.name;
                
                // Skip _2 addresses if DIM or ABS mode
                if (hasDimMode || hasAbsMode)
                {
                    // A second-channel item is one whose legacy name ends in "_2" (for example
                    // DALIDimmingLimitPercentage_2 or DALI_Setting_2) or whose NFC name is one of
                    // the three listed. This check runs only when a DT8 operation mode of 0 or 1
                    // was found.
                    bool is2Address = legacyAddress.EndsWith("_2") || param.name == "nfc_data_addr_func_clo2" || param.name == "nfc_data_addr_func_diagnostics_set2" || param.name == "nfc_data_addr_func_dali_setting2";
                    // The second memory bank 207 channel shares its legacy name with the first, so
                    // it is recognised by its section "Channel 02" instead of a suffix.
                    bool isMB207Channel02 = legacyAddress == "DALIMB207" && param.section == "Channel 02";
                    // Skipped items contribute no element at all, not even an empty one.
                    if (is2Address || isMB207Channel02)
                    {
                        continue;
                    }
                }
                
                // AOC_value: write AOC element even when value is 0.
                if (legacyAddress == "AOC_value")
                {
                    // AOC_value always contains one AOC child; a missing aoc_current property
                    // writes 0 instead of leaving the block out.
                    XElement aocElement = new XElement("AOC_value");
                    XElement aocNestedElement = new XElement("AOC");
                    PropItemType? aocProp = param.props?.FirstOrDefault(x => x.name == "aoc_current");
                    long aocToWrite = aocProp?.value ?? 0;
                    // Only for device type 3: when NFCBMaxAOCHelper.GetMaxAOC returns a positive
                    // maximum for the capacity, the stored value is passed through
                    // DataHelper.ConvertToNLM001xReadValue before writing. ParseLegacyXml applies
                    // ConvertToNLM001xWriteValue on the way back, so the two calls must stay
                    // paired.
                    if (deviceType == 3)
                    {
                        int maxAoC = Product.Items.NFCBMaxAOCHelper.GetMaxAOC(productCapacity);
                        if (maxAoC > 0)
                        {
                            aocToWrite = DataHelper.ConvertToNLM001xReadValue(productCapacity, (int)aocToWrite, maxAoC);
                        }
                    }
                    // With no conversion, or when the maximum is 0 or negative, the stored value
                    // is written unchanged.
                    aocNestedElement.SetValue(aocToWrite);
                    aocElement.Add(aocNestedElement);
                    root.Add(aocElement);
                }
                // CLO_standard: convert structure
                else if (legacyAddress == "CLO_standard" || legacyAddress == "CLO_standard_2")
                {
                    // Channel is chosen by the NFC name, so nfc_data_addr_func_clo2 gets "_2" on
                    // the block, on the enable element and on every time and percentage element.
                    string elementName = param.name == "nfc_data_addr_func_clo2" ? "CLO_standard_2" : "CLO_standard";
                    string enableName = param.name == "nfc_data_addr_func_clo2" ? "CLO_Enable_2" : "CLO_Enable";
                    
                    // The block element is added even when the item has no properties, in which
                    // case it is empty.
                    XElement cloElement = new XElement(elementName);
                    if (param.props != null)
                    {
                        PropItemType? enableProp = param.props.FirstOrDefault(x => x.name == "enable");
                        // A missing enable property is written as 0.
                        cloElement.Add(new XElement(enableName, enableProp?.value ?? 0));
                        
                        // Exactly 16 time/percentage pairs are written whenever props exist.
                        // Properties are zero-based (time_00..time_15) while elements are
                        // one-based, so time_00 becomes CLO_Time1 and percentage_15 becomes
                        // CLO_Percentage16.
                        for (int i = 0; i < 16; i++)
                        {
                            string timeKey = $"time_{i:D2}";
                            string percentKey = $"percentage_{i:D2}";
                            PropItemType? timeProp = param.props.FirstOrDefault(x => x.name == timeKey);
                            PropItemType? percentProp = param.props.FirstOrDefault(x => x.name == percentKey);
                            
                            string timeElementName = param.name == "nfc_data_addr_func_clo2" ? $"CLO_Time{i + 1}_2" : $"CLO_Time{i + 1}";
                            string percentElementName = param.name == "nfc_data_addr_func_clo2" ? $"CLO_Percentage{i + 1}_2" : $"CLO_Percentage{i + 1}";
                            
                            // A missing time writes 0 and a missing percentage writes 100, so
                            // absent steps still produce complete pairs.
                            cloElement.Add(new XElement(timeElementName, timeProp?.value ?? 0));
                            cloElement.Add(new XElement(percentElementName, percentProp?.value ?? 100));
                        }
                    }
                    root.Add(cloElement);
                }
                // DIAG_set: convert lamp on time
                else if (legacyAddress == "DIAG_set" || legacyAddress == "DIAG_set_2")
                {
                    // DIAG_set_2 adds "_2" to the block and to each child element, matching the
                    // names that ParseLegacyXml looks for.
                    string suffix = (legacyAddress == "DIAG_set_2") ? "_2" : "";
                    string elementName = "DIAG_set" + suffix;
                    // An element already added under the same name is reused, so two items mapping
                    // to the same DIAG block merge into one element instead of producing
                    // duplicates.
                    XElement? existingDiagElement = null;
                    
                    // Check if already exists (unlikely for grouping by same name, but for safety)
                    foreach (var el in root.Elements(elementName))
                    {
                        existingDiagElement = el;
                        break;
                    }
                    // Either the existing element or a fresh one; only a fresh one needs attaching
                    // to the root at the end of this branch.
                    XElement diagElement = existingDiagElement ?? new XElement(elementName);

                    if (param.props != null)
                    {
                        // Lamp on time: always output DIAGS_LampOnTime_X when any set_lamp_on_time_* present
                        PropItemType? lampOnTime0 = param.props.FirstOrDefault(x => x.name == "set_lamp_on_time_0");
                        PropItemType? lampOnTime1 = param.props.FirstOrDefault(x => x.name == "set_lamp_on_time_1");
                        PropItemType? lampOnTime2 = param.props.FirstOrDefault(x => x.name == "set_lamp_on_time_2");
                        PropItemType? lampOnTime3 = param.props.FirstOrDefault(x => x.name == "set_lamp_on_time_3");
                        // The lamp-on-time element is written if any of the four byte properties
                        // exists; missing bytes count as 0.
                        if (lampOnTime0 != null || lampOnTime1 != null || lampOnTime2 != null || lampOnTime3 != null)
                        {
                            // The four properties are big-endian bytes of a seconds count:
                            // set_lamp_on_time_0 is the high byte. Bytes 0,0,0x46,0x50 give 18000
                            // seconds, which is 5 hours.
                            long totalSeconds = 0;
                            if (lampOnTime0 != null) totalSeconds |= (lampOnTime0.value << 24);
                            if (lampOnTime1 != null) totalSeconds |= (lampOnTime1.value << 16);
                            if (lampOnTime2 != null) totalSeconds |= (lampOnTime2.value << 8);
                            if (lampOnTime3 != null) totalSeconds |= lampOnTime3.value;
                            double totalHours = (double)totalSeconds / 3600.0;
                            // Math.Floor(hours * 10) keeps tenths, but the following division by
                            // 10 is integer division on a long, so the written value is whole
                            // hours. For 19800 seconds (bytes 0,0,0x4D,0x58): 5.5 h, floor(55) =
                            // 55, 55 / 10 = 5.
                            long hoursValue = (long)Math.Floor(totalHours * 10) / 10;
                            diagElement.Add(new XElement("DIAGS_LampOnTime" + suffix, hoursValue));
                        }

                        // Diagnostics parameters: write only if present
                        PropItemType? emergencyEnable = param.props.FirstOrDefault(x => x.name == "emergency_enable");
                        // Each diagnostics field is written only when its property exists, and as
                        // the raw number even for names in boolFieldNames; FormatBoolValue is used
                        // only by the new layout.
                        if (emergencyEnable != null)
                            diagElement.Add(new XElement("DIAGS_DC_Emergency_Enable" + suffix, emergencyEnable.value));
                        PropItemType? emergencyLevel = param.props.FirstOrDefault(x => x.name == "emergency_level");
                        if (emergencyLevel != null)
                            diagElement.Add(new XElement("DIAGS_DC_Emergency_Level" + suffix, emergencyLevel.value));
                        PropItemType? dcLightLevelLocked = param.props.FirstOrDefault(x => x.name == "dc_light_level_locked");
                        if (dcLightLevelLocked != null)
                        {
                            // The suffix keeps the second-channel names distinct so the reader can
                            // pick them with the same suffix.
                            diagElement.Add(new XElement("DIAGS_DC_Emergency_DCLightLevelLocked" + suffix, dcLightLevelLocked.value));
                        }
                        PropItemType? daliParameterLocked = param.props.FirstOrDefault(x => x.name == "dali_parameter_locked");
                        if (daliParameterLocked != null)
                        {
                            diagElement.Add(new XElement("DIAGS_DC_Emergency_DALIParameterLocked" + suffix, daliParameterLocked.value));
                        }
                    }
                    // A new DIAG element is attached only if it received at least one child, so an
                    // item without matching properties leaves no empty DIAG block.
                    if (existingDiagElement == null && diagElement.HasElements) root.Add(diagElement);
                }
                // DALIDimmingLimitPercentage / DALILimitDimmingLevel -> legacy DALIMinDL_Level, etc.
                else if (legacyAddress == "DALILimitDimmingLevel" || legacyAddress == "DALIDimmingLimitPercentage_2")
                {
                    // The first-channel element names depend on hasIsDimPercentageLimit: with the
                    // flag set the block is DALIDimmingLimitPercentage with DALIDLP_Enable,
                    // DALIMinDLP and DALIMaxDLP; without it the block is DALILimitDimmingLevel
                    // with DALILDL_Enable, DALIMinDL_Level and DALIMaxDL_Level. The second channel
                    // always uses the _2 percentage names.
                    bool is2Address = legacyAddress == "DALIDimmingLimitPercentage_2";
                    string elementName = is2Address ? "DALIDimmingLimitPercentage_2" : (hasIsDimPercentageLimit ? "DALIDimmingLimitPercentage" : "DALILimitDimmingLevel");
                    string enableName = is2Address ? "DALIDLP_Enable_2" : (hasIsDimPercentageLimit ? "DALIDLP_Enable" : "DALILDL_Enable");
                    string minName = is2Address ? "DALIMinDLP_2" : (hasIsDimPercentageLimit ? "DALIMinDLP" : "DALIMinDL_Level");
                    string maxName = is2Address ? "DALIMaxDLP_2" : (hasIsDimPercentageLimit ? "DALIMaxDLP" : "DALIMaxDL_Level");
                    
                    XElement dimElement = new XElement(elementName);
                    if (param.props != null)
                    {
                        PropItemType? enabledProp = param.props.FirstOrDefault(x => x.name == "enabled");
                        PropItemType? minPerProp = param.props.FirstOrDefault(x => x.name == "min_dim_percentage");
                        PropItemType? maxPerProp = param.props.FirstOrDefault(x => x.name == "max_dim_percentage");
                        
                        // enabled, min_dim_percentage and max_dim_percentage each default to 0
                        // when missing, so all three children are present whenever props exist.
                        dimElement.Add(new XElement(enableName, enabledProp?.value ?? 0));
                        dimElement.Add(new XElement(minName, minPerProp?.value ?? 0));
                        dimElement.Add(new XElement(maxName, maxPerProp?.value ?? 0));
                    }
                    root.Add(dimElement);
                }
                // WarmCoolWhite: rename properties
                else if (legacyAddress == "WarmCoolWhite")
                {
                    // WarmCoolWhite always gets WarmAOC, CoolAOC and DT8OperationMode when props
                    // exist, using the defaults shown when a property is missing.
                    XElement wwCwElement = new XElement("WarmCoolWhite");
                    if (param.props != null)
                    {
                        PropItemType? warmAocProp = param.props.FirstOrDefault(x => x.name == "aoc_warm_white");
                        PropItemType? coolAocProp = param.props.FirstOrDefault(x => x.name == "aoc_cold_white");
                        PropItemType? physicalWarmestProp = param.props.FirstOrDefault(x => x.name == "physical_warmest");
                        PropItemType? physicalCoolestProp = param.props.FirstOrDefault(x => x.name == "physical_coolest");
                        PropItemType? tcWarmestProp = param.props.FirstOrDefault(x => x.name == "tc_warmest");
                        PropItemType? tcCoolestProp = param.props.FirstOrDefault(x => x.name == "tc_coolest");
                        PropItemType? opModeProp = param.props.FirstOrDefault(x => x.name == "dt8_operation_mode");
                        
                        // Missing AOC properties fall back to 350 for both warm and cool channels.
                        wwCwElement.Add(new XElement("WarmAOC", warmAocProp?.value ?? 350));
                        wwCwElement.Add(new XElement("CoolAOC", coolAocProp?.value ?? 350));
                        // A missing operation mode is written as 0.
                        wwCwElement.Add(new XElement("DT8OperationMode", opModeProp?.value ?? 0));
                        
                        // Add physical and TC values only in ABS mode
                        if (opModeProp?.value == 0)
                        {
                            // The physical and TC limits are written only when dt8_operation_mode
                            // is present and equal to 0. If the property is missing, the null
                            // comparison is false, so these four are left out even though
                            // DT8OperationMode itself was written as 0.
                            wwCwElement.Add(new XElement("PhysicalWarmest", physicalWarmestProp?.value ?? 2703));
                            wwCwElement.Add(new XElement("PhysicalCoolest", physicalCoolestProp?.value ?? 6494));
                            wwCwElement.Add(new XElement("TcWarmest", tcWarmestProp?.value ?? 2703));
                            wwCwElement.Add(new XElement("TcCoolest", tcCoolestProp?.value ?? 6494));
                        }
                    }
                    root.Add(wwCwElement);
                }
                // Dim0_10V: convert volt/percentage to legacy format
                else if (legacyAddress == "Dim0_10V")
                {
                    // Each Dim0_10V child is written only when its property exists, so an item
                    // without props produces an empty Dim0_10V element.
                    XElement dim0_10vElement = new XElement("Dim0_10V");
                    if (param.props != null)
                    {
                        PropItemType? dimmingCurveProp = param.props.FirstOrDefault(x => x.name == "dimming_curve");
                        PropItemType? maxDimVolProp = param.props.FirstOrDefault(x => x.name == "max_dim_vol");
                        PropItemType? minDimVolProp = param.props.FirstOrDefault(x => x.name == "min_dim_vol");
                        PropItemType? minOutputProp = param.props.FirstOrDefault(x => x.name == "min_output");
                        PropItemType? dimToZeroProp = param.props.FirstOrDefault(x => x.name == "dim_to_zero");
                        PropItemType? lampOnVolProp = param.props.FirstOrDefault(x => x.name == "lamp_on_vol");
                        PropItemType? lampOffVolProp = param.props.FirstOrDefault(x => x.name == "lamp_off_vol");
                        
                        if (dimmingCurveProp != null)
                            dim0_10vElement.Add(new XElement("DimmingCurve", dimmingCurveProp.value));
                        if (maxDimVolProp != null)
                            dim0_10vElement.Add(new XElement("MaxDimVol", FormatLegacy010VVolWireAsXmlVolts(maxDimVolProp.value)));
                        if (minDimVolProp != null)
                            dim0_10vElement.Add(new XElement("MinDimVol", FormatLegacy010VVolWireAsXmlVolts(minDimVolProp.value)));
                        if (minOutputProp != null)
                            dim0_10vElement.Add(new XElement("MinOutPut", FormatLegacy010VMinOutputWireAsXmlPercent(minOutputProp.value)));

                        if (dimToZeroProp != null)
                            dim0_10vElement.Add(new XElement("DimToZero", dimToZeroProp.value));
                        if (lampOnVolProp != null)
                            dim0_10vElement.Add(new XElement("LampOnVol", FormatLegacy010VVolWireAsXmlVolts(lampOnVolProp.value)));
                        if (lampOffVolProp != null)
                            dim0_10vElement.Add(new XElement("LampOffVol", FormatLegacy010VVolWireAsXmlVolts(lampOffVolProp.value)));
                    }
                    root.Add(dim0_10vElement);
                }
                // ICLO: write raw values
                else if (legacyAddress == "ICLO")
                {
                    // ICLO values are written as stored except the temperature difference, which
                    // is shifted to a signed display value.
                    XElement icloElement = new XElement("ICLO");
                    if (param.props != null)
                    {
                        PropItemType? enableProp = param.props.FirstOrDefault(x => x.name == "enable");
                        if (enableProp != null)
                            icloElement.Add(new XElement("Enable", enableProp.value));
                        
                        // Get temperature difference
                        PropItemType? tempDiffProp = param.props.FirstOrDefault(x => x.name == "temperature_difference");
                        if (tempDiffProp != null)
                        {
                            // Convert raw value (0-120) to display value (-60 to +60) for XML output
                            double displayValue = tempDiffProp.value - 60;
                            // The stored value is offset by 60: a stored 70 is written as "10" and
                            // a stored 0 as "-60". IcloDisplayTemperatureToWireDifference undoes
                            // this on import and rejects results outside -60 to 60.
                            icloElement.Add(new XElement("TemperatureDifference", displayValue.ToString("G9", System.Globalization.CultureInfo.InvariantCulture)));
                        }
                        
                        // Output raw values directly to XML
                        for (int i = 1; i <= 7; i++)
                        {
                            string idx = $"{i:D2}";
                            PropItemType? lifetimeProp = param.props.FirstOrDefault(x => x.name == $"lifetime_{idx}");
                            PropItemType? tempProp = param.props.FirstOrDefault(x => x.name == $"temperature_{idx}");

                            if (lifetimeProp != null)
                                icloElement.Add(new XElement($"lifetime_{idx}", lifetimeProp.value));
                            
                            if (tempProp != null)
                                icloElement.Add(new XElement($"temperature_{idx}", tempProp.value));
                        }
                    }
                    root.Add(icloElement);
                }
                // DALI_Addressing: short addresses only. Duplicate check: GetDaliAddressingDuplicateAssignedShortAddressWarning (UI only).
                else if (legacyAddress == "DALI_Addressing")
                {
                    // A DALI_Addressing element already present in the root is reused, so several
                    // items mapping to it end up in one element.
                    XElement? existingDaliElement = null;
                    foreach (var el in root.Elements("DALI_Addressing")) { existingDaliElement = el; break; }
                    XElement daliElement = existingDaliElement ?? new XElement("DALI_Addressing");
                    if (param.props != null)
                    {
                        PropItemType? channel01ShortAddr = param.props.FirstOrDefault(x => x.name == "channel_01_short_address");
                        PropItemType? channel02ShortAddr = param.props.FirstOrDefault(x => x.name == "channel_02_short_address");
                        if (channel01ShortAddr != null)
                        {
                            // The first value written for a channel is kept; a later item carrying
                            // the same channel's address does not add a second element.
                            var existing = daliElement.Element("Shortaddress_Channel1");
                            if (existing == null)
                                daliElement.Add(new XElement("Shortaddress_Channel1", channel01ShortAddr.value));
                        }
                        if (channel02ShortAddr != null)
                        {
                            var existing = daliElement.Element("Shortaddress_Channel2");
                            if (existing == null)
                                daliElement.Add(new XElement("Shortaddress_Channel2", channel02ShortAddr.value));
                        }
                    }
                    // Only a new element that received at least one short address is attached, so
                    // an item without addresses leaves no empty block.
                    if (existingDaliElement == null && daliElement.HasElements) root.Add(daliElement);
                }
                // DALI_Setting: DimmingCurve, FadeTime, FadeRate, PowerOnLevel, SystemFailureLevel.
                // Colour temperatures are written only in DT8 ABS mode for the first channel.
                else if (legacyAddress == "DALI_Setting" || legacyAddress == "DALI_Setting_2")
                {
                    // DALI_Setting_2 appends "_2" to every child name except the colour
                    // temperature elements, which are only written for the first channel.
                    string suffix = (legacyAddress == "DALI_Setting_2") ? "_2" : "";
                    string elementName = "DALI_Setting" + suffix;
                    XElement daliSetElement = new XElement(elementName);
                    if (param.props != null)
                    {
                        PropItemType? dimmingCurveProp = param.props.FirstOrDefault(x => x.name == "dimming_curve");
                        PropItemType? fadeTimeRateProp = param.props.FirstOrDefault(x => x.name == "fade_time_rate");
                        PropItemType? powerOnLevelProp = param.props.FirstOrDefault(x => x.name == "power_on_level");
                        PropItemType? powerOnColorTempProp = param.props.FirstOrDefault(x => x.name == "power_on_color_temperature");
                        PropItemType? systemFailureLevelProp = param.props.FirstOrDefault(x => x.name == "system_failure_level");
                        PropItemType? systemFailureColorTempProp = param.props.FirstOrDefault(x => x.name == "system_failure_color_temperature");

                        // A missing dimming curve writes 0.
                        daliSetElement.Add(new XElement("DimmingCurve" + suffix, dimmingCurveProp?.value ?? 0));

                        int fadeTimeGen = 0, fadeRateGen = 0;
                        if (fadeTimeRateProp != null)
                        {
                            // fade_time_rate packs fade time into the high nibble and fade rate
                            // into the low nibble: a stored 0x37 gives FadeTime 3 and FadeRate 7.
                            // A missing property writes 0 for both.
                            fadeTimeGen = (int)((fadeTimeRateProp.value >> 4) & 0x0F);
                            fadeRateGen = (int)(fadeTimeRateProp.value & 0x0F);
                        }
                        daliSetElement.Add(new XElement("FadeTime" + suffix, fadeTimeGen));
                        daliSetElement.Add(new XElement("FadeRate" + suffix, fadeRateGen));

                        // Power-on and system-failure levels default to 0 when their properties
                        // are missing.
                        daliSetElement.Add(new XElement("PowerOnLevel" + suffix, powerOnLevelProp?.value ?? 0));
                        daliSetElement.Add(new XElement("SystemFailureLevel" + suffix, systemFailureLevelProp?.value ?? 0));

                        // Colour temperatures are stored in Kelvin and written as mirek
                        if (hasAbsMode && suffix != "_2")
                        {
                            if (powerOnColorTempProp != null)
                            {
                                // Kelvin is converted to mirek as 1,000,000 / K rounded to the
                                // nearest integer: 2700 K gives 370.37, written as 370; 6500 K
                                // gives 153.85, written as 154. A value of 0 or below writes 0,
                                // which also avoids dividing by zero.
                                long kelvin = powerOnColorTempProp.value;
                                int mirek = kelvin > 0 ? (int)System.Math.Round(1000000.0 / kelvin) : 0;
                                daliSetElement.Add(new XElement("PowerOnColourTemperature", mirek));
                            }
                            if (systemFailureColorTempProp != null)
                            {
                                long kelvin = systemFailureColorTempProp.value;
                                int mirek = kelvin > 0 ? (int)System.Math.Round(1000000.0 / kelvin) : 0;
                                // Neither colour temperature is read back by ParseLegacyXml, so
                                // these two elements are export-only.
                                daliSetElement.Add(new XElement("SystemFailureColourTemperature", mirek));
                            }
                        }
                    }
                    root.Add(daliSetElement);
                }
                // Corridor: convert structure
                else if (legacyAddress == "Corridor")
                {
                    // The corridor block has 13 fixed children whenever props exist, each
                    // defaulting to 0. Only three run-on and fade-down pairs are written, while
                    // the reader accepts a fourth.
                    XElement corridorElement = new XElement("Corridor");
                    if (param.props != null)
                    {
                        PropItemType? enabledProp = param.props.FirstOrDefault(x => x.name == "enabled");
                        PropItemType? lockIntoCorridorModeProp = param.props.FirstOrDefault(x => x.name == "lock_into_corridor_mode");
                        PropItemType? fadeOnTimeProp = param.props.FirstOrDefault(x => x.name == "fade_on_time");
                        PropItemType? onLevel01Prop = param.props.FirstOrDefault(x => x.name == "on_level_01");
                        PropItemType? runOnTime01Prop = param.props.FirstOrDefault(x => x.name == "run_on_time_01");
                        PropItemType? fadeDownTime01Prop = param.props.FirstOrDefault(x => x.name == "fade_down_time_01");
                        PropItemType? onLevel02Prop = param.props.FirstOrDefault(x => x.name == "on_level_02");
                        PropItemType? runOnTime02Prop = param.props.FirstOrDefault(x => x.name == "run_on_time_02");
                        PropItemType? fadeDownTime02Prop = param.props.FirstOrDefault(x => x.name == "fade_down_time_02");
                        PropItemType? onLevel03Prop = param.props.FirstOrDefault(x => x.name == "on_level_03");
                        PropItemType? runOnTime03Prop = param.props.FirstOrDefault(x => x.name == "run_on_time_03");
                        PropItemType? fadeDownTime03Prop = param.props.FirstOrDefault(x => x.name == "fade_down_time_03");
                        PropItemType? onLevel04Prop = param.props.FirstOrDefault(x => x.name == "on_level_04");
                        
                        // Corridor_Enable and the lock flag are written as raw numbers, not
                        // true/false.
                        corridorElement.Add(new XElement("Corridor_Enable", enabledProp?.value ?? 0));
                        corridorElement.Add(new XElement("Corridor_LockIntoCorridorMode", lockIntoCorridorModeProp?.value ?? 0));
                        corridorElement.Add(new XElement("FadeOnTime", fadeOnTimeProp?.value ?? 0));
                        corridorElement.Add(new XElement("OnLevel1", onLevel01Prop?.value ?? 0));
                        corridorElement.Add(new XElement("RunOnTime1", runOnTime01Prop?.value ?? 0));
                        corridorElement.Add(new XElement("FadeDownTime1", fadeDownTime01Prop?.value ?? 0));
                        corridorElement.Add(new XElement("OnLevel2", onLevel02Prop?.value ?? 0));
                        corridorElement.Add(new XElement("RunOnTime2", runOnTime02Prop?.value ?? 0));
                        corridorElement.Add(new XElement("FadeDownTime2", fadeDownTime02Prop?.value ?? 0));
                        corridorElement.Add(new XElement("OnLevel3", onLevel03Prop?.value ?? 0));
                        corridorElement.Add(new XElement("RunOnTime3", runOnTime03Prop?.value ?? 0));
                        corridorElement.Add(new XElement("FadeDownTime3", fadeDownTime03Prop?.value ?? 0));
                        corridorElement.Add(new XElement("OnLevel4", onLevel04Prop?.value ?? 0));
                    }
                    root.Add(corridorElement);
                }
                // DALIMB1: convert structure
                else if (legacyAddress == "DALIMB1")
                {
                    // DALIMB1 children are written only for properties that exist. GTIN and
                    // manufacturer number are copied from arrayValue as they are, while the
                    // numeric fields use the property value.
                    XElement dalimb1Element = new XElement("DALIMB1");
                    if (param.props != null)
                    {
                        PropItemType? manufacturerGTINProp = param.props.FirstOrDefault(x => x.name == "luminaire_manufacturer_gtin");
                        PropItemType? manufacturerNumberProp = param.props.FirstOrDefault(x => x.name == "luminaire_manufacturer_number");
                        PropItemType? contentFormatIdProp = param.props.FirstOrDefault(x => x.name == "content_format_id");
                        PropItemType? yearOfManufactureProp = param.props.FirstOrDefault(x => x.name == "luminaire_year_of_manufacture");
                        PropItemType? weekOfManufactureProp = param.props.FirstOrDefault(x => x.name == "luminaire_week_of_manufacture");
                        PropItemType? nominalInputPowerProp = param.props.FirstOrDefault(x => x.name == "nominal_input_power");
                        PropItemType? powerAtMinDimLevelProp = param.props.FirstOrDefault(x => x.name == "power_at_minimum_dim_level");
                        PropItemType? nominalMinMainsVoltageProp = param.props.FirstOrDefault(x => x.name == "nominal_minimum_ac_mains_voltage");
                        PropItemType? nominalMaxMainsVoltageProp = param.props.FirstOrDefault(x => x.name == "nominal_maximum_ac_mains_voltage");
                        PropItemType? nominalLightOutputProp = param.props.FirstOrDefault(x => x.name == "nominal_light_output");
                        PropItemType? cricProp = param.props.FirstOrDefault(x => x.name == "cri");
                        PropItemType? cctProp = param.props.FirstOrDefault(x => x.name == "cct");
                        PropItemType? lightDistributionTypeProp = param.props.FirstOrDefault(x => x.name == "light_distribution_type");
                        PropItemType? luminaireColorProp = param.props.FirstOrDefault(x => x.name == "luminaire_color");
                        PropItemType? luminaireIdentificationProp = param.props.FirstOrDefault(x => x.name == "luminaire_identification");
                        PropItemType? lightDistributionProp = param.props.FirstOrDefault(x => x.name == "light_distribution");
                        
                        if (manufacturerGTINProp != null)
                            dalimb1Element.Add(new XElement("LuminaireManufacturerGTIN", manufacturerGTINProp.arrayValue));
                        if (manufacturerNumberProp != null)
                            dalimb1Element.Add(new XElement("LuminaireManufacturerNumber", manufacturerNumberProp.arrayValue));
                        if (contentFormatIdProp != null)
                            dalimb1Element.Add(new XElement("ContentFormatID", contentFormatIdProp.value));
                        if (yearOfManufactureProp != null)
                            dalimb1Element.Add(new XElement("LuminaireYearOfManufacture", yearOfManufactureProp.value));
                        if (weekOfManufactureProp != null)
                            dalimb1Element.Add(new XElement("LuminaireWeekOfManufacture", weekOfManufactureProp.value));
                        if (nominalInputPowerProp != null)
                            dalimb1Element.Add(new XElement("NominalInputPower", nominalInputPowerProp.value));
                        if (powerAtMinDimLevelProp != null)
                            dalimb1Element.Add(new XElement("PowerAtMinimumDimLevel", powerAtMinDimLevelProp.value));
                        if (nominalMinMainsVoltageProp != null)
                            dalimb1Element.Add(new XElement("NominalMinimumACMainsVoltage", nominalMinMainsVoltageProp.value));
                        if (nominalMaxMainsVoltageProp != null)
                            dalimb1Element.Add(new XElement("NominalMaximumACMainsVoltage", nominalMaxMainsVoltageProp.value));
                        if (nominalLightOutputProp != null)
                            dalimb1Element.Add(new XElement("NominalLightOutput", nominalLightOutputProp.value));
                        if (cricProp != null)
                            dalimb1Element.Add(new XElement("CRI", cricProp.value));
                        if (cctProp != null)
                            dalimb1Element.Add(new XElement("CCT", cctProp.value));
                        if (lightDistributionTypeProp != null)
                            dalimb1Element.Add(new XElement("LightDistributionType", lightDistributionTypeProp.value));
                        if (luminaireColorProp != null && !string.IsNullOrEmpty(luminaireColorProp.arrayValue))
                        {
                            // Colour and identification are stored as comma-delimited character
                            // codes and turned back into text by
                            // DataHelper.ConvertCharCodesStringWithDelimiterToString, then
                            // stripped of characters that XML cannot hold. Empty arrays produce no
                            // element.
                            string charString = DataHelper.ConvertCharCodesStringWithDelimiterToString(luminaireColorProp.arrayValue, ",");
                            dalimb1Element.Add(new XElement("LuminaireColor", SanitizeXmlString(charString)));
                        }
                        if (luminaireIdentificationProp != null && !string.IsNullOrEmpty(luminaireIdentificationProp.arrayValue))
                        {
                            string charString = DataHelper.ConvertCharCodesStringWithDelimiterToString(luminaireIdentificationProp.arrayValue, ",");
                            // The element name is spelled LuminaireIdetification, and
                            // ParseLegacyXml looks for exactly that spelling, so the two must
                            // change together.
                            dalimb1Element.Add(new XElement("LuminaireIdetification", SanitizeXmlString(charString)));
                        }
                        // LightDistribution is in a separate parameter
                        ParamItemType? lightDistributionParam = selectedItems.FirstOrDefault(p => p.name == "nfc_data_addr_func_memory_bank_01");
                        if (lightDistributionParam?.props != null && hasMB207)
                        {
                            PropItemType? contentFormatIdProp2 = lightDistributionParam.props.FirstOrDefault(x => x.name == "content_format_id");
                            PropItemType? lightDistributionProp2 = lightDistributionParam.props.FirstOrDefault(x => x.name == "content");
                            // Written only when the content property holds a non-empty array and
                            // content_format_id on the same item equals 0x04; any other format id,
                            // or a missing one, leaves LightDistribution out.
                            if (lightDistributionProp2 != null && !string.IsNullOrEmpty(lightDistributionProp2.arrayValue) && contentFormatIdProp2?.value == 0x04)
                            {
                                string charString = DataHelper.ConvertCharCodesStringWithDelimiterToString(lightDistributionProp2.arrayValue, ",");
                                dalimb1Element.Add(new XElement("LightDistribution", SanitizeXmlString(charString)));
                            }
                        }
                    }
                    root.Add(dalimb1Element);
                }
                // DALIMB207: convert structure (channel taken from the section)
                else if (legacyAddress == "DALIMB207")
                {
                    // The channel comes from the section: "Channel 02" selects the "_2" element
                    // names and property names ending in 1, any other section uses plain names and
                    // property names ending in 0.
                    string suffix = param.section == "Channel 02" ? "_2" : "";
                    int idSuffix = 0;
                    if (suffix == "_2")
                    {
                        idSuffix = 1;
                    }
                    
                    XElement dalimb207Element = new XElement("DALIMB207" + suffix);
                    if (param.props != null)
                    {
                        // Property names carry the channel digit, e.g.
                        // rated_median_useful_life_of_luminaire0 for the first channel and
                        // rated_median_useful_life_of_luminaire1 for the second; ParseLegacyXml
                        // creates the same names.
                        PropItemType? ratedMedianUsefulLifeOfLuminaireProp = param.props.FirstOrDefault(x => x.name == $"rated_median_useful_life_of_luminaire{idSuffix}");
                        PropItemType? internalControlGearReferenceTemperatureProp = param.props.FirstOrDefault(x => x.name == $"internal_control_gear_reference_temperature{idSuffix}");
                        PropItemType? ratedMedianUsefulLightSourceStartsProp = param.props.FirstOrDefault(x => x.name == $"rated_median_useful_life_of_source_starts{idSuffix}");
                        
                        // Only values above 0 are written, so zeros and negatives leave the
                        // element out.
                        if (ratedMedianUsefulLifeOfLuminaireProp != null && ratedMedianUsefulLifeOfLuminaireProp.value > 0)
                            dalimb207Element.Add(new XElement("RatedMedianUsefulLifeOfLuminaire" + suffix, ratedMedianUsefulLifeOfLuminaireProp.value));
                        if (internalControlGearReferenceTemperatureProp != null && internalControlGearReferenceTemperatureProp.value > 0)
                        {
                            // Not written for the second channel
                            if (suffix != "_2") 
                            {
                                // The reference temperature is only written for the first channel;
                                // for the second channel the value is ignored even when above 0.
                                dalimb207Element.Add(new XElement("InternalControlGearReferenceTemperature" + suffix, internalControlGearReferenceTemperatureProp.value));
                            }
                        }
                        if (ratedMedianUsefulLightSourceStartsProp != null && ratedMedianUsefulLightSourceStartsProp.value > 0)
                            dalimb207Element.Add(new XElement("RatedMedianUsefulLightSourceStarts" + suffix, ratedMedianUsefulLightSourceStartsProp.value));
                    }
                    
                    // A DALIMB207 element with no children is not added.
                    if (dalimb207Element.HasElements)
                    {
                        root.Add(dalimb207Element);
                    }
                }
            }
            
            // The root is attached to the document, which already carries the declaration, just
            // before rendering.
            doc.Add(root);
            
            // Build XML string from XDocument through a MemoryStream so the declaration is kept
            using (MemoryStream ms = new MemoryStream())
            {
                // Saving to a stream keeps the XML declaration that XDocument.ToString would leave
                // out.
                doc.Save(ms);
                // The stream is rewound so the reader starts at the first written byte instead of
                // the end.
                ms.Position = 0;
                using (StreamReader reader = new StreamReader(ms))
                {
                    string result = reader.ReadToEnd();
                    
                    // Validate that result doesn't contain null characters
                    int nullIndex = result.IndexOf('\0');
                    if (nullIndex >= 0)
                    {
                        // Try to find context around the null character for debugging
                        int contextStart = Math.Max(0, nullIndex - 50);
                        int contextEnd = Math.Min(result.Length, nullIndex + 50);
                        string context = result.Substring(contextStart, contextEnd - contextStart);
                        throw new InvalidOperationException($"XML contains null character at index {nullIndex}. Context: ...{context}...");
                    }
                    
                    // On success the complete document text, declaration included, is returned.
                    return result;
                }
            }
        }

        /// <summary>
        /// Formats a 0-10V wire value (centivolts) as volts for the legacy XML.
        /// </summary>
        private static string FormatLegacy010VVolWireAsXmlVolts(long wireCentivolts)
            => (wireCentivolts / 100.0).ToString("G9", System.Globalization.CultureInfo.InvariantCulture);

        /// <summary>
        /// Formats a 0-10V minimum output wire value (tenths of a percent) as percent for the legacy XML.
        /// </summary>
        private static string FormatLegacy010VMinOutputWireAsXmlPercent(long wireTenthsPercent)
            => (wireTenthsPercent / 10.0).ToString("G9", System.Globalization.CultureInfo.InvariantCulture);

        /// <summary>
        /// Multiplies volts by 100 to get hundredths of a volt; Convert.ToInt32 rounds to the
        /// nearest integer, ties going to the even value, so "4.5" becomes 450. Results outside the
        /// int range throw OverflowException, which is rethrown as InvalidOperationException
        /// carrying the caller's label.
        /// </summary>
        private static long VoltsToDim010vWireCentivolts(double volts, string contextLabel)
        {
            try
            {
                return System.Convert.ToInt32(volts * 100.0);
            }
            catch (OverflowException)
            {
                throw new InvalidOperationException($"{contextLabel}: value magnitude is too large.");
            }
        }

        /// <summary>
        /// Multiplies a percentage by 10 to get tenths of a percent with the same Convert.ToInt32
        /// rounding; "1.5" becomes 15. Overflow is reported with the caller's label like the
        /// voltage helper.
        /// </summary>
        private static long MinOutputPercentToDim010vWireTenths(double percent, string contextLabel)
        {
            try
            {
                return System.Convert.ToInt32(percent * 10.0);
            }
            catch (OverflowException)
            {
                throw new InvalidOperationException($"{contextLabel}: value magnitude is too large.");
            }
        }

        /// <summary>
        /// Parses a decimal number written with <c>InvariantCulture</c> (e.g. <c>4.5</c>).
        /// </summary>
        private static double ParseLegacyXmlDouble(string raw, string contextLabel)
        {
            // Empty or whitespace input is rejected instead of being read as 0. Parsing trims the
            // text and uses invariant culture with float style, so "4.5", "-2" and "1e1" are
            // accepted, while "4,5" is rejected with the original text in the message.
            if (string.IsNullOrWhiteSpace(raw))
            {
                throw new System.InvalidOperationException($"{contextLabel}: value is required.");
            }
            if (!double.TryParse(
                    raw.Trim(),
                    System.Globalization.NumberStyles.Float,
                    System.Globalization.CultureInfo.InvariantCulture,
                    out double v))
            {
                throw new System.InvalidOperationException($"{contextLabel}: expected a decimal number, got '{raw}'.");
            }
            return v;
        }

        /// <summary>
        /// Rounds the display temperature half away from zero, checks the range -60..60, then adds
        /// 60 to get the stored value. Examples: -12.5 rounds to -13 and is stored as 47; 60.4
        /// rounds to 60 and is stored as 120; 60.5 rounds to 61 and throws.
        /// </summary>
        private static long IcloDisplayTemperatureToWireDifference(double displayFromXml, string contextLabel)
        {
            try
            {
                // Round half away from zero, then shift the display range -60..60 to the wire range 0..120
                int nInt = System.Convert.ToInt32(
                    System.Math.Round(displayFromXml, System.MidpointRounding.AwayFromZero));
                if (nInt < -60 || nInt > 60)
                { 
                    // The range exception is an InvalidOperationException and therefore passes
                    // straight through the catch below, which handles only overflow from
                    // Convert.ToInt32 on very large magnitudes.
                    throw new System.InvalidOperationException(
                        $"{contextLabel}: UI display must be in [-60, 60] °C after rounding, effective value is {nInt}.");
                }
                return nInt + 60;
            }
            catch (System.OverflowException)
            {
                throw new System.InvalidOperationException($"{contextLabel}: value magnitude is too large.");
            }

        }

        /// <summary>
        /// Used for ICLO lifetimes (1 to 255) and temperatures (0 to 150). Empty text, non-integer
        /// text such as "12.5" and out-of-range numbers each throw InvalidOperationException
        /// labelled with the field.
        /// </summary>
        private static long ParseIcloBoundedLongInteger(string raw, string contextLabel, long minInclusive, long maxInclusive)
        {
            if (string.IsNullOrWhiteSpace(raw))
                throw new System.InvalidOperationException($"{contextLabel}: value is required.");
            if (!long.TryParse(
                    raw.Trim(),
                    System.Globalization.NumberStyles.Integer,
                    System.Globalization.CultureInfo.InvariantCulture,
                    out long v))
                throw new System.InvalidOperationException($"{contextLabel}: expected an integer, got '{raw}'.");
            if (v < minInclusive || v > maxInclusive)
            {
                throw new System.InvalidOperationException(
                    $"{contextLabel}: value {v} is outside [{minInclusive}, {maxInclusive}].");
            }
            return v;
        }

        /// <summary>
        /// Parses a string to long, returns 0 if parsing fails
        /// </summary>
        private static long ParseLongValue(string value)
        {
            // Uses the current culture and returns 0 for empty, non-numeric or decimal text. Most
            // legacy fields go through this helper, so malformed values in those fields silently
            // become 0, while ICLO, Dim0_10V and DALI fade values throw instead.
            if (long.TryParse(value, out long result))
                return result;
            return 0L;
        }

        /// <summary>
        /// Converts a string to character codes format (e.g., "United" -> "0x55,0x6E,0x69,0x74,0x65,0x64")
        /// </summary>
        private static string ConvertStringToCharCodes(string input)
        {
            // Encodes the text as UTF-8 and writes each byte as two upper-case hex digits with a
            // 0x prefix, comma-separated; "AB" becomes "0x41,0x42". Null or empty input gives an
            // empty string.
            if (string.IsNullOrEmpty(input))
                return "";
            
            var sb = new System.Text.StringBuilder();
            foreach (byte b in System.Text.Encoding.UTF8.GetBytes(input))
            {
                if (sb.Length > 0)
                    sb.Append(",");
                sb.Append("0x");
                sb.Append(b.ToString("X2"));
            }
            
            return sb.ToString();
        }

        /// <summary>
        /// Converts a string from character codes format to normal string (e.g., "0x55,0x6E,0x69,0x74,0x65,0x64" -> "United")
        /// </summary>
        private static string ConvertStringFromCharCodes(string input)
        {
            // Null or empty input gives an empty string, and text with no "0x" anywhere is
            // returned unchanged.
            if (string.IsNullOrEmpty(input))
                return "";

            // Check if it's in character codes format (contains 0x)
            if (!input.Contains("0x"))
            {
                // Already a normal string
                return input;
            }

            // Parse character codes format: "0x55,0x6E,0x69,0x74,0x65,0x64"
            string[] codeStrings = input.Split(',');
            var sb = new System.Text.StringBuilder();
            
            // Each comma-separated entry is trimmed; entries with a 0x or 0X prefix are parsed as
            // hex and appended as a single char, so "0x41, 0x42" gives "AB". Entries without the
            // prefix are skipped, and an invalid hex digit throws FormatException from
            // Convert.ToInt32.
            foreach (string codeStr in codeStrings)
            {
                string trimmed = codeStr.Trim();
                if (trimmed.StartsWith("0x", StringComparison.OrdinalIgnoreCase))
                {
                    // Parse hex value: 0x55 -> 85 -> 'U'
                    int hexValue = Convert.ToInt32(trimmed.Substring(2), 16);
                    sb.Append((char)hexValue);
                }
            }
            
            return sb.ToString();
        }

        /// <summary>
        /// Deserializes XML to ParametersType
        /// Supports both legacy format and new format
        /// </summary>
        public static ParametersType? DeserializeFromXml(string xmlContent)
        {
            // XML that fails to parse, and any exception other than InvalidOperationException,
            // leads to a null result, so callers see null both for broken XML and for an empty
            // root.
            try
            {
                XDocument doc = XDocument.Parse(xmlContent);
                XElement? root = doc.Root;
                if (root == null)
                    return null;

                // Detect format: legacy format has <NFC_config> root element
                if (root.Name.LocalName == "NFC_config")
                {
                    // A root named NFC_config selects the legacy reader; any other root name is
                    // read as the generic layout.
                    return ParseLegacyXml(root);
                }
                else
                {
                    // New format with <Parameters> structure
                    return ParseNewFormatXml(root);
                }
            }
            catch (InvalidOperationException)
            {
                // InvalidOperationException is rethrown so the range and format messages from the
                // legacy parser reach the caller instead of turning into null.
                throw;
            }
            catch
            {
                // Other failures, such as XmlException from XDocument.Parse, are swallowed and
                // reported as null.
                return null;
            }
        }

        /// <summary>
        /// First colliding channel_01/02 DALI short address value, or <c>null</c> if none.
        /// Always computed from config; used for UI warnings only (never blocks import/export).
        /// </summary>
        public static string? GetDaliAddressingDuplicateAssignedShortAddressWarning(ParametersType parameters)
        {
            // Returns a message only when both channel short addresses exist, are equal and lie in
            // 0..63 (0x3F); any missing list, item or property yields null. For example, both
            // channels at 5 produce a message naming 5, while both at 255 produce null.
            var list = parameters.parameters;
            if (list == null || list.Count == 0)
            {
                return null;
            }

            // The addressing item is found by the NFCDataNames constant, not by a hard-coded
            // string.
            var dali = list.FirstOrDefault(p => p.name == NFCDataNames.NFC_DATA_ADDR_FUNC_DALI_ADDRESSING_NAME);
            var props = dali?.props;
            if (props == null || props.Count == 0)
            {
                return null;
            }

            var ch01 = props.FirstOrDefault(x => x.name == "channel_01_short_address");
            var ch02 = props.FirstOrDefault(x => x.name == "channel_02_short_address");
            if (ch01 == null || ch02 == null)
            {
                return null;
            }

            long v = ch01.value;
            // Equal values outside 0..63 are not reported, so an unassigned value above 63 on both
            // channels raises no warning.
            if (v != ch02.value || v < 0L || v > 0x3FL)
            {
                return null;
            }

            return $"Duplicate DALI short address: channel_01_short_address and channel_02_short_address are both {v} (same bus address on two outputs).";
        }

        /// <summary>
        /// Parses legacy XML format
        /// </summary>
        private static ParametersType? ParseLegacyXml(XElement root)
        {
            // Every legacy import starts with type "dali". Device type defaults to 2 and capacity
            // to 20 until Driver_type and Driver_sub_type say otherwise.
            ParametersType paramsType = new ParametersType();
            paramsType.type = "dali";
            
            // Parse Driver_type and Driver_sub_type to determine device type and capacity
            XElement? driverTypeElement = root.Element("Driver_type");
            XElement? driverSubTypeElement = root.Element("Driver_sub_type");
            
            int deviceType = 2; // Default: DALI-NFC
            int productCapacity = 20; // Default
            
            // Parse device type from Driver_type
            if (driverTypeElement != null)
            {
                // The text is upper-cased and matched by substring in a fixed order; "DALI" is
                // tested first, so "DALI-NFC" gives 2 before any NFC test runs. "NFCA" and "NFCB"
                // without a hyphen are also accepted, and unrecognised text keeps the default 2.
                string driverTypeValue = driverTypeElement.Value.ToUpper();
                if (driverTypeValue.Contains("DALI"))
                    deviceType = 2; // DALI-NFC
                else if (driverTypeValue.Contains("NFC-A") || driverTypeValue.Contains("NFCA"))
                    deviceType = 1; // NFC-A
                else if (driverTypeValue.Contains("NFC-B") || driverTypeValue.Contains("NFCB"))
                    deviceType = 3; // NFC-B
                else if (driverTypeValue.Contains("FLOOR"))
                    deviceType = 4; // Floor-only
                else if (driverTypeValue.Contains("DMX"))
                    deviceType = 5; // DMX-only
            }
            
            // Parse capacity
            if (driverSubTypeElement != null && int.TryParse(driverSubTypeElement.Value, out int capacity))
            {
                // paramsType.capacity is set only when Driver_sub_type parses as an int; otherwise
                // it keeps its default while productCapacity stays 20 for the AOC conversion.
                paramsType.capacity = capacity;
                productCapacity = capacity;
            }
            
            paramsType.parameters = new List<ParamItemType>();
            
            // Add Product Identification item first
            ParamItemType productIdParam = new ParamItemType
            {
                name = "nfc_data_addr_common_product_identification",
                alias = "Product Identification",
                section = "",
                selectable = false,
                enabled = false,
                props = new List<PropItemType>
                {
                    new PropItemType { name = "device_type", value = deviceType },
                    new PropItemType { name = "device_subtype", value = productCapacity },
                    new PropItemType { name = "firmware_version_major", value = 0 },
                    new PropItemType { name = "firmware_version_minor", value = 0 },
                    new PropItemType { name = "firmware_version_patch", value = 0 }
                },
                reports = new List<PropReportItemType>()
            };
            // A synthetic product identification item is added first, not selectable and not
            // enabled, carrying the parsed device type and capacity with firmware version parts
            // set to 0.
            paramsType.parameters.Add(productIdParam);
            
            // Every direct child of the root is visited in document order. Children without an
            // entry in legacyToNfcAddress, including Driver_type and Driver_sub_type, are skipped.
            // The lookup ignores case, but the branches below compare names exactly, so a
            // differently cased element maps but collects no properties.
            foreach (XElement node in root.Elements())
            {
                string elementName = node.Name.LocalName;
                
                // Convert legacy name to new name using mapping
                string nfcName;
                if (legacyToNfcAddress.TryGetValue(elementName, out string? mappedName))
                {
                    nfcName = mappedName;
                }
                else
                {
                    // Skip unknown elements
                    continue;
                }
                
                // Create ParamItemType entry
                ParamItemType paramItem = new ParamItemType();
                paramItem.name = nfcName;
                // The legacy element name becomes the alias, and each imported item is marked
                // selectable and enabled with an empty section unless a branch below sets one.
                paramItem.alias = elementName; // Use original name as alias
                paramItem.section = "";
                paramItem.selectable = true;
                paramItem.enabled = true;
                paramItem.props = new List<PropItemType>();
                paramItem.reports = new List<PropReportItemType>();
                
                // Parse based on element type
                if (elementName == "AOC_value")
                {
                    XElement? aocNestedElement = node.Element("AOC");
                    if (aocNestedElement != null)
                    {
                        // For NFC-B (device type 3) with a positive maximum from NFCBMaxAOCHelper,
                        // the XML value goes through DataHelper.ConvertToNLM001xWriteValue before
                        // storage, mirroring ConvertToNLM001xReadValue on export. Other device
                        // types store the number as written.
                        long aocValue = ParseLongValue(aocNestedElement.Value);
                        if (deviceType == 3)
                        {
                            int maxAoC = Product.Items.NFCBMaxAOCHelper.GetMaxAOC(productCapacity);
                            if (maxAoC > 0)
                            {
                                // Full-scale legacy XML → percentage-capacity wire (see DataHelper.ConvertToNLM001xWriteValue).
                                aocValue = DataHelper.ConvertToNLM001xWriteValue(productCapacity, (int)aocValue, maxAoC);
                            }
                        }
                        paramItem.props.Add(new PropItemType { name = "aoc_current", value = aocValue });
                    }
                }
                else if (elementName == "CLO_standard")
                {
                    XElement? clroEnable = node.Element("CLO_Enable");
                    if (clroEnable != null)
                        paramItem.props.Add(new PropItemType { name = "enable", value = ParseLongValue(clroEnable.Value) });
                    
                    // Elements are one-based and properties zero-based, so CLO_Time1 becomes
                    // time_00 and CLO_Percentage16 becomes percentage_15. Missing steps are simply
                    // not added; no default percentage is filled in on import.
                    for (int i = 1; i <= 16; i++)
                    {
                        XElement? clroTime = node.Element($"CLO_Time{i}");
                        XElement? clroPercentage = node.Element($"CLO_Percentage{i}");
                        if (clroTime != null)
                            paramItem.props.Add(new PropItemType { name = $"time_{i - 1:D2}", value = ParseLongValue(clroTime.Value) });
                        if (clroPercentage != null)
                            paramItem.props.Add(new PropItemType { name = $"percentage_{i - 1:D2}", value = ParseLongValue(clroPercentage.Value) });
                    }
                }
                else if (elementName == "CLO_standard_2")
                {
                    // The second channel uses the same property names as the first; only the
                    // element names carry "_2", and the item is told apart by its NFC address
                    // name.
                    XElement? clroEnable = node.Element("CLO_Enable_2");
                    if (clroEnable != null)
                        paramItem.props.Add(new PropItemType { name = "enable", value = ParseLongValue(clroEnable.Value) });
                    
                    for (int i = 1; i <= 16; i++)
                    {
                        XElement? clroTime = node.Element($"CLO_Time{i}_2");
                        XElement? clroPercentage = node.Element($"CLO_Percentage{i}_2");
                        if (clroTime != null)
                            paramItem.props.Add(new PropItemType { name = $"time_{i - 1:D2}", value = ParseLongValue(clroTime.Value) });
                        if (clroPercentage != null)
                            paramItem.props.Add(new PropItemType { name = $"percentage_{i - 1:D2}", value = ParseLongValue(clroPercentage.Value) });
                    }
                }
                else if (elementName == "DIAG_set" || elementName == "DIAG_set_2")
                {
                    // DIAG_set_2 looks up every child with the "_2" suffix, matching what
                    // SerializeToXmlLegacy writes for that block.
                    string suffix = (elementName == "DIAG_set_2") ? "_2" : "";
                    XElement? lampOnTime = node.Element("DIAGS_LampOnTime" + suffix);
                    XElement? emergencyEnable = node.Element("DIAGS_DC_Emergency_Enable" + suffix);
                    XElement? emergencyLevel = node.Element("DIAGS_DC_Emergency_Level" + suffix);
                    XElement? dcLightLevelLocked = node.Element("DIAGS_DC_Emergency_DCLightLevelLocked" + suffix);
                    XElement? daliParameterLocked = node.Element("DIAGS_DC_Emergency_DALIParameterLocked" + suffix);
                    
                    // Lamp on time: convert hours to 4 bytes
                    if (lampOnTime != null)
                    {
                        // Whole hours are turned into seconds and split into four big-endian
                        // bytes: 5 hours gives 18000 seconds, stored as bytes 0, 0, 70 and 80. A
                        // fractional hour value fails ParseLongValue and is stored as 0.
                        long hoursValue = ParseLongValue(lampOnTime.Value);
                        long totalSeconds = (long)(hoursValue * 3600.0);
                        paramItem.props.Add(new PropItemType { name = "set_lamp_on_time_0", value = (totalSeconds >> 24) & 0xFF });
                        paramItem.props.Add(new PropItemType { name = "set_lamp_on_time_1", value = (totalSeconds >> 16) & 0xFF });
                        paramItem.props.Add(new PropItemType { name = "set_lamp_on_time_2", value = (totalSeconds >> 8) & 0xFF });
                        paramItem.props.Add(new PropItemType { name = "set_lamp_on_time_3", value = totalSeconds & 0xFF });
                    }
                    
                    // Diagnostics parameters: correct names for DIAG_set
                    if (emergencyEnable != null)
                        paramItem.props.Add(new PropItemType { name = "emergency_enable", value = ParseLongValue(emergencyEnable.Value) });
                    if (emergencyLevel != null)
                        paramItem.props.Add(new PropItemType { name = "emergency_level", value = ParseLongValue(emergencyLevel.Value) });
                    if (dcLightLevelLocked != null)
                        paramItem.props.Add(new PropItemType { name = "dc_light_level_locked", value = ParseLongValue(dcLightLevelLocked.Value) });
                    if (daliParameterLocked != null)
                        paramItem.props.Add(new PropItemType { name = "dali_parameter_locked", value = ParseLongValue(daliParameterLocked.Value) });
                }
                else if (elementName == "DALILimitDimmingLevel" || elementName == "DALIDimmingLimitPercentage" || elementName == "DALIDimmingLimitPercentage_2")
                {
                    bool is2Address = (elementName == "DALIDimmingLimitPercentage_2");
                    
                    // Some configs may contain combined DALI limit percentage props.
                    // Prefer LDL names, then fallback to DLP names for compatibility.
                    XElement? enabledElement =
                        node.Element("DALILDL_Enable") ?? node.Element("DALIDLP_Enable") ?? node.Element("DALIDLP_Enable_2");
                    // Any of three element names is accepted for each field, trying the
                    // DALILDL/DALIMinDL/DALIMaxDL names first, then the first-channel percentage
                    // names, then the _2 names. DALILimitDimmingLevel and
                    // DALIDimmingLimitPercentage map to the same NFC address, so either spelling
                    // imports to one item.
                    XElement? minDimElement =
                        node.Element("DALIMinDL_Level") ?? node.Element("DALIMinDLP") ?? node.Element("DALIMinDLP_2");
                    XElement? maxDimElement =
                        node.Element("DALIMaxDL_Level") ?? node.Element("DALIMaxDLP") ?? node.Element("DALIMaxDLP_2");
                    
                    if (enabledElement != null)
                        paramItem.props.Add(new PropItemType { name = "enabled", value = ParseLongValue(enabledElement.Value) });
                    if (minDimElement != null)
                        paramItem.props.Add(new PropItemType { name = "min_dim_percentage", value = ParseLongValue(minDimElement.Value) });
                    if (maxDimElement != null)
                        paramItem.props.Add(new PropItemType { name = "max_dim_percentage", value = ParseLongValue(maxDimElement.Value) });
                }
                else if (elementName == "WarmCoolWhite")
                {
                    XElement? warmAoc = node.Element("WarmAOC");
                    XElement? coolAoc = node.Element("CoolAOC");
                    XElement? physicalWarmest = node.Element("PhysicalWarmest");
                    XElement? physicalCoolest = node.Element("PhysicalCoolest");
                    XElement? tcWarmest = node.Element("TcWarmest");
                    XElement? tcCoolest = node.Element("TcCoolest");
                    XElement? opMode = node.Element("DT8OperationMode");
                    
                    // WarmCoolWhite properties are added only for elements present; the export
                    // defaults (350, 2703, 6494) are not filled in on import.
                    if (warmAoc != null)
                        paramItem.props.Add(new PropItemType { name = "aoc_warm_white", value = ParseLongValue(warmAoc.Value) });
                    if (coolAoc != null)
                        paramItem.props.Add(new PropItemType { name = "aoc_cold_white", value = ParseLongValue(coolAoc.Value) });
                    if (physicalWarmest != null)
                              paramItem.props.Add(new PropItemType { name = "physical_warmest", value = ParseLongValue(physicalWarmest.Value) });
                    if (physicalCoolest != null)
                        paramItem.props.Add(new PropItemType { name = "physical_coolest", value = ParseLongValue(physicalCoolest.Value) });
                    if (tcWarmest != null)
                        paramItem.props.Add(new PropItemType { name = "tc_warmest", value = ParseLongValue(tcWarmest.Value) });
                    if (tcCoolest != null)
                        paramItem.props.Add(new PropItemType { name = "tc_coolest", value = ParseLongValue(tcCoolest.Value) });
                    if (opMode != null)
                        paramItem.props.Add(new PropItemType { name = "dt8_operation_mode", value = ParseLongValue(opMode.Value) });
                }
                else if (elementName == "ICLO")
                {
                    XElement? enableElement = node.Element("Enable");
                    XElement? temperatureDifElement = node.Element("TemperatureDifference");
                    
                    if (enableElement != null)
                    {
                        // Enable accepts 0 or 1 as integers, and true or false through
                        // bool.TryParse; any other integer, or any other text, throws with the
                        // original value in the message.
                        string enableRaw = enableElement.Value.Trim();
                        if (long.TryParse(
                                enableRaw,
                                System.Globalization.NumberStyles.Integer,
                                System.Globalization.CultureInfo.InvariantCulture,
                                out long il))
                        {
                            if (il != 0 && il != 1)
                                throw new System.InvalidOperationException(
                                    $"ICLO: Enable must be 0 or 1, got '{enableElement.Value}'.");
                            paramItem.props.Add(new PropItemType { name = "enable", value = il });
                        }
                        else if (bool.TryParse(enableRaw, out bool ilBool))
                        {
                            paramItem.props.Add(new PropItemType { name = "enable", value = ilBool ? 1L : 0L });
                        }
                        else
                        {
                            throw new System.InvalidOperationException(
                                $"ICLO: Enable must be 0, 1, true, or false, got '{enableElement.Value}'.");
                        }
                    }
                    
                    if (temperatureDifElement != null) {
                        // The display temperature is parsed as an invariant decimal and converted
                        // back to the stored 0..120 value; "10" is stored as 70.
                        double displayValue = ParseLegacyXmlDouble(temperatureDifElement.Value, "ICLO: TemperatureDifference");
                        paramItem.props.Add(new PropItemType { name = "temperature_difference", value = IcloDisplayTemperatureToWireDifference(displayValue, "ICLO: TemperatureDifference") });
                    }
                    
                    // Indexes 01 through 07; each lifetime must be 1..255 and each temperature
                    // 0..150, otherwise the import throws.
                    for (int i = 1; i <= 7; i++) {
                        string idx = $"{i:D2}";
                        XElement? lifetimeElement = node.Element("lifetime_" + idx);
                        XElement? temperatureElement = node.Element("temperature_" + idx);
                        
                        if (lifetimeElement != null)
                        {
                            long lifetimeRaw = ParseIcloBoundedLongInteger(lifetimeElement.Value, $"ICLO: lifetime_{idx}", 1L, 255L);
                            paramItem.props.Add(new PropItemType { name = "lifetime_" + idx, value = lifetimeRaw });
                        }
                        
                        if (temperatureElement != null)
                        {
                            long temperatureRaw = ParseIcloBoundedLongInteger(temperatureElement.Value, $"ICLO: temperature_{idx}", 0L, 150L);
                            paramItem.props.Add(new PropItemType { name = "temperature_" + idx, value = temperatureRaw });
                        }
                    }
                }
                else if (elementName == "Dim0_10V")
                {
                    XElement? dimmingCurveElement = node.Element("DimmingCurve");
                    if (dimmingCurveElement != null)
                    {
                        // DimmingCurve must be the integer 0 or 1; unlike DimToZero, true/false is
                        // not accepted here.
                        string dck = dimmingCurveElement.Value.Trim();
                        if (!long.TryParse(
                                dck,
                                System.Globalization.NumberStyles.Integer,
                                System.Globalization.CultureInfo.InvariantCulture,
                                out long dimmingCurveVal)
                            || (dimmingCurveVal != 0 && dimmingCurveVal != 1))
                        {
                            throw new System.InvalidOperationException(
                                $"Dim0_10V: DimmingCurve must be 0 or 1, got '{dimmingCurveElement.Value}'.");
                        }
                        paramItem.props.Add(new PropItemType { name = "dimming_curve", value = dimmingCurveVal });
                    }

                    XElement? maxDimVolElement = node.Element("MaxDimVol");
                    if (maxDimVolElement != null) {
                        double maxDimVolVal = ParseLegacyXmlDouble(maxDimVolElement.Value, "Dim0_10V: MaxDimVol");
                        // MaxDimVol and the other voltages are read as volts and stored in
                        // hundredths of a volt; "4.5" is stored as 450.
                        paramItem.props.Add(new PropItemType { name = "max_dim_vol", value = VoltsToDim010vWireCentivolts(maxDimVolVal, "Dim0_10V: MaxDimVol") });
                    }
                    
                    XElement? minDimVolElement = node.Element("MinDimVol");
                    if (minDimVolElement != null) {
                        double minDimVolVal = ParseLegacyXmlDouble(minDimVolElement.Value, "Dim0_10V: MinDimVol");
                        paramItem.props.Add(new PropItemType { name = "min_dim_vol", value = VoltsToDim010vWireCentivolts(minDimVolVal, "Dim0_10V: MinDimVol") });
                    }
                    
                    XElement? minOutPutElement = node.Element("MinOutPut");
                    if (minOutPutElement != null) {
                        double minOutPut = ParseLegacyXmlDouble(minOutPutElement.Value, "Dim0_10V: MinOutPut");
                        // MinOutPut is read as a percentage and stored in tenths; "1.5" is stored
                        // as 15.
                        paramItem.props.Add(new PropItemType { name = "min_output", value = MinOutputPercentToDim010vWireTenths(minOutPut, "Dim0_10V: MinOutPut") });
                    }

                    XElement? dimToZeroElement = node.Element("DimToZero");
                    if (dimToZeroElement != null)
                    {
                        // DimToZero accepts the integers 0 and 1 and the words true and false;
                        // anything else throws with the original text.
                        string dtz = dimToZeroElement.Value.Trim();
                        if (long.TryParse(
                                dtz,
                                System.Globalization.NumberStyles.Integer,
                                System.Globalization.CultureInfo.InvariantCulture,
                                out long dimToZeroVal))
                        {
                            if (dimToZeroVal != 0 && dimToZeroVal != 1)
                            {
                                throw new System.InvalidOperationException(
                                    $"Dim0_10V: DimToZero must be 0 or 1, got '{dimToZeroElement.Value}'.");
                            }
                            paramItem.props.Add(new PropItemType { name = "dim_to_zero", value = dimToZeroVal });
                        }
                        else if (bool.TryParse(dtz, out bool dimToZeroBool))
                        {
                            paramItem.props.Add(new PropItemType { name = "dim_to_zero", value = dimToZeroBool ? 1L : 0L });
                        }
                        else
                        {
                            throw new System.InvalidOperationException(
                                $"Dim0_10V: DimToZero must be 0, 1, true, or false, got '{dimToZeroElement.Value}'.");
                        }
                    }
                    
                    XElement? lampOnVolElement = node.Element("LampOnVol");
                    if (lampOnVolElement != null) {
                        double lampOnVol = ParseLegacyXmlDouble(lampOnVolElement.Value, "Dim0_10V: LampOnVol");
                        paramItem.props.Add(new PropItemType { name = "lamp_on_vol", value = VoltsToDim010vWireCentivolts(lampOnVol, "Dim0_10V: LampOnVol") });
                    }
                    
                    XElement? lampOffVolElement = node.Element("LampOffVol");
                    if (lampOffVolElement != null) {
                        double lampOffVol = ParseLegacyXmlDouble(lampOffVolElement.Value, "Dim0_10V: LampOffVol");
                        paramItem.props.Add(new PropItemType { name = "lamp_off_vol", value = VoltsToDim010vWireCentivolts(lampOffVol, "Dim0_10V: LampOffVol") });
                    }
                }
                else if (elementName == "DALI_Addressing")
                {
                    XElement? channel01ShortAddrElement = node.Element("Shortaddress_Channel1");
                    if (channel01ShortAddrElement != null)
                        paramItem.props.Add(new PropItemType { name = "channel_01_short_address", value = ParseLongValue(channel01ShortAddrElement.Value) });
                    XElement? channel02ShortAddrElement = node.Element("Shortaddress_Channel2");
                    if (channel02ShortAddrElement != null)
                        paramItem.props.Add(new PropItemType { name = "channel_02_short_address", value = ParseLongValue(channel02ShortAddrElement.Value) });
                }
                else if (elementName == "DALI_Setting" || elementName == "DALI_Setting_2")
                {
                    // The suffix is applied to every child name for DALI_Setting_2. Colour
                    // temperature elements are not read back here.
                    string suffix = (elementName == "DALI_Setting_2") ? "_2" : "";
                    XElement? dimmingCurve = node.Element("DimmingCurve" + suffix);
                    XElement? fadeTimeElement = node.Element("FadeTime" + suffix);
                    XElement? fadeRateElement = node.Element("FadeRate" + suffix);
                    XElement? powerOnLevel = node.Element("PowerOnLevel" + suffix);
                    XElement? systemFailureLevel = node.Element("SystemFailureLevel" + suffix);

                    // dimming_curve
                    if (dimmingCurve != null)
                        paramItem.props.Add(new PropItemType { name = "dimming_curve", value = ParseLongValue(dimmingCurve.Value) });

                    // Parse FadeTime (0-15) and FadeRate (1-15) separately and pack them into one byte
                    if (fadeTimeElement != null || fadeRateElement != null)
                    {
                        // A missing fade element counts as 0, but only elements that are present
                        // are range-checked, so omitting FadeRate stores a low nibble of 0 even
                        // though a written FadeRate must be 1..15.
                        long fadeTimeGen = fadeTimeElement != null ? ParseLongValue(fadeTimeElement.Value) : 0;
                        long fadeRateGen = fadeRateElement != null ? ParseLongValue(fadeRateElement.Value) : 0;

                        // FadeTime must be 0..15; a value outside throws with the element name.
                        if (fadeTimeElement != null && (fadeTimeGen < 0 || fadeTimeGen > 15))
                        {
                            throw new System.InvalidOperationException(
                                $"{elementName}: {fadeTimeElement.Name.LocalName} must be 0–15 (DALI fade time gear), got {fadeTimeGen}.");
                        }
                        // FadeRate must be 1..15 when present; 0 is rejected.
                        if (fadeRateElement != null && (fadeRateGen < 1 || fadeRateGen > 15))
                        {
                            throw new System.InvalidOperationException(
                                $"{elementName}: {fadeRateElement.Name.LocalName} must be 1–15 (DALI fade rate gear), got {fadeRateGen}.");
                        }

                        // FadeTime goes into the high nibble and FadeRate into the low nibble:
                        // FadeTime 3 and FadeRate 7 give (3 << 4) | 7 = 0x37 = 55, the same layout
                        // that the export splits apart.
                        long combinedFade = ((fadeTimeGen & 0x0F) << 4) | (fadeRateGen & 0x0F);
                        paramItem.props.Add(new PropItemType { name = "fade_time_rate", value = combinedFade });
                    }

                    // power_on_level
                    if (powerOnLevel != null)
                        paramItem.props.Add(new PropItemType { name = "power_on_level", value = ParseLongValue(powerOnLevel.Value) });

                    // system_failure_level
                    if (systemFailureLevel != null)
                        paramItem.props.Add(new PropItemType { name = "system_failure_level", value = ParseLongValue(systemFailureLevel.Value) });
                }
                else if (elementName == "Corridor")
                {
                    // The three flag/time elements are read first, then four indexed groups, so a
                    // file carrying RunOnTime4 or FadeDownTime4 imports them even though the
                    // legacy export writes only three.
                    XElement? enabledElement = node.Element("Corridor_Enable");
                    XElement? lockIntoCorridorModeElement = node.Element("Corridor_LockIntoCorridorMode");
                    XElement? fadeOnTimeElement = node.Element("FadeOnTime");
                    
                    if (enabledElement != null)
                        paramItem.props.Add(new PropItemType { name = "enabled", value = ParseLongValue(enabledElement.Value) });
                    if (lockIntoCorridorModeElement != null)
                        paramItem.props.Add(new PropItemType { name = "lock_into_corridor_mode", value = ParseLongValue(lockIntoCorridorModeElement.Value) });
                    if (fadeOnTimeElement != null)
                        paramItem.props.Add(new PropItemType { name = "fade_on_time", value = ParseLongValue(fadeOnTimeElement.Value) });
                    
                    // Parse OnLevel1-4, RunOnTime1-4, FadeDownTime1-4
                    for (int i = 1; i <= 4; i++)
                    {
                        XElement? onLevelElement = node.Element($"OnLevel{i}");
                        XElement? runOnTimeElement = node.Element($"RunOnTime{i}");
                        XElement? fadeDownTimeElement = node.Element($"FadeDownTime{i}");
                        
                        if (onLevelElement != null)
                            paramItem.props.Add(new PropItemType { name = $"on_level_0{i}", value = ParseLongValue(onLevelElement.Value) });
                        if (runOnTimeElement != null)
                            paramItem.props.Add(new PropItemType { name = $"run_on_time_0{i}", value = ParseLongValue(runOnTimeElement.Value) });
                        if (fadeDownTimeElement != null)
                            paramItem.props.Add(new PropItemType { name = $"fade_down_time_0{i}", value = ParseLongValue(fadeDownTimeElement.Value) });
                    }
                }
                else if (elementName == "DALIMB1")
                {
                    XElement? manufacturerGTIN = node.Element("LuminaireManufacturerGTIN");
                    XElement? manufacturerNumber = node.Element("LuminaireManufacturerNumber");
                    XElement? contentFormatId = node.Element("ContentFormatID");
                    XElement? yearOfManufacture = node.Element("LuminaireYearOfManufacture");
                    XElement? weekOfManufacture = node.Element("LuminaireWeekOfManufacture");
                    XElement? nominalInputPower = node.Element("NominalInputPower");
                    XElement? powerAtMinimumDimLevel = node.Element("PowerAtMinimumDimLevel");
                    XElement? nominalMinMainsVoltage = node.Element("NominalMinimumACMainsVoltage");
                    XElement? nominalMaxMainsVoltage = node.Element("NominalMaximumACMainsVoltage");
                    XElement? nominalLightOutput = node.Element("NominalLightOutput");
                    XElement? cricElement = node.Element("CRI");
                    XElement? cctElement = node.Element("CCT");
                    XElement? lightDistributionType = node.Element("LightDistributionType");
                    XElement? luminaireColor = node.Element("LuminaireColor");
                    XElement? luminaireIdentification = node.Element("LuminaireIdetification");
                    XElement? lightDistribution = node.Element("LightDistribution");
                    
                    // GTIN and manufacturer number are stored as array text exactly as written,
                    // not as numbers.
                    if (manufacturerGTIN != null)
                        paramItem.props.Add(new PropItemType { name = "luminaire_manufacturer_gtin", arrayValue = manufacturerGTIN.Value });
                    if (manufacturerNumber != null)
                        paramItem.props.Add(new PropItemType { name = "luminaire_manufacturer_number", arrayValue = manufacturerNumber.Value });
                    if (contentFormatId != null)
                        paramItem.props.Add(new PropItemType { name = "content_format_id", value = ParseLongValue(contentFormatId.Value) });
                    if (yearOfManufacture != null)
                        paramItem.props.Add(new PropItemType { name = "luminaire_year_of_manufacture", value = ParseLongValue(yearOfManufacture.Value) });
                    if (weekOfManufacture != null)
                        paramItem.props.Add(new PropItemType { name = "luminaire_week_of_manufacture", value = ParseLongValue(weekOfManufacture.Value) });
                    if (nominalInputPower != null)
                        paramItem.props.Add(new PropItemType { name = "nominal_input_power", value = ParseLongValue(nominalInputPower.Value) });
                    if (powerAtMinimumDimLevel != null)
                        paramItem.props.Add(new PropItemType { name = "power_at_minimum_dim_level", value = ParseLongValue(powerAtMinimumDimLevel.Value) });
                    if (nominalMinMainsVoltage != null)
                        paramItem.props.Add(new PropItemType { name = "nominal_minimum_ac_mains_voltage", value = ParseLongValue(nominalMinMainsVoltage.Value) });
                    if (nominalMaxMainsVoltage != null)
                        paramItem.props.Add(new PropItemType { name = "nominal_maximum_ac_mains_voltage", value = ParseLongValue(nominalMaxMainsVoltage.Value) });
                    if (nominalLightOutput != null)
                        paramItem.props.Add(new PropItemType { name = "nominal_light_output", value = ParseLongValue(nominalLightOutput.Value) });
                    if (cricElement != null)
                        paramItem.props.Add(new PropItemType { name = "cri", value = ParseLongValue(cricElement.Value) });
                    if (cctElement != null)
                        paramItem.props.Add(new PropItemType { name = "cct", value = ParseLongValue(cctElement.Value) });
                    if (lightDistributionType != null)
                        paramItem.props.Add(new PropItemType { name = "light_distribution_type", value = ParseLongValue(lightDistributionType.Value) });
                    if (luminaireColor != null)
                        paramItem.props.Add(new PropItemType { name = "luminaire_color", value = 0, arrayValue = DataHelper.ConvertStringToCharCodesWithFixedSize(luminaireColor.Value, 24) });
                    if (luminaireIdentification != null)
                        paramItem.props.Add(new PropItemType { name = "luminaire_identification", value = 0, arrayValue = DataHelper.ConvertStringToCharCodesWithFixedSize(luminaireIdentification.Value, 60) });
                    // LightDistribution is in a separate parameter
                    if (lightDistribution != null)
                    {
                        // LightDistribution becomes its own item, named by the NFCDataNames
                        // constant and aliased DALIMB1_LightDistribution, and it is added to the
                        // list before the DALIMB1 item itself, which is appended after this
                        // branch.
                        ParamItemType lightDistributionParamItem = new ParamItemType
                        {
                            name = NFCDataNames.NFC_DATA_ADDR_FUNC_MEMORY_BANK_01_LIGHT_DISTRIBUTION_NAME,
                            alias = "DALIMB1_LightDistribution"
                        };
                        lightDistributionParamItem.props.Add(new PropItemType 
                        { 
                            name = "content", 
                            value = 0, 
                            arrayValue = DataHelper.ConvertStringToCharCodesWithFixedSize(lightDistribution.Value, 24) 
                        });
                        paramsType.parameters.Add(lightDistributionParamItem);
                    }
                }
                else if (elementName == "DALIMB207" || elementName == "DALIMB207_2")
                {
                    // DALIMB207_2 sets the section "Channel 02" and property names ending in 1, so
                    // the export reads the channel back from the section; DALIMB207 uses names
                    // ending in 0 and leaves the section empty.
                    string suffix = (elementName == "DALIMB207_2") ? "_2" : "";
                    string idSuffix = (elementName == "DALIMB207_2") ? "1" : "0";
                    if (suffix == "_2") 
                    {
                        paramItem.section = "Channel 02";
                    }
                    XElement? ratedMedianUsefulLifeOfLuminaire = node.Element($"RatedMedianUsefulLifeOfLuminaire{suffix}");
                    XElement? internalControlGearReferenceTemperature = node.Element($"InternalControlGearReferenceTemperature{suffix}");
                    XElement? ratedMedianUsefulLightSourceStarts = node.Element($"RatedMedianUsefulLightSourceStarts{suffix}");
                    
                    if (ratedMedianUsefulLifeOfLuminaire != null)
                        paramItem.props.Add(new PropItemType { name = $"rated_median_useful_life_of_luminaire{idSuffix}", value = ParseLongValue(ratedMedianUsefulLifeOfLuminaire.Value) });
                    if (internalControlGearReferenceTemperature != null)
                        paramItem.props.Add(new PropItemType { name = $"internal_control_gear_reference_temperature{idSuffix}", value = ParseLongValue(internalControlGearReferenceTemperature.Value) });
                    if (ratedMedianUsefulLightSourceStarts != null)
                        paramItem.props.Add(new PropItemType { name = $"rated_median_useful_life_of_source_starts{idSuffix}", value = ParseLongValue(ratedMedianUsefulLightSourceStarts.Value) });
                }
                
                // Add if we found any properties
                if (paramItem.props.Count > 0)
                {
                    // An item is kept only if at least one property was recognised, so a known
                    // block whose children were all missing or misnamed is dropped.
                    paramsType.parameters.Add(paramItem);
                }
            }
            
            return paramsType;
        }
        
        /// <summary>
        /// Parses new format XML (with Parameters structure)
        /// </summary>
        private static ParametersType? ParseNewFormatXml(XElement root)
        {
            // The generic reader restores Type, Capacity and the Parameters tree; ID, Version and
            // Timestamp are not read.
            ParametersType paramsType = new ParametersType();
            
            // Parse Type and Capacity
            XElement? typeElement = root.Element("Type");
            if (typeElement != null)
                paramsType.type = typeElement.Value;
            
            int productCapacity = 0;
            XElement? capacityElement = root.Element("Capacity");
            if (capacityElement != null)
                int.TryParse(capacityElement.Value, out productCapacity);
            paramsType.capacity = productCapacity;
            
            paramsType.parameters = new List<ParamItemType>();
            
            // Parse Parameters section
            XElement? parametersSection = root.Element("Parameters");
            // Without a Parameters section the result has type and capacity but an empty parameter
            // list.
            if (parametersSection == null)
                return paramsType;
            
            // Parse sections
            foreach (XElement sectionElement in parametersSection.Elements("Section"))
            {
                // A section without a name attribute becomes "Default", the same name the writer
                // uses for items with no section, so an empty section reads back as "Default".
                string sectionName = sectionElement.Attribute("name")?.Value ?? "Default";
                
                // Parse parameters
                foreach (XElement paramElement in sectionElement.Elements("Parameter"))
                {
                    ParamItemType paramItem = new ParamItemType();
                    // Missing name or alias attributes become empty strings; every parameter read
                    // here is marked selectable and enabled.
                    paramItem.name = paramElement.Attribute("name")?.Value ?? "";
                    paramItem.alias = paramElement.Attribute("alias")?.Value ?? "";
                    paramItem.section = sectionName;
                    paramItem.selectable = true;
                    paramItem.enabled = true;
                    paramItem.props = new List<PropItemType>();
                    paramItem.reports = new List<PropReportItemType>();
                    
                    // Parse properties
                    XElement? propertiesElement = paramElement.Element("Properties");
                    if (propertiesElement != null)
                    {
                        foreach (XElement propElement in propertiesElement.Elements("Property"))
                        {
                            PropItemType propItem = new PropItemType();
                            propItem.name = propElement.Attribute("name")?.Value ?? "";
                            propItem.value = 0;
                            
                            // An absent or empty value attribute leaves value at 0 and arrayValue
                            // untouched.
                            string? valueAttr = propElement.Attribute("value")?.Value;
                            if (!string.IsNullOrEmpty(valueAttr))
                            {
                                bool isBoolParsed = false;
                                // Try to parse as boolean first (if it's a known boolean field)
                                if (IsBoolField(propItem.name))
                                {
                                    // For fields in boolFieldNames, true and false are tried
                                    // first; digits like "1" fail this parse and fall through to
                                    // the integer parse below.
                                    if (bool.TryParse(valueAttr, out bool boolValue))
                                    {
                                        propItem.value = boolValue ? 1L : 0L;
                                        isBoolParsed = true;
                                    }
                                }
                                
                                if (!isBoolParsed)
                                {
                                    // Try to parse as long (for non-boolean fields or fallback)
                                    if (long.TryParse(valueAttr, out long longValue))
                                    {
                                        // Check if this field expected arrayValue but had too large value
                                        if (propItem.name == "luminaire_manufacturer_gtin" && longValue == 0xFFFFFFFFFFFFL)
                                        {
                                            // For GTIN and manufacturer number, the value
                                            // 0xFFFFFFFFFFFF (281474976710655) is kept as text in
                                            // arrayValue with value 0; any other number for these
                                            // fields goes into value.
                                            propItem.value = 0;
                                            propItem.arrayValue = valueAttr;
                                        }
                                        else if (propItem.name == "luminaire_manufacturer_number" && longValue == 0xFFFFFFFFFFFFL)
                                        {
                                            propItem.value = 0;
                                            propItem.arrayValue = valueAttr;
                                        }
                                        else
                                        {
                                            // Numbers that parse as long go into value; text that
                                            // does not parse, such as comma-separated codes, goes
                                            // into arrayValue.
                                            propItem.value = longValue;
                                        }
                                    }
                                    else
                                    {
                                        // If not a number, it might be an array (e.g. character codes), store as arrayValue
                                        propItem.arrayValue = valueAttr;
                                    }
                                }
                            }
                            
                            // Parse bits
                            XElement? bitsElement = propElement.Element("Bits");
                            if (bitsElement != null)
                            {
                                // A Bits element, even an empty one, gives the property a new bits
                                // list; a Bit whose text does not parse keeps its default value
                                // but is still added with its name.
                                propItem.bits = new List<PropBitsItemType>();
                                foreach (XElement bitElement in bitsElement.Elements("Bit"))
                                {
                                    PropBitsItemType bitItem = new PropBitsItemType();
                                    bitItem.name = bitElement.Attribute("name")?.Value ?? "";
                                    if (long.TryParse(bitElement.Value, out long bitValue))
                                        bitItem.value = bitValue;
                                    propItem.bits.Add(bitItem);
                                }
                            }
                            
                            // Properties are kept in document order, and each parameter is
                            // appended even when it has no properties, unlike the legacy reader.
                            paramItem.props.Add(propItem);
                        }
                    }
                    
                    // Reports are not serialized, skip parsing
                    
                    paramsType.parameters.Add(paramItem);
                }
            }
            
            // Returns the filled structure; reports are left as the empty list created above.
            return paramsType;
        }
        
        /// <summary>
        /// Mapping from legacy XML element names to new address names
        /// </summary>
        private static readonly Dictionary<string, string> legacyToNfcAddress = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
        {
            { "AOC_value", "nfc_data_addr_func_aoc" },
            { "CLO_standard", "nfc_data_addr_func_clo" },
            { "DIAG_set", "nfc_data_addr_func_diagnostics_set" },
            { "DIAG_set_2", "nfc_data_addr_func_diagnostics_set2" },
            { "DALILimitDimmingLevel", "nfc_data_addr_func_dimming_percentage_limit" },
            { "DALIDimmingLimitPercentage", "nfc_data_addr_func_dimming_percentage_limit" },
            { "DALIDimmingLimitPercentage_2", "nfc_data_addr_func_dimming_percentage_limit2" },
            { "DALI_Addressing", "nfc_data_addr_func_dali_addressing" },
            { "DALI_Setting", "nfc_data_addr_func_dali_setting" },
            { "DALI_Setting_2", "nfc_data_addr_func_dali_setting2" },
            { "Corridor", "nfc_data_addr_func_corridor" },
            { "DALIMB1", "nfc_data_addr_func_memory_bank_01" },
            { "DALIMB207", "nfc_data_addr_func_memory_bank_207" },
            { "DALIMB207_2", "nfc_data_addr_func_memory_bank_207" },
            { "DALIMB1_LightDistribution", "nfc_data_addr_func_memory_bank_01_light_distribution" },
            { "WarmCoolWhite", "nfc_data_addr_func_ww_cw" },
            { "CLO_standard_2", "nfc_data_addr_func_clo2" },
            { "Dim0_10V", NFCDataNames.NFC_DATA_ADDR_FUNC_DIM_010V_SETTING_NAME },
            { "ICLO", NFCDataNames.NFC_DATA_ADDR_FUNC_INTELLIGENT_CLO_NAME }
        };

        /// <summary>
        /// Mapping from legacy XML element names and property names to new property names
        /// </summary>
        private static readonly Dictionary<string, string> legacyToNfcField = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
        {
            // AOC
            { "AOC", "aoc_current" },
            // CLO standard
            { "CLO_Enable", "enable" },
            { "CLO_Time1", "time_00" }, { "CLO_Percentage1", "percentage_00" },
            { "CLO_Time2", "time_01" }, { "CLO_Percentage2", "percentage_01" },
            { "CLO_Time3", "time_02" }, { "CLO_Percentage3", "percentage_02" },
            { "CLO_Time4", "time_03" }, { "CLO_Percentage4", "percentage_03" },
            { "CLO_Time5", "time_04" }, { "CLO_Percentage5", "percentage_04" },
            { "CLO_Time6", "time_05" }, { "CLO_Percentage6", "percentage_05" },
            { "CLO_Time7", "time_06" }, { "CLO_Percentage7", "percentage_06" },
            { "CLO_Time8", "time_07" }, { "CLO_Percentage8", "percentage_07" },
            { "CLO_Time9", "time_08" }, { "CLO_Percentage9", "percentage_08" },
            { "CLO_Time10", "time_09" }, { "CLO_Percentage10", "percentage_09" },
            { "CLO_Time11", "time_10" }, { "CLO_Percentage11", "percentage_10" },
            { "CLO_Time12", "time_11" }, { "CLO_Percentage12", "percentage_11" },
            { "CLO_Time13", "time_12" }, { "CLO_Percentage13", "percentage_12" },
            { "CLO_Time14", "time_13" }, { "CLO_Percentage14", "percentage_13" },
            { "CLO_Time15", "time_14" }, { "CLO_Percentage15", "percentage_14" },
            { "CLO_Time16", "time_15" }, { "CLO_Percentage16", "percentage_15" },
            // CLO standard_2
            { "CLO_Enable_2", "enable" },
            { "CLO_Time1_2", "time_00" }, { "CLO_Percentage1_2", "percentage_00" },
            { "CLO_Time2_2", "time_01" }, { "CLO_Percentage2_2", "percentage_01" },
            { "CLO_Time3_2", "time_02" }, { "CLO_Percentage3_2", "percentage_02" },
            { "CLO_Time4_2", "time_03" }, { "CLO_Percentage4_2", "percentage_03" },
            { "CLO_Time5_2", "time_04" }, { "CLO_Percentage5_2", "percentage_04" },
            { "CLO_Time6_2", "time_05" }, { "CLO_Percentage6_2", "percentage_05" },
            { "CLO_Time7_2", "time_06" }, { "CLO_Percentage7_2", "percentage_06" },
            { "CLO_Time8_2", "time_07" }, { "CLO_Percentage8_2", "percentage_07" },
            { "CLO_Time9_2", "time_08" }, { "CLO_Percentage9_2", "percentage_08" },
            { "CLO_Time10_2", "time_09" }, { "CLO_Percentage10_2", "percentage_09" },
            { "CLO_Time11_2", "time_10" }, { "CLO_Percentage11_2", "percentage_10" },
            { "CLO_Time12_2", "time_11" }, { "CLO_Percentage12_2", "percentage_11" },
            { "CLO_Time13_2", "time_12" }, { "CLO_Percentage13_2", "percentage_12" },
            { "CLO_Time14_2", "time_13" }, { "CLO_Percentage14_2", "percentage_13" },
            { "CLO_Time15_2", "time_14" }, { "CLO_Percentage15_2", "percentage_14" },
            { "CLO_Time16_2", "time_15" }, { "CLO_Percentage16_2", "percentage_15" },
            // DIAG set
            { "DIAGS_LampOnTime", "set_lamp_on_time_0" }, { "DIAGS_DC_Emergency_Enable", "emergency_enable" }, { "DIAGS_DC_Emergency_Level", "emergency_level" },
            { "DIAGS_DC_Emergency_DCLightLevelLocked", "dc_light_level_locked" }, { "DIAGS_DC_Emergency_DALIParameterLocked", "dali_parameter_locked" }, { "DIAGS_DC_Emergency_ColorTemperature", "emergency_color_temperature" },
            { "DIAGS_LampOnTime_2", "set_lamp_on_time_0" }, { "DIAGS_DC_Emergency_Enable_2", "emergency_enable" }, { "DIAGS_DC_Emergency_Level_2", "emergency_level" },
            { "DIAGS_DC_Emergency_DCLightLevelLocked_2", "dc_light_level_locked" }, { "DIAGS_DC_Emergency_DALIParameterLocked_2", "dali_parameter_locked" },
            // DALI limit dimming level
            { "DALILDL_Enable", "enabled" }, { "DALIMinDL_Level", "min_dim_percentage" }, { "DALIMaxDL_Level", "max_dim_percentage" },

            // DALI addressing & setting
            { "Shortaddress_Channel1", "channel_01_short_address" }, { "Shortaddress_Channel2", "channel_02_short_address" },

            // DALI setting (both channels) → nfc_data_addr_func_dali_setting
            { "DimmingCurve", "dimming_curve" },
            { "FadeTime", "fade_time_rate" },
            { "FadeRate", "fade_time_rate" },
            { "PowerOnLevel", "power_on_level" },
            { "PowerOnColorTemperature", "power_on_color_temperature" },
            { "SystemFailureLevel", "system_failure_level" },
            { "SystemFailureColorTemperature", "system_failure_color_temperature" },
            
            // Corridor
            { "Corridor_Enable", "enabled" },
            { "Corridor_LockIntoCorridorMode", "lock_into_corridor_mode" }, { "FadeOnTime", "fade_on_time" },
            { "OnLevel1", "on_level_01" }, { "RunOnTime1", "run_on_time_01" }, { "FadeDownTime1", "fade_down_time_01" },
            { "OnLevel2", "on_level_02" }, { "RunOnTime2", "run_on_time_02" }, { "FadeDownTime2", "fade_down_time_02" },
            { "OnLevel3", "on_level_03" }, { "RunOnTime3", "run_on_time_03" }, { "FadeDownTime3", "fade_down_time_03" },
            { "OnLevel4", "on_level_04" },
            
            // DALIMB1
            { "LuminaireManufacturerGTIN", "luminaire_manufacturer_gtin" }, { "LuminaireManufacturerNumber", "luminaire_manufacturer_number" },
            { "ContentFormatID", "content_format_id" }, { "LuminaireYearOfManufacture", "luminaire_year_of_manufacture" },
            { "LuminaireWeekOfManufacture", "luminaire_week_of_manufacture" }, { "NominalInputPower", "nominal_input_power" },
            { "PowerAtMinimumDimLevel", "power_at_minimum_dim_level" }, { "NominalMinimumACMainsVoltage", "nominal_minimum_ac_mains_voltage" },
            { "NominalMaximumACMainsVoltage", "nominal_maximum_ac_mains_voltage" }, { "NominalLightOutput", "nominal_light_output" },
            { "CRI", "cri" }, { "CCT", "cct" }, { "LightDistributionType", "light_distribution_type" },
            { "LuminaireColor", "luminaire_color" }, { "LuminaireIdetification", "luminaire_identification" },
            { "LightDistribution", "light_distribution" },
            
            // DALIMB207
            { "RatedMedianUsefulLifeOfLuminaire", "rated_median_useful_luminaire0" },
            { "InternalControlGearReferenceTemperature", "internal_control_gear_reference_temperature0" },
            { "RatedMedianUsefulLightSourceStarts", "rated_median_useful_light_source_starts0" },
            { "RatedMedianUsefulLifeOfLuminaire1", "rated_median_useful_luminaire1" },
            { "InternalControlGearReferenceTemperature1", "internal_control_gear_reference_temperature1" },
            { "RatedMedianUsefulLightSourceStarts1", "rated_median_useful_life_of_source_starts1" },
            { "RatedMedianUsefulLifeOfLuminaire0", "rated_median_useful_luminaire0" },
            { "InternalControlGearReferenceTemperature0", "internal_control_gear_reference_temperature0" },
            { "RatedMedianUsefulLightSourceStarts0", "rated_median_useful_life_of_source_starts0" }
        };

        /// <summary>
        /// Mapping from new address names to legacy XML element names
        /// </summary>
        private static readonly Dictionary<string, string> nfcToLegacyAddress = new Dictionary<string, string>
        {
            { "nfc_data_addr_func_aoc", "AOC_value" },
            { "nfc_data_addr_func_clo", "CLO_standard" },
            { "nfc_data_addr_func_diagnostics_set", "DIAG_set" },
            { "nfc_data_addr_func_diagnostics_set2", "DIAG_set_2" },
            { "nfc_data_addr_func_dimming_percentage_limit", "DALILimitDimmingLevel" },
            { "nfc_data_addr_func_dimming_percentage_limit2", "DALIDimmingLimitPercentage_2" },
            { "nfc_data_addr_func_dali_addressing", "DALI_Addressing" },
            { "nfc_data_addr_func_dali_setting", "DALI_Setting" },
            { "nfc_data_addr_func_dali_setting2", "DALI_Setting_2" },
            { "nfc_data_addr_func_corridor", "Corridor" },
            { "nfc_data_addr_func_memory_bank_01", "DALIMB1" },
            { "nfc_data_addr_func_memory_bank_207", "DALIMB207" },
            { "nfc_data_addr_func_memory_bank_01_light_distribution", "DALIMB1_LightDistribution" },
            { "nfc_data_addr_func_ww_cw", "WarmCoolWhite" },
            { "nfc_data_addr_func_clo2", "CLO_standard_2" },
            { NFCDataNames.NFC_DATA_ADDR_FUNC_DIM_010V_SETTING_NAME, "Dim0_10V" },
            { NFCDataNames.NFC_DATA_ADDR_FUNC_INTELLIGENT_CLO_NAME, "ICLO" }
        };

        /// <summary>
        /// Mapping from new property names to legacy XML element names and property names
        /// </summary>
        private static readonly Dictionary<string, string> nfcToLegacyField = new Dictionary<string, string>
        {
            // AOC
            { "aoc_current", "AOC" },
            // CLO standard
            { "enable", "CLO_Enable" },
            { "time_00", "CLO_Time1" }, { "percentage_00", "CLO_Percentage1" },
            { "time_01", "CLO_Time2" }, { "percentage_01", "CLO_Percentage2" },
            { "time_02", "CLO_Time3" }, { "percentage_02", "CLO_Percentage3" },
            { "time_03", "CLO_Time4" }, { "percentage_03", "CLO_Percentage4" },
            { "time_04", "CLO_Time5" }, { "percentage_04", "CLO_Percentage5" },
            { "time_05", "CLO_Time6" }, { "percentage_05", "CLO_Percentage6" },
            { "time_06", "CLO_Time7" }, { "percentage_06", "CLO_Percentage7" },
            { "time_07", "CLO_Time8" }, { "percentage_07", "CLO_Percentage8" },
            { "time_08", "CLO_Time9" }, { "percentage_08", "CLO_Percentage9" },
            { "time_09", "CLO_Time10" }, { "percentage_09", "CLO_Percentage10" },
            { "time_10", "CLO_Time11" }, { "percentage_10", "CLO_Percentage11" },
            { "time_11", "CLO_Time12" }, { "percentage_11", "CLO_Percentage12" },
            { "time_12", "CLO_Time13" }, { "percentage_12", "CLO_Percentage13" },
            { "time_13", "CLO_Time14" }, { "percentage_13", "CLO_Percentage14" },
            { "time_14", "CLO_Time15" }, { "percentage_14", "CLO_Percentage15" },
            { "time_15", "CLO_Time16" }, { "percentage_15", "CLO_Percentage16" },
            // DIAG set
            { "set_lamp_on_time_0", "DIAGS_LampOnTime" }, { "emergency_enable", "DIAGS_DC_Emergency_Enable" },
            { "emergency_level", "DIAGS_DC_Emergency_Level" }, { "dc_light_level_locked", "DIAGS_DC_Emergency_DCLightLevelLocked" },
            { "dali_parameter_locked", "DIAGS_DC_Emergency_DALIParameterLocked" }, { "emergency_color_temperature", "DIAGS_DC_Emergency_ColorTemperature" },

            // DALI limit dimming level
            { "enabled", "DALILDL_Enable" }, { "min_dim_percentage", "DALIMinDL_Level" }, { "max_dim_percentage", "DALIMaxDL_Level" },

            // DALI addressing & setting (short addresses only)
            { "channel_01_short_address", "Shortaddress_Channel1" }, { "channel_02_short_address", "Shortaddress_Channel2" },
            { "dimming_curve", "DimmingCurve" }, { "fade_time_rate", "FadeRate" },
            { "power_on_level", "PowerOnLevel" }, { "power_on_color_temperature", "PowerOnColorTemperature" },
            { "system_failure_level", "SystemFailureLevel" }, { "system_failure_color_temperature", "SystemFailureColorTemperature" },
            
            // Corridor
            { "lock_into_corridor_mode", "Corridor_LockIntoCorridorMode" }, { "fade_on_time", "FadeOnTime" },
            { "on_level_01", "OnLevel1" }, { "run_on_time_01", "RunOnTime1" }, { "fade_down_time_01", "FadeDownTime1" },
            { "on_level_02", "OnLevel2" }, { "run_on_time_02", "RunOnTime2" }, { "fade_down_time_02", "FadeDownTime2" },
            { "on_level_03", "OnLevel3" }, { "run_on_time_03", "RunOnTime3" }, { "fade_down_time_03", "FadeDownTime3" },
            { "on_level_04", "OnLevel4" },
            
            // DALIMB1
            { "luminaire_manufacturer_gtin", "LuminaireManufacturerGTIN" }, { "luminaire_manufacturer_number", "LuminaireManufacturerNumber" },
            { "content_format_id", "ContentFormatID" }, { "luminaire_year_of_manufacture", "LuminaireYearOfManufacture" },
            { "luminaire_week_of_manufacture", "LuminaireWeekOfManufacture" }, { "nominal_input_power", "NominalInputPower" },
            { "power_at_minimum_dim_level", "PowerAtMinimumDimLevel" }, { "nominal_minimum_ac_mains_voltage", "NominalMinimumACMainsVoltage" },
            { "nominal_maximum_ac_mains_voltage", "NominalMaximumACMainsVoltage" }, { "nominal_light_output", "NominalLightOutput" },
            { "cri", "CRI" }, { "cct", "CCT" }, { "light_distribution_type", "LightDistributionType" },
            { "luminaire_color", "LuminaireColor" }, { "luminaire_identification", "LuminaireIdetification" },
            { "light_distribution", "LightDistribution" },
            
            // DALIMB207
            { "rated_median_useful_life_of_luminaire", "RatedMedianUsefulLifeOfLuminaire" },
            { "internal_control_gear_reference_temperature", "InternalControlGearReferenceTemperature" },
            { "rated_median_useful_light_source_starts", "RatedMedianUsefulLightSourceStarts" },
            { "rated_median_useful_luminaire0", "RatedMedianUsefulLifeOfLuminaire" },
            { "internal_control_gear_reference_temperature0", "InternalControlGearReferenceTemperature" },
            
            // WarmCoolWhite (legacy names as keys)
            { "WarmAOC", "aoc_warm_white" },
            { "CoolAOC", "aoc_cold_white" },
            { "PhysicalWarmest", "physical_warmest" },
            { "PhysicalCoolest", "physical_coolest" },
            { "TcWarmest", "tc_warmest" },
            { "TcCoolest", "tc_coolest" },
            { "DT8OperationMode", "dt8_operation_mode" },
            { "rated_median_useful_light_source_starts0", "RatedMedianUsefulLightSourceStarts" },
            { "rated_median_useful_luminaire1", "RatedMedianUsefulLifeOfLuminaire1" },
            { "internal_control_gear_reference_temperature1", "InternalControlGearReferenceTemperature1" },
            { "rated_median_useful_life_of_source_starts1", "RatedMedianUsefulLightSourceStarts1" },
            // WW/CW / WarmCoolWhite property names (NFC format variants)
            { "aoc_warm_white", "WarmAOC" },
            { "aoc_cold_white", "CoolAOC" },
            { "physical_warmest", "PhysicalWarmest" },
            { "physical_coolest", "PhysicalCoolest" },
            { "tc_warmest", "TcWarmest" },
            { "tc_coolest", "TcCoolest" },
            { "dt8_operation_mode", "DT8OperationMode" }
        };
        }
}
