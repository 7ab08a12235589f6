/*
 * Capability record for another product type that adds tunable-white current values, minimum
 * dimming, log and linear levels, two channel strings and yes/no feature flags to the shared
 * fields. It holds no logic; numbers default to zero and flags to false.
 */
namespace NORMEMEX.Common.DMOs
{
    public class NFCAExtensionsDMO: BaseDMO
    {
        public int tw_min_current { get; set; }
        public int tw_max_current { get; set; }
        public int tw_total_current { get; set; }
        public int dimming_min_level { get; set; }
        public int log_min_level { get; set; }
        public int linear_min_level { get; set; }
        /// <summary>
        /// Unlike the DALI and DMX records, these channel strings are nullable and start as null,
        /// so readers must check for null.
        /// </summary>
        public string? channel_01 { get; set; }
        public string? channel_02 { get; set; }
        public bool support_aoc { get; set; }
        public bool support_clo { get; set; }
        public bool support_lamp_on_time { get; set; }
        public bool support_dc_emergency { get; set; }
        public bool support_diagnostics { get; set; }
        public bool support_dimming_limit { get; set; }
        public bool support_percentage_limit { get; set; }
        public bool support_tunable_white { get; set; }
        public bool support_corridor { get; set; }
        public bool support_owp { get; set; }
        public bool support_start_up_time { get; set; }
        public bool support_mb1 { get; set; }
        public bool support_mb207 { get; set; }
        public bool support_end_of_life { get; set; }
        public bool support_luminaire_temperature { get; set; }
        public bool support_dim_setting { get; set; }
    }
}
