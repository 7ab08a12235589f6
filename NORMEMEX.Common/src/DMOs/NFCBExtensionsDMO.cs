/*
 * Smaller capability record with tunable-white current values and yes/no feature flags. Compared
 * with NFCAExtensionsDMO it has no dimming levels, channel strings or the later flags. Numbers
 * default to zero and flags to false.
 */
namespace NORMEMEX.Common.DMOs
{
    public class NFCBExtensionsDMO: BaseDMO
    {
        public int tw_min_current { get; set; }
        public int tw_max_current { get; set; }
        public int tw_total_current { get; set; }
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
    }
}
