// The desktop program's shared settings: one instance, registered in MyServiceProvider.
using System.Security.Cryptography;
using System.Text;

namespace NORMEMEX.Settings
{
    public class GlobalSetting
    {
        public enum ProgramInterfaceType
        {
            NFC,
            DALI
        }

        public enum ManufacturerFunctions
        {
            BLE_DEBUG_MODE,
            DALI_MEMORY_BANKS_TOOL
        }

        /// <summary>
        /// True while the program works on imported data instead of a tag on the reader.
        /// </summary>
        public bool LocalMode { get; set; }

        public ProgramInterfaceType InterfaceType { get; set; } = ProgramInterfaceType.NFC;

        /// <summary>
        /// The manufacturer functions stay off until a manufacturer key is accepted.
        /// </summary>
        public bool EnableManufacturerEntry { get; private set; }

        public bool EnabledBLEDebugModeFunction { get; private set; }

        public bool EnabledDALIMBFunction { get; private set; }

        // SHA-256 of the manufacturer key; the key itself is kept nowhere in the project.
        const string ManufacturerKeyHash = "7c2608250bb0927d29e48ccb77ec26232a630407524d08aaa1da5cbfc46287ec";

        public void UpdateConfig(ManufacturerFunctions function, bool enabled)
        {
            if (function == ManufacturerFunctions.BLE_DEBUG_MODE)
                EnabledBLEDebugModeFunction = enabled;
            else if (function == ManufacturerFunctions.DALI_MEMORY_BANKS_TOOL)
                EnabledDALIMBFunction = enabled;
        }

        public bool ValidateManufacturerKey(string key)
        {
            var hash = Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(key ?? string.Empty)));
            if (!string.Equals(hash, ManufacturerKeyHash, StringComparison.OrdinalIgnoreCase))
                return false;
            EnableManufacturerEntry = true;
            return true;
        }
    }
}
