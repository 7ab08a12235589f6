// The desktop program's shared settings: one instance, registered in MyServiceProvider.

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

        public void UpdateConfig(ManufacturerFunctions function, bool enabled)
        {
            if (function == ManufacturerFunctions.BLE_DEBUG_MODE)
                EnabledBLEDebugModeFunction = enabled;
            else if (function == ManufacturerFunctions.DALI_MEMORY_BANKS_TOOL)
                EnabledDALIMBFunction = enabled;
        }

        /// <summary>
        /// The project ships no manufacturer key and no rule for one: every key is refused.
        /// </summary>
        public bool ValidateManufacturerKey(string key) => false;
    }
}
