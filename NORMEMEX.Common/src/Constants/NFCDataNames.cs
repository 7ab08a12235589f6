/*
 * Gathers string keys that name NFC data items, one public static field per key, grouped by prefix
 * into common items, function items and floor-lamp items. The fields are static readonly rather
 * than const, so each value is read at run time and cannot appear in switch case labels or
 * attribute arguments. The class holds no state beyond these strings and has no methods.
 */
#nullable enable

namespace NORMEMEX.Common.Constants
{

  /// <summary>
  /// The class is not static, so it can be instantiated, but every member is static and is reached
  /// as NFCDataNames.FieldName.
  /// </summary>
  public class NFCDataNames
  {
    /// <summary>
    /// Keys from here through the access-control entry share the nfc_data_addr_common_ prefix, and
    /// each value is the field name without its trailing _NAME, in lower case.
    /// </summary>
    public static readonly string NFC_DATA_ADDR_COMMON_PRODUCT_IDENTIFICATION_NAME = "nfc_data_addr_common_product_identification";
    public static readonly string NFC_DATA_ADDR_COMMON_DC_PRODUCT_PROPERTIES_NAME = "nfc_data_addr_common_dc_product_properties";
    public static readonly string NFC_DATA_ADDR_COMMON_VALIDATION_BYTES_NAME = "nfc_data_addr_common_validation_bytes";
    public static readonly string NFC_DATA_ADDR_COMMON_DIRTY_BYTES_CHECK_NAME = "nfc_data_addr_common_dirty_bytes_check";
    public static readonly string NFC_DATA_ADDR_COMMON_DIRTY_BYTES_NAME = "nfc_data_addr_common_dirty_bytes";
    public static readonly string NFC_DATA_ADDR_COMMON_GTIN_NAME = "nfc_data_addr_common_gtin";
    public static readonly string NFC_DATA_ADDR_COMMON_SERIAL_NUMBER_NAME = "nfc_data_addr_common_serial_number";
    public static readonly string NFC_DATA_ADDR_COMMON_MCU_NFC_FORMAT_ID_NAME = "nfc_data_addr_common_mcu_nfc_format_id";
    public static readonly string NFC_DATA_ADDR_COMMON_OEM_WRITE_PROTECTION_NAME = "nfc_data_addr_common_oem_write_protection";
    public static readonly string NFC_DATA_ADDR_COMMON_ACCESS_CONTROL_NAME = "nfc_data_addr_common_access_control";

