/*
 * Reads product identification from an NFC tag, completes it with floor-lamp data from the product
 * features, and serializes the identifying values back for writing. Reading asks the reader module
 * for the named values at MapAddress and fills the device type, subtype and firmware version. It
 * then uses type and subtype as the key to fetch the extension record that supplies model and
 * current limits. Writing relies on the private Major, Minor and Patch that Reading stores, so
 * before any successful read those three are written as 0.
 */
using NORMEMEX.Common.Config;
using NORMEMEX.Common.Constants;
using NORMEMEX.Common.DMOs;
using NORMEMEX.Common.Mapping;
using NORMEMEX.Common.Products;
using NORMEMEX.Common.Reader;
using NORMEMEX.Interfaces;
using NORMEMEX.ViewModels.Interfaces;
using ReactiveUI.Fody.Helpers;

namespace NORMEMEX.ViewModels.FloorLamp
{
    public partial class FloorLampProductInfoViewModel : ViewModelBase, IFunction
    {
        /// <summary>
        /// The default is the common product-identification data name. Reading passes it to the
        /// reader, and Writing uses it as the address of the produced param item.
        /// </summary>
        public string MapAddress { get; set; }
            = NFCDataNames.NFC_DATA_ADDR_COMMON_PRODUCT_IDENTIFICATION_NAME;
        public FunctionNames FunctionName => FunctionNames.ProductInfo;
        /// <summary>
        /// IsChecked and IsSupport start as true and are plain properties, so unlike the [Reactive]
        /// ones below they raise no change notifications.
        /// </summary>
        public bool IsChecked { get; set; } = true;
        public bool IsSupport { get; set; } = true;
        public byte? Bit => 0x00;

        /// <summary>
        /// Returns an empty string on every call, so this function adds no check after completion.
        /// </summary>
        public string CheckAfterCompleting()
        {
            return string.Empty;
        }

        [Reactive]
        /// <summary>
        /// Gets or sets the device family identifier.
        /// </summary>
        public string DeviceFamily { get; set; }
        [Reactive]
        /// <summary>
        /// Gets or sets the model name of the product.
        /// </summary>
        public string ProductModel { get; set; }
        [Reactive]
        /// <summary>
        /// Gets or sets the name of the device type.
        /// </summary>
        public string DeviceTypeName { get; set; }
        [Reactive]
        /// <summary>
        /// Gets or sets the firmware version currently installed on the device.
        /// </summary>
        public string FirmwareVersion { get; set; }
        /// <summary>
        /// Together with DeviceSubType this is the key that Reading uses for the product features
        /// lookup.
        /// </summary>
        [Reactive]
        /// <summary>
        /// Gets or sets the type identifier for the device.
        /// </summary>
        public int DeviceType { get; set; }
        [Reactive]
        /// <summary>
        /// Gets or sets the device subtype identifier.
        /// </summary>
        public int DeviceSubType { get; set; }

        /// <summary>
        /// MaxCurrent and MinCurrent come only from the extension record found in Reading. They are
        /// neither read from the tag nor written back.
        /// </summary>
        [Reactive]
        /// <summary>
        /// Gets or sets the maximum current value.
        /// </summary>
        public int MaxCurrent { get; set; }

        [Reactive]
        /// <summary>
        /// Gets or sets the minimum allowed current value.
        /// </summary>
        public int MinCurrent { get; set; }

        /// <summary>
        /// Gets or sets the major version component of the firmware.
        /// </summary>
        private long Major { get; set; }
        /// <summary>
        /// Gets or sets the minor version component of the firmware.
        /// </summary>
        private long Minor { get; set; }
        /// <summary>
        /// Gets or sets the patch version component of the firmware.
        /// </summary>
        private long Patch { get; set; }

