/*
 * Maps an NFC data-name constant from NFCDataNames to a short display label. The name is compared
 * against the constants in a fixed order and the first match wins; a name that matches none of
 * them yields an empty string.
 */
using NORMEMEX.Common.Constants;

namespace NORMEMEX.Common.Config
{
    public class NFCDataNameConverter
    {
        public static string Convert(string dataName)
        {
            var result = string.Empty;

            if (dataName == NFCDataNames.NFC_DATA_ADDR_FUNC_AOC_NAME)
                return "AOC";
            else if (dataName == NFCDataNames.NFC_DATA_ADDR_FUNC_CLO_NAME || 
                     dataName == NFCDataNames.NFC_DATA_ADDR_FUNC_CLO2_NAME)
                return "CLO";
            else if (dataName == NFCDataNames.NFC_DATA_ADDR_FUNC_DEVICE_LABEL_SETTING_NAME)
                return "Device Label Setting";
            else if (dataName == NFCDataNames.NFC_DATA_ADDR_FUNC_LIMIT_SETTING_NAME)
                return "Limit Setting";
            else if (dataName == NFCDataNames.NFC_DATA_ADDR_FUNC_NTC_ISET_SETTING_NAME)
                return "NTC ISET Setting";
            else if (dataName == NFCDataNames.NFC_DATA_ADDR_FUNC_AUX_POWER_NANE)
                return "Aux Power";
            else if (dataName == NFCDataNames.NFC_DATA_ADDR_FUNC_DIMMING_NANE)
                return "Dimming Setting";
            else if (dataName == NFCDataNames.NFC_DATA_ADDR_FUNC_PIR_NAME)
                return "PIR Setting";
            else if (dataName == NFCDataNames.NFC_DATA_ADDR_FUNC_PWM_NAME)
                return "PWM Setting";
            else if (dataName == NFCDataNames.NFC_DATA_ADDR_FUNC_DC_EMERGENCY_NAME)
                return "DC Emergency";
            else if(dataName == NFCDataNames.NFC_DATA_ADDR_FUNC_INTELLIGENT_CLO_NAME)
                return "Intelligent CLO";

            // Reached only when no constant matched, so an empty string here means the name is not
            // in the list above.
            return result;
        }
        
    }
}
