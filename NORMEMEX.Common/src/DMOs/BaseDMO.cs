/*
 * Shared GTIN, driver type and subtype fields that the extension records inherit.
 */
namespace NORMEMEX.Common.DMOs
{
    public class BaseDMO
    {
        public string gtin { get; set; } = "";
        public int driver_type { get; set; }
        public int driver_subtype { get; set; }
    }
}
