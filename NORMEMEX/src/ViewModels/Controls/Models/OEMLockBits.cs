/*
 * Holds one boolean lock flag per function, all false on a new instance. Most support_ flags in
 * DeviceCapabilitiesInfoData have a locked_ flag here, but support_gtin, support_dtl,
 * support_serial_number and support_010v_setting have none. Because this is a class, every
 * variable holding the same instance shares its flags.
 */
namespace NORMEMEX.ViewModels.Controls.Models
{
    public class OEMLockBits
    {
        public bool locked_aoc { get; set; }
        public bool locked_ztv { get; set; }
        public bool locked_clo { get; set; }
        public bool locked_intelligent_clo { get; set; }
        public bool locked_dc_emergency { get; set; }
        public bool locked_lamp_on_time { get; set; }
        public bool locked_diagnostics_read { get; set; }
        public bool locked_dali_min_dim_level { get; set; }
        public bool locked_warm_and_cold_white { get; set; }
        public bool locked_dali_setting {  get; set; }
        public bool locked_dali_addressing { get; set; }
        public bool locked_corridor { get; set; }
        public bool locked_aux_power { get; set; }
        public bool locked_start_up_time { get; set; }
        public bool locked_mb1 { get; set; }
        public bool locked_mb207 { get; set; }

        public bool locked_luminaire_temperature_protection { get; set; }
        public bool locked_ac_amplitude_dimming { get; set; }
        public bool locked_end_of_life { get; set; }
        public bool locked_nignt_energy_saving_mode { get; set; }
        public bool locked_integrated_dali_power_supply { get; set; }
        public bool locked_owp { get; set; }
        public bool locked_dim_setting { get; set; }
    }
}