    /// <summary>
    /// Keys from here to the 0-10 V dim setting use the nfc_data_addr_func_ prefix; most follow the
    /// same lower-case rule, and the exceptions are noted at their fields.
    /// </summary>
    public static readonly string NFC_DATA_ADDR_FUNC_AOC_NAME = "nfc_data_addr_func_aoc";
    /// <summary>
    /// The _variant_01 key is a separate string from the plain AOC key, so a lookup by one never
    /// finds the other; keys ending in 2 relate to their plain forms the same way.
    /// </summary>
    public static readonly string NFC_DATA_ADDR_FUNC_AOC_VARIANT_01_NAME = "nfc_data_addr_func_aoc_variant_01";
    public static readonly string NFC_DATA_ADDR_FUNC_DEVICE_LABEL_SETTING_NAME = "nfc_data_addr_func_device_label_setting";
    public static readonly string NFC_DATA_ADDR_FUNC_LIMIT_SETTING_NAME = "nfc_data_addr_func_limit_setting";
    public static readonly string NFC_DATA_ADDR_FUNC_NTC_ISET_SETTING_NAME = "nfc_data_addr_func_ntc_iset_setting";
    /// <summary>
    /// Holds the same string as NFC_DATA_ADDR_FUNC_AUX_POWER_NAME below, so either field reaches
    /// one key.
    /// </summary>
    public static readonly string NFC_DATA_ADDR_FUNC_AUX_POWER_NANE = "nfc_data_addr_func_aux_power";
    public static readonly string NFC_DATA_ADDR_FUNC_DIMMING_NANE = "nfc_data_addr_func_dimming";
    public static readonly string NFC_DATA_ADDR_FUNC_PIR_NAME = "nfc_data_addr_func_pir";
    public static readonly string NFC_DATA_ADDR_FUNC_PWM_NAME = "nfc_data_addr_func_pwm";
    public static readonly string NFC_DATA_ADDR_FUNC_CAPABILITIES_OPTIONS_NAME = "nfc_data_addr_func_capabilities_options";
    public static readonly string NFC_DATA_ADDR_FUNC_ZTV_NAME = "nfc_data_addr_func_ztv";
    public static readonly string NFC_DATA_ADDR_FUNC_CLO_NAME = "nfc_data_addr_func_clo";
    public static readonly string NFC_DATA_ADDR_FUNC_DC_EMERGENCY_NAME = "nfc_data_addr_func_dc_emergency";
    public static readonly string NFC_DATA_ADDR_FUNC_CLO2_NAME = "nfc_data_addr_func_clo2";
    public static readonly string NFC_DATA_ADDR_FUNC_INTELLIGENT_CLO_NAME = "nfc_data_addr_func_intelligent_clo";
    public static readonly string NFC_DATA_ADDR_FUNC_DIAGNOSTICS_SET_NAME = "nfc_data_addr_func_diagnostics_set";
    public static readonly string NFC_DATA_ADDR_FUNC_DIAGNOSTICS_SET_VARIANT_01_NAME = "nfc_data_addr_func_diagnostics_set_variant_01";
    public static readonly string NFC_DATA_ADDR_FUNC_DIAGNOSTICS_SET2_NAME = "nfc_data_addr_func_diagnostics_set2";
    public static readonly string NFC_DATA_ADDR_FUNC_DIAGNOSTICS_READ_NAME = "nfc_data_addr_func_diagnostics_read";
    public static readonly string NFC_DATA_ADDR_FUNC_DIAGNOSTICS_READ2_NAME = "nfc_data_addr_func_diagnostics_read2";
    public static readonly string NFC_DATA_ADDR_FUNC_DIMMING_PERCENTAGE_LIMIT_NAME = "nfc_data_addr_func_dimming_percentage_limit";
    public static readonly string NFC_DATA_ADDR_FUNC_DIMMING_PERCENTAGE_LIMIT2_NAME = "nfc_data_addr_func_dimming_percentage_limit2";
    public static readonly string NFC_DATA_ADDR_FUNC_LIGHT_SOURCE_ON_TIME_NAME = "nfc_data_addr_func_light_source_on_time";
    public static readonly string NFC_DATA_ADDR_FUNC_WW_CW_NAME = "nfc_data_addr_func_ww_cw";
    public static readonly string NFC_DATA_ADDR_FUNC_DALI_GROUP_NAME = "nfc_data_addr_func_dali_group";
    public static readonly string NFC_DATA_ADDR_FUNC_DALI_SCENE_LEVEL_NAME = "nfc_data_addr_func_dali_scene_level";
    public static readonly string NFC_DATA_ADDR_FUNC_DALI_SCENE_LEVEL2_NAME = "nfc_data_addr_func_dali_scene_level2";
    public static readonly string NFC_DATA_ADDR_FUNC_DALI_SCENE_COLOR_TEMPERATURE_NAME = "nfc_data_addr_func_dali_scene_color_temperature";
    public static readonly string NFC_DATA_ADDR_FUNC_DALI_SETTING_NAME = "nfc_data_addr_func_dali_setting";
    public static readonly string NFC_DATA_ADDR_FUNC_DALI_SETTING2_NAME = "nfc_data_addr_func_dali_setting2";
    public static readonly string NFC_DATA_ADDR_FUNC_DALI_ADDRESSING_NAME = "nfc_data_addr_func_dali_addressing";
    public static readonly string NFC_DATA_ADDR_FUNC_CORRIDOR_NAME = "nfc_data_addr_func_corridor";
    /// <summary>
    /// Same value as NFC_DATA_ADDR_FUNC_AUX_POWER_NANE, so the two fields compare equal and cannot
    /// be told apart once read.
    /// </summary>
    public static readonly string NFC_DATA_ADDR_FUNC_AUX_POWER_NAME = "nfc_data_addr_func_aux_power";
    public static readonly string NFC_DATA_ADDR_FUNC_START_UP_TIME_NAME = "nfc_data_addr_func_start_up_time";
    /// <summary>
    /// The memory bank keys differ only in their trailing digits, so memory_bank_0 and
    /// memory_bank_01 are separate keys even though the numbers are equal.
    /// </summary>
    public static readonly string NFC_DATA_ADDR_FUNC_MEMORY_BANK_0_NAME = "nfc_data_addr_func_memory_bank_0";
    public static readonly string NFC_DATA_ADDR_FUNC_MEMORY_BANK_01_NAME = "nfc_data_addr_func_memory_bank_01";
    public static readonly string NFC_DATA_ADDR_FUNC_MEMORY_BANK_207_NAME = "nfc_data_addr_func_memory_bank_207";
    public static readonly string NFC_DATA_ADDR_FUNC_MEMORY_BANK_01_LIGHT_DISTRIBUTION_NAME = "nfc_data_addr_func_memory_bank_01_light_distribution";
    public static readonly string NFC_DATA_ADDR_FUNC_DIM_SETTING_NAME  = "nfc_data_addr_func_dim_setting";
    /// <summary>
    /// The value puts 010v after dim_setting, while the field name puts 010V before SETTING, so
    /// this value cannot be rebuilt from the field name.
    /// </summary>
    public static readonly string NFC_DATA_ADDR_FUNC_DIM_010V_SETTING_NAME = "nfc_data_addr_func_dim_setting_010v";

