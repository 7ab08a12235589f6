/*
 * Holds the property-name strings for a set of status flags. Each value is a dotted path that
 * begins with "dirty_bytes_bits." and continues with "status_" and a feature name. Every member is
 * static, so callers read the fields directly without creating an instance.
 */
using System;

namespace NORMEMEX.Common.Constants
{
    public class DirtyBytesBitsStatusPropNames
    {
        /// <summary>
        /// The fields are static readonly rather than const, so the strings are read from this
        /// assembly at run time instead of being copied into callers at compile time, and they
        /// cannot serve as switch case labels or attribute arguments.
        /// </summary>
        public static readonly String DIRTY_BYTE_STATUS_AOC_PROP_NAME = "dirty_bytes_bits.status_aoc";
        public static readonly String DIRTY_BYTE_STATUS_ZTV_PROP_NAME = "dirty_bytes_bits.status_ztv";
        public static readonly String DIRTY_BYTE_STATUS_CLO_PROP_NAME = "dirty_bytes_bits.status_clo";
        public static readonly String DIRTY_BYTE_STATUS_INTELLIGENT_CLO_PROP_NAME = "dirty_bytes_bits.status_intelligent_clo";
        public static readonly String DIRTY_BYTE_STATUS_DC_EMERGENCY_PROP_NAME = "dirty_bytes_bits.status_dc_emergency";
        public static readonly String DIRTY_BYTE_STATUS_LAMP_ON_TIME_PROP_NAME = "dirty_bytes_bits.status_lamp_on_time";
        public static readonly String DIRTY_BYTE_STATUS_DIAGNOSTICS_READ_PROP_NAME = "dirty_bytes_bits.status_diagnostics_read";
        public static readonly String DIRTY_BYTE_STATUS_DALI_MIN_DIM_LEVEL_PROP_NAME = "dirty_bytes_bits.status_dali_min_dim_level";
        public static readonly String DIRTY_BYTE_STATUS_WARM_AND_COLD_WHITE_PROP_NAME = "dirty_bytes_bits.status_warm_and_cold_white";
        public static readonly String DIRTY_BYTE_STATUS_DALI_SETTING_PROP_NAME = "dirty_bytes_bits.status_dali_setting";
        public static readonly String DIRTY_BYTE_STATUS_DALI_ADDRESSING_PROP_NAME = "dirty_bytes_bits.status_dali_addressing";
        public static readonly String DIRTY_BYTE_STATUS_CORRIDOR_PROP_NAME = "dirty_bytes_bits.status_corridor";
        public static readonly String DIRTY_BYTE_STATUS_AUX_POWER_PROP_NAME = "dirty_bytes_bits.status_aux_power";
        public static readonly String DIRTY_BYTE_STATUS_START_UP_TIME_PROP_NAME = "dirty_bytes_bits.status_start_up_time";
        /// <summary>
        /// The two memory bank entries differ only in their numeric suffix, 01 and 207; the suffix
        /// is part of the key text, so 01 keeps its leading zero.
        /// </summary>
        public static readonly String DIRTY_BYTE_STATUS_MEMORY_BANK_01_PROP_NAME = "dirty_bytes_bits.status_memory_bank_01";
        public static readonly String DIRTY_BYTE_STATUS_MEMORY_BANK_207_PROP_NAME = "dirty_bytes_bits.status_memory_bank_207";
        public static readonly String DIRTY_BYTE_STATUS_GTIN_PROP_NAME = "dirty_bytes_bits.status_gtin";
        public static readonly String DIRTY_BYTE_STATUS_DTL_PROP_NAME = "dirty_bytes_bits.status_dtl";
        public static readonly String DIRTY_BYTE_STATUS_SERIAL_NUMBER_PROP_NAME = "dirty_bytes_bits.status_serial_number";
        public static readonly String DIRTY_BYTE_STATUS_LUMINAIRE_TEMPERATURE_PROTECTION_PROP_NAME = "dirty_bytes_bits.status_luminaire_temperature_protection";
        public static readonly String DIRTY_BYTE_STATUS_AC_AMPLITUDE_DIMMING_PROP_NAME = "dirty_bytes_bits.status_ac_amplitude_dimming";
        public static readonly String DIRTY_BYTE_STATUS_END_OF_LIFE_PROP_NAME = "dirty_bytes_bits.status_end_of_life";
        public static readonly String DIRTY_BYTE_STATUS_NIGHT_ENERGY_SAVING_MODE_PROP_NAME = "dirty_bytes_bits.status_night_energy_saving_mode";
        public static readonly String DIRTY_BYTE_STATUS_INTEGRATED_DALI_POWER_SUPPLY_PROP_NAME = "dirty_bytes_bits.status_integrated_dali_power_supply";
        public static readonly String DIRTY_BYTE_STATUS_OWP_PROP_NAME = "dirty_bytes_bits.status_owp";
        /// <summary>
        /// Field name and value differ in form: the field is upper case with a DIRTY_BYTE_STATUS_
        /// prefix and a _PROP_NAME suffix, while the value is lower case under the
        /// "dirty_bytes_bits.status_" prefix, e.g. DALI_GROUP becomes
        /// "dirty_bytes_bits.status_dali_group".
        /// </summary>
        public static readonly String DIRTY_BYTE_STATUS_DALI_GROUP_PROP_NAME = "dirty_bytes_bits.status_dali_group";
        public static readonly String DIRTY_BYTE_STATUS_DALI_SCENE_PROP_NAME = "dirty_bytes_bits.status_dali_scene";
    }
}
