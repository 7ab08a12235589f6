/*
 * Stand-alone product record, not derived from BaseDMO, that repeats GTIN and driver type and adds
 * chip and product models, current and voltage ranges, and a unit string for each range.
 */
namespace NORMEMEX.Common.DMOs
{
    public class ProductsDMO
    {
        public string gtin { get; set; } = "";
        public string chip_model { get; set; } = "";
        public string product_model { get; set; } = "";
        public int driver_type { get; set; }
        public int driver_subtype { get; set; }
        public int min_current { get; set; }
        public int max_current { get; set; }
        public int min_voltage { get; set; }
        public int max_voltage { get; set; }
        public string current_unit { get; set; } = "";
        public string voltage_unit { get; set; } = "";
    }
}