        /// <summary>
        /// Returns false, leaving every property unchanged, when the reader yields null or an empty
        /// list. Otherwise it sets all values and returns true.
        /// </summary>
        public bool Reading(ReadingParameters item)
        {
            var tag = item.Tag;
            ReaderModule reader = item.Reader;
            var mapping = item.Mapping;
            var features = item.ProductFeatures;

            var result = reader.ReadDataByPropName(tag, mapping.NFCMappingInstancePtr, this.MapAddress);
            if(result == null || result.Count <= 0)
                return false;


            long deviceType = result.FirstOrDefault(x => x.name == "device_type").value;
            // Convert.ToInt32 throws an OverflowException if the tag value falls outside the int
            // range.
            this.DeviceType = Convert.ToInt32(deviceType);
            
            long deviceSubType = result.FirstOrDefault(x => x.name == "device_subtype").value;
            this.DeviceSubType = Convert.ToInt32(deviceSubType);

            long major = result.FirstOrDefault(x => x.name == "firmware_version_major").value;
            Major = major;
            long minor = result.FirstOrDefault(x => x.name == "firmware_version_minor").value;
            Minor = minor;
            long patch = result.FirstOrDefault(x => x.name == "firmware_version_patch").value;
            Patch = patch;
            // The display string joins the three parts with dots. For example, major 1, minor 4
            // and patch 12 give "1.4.12".
            this.FirmwareVersion = $"{major}.{minor}.{patch}";

            // This lookup must come after DeviceType and DeviceSubType are assigned, because it is
            // keyed by the values just read from the tag.
            var dmo_result = features.Find<FloorlampExtensionsDMO>
                (this.DeviceType, this.DeviceSubType);
            // The type name is a fixed literal and is not derived from the tag or the extension
            // record.
            DeviceTypeName = "FloorLamp";
            MaxCurrent = dmo_result.Value.max_current;
            MinCurrent = dmo_result.Value.min_current;
            ProductModel = dmo_result.Value.product_model;
            return true;
        }

        /// <summary>
        /// Performs no checks on any field, so the returned message always has IsValid set to true.
        /// </summary>
        public NORMEMEX.ViewModels.Interfaces.ValidationMessage Validate()
        {
            var result = new NORMEMEX.ViewModels.Interfaces.ValidationMessage();
            result.IsValid = true;

            return result;
        }

        /// <summary>
        /// Builds the tag values and a readable report side by side, one report line per written
        /// property, all taken from the current property values.
        /// </summary>
        public List<ParamItemType> Writing()
        {
            var prop_values = new List<PropJsonType>();
            var report = new List<PropReportItemType>();

            // DEVICE TYPE
            prop_values.Add(new PropJsonType
            {
                propName = "device_type",
                value = this.DeviceType
            });
            // Report values are the plain decimal text of each number, with no unit added.
            report.Add(new PropReportItemType
            {
                name = "Device Type",
                value = this.DeviceType.ToString()
            });
            // DEVICE SUB TYPE
            prop_values.Add(new PropJsonType
            {
                propName = "device_subtype",
                value = this.DeviceSubType
            });
            report.Add(new PropReportItemType
            {
                name = "Device Sub Type",
                value = this.DeviceSubType.ToString()
            });
            prop_values.Add(new PropJsonType
            {
                propName = "device_subtype",
                value = this.DeviceSubType
            });
            report.Add(new PropReportItemType
            {
                name = "Device Sub Type",
                value = this.DeviceSubType.ToString()
            });
            // FIRMWARE VERSION
            prop_values.Add(new PropJsonType
            {
                propName = "firmware_version_major",
                value = Major
            });
            report.Add(new PropReportItemType
            {
                name = "Firmware Version Major",
                value = Major.ToString()
            });
            prop_values.Add(new PropJsonType
            {
                propName = "firmware_version_minor",
                value = Minor
            });
            report.Add(new PropReportItemType
            {
                name = "Firmware Version Minor",
                value = Minor.ToString()
            });
            prop_values.Add(new PropJsonType
            {
                propName = "firmware_version_patch",
                value = Patch
            });
            report.Add(new PropReportItemType
            {
                name = "Firmware Version Patch",
                value = Patch.ToString()
            });

            // A collection expression wraps everything into a single-element list, with every
            // property placed in the default section.
            return
            [
                Parameters.WritePropsToParamItem(
                    this.MapAddress,
                    "Als",
                    NORMEMEX.Common.Constants.SectionNames.SECTION_DEFAULT,
                    prop_values,
                    report)
            ];
        }
    }
}
