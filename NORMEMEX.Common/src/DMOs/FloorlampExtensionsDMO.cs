/*
 * Adds a maximum trigger time and a CCT support flag.
 */
namespace NORMEMEX.Common.DMOs
{
    public class FloorlampExtensionsDMO: BaseDMO
    {
        public int max_trigger_time { get; set; }
        public bool support_cct { get; set; }
    }
}
