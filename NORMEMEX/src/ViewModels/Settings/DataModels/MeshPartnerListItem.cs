/*
 * Holds one mesh partner entry: a numeric id plus a name and description that start as placeholder
 * text.
 */
namespace NORMEMEX.ViewModels.Settings.DataModels
{
    public class MeshPartnerListItem
    {
        public int Id { get; set; }
        public string Name { get; set; } = "Unknown";
        public string Description { get; set; } = "Unknown (0xFF)";
    }
}
