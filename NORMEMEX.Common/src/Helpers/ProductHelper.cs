/*
 * Builds a BasicInfo summary (firmware version, device type and subtype, driver type name, product
 * model) in one of two ways: from raw bytes read off a device, or from the text of a saved
 * configuration. Both overloads first switch the initializer's shared memory-layout mapping
 * instance to a layout (IDENT or NFC_B), then gather the product-identification values, then look
 * up the product model in initializer.ProductFeatures. The byte overload must activate the layout
 * before its native mapping calls, because those calls read NFCMappingInstancePtr from that
 * instance. The class is also a JsonSerializerContext, and its Default property supplies the typed
 * JSON metadata used in deserialization.
 */
using System;
using System.Collections.Generic;
using System.IO.Compression;
using System.Linq;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Text.Json.Serialization.Metadata;
using System.Xml.Serialization;
using NORMEMEX.Common;
using NORMEMEX.Common.Config;
using NORMEMEX.Common.Constants;
using NORMEMEX.Common.DMOs;
using NORMEMEX.Common.Mapping;
using NORMEMEX.Common.Products;
using NORMEMEX.Common.Programs;
using static NORMEMEX.Common.Products.BaseProductModel;
using static NORMEMEX.Common.Products.ProductTypes;
using static NORMEMEX.Common.Products.MemoryLayoutMapping;
using static NORMEMEX.Common.Protocols.HIDCommand;
using NORMEMEX.Common.Product;

