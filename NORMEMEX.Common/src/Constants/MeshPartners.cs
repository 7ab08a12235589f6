/*
 * Maps one-byte mesh partner ids to display names: GetList builds the fixed table and
 * GetMeshPartnerName searches it by id.
 */
using System.Collections.Generic;
using System.Linq;

namespace NORMEMEX.Common.Constants
{
    public class MeshPartners
    {
        public class MeshPartnerItem
        {
            public int Id { get; set; }
            public string Name { get; set; } = "Unknown";
        }

        public static List<MeshPartnerItem> GetList()
        {
            return new List<MeshPartnerItem>([
                new() { Id = 0xC0, Name = "Casambi" },
                new() { Id = 0xC1, Name = "Mymesh" },
                new() { Id = 0xC2, Name = "Meshle" },
                new() { Id = 0xC3, Name = "INGY" },
                new() { Id = 0xFF, Name = "Unknown" },
            ]);
        }

        public static string GetMeshPartnerName(int meshPartnerId)
        {
            // A fresh list is built for each lookup; an unlisted id such as 0x10 finds nothing and
            // yields "Unknown", the same name that is stored for 0xFF.
            MeshPartnerItem? partner = GetList().Where(x => x.Id == meshPartnerId).FirstOrDefault();
            return partner?.Name ?? "Unknown";
        }
    }
}
