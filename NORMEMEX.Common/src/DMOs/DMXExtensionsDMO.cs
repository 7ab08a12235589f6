/*
 * Adds two channel strings, empty by default, to the shared fields.
 */
namespace NORMEMEX.Common.DMOs
{
    public class DMXExtensionsDMO: BaseDMO
    {
        public string channel_01 { get; set; } = "";
        public string channel_02 { get; set; } = "";
    }
}
