/*
 * Flat capability record for one DALI product. On top of the shared GTIN and driver type fields it
 * adds DT6 current values, minimum log and linear dimming levels, many yes/no feature flags, scene
 * group flags and two channel strings. It holds no logic: numbers default to zero, flags to false
 * and channel strings to empty, so an unfilled record reads as a product supporting nothing.
 */
namespace NORMEMEX.Common.DMOs
{
    public class DALIExtensionsDMO: BaseDMO
    {
        /// <summary>
        /// Current values are plain integers; no unit or range is kept or checked on this record.
        /// </summary>
        public int dt6_min_current { get; set; }
        public int dt6_max_current { get; set; }
        public int dt6_total_current { get; set; }
        public int log_min_level { get; set; }
        public int linear_min_level { get; set; }
        public bool support_aoc { get; set; }
        public bool support_clo { get; set; }
        public bool support_lamp_on_time { get; set; }
        public bool support_dc_emergency { get; set; }
        public bool support_diagnostics { get; set; }
        public bool support_dimming_limit { get; set; }
        public bool support_dali_percentage_limit { get; set; }
        public bool support_tunable_white { get; set; }
        public bool support_addressing { get; set; }
        public bool support_dali_setting { get; set; }
        public bool support_corridor { get; set; }
        public bool support_mb1 { get; set; }
        public bool support_mb207 { get; set; }
        public bool support_vaux { get; set; }
        public bool support_dtl { get; set; }
        public bool support_owp { get; set; }
        public bool support_start_up_time { get; set; }
        public bool support_end_of_life { get; set; }
        public bool support_integrated_dali_power { get; set; }
        public bool support_luminaire_temperature { get; set; }
        public bool support_ac_amplitude_dimming { get; set; }
        public bool support_night_energy_saving_mode { get; set; }
        /// <summary>
        /// Scene groups the export dialog probes for on this product.
        /// </summary>
        public bool Scene01 { get; set; }
        public bool Scene23 { get; set; }
        public bool Scene45 { get; set; }
        public bool Scene67 { get; set; }
        public bool Scene89 { get; set; }
        public bool ScenePQ { get; set; }
        public bool ScenePQ23 { get; set; }
        public bool Caesar { get; set; }
        /// <summary>
        /// Channel strings start empty, not null, unlike the nullable ones on NFCAExtensionsDMO.
        /// </summary>
        public string channel_01 { get; set; } = "";
        public string channel_02 { get; set; } = "";
    }
}
