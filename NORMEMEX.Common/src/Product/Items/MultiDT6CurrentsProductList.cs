/*
 * Supplies a static table of DT6 current figures, each tied to a DriverType/DriverSubtype pair and
 * a firmware version range. GetList returns the shared list; nothing here searches it or compares
 * versions, so callers do all matching.
 */
using System.Collections.Generic;

namespace NORMEMEX.Common.Product.Items
{
    public class MultiDT6CurrentsProductList
    {
        public class MultiDT6CurrentsProductItem
        {
            public int DriverType { get; set; }
            public int DriverSubtype { get;  set;}
            public int StartFwMajorVersion { get;  set;}
            public int StartFwMinorVersion { get;  set;}
            /// <summary>
            /// The 255 defaults leave the upper firmware bound open; none of the three entries sets
            /// either End field, so each covers its start version through 255.255.
            /// </summary>
            public int EndFwMajorVersion { get;  set;} = 255;
            public int EndFwMinorVersion { get; set;} = 255;
            public int DT6MinCurrent { get;  set;}
            public int DT6MaxCurrent { get;  set;}
            public int DT6TotalCurrent { get; set;}
            /// <summary>
            /// The product model the entry belongs to; empty for entries matched by type only.
            /// </summary>
            public string ProductName { get; set; } = string.Empty;
        }

        /// <summary>
        /// All three entries start at firmware 10.30 and leave ProductName empty; the three current
        /// figures are stored as given, not derived from one another.
        /// </summary>
        private static readonly List<MultiDT6CurrentsProductItem> _items = new()
        {
            new MultiDT6CurrentsProductItem { DriverType = 2, DriverSubtype = 18, StartFwMajorVersion = 10, StartFwMinorVersion = 30, DT6MinCurrent =300, DT6MaxCurrent =750, DT6TotalCurrent = 1050 },
            new MultiDT6CurrentsProductItem { DriverType = 2, DriverSubtype = 17, StartFwMajorVersion = 10, StartFwMinorVersion = 30, DT6MinCurrent = 50, DT6MaxCurrent = 850, DT6TotalCurrent = 1200 },
            new MultiDT6CurrentsProductItem { DriverType = 2, DriverSubtype = 29, StartFwMajorVersion = 10, StartFwMinorVersion = 30, DT6MinCurrent = 300, DT6MaxCurrent =1300, DT6TotalCurrent = 2000 },
        };

        public static List<MultiDT6CurrentsProductItem> GetList()
        {
            return _items;
        }
    }
}