    /// <summary>
    /// This key drops the addr segment, and its field has no _NAME suffix; the floor-lamp keys
    /// below do the same.
    /// </summary>
    public static readonly string NFC_DATA_FUNC_PASSWORD_PROTECTION = "nfc_data_func_password_protection";

    public static readonly string NFC_DATA_ADDR_FUNC_FL_CW_NAME = "nfc_data_addr_func_fl_cw";

    /// <summary>
    /// Floor-lamp keys use the nfc_data_floor_lamp_ prefix without func, so nfc_data_floor_lamp_aoc
    /// and nfc_data_addr_func_aoc are different strings.
    /// </summary>
    public static readonly string NFC_DATA_FLOOR_LAMP_PIR = "nfc_data_floor_lamp_pir";
    public static readonly string NFC_DATA_FLOOR_LAMP_ALS = "nfc_data_floor_lamp_als";
    public static readonly string NFC_DATA_FLOOR_LAMP_SWARM = "nfc_data_floor_lamp_swarm";
    public static readonly string NFC_DATA_FLOOR_LAMP_PARAMETER = "nfc_data_floor_lamp_parameter";
    public static readonly string NFC_DATA_FLOOR_LAMP_AOC = "nfc_data_floor_lamp_aoc";

    /// <summary>
    /// The remaining keys return to the nfc_data_addr_func_ prefix and the field-name rule
    /// described above.
    /// </summary>
    public static readonly string NFC_DATA_ADDR_FUNC_DMX_SETTING_NAME = "nfc_data_addr_func_dmx_setting";
    public static readonly string NFC_DATA_ADDR_FUNC_MIXED_DATA_NAME = "nfc_data_addr_func_mixed_data";
    public static readonly string NFC_DATA_ADDR_FUNC_LUMINAIRE_TEMPERATURE_PROTECTION_NAME = "nfc_data_addr_func_luminaire_temperature_protection";
    public static readonly string NFC_DATA_ADDR_FUNC_AC_AMPLITUDE_DIMMING_NAME = "nfc_data_addr_func_ac_amplitude_dimming";
    public static readonly string NFC_DATA_ADDR_FUNC_END_OF_LIFE_NAME = "nfc_data_addr_func_end_of_life";
    public static readonly string NFC_DATA_ADDR_FUNC_NIGHT_ENERGY_SAVING_MODE_NAME = "nfc_data_addr_func_night_energy_saving_mode";
    public static readonly string NFC_DATA_ADDR_FUNC_INTEGRATED_DALI_POWER_SUPPLY_NAME = "nfc_data_addr_func_integrated_dali_power_supply";
    /// <summary>
    /// A new key added here needs a value that no other field holds; otherwise lookups by the two
    /// fields cannot be told apart, as with the aux power pair.
    /// </summary>
    public static readonly string NFC_DATA_ADDR_FUNC_TUNABLE_WHITE_AOC_LIMITATION_NAME = "nfc_data_addr_func_tunable_white_aoc_limitation";
  }
}
