/*
 * Keeps a static table of full ProductIdent records for DriverType 6, one for each subtype from 1
 * to 45. Each record gives a model string and a current range. GetProduct finds the record for a
 * pair with a LINQ FirstOrDefault scan, and GetTwoWireProducts returns the whole list. The other
 * pair tables set only the two numbers. Here every entry also fills ProductModel, MinCurrent and
 * MaxCurrent, and a few set IsSupport010 or CanUpgrade. Callers receive the stored objects
 * themselves, not copies.
 */
using System.Collections.Generic;
using System.Linq;

namespace NORMEMEX.Common.Product.Items
{
    /// <summary>
    /// Every member is static and there is no lookup by model string; a caller holding only the
    /// ProductModel text has to search GetTwoWireProducts itself.
    /// </summary>
    public class TwoWireProductList
    {
        /// <summary>
        /// Subtypes run 1 to 45 with no gaps or repeats, so at most one entry matches any pair.
        /// MinCurrent is 100 except for subtypes 1 and 15 (600), 43 (700), 44 (50) and 45 (350),
        /// and every entry keeps MinCurrent below MaxCurrent. IsSupport010 is true only for
        /// subtypes 1 and 10, and CanUpgrade only for 43 to 45; all other entries leave both false.
        /// Many subtypes share a current range (2, 4, 6 and 9 all give 100 to 1500), so the range
        /// alone does not identify a product.
        /// </summary>
        private static readonly List<ProductIdent> list = new()
        {
             new() { DriverType = 6, DriverSubtype = 1, ProductModel = "NAFSCB50-120277-600-1200 010V-W", MinCurrent = 600, MaxCurrent = 1200 , IsSupport010 = true},
             new() { DriverType = 6, DriverSubtype = 2, ProductModel = "NALSCB54-120277-100-1500 010V-W", MinCurrent = 100, MaxCurrent = 1500 },
             new() { DriverType = 6, DriverSubtype = 3, ProductModel = "NALSCB96-120277-100-2400 010V-W", MinCurrent = 100, MaxCurrent = 2400 },
             new() { DriverType = 6, DriverSubtype = 4, ProductModel = "NALSCB54-120277-100-1500 010V2CH-W", MinCurrent = 100, MaxCurrent = 1500 },
             new() { DriverType = 6, DriverSubtype = 5, ProductModel = "NALSCB96-120277-100-2400 010V2CH-W", MinCurrent = 100, MaxCurrent = 2400 },
             new() { DriverType = 6, DriverSubtype = 6, ProductModel = "NALSCB54-120277-100-1500 D4i 2CH-W", MinCurrent = 100, MaxCurrent = 1500 },
             new() { DriverType = 6, DriverSubtype = 7, ProductModel = "NALSCB96-120277-100-2400 D4i 2CH-W", MinCurrent = 100, MaxCurrent = 2400 },
             new() { DriverType = 6, DriverSubtype = 8, ProductModel = "NALSCB96-120277-100-2400 D4i-W", MinCurrent = 100, MaxCurrent = 2400 },
             new() { DriverType = 6, DriverSubtype = 9, ProductModel = "NALSCB54-120277-100-1500 D4i-W", MinCurrent = 100, MaxCurrent = 1500 },
             new() { DriverType = 6, DriverSubtype = 10, ProductModel = "NAFSCB30-120277-100-700 010V-W", MinCurrent = 100, MaxCurrent = 700 , IsSupport010 = true},
             new() { DriverType = 6, DriverSubtype = 11, ProductModel = "NALSCB30-120277-100-750 010V-W", MinCurrent = 100, MaxCurrent = 750 },
             new() { DriverType = 6, DriverSubtype = 12, ProductModel = "NALSCB30-120277-100-750 010V2CH-W", MinCurrent = 100, MaxCurrent = 750 },
             new() { DriverType = 6, DriverSubtype = 13, ProductModel = "NALSCB30-120277-100-750 DT6-W", MinCurrent = 100, MaxCurrent = 750 },
             new() { DriverType = 6, DriverSubtype = 14, ProductModel = "NALSCB30-120277-100-750 D4i2CH-W", MinCurrent = 100, MaxCurrent = 750 },
             new() { DriverType = 6, DriverSubtype = 15, ProductModel = "NAFSCB50-120277-600-1200 DALI-W", MinCurrent = 600, MaxCurrent = 1200 },
             new() { DriverType = 6, DriverSubtype = 16, ProductModel = "NALSCB30-347-100-750 010V-W", MinCurrent = 100, MaxCurrent = 750 },
             new() { DriverType = 6, DriverSubtype = 17, ProductModel = "NALSCB30-347-100-750 010V2CH-W", MinCurrent = 100, MaxCurrent = 750 },
             new() { DriverType = 6, DriverSubtype = 18, ProductModel = "NALSCB30-120277-100-750 DT8-W", MinCurrent = 100, MaxCurrent = 750 },
             new() { DriverType = 6, DriverSubtype = 19, ProductModel = "NALSCB30-347-100-750 DT6-W", MinCurrent = 100, MaxCurrent = 750 },
             new() { DriverType = 6, DriverSubtype = 20, ProductModel = "NALSCB30-347-100-750 DT8-W", MinCurrent = 100, MaxCurrent = 750 },
             new() { DriverType = 6, DriverSubtype = 21, ProductModel = "NALSCB30-120277-100-750 D4i-W", MinCurrent = 100, MaxCurrent = 750 },
             new() { DriverType = 6, DriverSubtype = 22, ProductModel = "NALSCB30-347-100-750 D4i-W", MinCurrent = 100, MaxCurrent = 750 },
             new() { DriverType = 6, DriverSubtype = 23, ProductModel = "NALSCB30-347-100-750 D4i2CH-W", MinCurrent = 100, MaxCurrent = 750 },
             new() { DriverType = 6, DriverSubtype = 24, ProductModel = "NALSCB54-347-100-1500 010V-W", MinCurrent = 100, MaxCurrent = 1500 },
             new() { DriverType = 6, DriverSubtype = 25, ProductModel = "NALSCB54-347-100-1500 010V2CH-W", MinCurrent = 100, MaxCurrent = 1500 },
             new() { DriverType = 6, DriverSubtype = 26, ProductModel = "NALSCB54-120277-100-1500 DT6-W", MinCurrent = 100, MaxCurrent = 1500 },
             new() { DriverType = 6, DriverSubtype = 27, ProductModel = "NALSCB54-120277-100-1500 DT8-W", MinCurrent = 100, MaxCurrent = 1500 },
             new() { DriverType = 6, DriverSubtype = 28, ProductModel = "NALSCB54-347-100-1500 DT6-W", MinCurrent = 100, MaxCurrent = 1500 },
             new() { DriverType = 6, DriverSubtype = 29, ProductModel = "NALSCB54-347-100-1500 DT8-W", MinCurrent = 100, MaxCurrent = 1500 },
             new() { DriverType = 6, DriverSubtype = 30, ProductModel = "NALSCB54-120277-100-1500 D4i2CH-W", MinCurrent = 100, MaxCurrent = 1500 },
             new() { DriverType = 6, DriverSubtype = 31, ProductModel = "NALSCB54-347-100-1500 D4i-W", MinCurrent = 100, MaxCurrent = 1500 },
             new() { DriverType = 6, DriverSubtype = 32, ProductModel = "NALSCB54-347-100-1500 D4i2CH-W", MinCurrent = 100, MaxCurrent = 1500 },
             new() { DriverType = 6, DriverSubtype = 33, ProductModel = "NALSCB96-347-100-2400 010V-W", MinCurrent = 100, MaxCurrent = 2400 },
             new() { DriverType = 6, DriverSubtype = 34, ProductModel = "NALSCB96-347-100-2400 010V2CH-W", MinCurrent = 100, MaxCurrent = 2400 },
             new() { DriverType = 6, DriverSubtype = 35, ProductModel = "NALSCB96-120277-100-2400 DT6-W", MinCurrent = 100, MaxCurrent = 2400 },
             new() { DriverType = 6, DriverSubtype = 36, ProductModel = "NALSCB96-120277-100-2400 DT8-W", MinCurrent = 100, MaxCurrent = 2400 },
             new() { DriverType = 6, DriverSubtype = 37, ProductModel = "NALSCB96-347-100-2400 DT6-W", MinCurrent = 100, MaxCurrent = 2400 },
             new() { DriverType = 6, DriverSubtype = 38, ProductModel = "NALSCB96-347-100-2400 DT8-W", MinCurrent = 100, MaxCurrent = 2400 },
             new() { DriverType = 6, DriverSubtype = 39, ProductModel = "NALSCB96-120277-100-2400 D4i2CH-W", MinCurrent = 100, MaxCurrent = 2400 },
             new() { DriverType = 6, DriverSubtype = 40, ProductModel = "NALSCB96-347-100-2400 D4i-W", MinCurrent = 100, MaxCurrent = 2400 },
             new() { DriverType = 6, DriverSubtype = 41, ProductModel = "NALSCB96-347-100-2400 D4i2CH-W", MinCurrent = 100, MaxCurrent = 2400 },
             new() { DriverType = 6, DriverSubtype = 42, ProductModel = "NAFSCB30-120277-100-700 DALI-W", MinCurrent = 100, MaxCurrent = 700 },
             new() { DriverType = 6, DriverSubtype = 43, ProductModel = "NASFF50-120277-1400T-TRIMODE-WS/WB", MinCurrent = 700, MaxCurrent = 1400 , CanUpgrade = true},
             new() { DriverType = 6, DriverSubtype = 44, ProductModel = "NASFF15-120277-400T-TRIMODE-WS/WB", MinCurrent = 50, MaxCurrent = 400 , CanUpgrade = true},
             new() { DriverType = 6, DriverSubtype = 45, ProductModel = "NASFF30-120277-1050T-TRIMODE-WS/WB", MinCurrent = 350, MaxCurrent = 1050 , CanUpgrade = true},
        };
        /// <summary>
        /// Returns null when no entry has the pair, since ProductIdent is a class and
        /// FirstOrDefault yields its default; callers must check before reading fields. Example:
        /// (6, 43) gives the record with MinCurrent 700, MaxCurrent 1400 and CanUpgrade true. Both
        /// (6, 46) and (1, 10) give null, even though (1, 10) is in the BLE table.
        /// </summary>
        public static ProductIdent GetProduct(int driverType, int driverSubtype)
        {
            var productInfo = list.FirstOrDefault(p => p.DriverType == driverType && p.DriverSubtype == driverSubtype);
            return productInfo;
        }

        public static List<ProductIdent> GetTwoWireProducts()
        {
            // Returns the same list GetProduct searches, and GetProduct likewise returns the
            // stored record, so changing either the list or a returned object alters every later
            // lookup in the process.
            return list;
        }
    }
}
