/*
 * Carries a device's capability data as one value: an integer of function bits, a set of support_
 * flags, a few display_ and setting-related values, plus dt8_with_channel2 and
 * dali_mb1_support_format4. Because this is a struct, each assignment or pass copies every field,
 * so setting a flag on a copy leaves the original unchanged. A default instance has every bool
 * false and both integers zero.
 */
namespace NORMEMEX.ViewModels.Controls.Models
{
    public struct DeviceCapabilitiesInfoData
    {
        /// <summary>
        /// A plain integer kept beside the separate support_ booleans. Nothing here derives those
        /// flags from it or checks that the two agree.
        /// </summary>
        public int function_bits { get; set; }
        public bool support_aoc { get; set; }
        public bool support_ztv { get; set; }
        public bool support_clo { get; set; }
        public bool support_intelligent_clo { get; set; }
        public bool support_dc_emergency { get; set; }
        public bool support_lamp_on_time { get; set; }
        public bool support_diagnostics_read { get; set; }
        public bool support_dali_min_dim_level { get; set; }
        public bool support_warm_and_cold_white { get; set; }
        public bool support_dali_setting { get; set; }
        public bool support_dali_addressing {  get; set; }
        public bool support_corridor { get; set; }
        public bool support_aux_power { get; set; }
        public bool support_start_up_time { get; set; }
        public bool support_gtin { get; set; }
        public bool support_mb1 { get; set; }
        public bool support_mb207 { get; set; }
        public bool support_dtl { get; set; }
        public bool support_serial_number { get; set; }
        public bool support_luminaire_temperature_protection { get; set; }
        public bool support_ac_amplitude_dimming { get; set; }
        public bool support_end_of_life { get; set; }
        public bool support_night_energy_saving_mode { get; set; }
        public bool support_integrated_dali_power_supply { get; set; }
        public bool support_owp { get; set; }
        public bool support_dim_setting { get; set; }
        public bool support_010v_setting { get; set; }

        public bool is_dim_percentage_limit { get; set; }
        /// <summary>
        /// An int rather than a bool, unlike its neighbours, so it can hold more than two states.
        /// </summary>
        public int dali_and_dim_setting_func_flag { get; set; }
        public bool display_dc_light_level_and_param_locked { get; set; }
        public bool display_lock_into_corridor_mode { get; set; }
        public bool display_max_dimming_level { get; set; }

        public bool dt8_with_channel2 { get; set; }
        public bool dali_mb1_support_format4 { get; set; }
    }
}
