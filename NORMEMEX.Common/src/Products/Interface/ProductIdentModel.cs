/*
 * Holds the values read from the product identification region that every product's NFC tag
 * carries, and turns part of them into a named property group. The constructor sets every optional
 * field to null and every numeric field to zero. ConvertToPropItems then copies only the three
 * firmware version parts and the two device type numbers, leaving out GTIN, FirmwareRevision,
 * ub8nc and HardwareRevisionMajor.
 */
using NORMEMEX.Common.Config;
using NORMEMEX.Common.Product;
using System.Collections.Generic;

namespace NORMEMEX.Common.Products.Interface
{
    /**
     * ProductIdentModel holds the parsed values from common product identification 
     * region on NFC tag, which exists on every product.
     */
    public struct ProductIdentModel
    {
        public int      FirmwareVersionMajor;
        public int      FirmwareVersionMinor;
        public int      FirmwareVersionPatch;

        public int      DeviceType;
        public int      DeviceSubType;
        public string?  GTIN;
        public int?     FirmwareRevision;
        public byte[]?  ub8nc;
        public int?     HardwareRevisionMajor;

        /// <summary>
        /// A default(ProductIdentModel) skips this constructor but still gives the same zero and
        /// null values.
        /// </summary>
        public ProductIdentModel() {
            GTIN = null;
            FirmwareRevision = null;
            ub8nc = null;
            HardwareRevisionMajor = null;
            FirmwareVersionMajor = 0;
            FirmwareVersionMinor = 0;
            FirmwareVersionPatch = 0;
            DeviceType = 0;
            DeviceSubType = 0;
        }

        public ParamItemType ConvertToPropItems()
        {
            ParamItemType infoPropItems = new();

            infoPropItems.name = NORMEMEX.Common.Constants.NFCDataNames.NFC_DATA_ADDR_COMMON_PRODUCT_IDENTIFICATION_NAME;
            infoPropItems.props = new List<PropItemType>();
            // Entries are added in a fixed order, so firmware 1.2.3 yields values 1, 2 and 3
            // before device type and subtype.
            infoPropItems.props.Add(new PropItemType { name = "firmware_version_major", value = this.FirmwareVersionMajor });
            infoPropItems.props.Add(new PropItemType { name = "firmware_version_minor", value = this.FirmwareVersionMinor });
            infoPropItems.props.Add(new PropItemType { name = "firmware_version_patch", value = this.FirmwareVersionPatch });
            infoPropItems.props.Add(new PropItemType { name = "device_type", value = this.DeviceType });
            infoPropItems.props.Add(new PropItemType { name = "device_subtype", value = this.DeviceSubType });

            return infoPropItems;
        }

    }
}
