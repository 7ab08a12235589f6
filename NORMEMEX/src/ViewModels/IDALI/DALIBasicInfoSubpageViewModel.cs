/*
 * Holds descriptive data read from a DALI device, such as names, GTIN, versions and current
 * limits, as display strings and numbers. Update fills these fields from a parameter item's
 * properties. GetParams returns an empty list, so this page adds nothing to the written
 * parameters. Text fields show "-" until Update supplies a value.
 */
using NORMEMEX.Common.Config;
using NORMEMEX.Common.Constants;
using NORMEMEX.ViewModels.Controls.Models;
using ReactiveUI.Fody.Helpers;
using System;
using System.Collections.Generic;

namespace NORMEMEX.ViewModels.IDALI
{
    public class DALIBasicInfoSubpageViewModel : ViewModelBase, ISubpageViewModel 
    {
        [Reactive]
        public string ModelName { get; set; }
        [Reactive]
        public string GTIN { get; set; }
        [Reactive]
        public string DeviceType { get; set; }
        [Reactive]
        public int MinCurrent { get; set; }
        [Reactive]
        public int MaxCurrent { get; set; }
        [Reactive]
        public string ManufacturerName { get; set; }
        [Reactive]
        public string DALIVersion { get; set; }
        [Reactive]
        public string FirmwareVersion { get; set; }
        [Reactive]
        public string HardwareVersion { get; set; }
        [Reactive]
        public string InternalVersion { get; set; }
        

        /// <summary>
        /// These are plain properties without [Reactive], so setting them raises no change
        /// notification.
        /// </summary>
        public bool IsDT8Product { get; set; }

        public int FirmwareVersionMajor { get; set; }
        public int FirmwareVersionMinor { get; set; }

        public List<ParamItemType> GetParams()
        {
            return new List<ParamItemType>();

        }
        public void Update(ParamItemType item, bool? isChannel2 = false)
        {
            // Version parts are gathered into locals and formatted only after the loop, so the
            // properties can arrive in any order. A missing part stays 0; for example, receiving
            // only firmware_version_major 3 yields "3.0".
            byte firmware_version_major = 0x00, firmware_version_minor = 0x00, hardware_version_major = 0x00, hardware_version_minor = 0x00, internal_version_major = 0x00, internal_version_minor = 0x00;
            item.props.ForEach(prop =>
            {
                // A null arrayValue is shown as "-". Names that match none of these checks are
                // ignored, and when a name repeats, the last value wins.
                if (prop.name == "model_name") { ModelName = prop.arrayValue ?? "-"; }
                if (prop.name == "manufacturer_name") { ManufacturerName = prop.arrayValue ?? "-"; }
                if (prop.name == "gtin") { GTIN = prop.arrayValue ?? "-"; }
                if (prop.name == "firmware_version_major") { firmware_version_major = (byte)prop.value; FirmwareVersionMajor = firmware_version_major; }
                if (prop.name == "firmware_version_minor") { firmware_version_minor = (byte)prop.value; FirmwareVersionMinor = firmware_version_minor; }
                if (prop.name == "hardware_version_major") { hardware_version_major = (byte)prop.value; }
                if (prop.name == "hardware_version_minor") { hardware_version_minor = (byte)prop.value; }
                if (prop.name == "internal_version_major") { internal_version_major = (byte)prop.value; }
                if (prop.name == "internal_version_minor") { internal_version_minor = (byte)prop.value; }
                // The upper bits give the major number and the low two bits give the minor number.
                // For example, a value of 9 gives 9 >> 2 = 2 and 9 & 3 = 1, so the result is
                // "2.1".
                if (prop.name == "dali_version") { DALIVersion = String.Format("{0}.{1}", prop.value >> 2, prop.value & 3); }
                if (prop.name == "device_type") { DeviceType = prop.arrayValue ?? "-"; }
                if (prop.name == "minimun_current") { MinCurrent = (int)prop.value; }
                if (prop.name == "maximun_current") { MaxCurrent = (int)prop.value; }

                // Only a value of exactly 1 marks a DT8 product; any other value clears the flag.
                if (prop.name == "id_dt8_product") { IsDT8Product = prop.value == 1; }

            });

            
            FirmwareVersion = String.Format("{0}.{1}", firmware_version_major, firmware_version_minor);
            HardwareVersion = String.Format("{0}.{1}", hardware_version_major, hardware_version_minor);
            InternalVersion = String.Format("{0}.{1}", internal_version_major, internal_version_minor);
        }

        public DALIBasicInfoSubpageViewModel()
        {
            // These placeholders are shown until Update runs, while MinCurrent and MaxCurrent keep
            // their default of 0.
            ModelName = "-";
            GTIN = "-";
            DeviceType = "-";
            ManufacturerName = "-";
            DALIVersion = "-";
            FirmwareVersion = "-";
            HardwareVersion = "-";
            InternalVersion = "-";
            
        }
    }
}