namespace NORMEMEX.Common.Helpers
{
    [JsonSerializable(typeof(List<JsonDataItemType>))]
    [JsonSerializable(typeof(PropInfoJsonType))]
    [JsonSerializable(typeof(List<PropInfoJsonType>))]
    [JsonSerializable(typeof(List<PropJsonType>))]
    public partial class ProductHelper : JsonSerializerContext
    {
        /// <summary>
        /// 取得裝置基本訊息
        /// </summary>
        /// <param name="initializer">指定派生自 NORMEMEX.Common.Programs.ProgramInitializer 類別的實例物件</param>
        /// <param name="inputBytes">要掃描的裝置傳回的原始資料</param>
        /// <returns></returns>
        public static BasicInfo GetBasicInfo(ProgramInitializer initializer, byte[] inputBytes)
        {
            // All values start at zero, so if no property matches, the result reports firmware
            // "0.0.0", type 0 and the NO_PRODUCT driver name.
            var _basicInfo = new BasicInfo();
            var subType = 0;
            var type = 0;
            var verMajor = 0;
            var verMinor = 0;
            var verPatch = 0;
            // The layout is chosen by input length: more than 64 bytes activates IDENT, and 64 or
            // fewer activates NFC_B. Activation changes the shared mapping instance, so it has to
            // come before the native calls below.
            if (inputBytes.Length > 64)
            {
                initializer.MemLayoutMappingInstance.Activate(MappingType.IDENT);
            }
            else
            {
                initializer.MemLayoutMappingInstance.Activate(MappingType.NFC_B);
            }

            // The native mapping returns JSON that describes where the product-identification
            // block sits in the active layout. It is parsed through this context's generated
            // metadata.
            var itemJson = NativeMapping.GetNFCProductPropertiesJsonByNameByInstance(initializer.MemLayoutMappingInstance.NFCMappingInstancePtr, NFCDataNames.NFC_DATA_ADDR_COMMON_PRODUCT_IDENTIFICATION_NAME);
            var itemProp = JsonSerializer.Deserialize(itemJson, Default.PropInfoJsonType);
            // Skips startAddress bytes, then takes normBlockCount blocks of four bytes each; for
            // example, startAddress 16 and normBlockCount 3 select bytes 16 to 27. Input shorter
            // than that yields fewer bytes rather than an exception.
            var keyBytes = inputBytes.Skip(itemProp.startAddress).Take(itemProp.normBlockCount * 4).ToList();

            // The native mapping decodes the sliced bytes into a JSON list of name/value items for
            // the identification block.
            var json = NativeMapping.GetJsonValuesFromDataByNameByInstance(initializer.MemLayoutMappingInstance.NFCMappingInstancePtr, NFCDataNames.NFC_DATA_ADDR_COMMON_PRODUCT_IDENTIFICATION_NAME, keyBytes.ToArray());
            // A null deserialization result becomes an empty list, so the loop does nothing and
            // the zero defaults stay.
            var regProps = JsonSerializer.Deserialize(json, Default.ListJsonDataItemType) ?? new List<JsonDataItemType>();
            // Names other than these five are ignored, and if a name appears twice, the later
            // value wins.
            regProps?.ForEach(prop =>
            {
                if (prop.name == "device_subtype")
                {
                    subType = (int)prop.value;
                }
                else if (prop.name == "device_type")
                {
                    type = (int)prop.value;
                }
                else if (prop.name == "firmware_version_major")
                {
                    verMajor = (int)prop.value;
                }
                else if (prop.name == "firmware_version_minor")
                {
                    verMinor = (int)prop.value;
                }
                else if (prop.name == "firmware_version_patch")
                {
                    verPatch = (int)prop.value;
                }
            });
            // For example, major 1, minor 2 and patch 3 give "1.2.3".
            _basicInfo.FirmwareVersion = $"{verMajor}.{verMinor}.{verPatch}";
            // DeviceFamily holds the subtype as text, so subtype 7 gives "7".
            _basicInfo.DeviceFamily = subType.ToString();
            // NO_PRODUCT stays only when the type code is not one of 1 to 5.
            _basicInfo.DeviceTypeName = ProductDriverType.NO_PRODUCT.ToString();
            _basicInfo.DeviceSubtype = subType;
            _basicInfo.DeviceType = type;
            // Each numeric type code selects its own feature record type for the (type, subType)
            // lookup. If no record is found, ProductModel is set to an empty string.
            if (type == 2)
            {
                var mdl = initializer.ProductFeatures.Find<DALIExtensionsDMO>(type, subType);
                _basicInfo.ProductModel = mdl?.product_model ?? string.Empty;
                _basicInfo.DeviceTypeName = ProductDriverType.NFC_DALI.ToString();
            }
            else if (type == 1)
            {
                var mdl = initializer.ProductFeatures.Find<NFCAExtensionsDMO>(type, subType);
                _basicInfo.ProductModel = mdl?.product_model ?? string.Empty;
                _basicInfo.DeviceTypeName = ProductDriverType.NFC_A.ToString();
            }
            else if (type == 3)
            {
                var mdl = initializer.ProductFeatures.Find<NFCBExtensionsDMO>(type, subType);
                _basicInfo.ProductModel = mdl?.product_model ?? string.Empty;
                _basicInfo.DeviceTypeName = ProductDriverType.NFC_B.ToString();
            }
            else if (type == 5)
            {
                var mdl = initializer.ProductFeatures.Find<DMXExtensionsDMO>(type, subType);
                _basicInfo.ProductModel = mdl?.product_model ?? string.Empty;
                _basicInfo.DeviceTypeName = ProductDriverType.NFC_DMX.ToString();
            }
            else if (type == 4)
            {
                var mdl = initializer.ProductFeatures.Find<FloorlampExtensionsDMO>(type, subType);
                _basicInfo.ProductModel = mdl?.product_model ?? string.Empty;
                _basicInfo.DeviceTypeName = ProductDriverType.NFC_FLOOR_LAMP.ToString();
            }
            // For type codes outside 1 to 5, ProductModel is never assigned here.
            return _basicInfo;
        }
        /// <summary>
        /// 取得裝置基本訊息
        /// </summary>
        /// <param name="initializer">指定派生自 NORMEMEX.Common.Programs.ProgramInitializer 類別的實例物件</param>
        /// <param name="configContent">指定欲傳入的回復方案的字串內容</param>
        /// <returns></returns>
        public static BasicInfo GetBasicInfo(ProgramInitializer initializer, string configContent)
        {
            // The configuration text is parsed first. If ParametersObj is null, the
            // null-conditional calls below skip property reading and the zero defaults remain.
            var parameters = new Parameters();
            parameters.Load(configContent);
            var _basicInfo = new BasicInfo();
            var subType = 0;
            var type = 0;
            var verMajor = 0;
            var verMinor = 0;
            var verPatch = 0;
            // The comparison is case-insensitive because both sides are upper-cased. A null
            // ParametersObj yields a null left side, which does not match, so IDENT is activated.
            // The mapping instance stays in the chosen layout after the method returns.
            if (parameters.ParametersObj?.type.ToUpper() == "nfcb".ToUpper())
            {
                initializer.MemLayoutMappingInstance.Activate(MappingType.NFC_B);
            }
            else
            {
                initializer.MemLayoutMappingInstance.Activate(MappingType.IDENT);
            }

            // Only the parameter entry named for product identification is read. Its props are
            // matched by the same five names as the byte overload, with the last duplicate
            // winning.
            parameters.ParametersObj?.parameters.ForEach(p =>
            {
                if (p.name == NFCDataNames.NFC_DATA_ADDR_COMMON_PRODUCT_IDENTIFICATION_NAME)
                {
                    p.props.ForEach(prop =>
                    {
                        if (prop.name == "device_subtype")
                        {
                            subType = (int)prop.value;
                        }
                        else if (prop.name == "device_type")
                        {
                            type = (int)prop.value;
                        }
                        else if (prop.name == "firmware_version_major")
                        {
                            verMajor = (int)prop.value;
                        }
                        else if (prop.name == "firmware_version_minor")
                        {
                            verMinor = (int)prop.value;
                        }
                        else if (prop.name == "firmware_version_patch")
                        {
                            verPatch = (int)prop.value;
                        }
                    });
                }
            });
            // These fields are filled in the same way as in the byte overload, so equal inputs
            // produce the same version string and family text.
            _basicInfo.FirmwareVersion = $"{verMajor}.{verMinor}.{verPatch}";
            _basicInfo.DeviceFamily = subType.ToString();
            _basicInfo.DeviceTypeName = ProductDriverType.NO_PRODUCT.ToString();
            _basicInfo.DeviceType = type;
            _basicInfo.DeviceSubtype = subType;
            // Here the branch is chosen by the parsed configuration category, not by the numeric
            // type code. The lookup still uses the type and subtype read from the props, so a
            // mismatch between them can leave ProductModel empty.
            if (parameters.Type == Parameters.ConfigType.DALI)
            {
                var mdl = initializer.ProductFeatures.Find<DALIExtensionsDMO>(type, subType);
                _basicInfo.ProductModel = mdl?.product_model ?? string.Empty;
                _basicInfo.DeviceTypeName = ProductDriverType.NFC_DALI.ToString();
            }
            else if (parameters.Type == Parameters.ConfigType.NFCA)
            {
                var mdl = initializer.ProductFeatures.Find<NFCAExtensionsDMO>(type, subType);
                _basicInfo.ProductModel = mdl?.product_model ?? string.Empty;
                _basicInfo.DeviceTypeName = ProductDriverType.NFC_A.ToString();
            }
            else if (parameters.Type == Parameters.ConfigType.NFCB)
            {
                var mdl = initializer.ProductFeatures.Find<NFCBExtensionsDMO>(type, subType);
                _basicInfo.ProductModel = mdl?.product_model ?? string.Empty;
                _basicInfo.DeviceTypeName = ProductDriverType.NFC_B.ToString();
            }
            else if (parameters.Type == Parameters.ConfigType.DMX)
            {
                var mdl = initializer.ProductFeatures.Find<DMXExtensionsDMO>(type, subType);
                _basicInfo.ProductModel = mdl?.product_model ?? string.Empty;
                _basicInfo.DeviceTypeName = ProductDriverType.NFC_DMX.ToString();
            }
            else if (parameters.Type == Parameters.ConfigType.FLOORLAMP)
            {
                var mdl = initializer.ProductFeatures.Find<FloorlampExtensionsDMO>(type, subType);
                _basicInfo.ProductModel = mdl?.product_model ?? string.Empty;
                _basicInfo.DeviceTypeName = ProductDriverType.NFC_FLOOR_LAMP.ToString();
            }
            // If the category matches none of the five branches, DeviceTypeName stays NO_PRODUCT
            // and ProductModel is not assigned.
            return _basicInfo;
        }
    }
}
