/*
 * Same pair-lookup pattern with one entry, DriverType 1 and DriverSubtype 16; both Is010VProduct
 * overloads match only that pair, which also appears in SpecialProductList with
 * SupportDT8ModeChange set.
 */
using System.Collections.Generic;

namespace NORMEMEX.Common.Product.Items
{
    public class P010VProductList
    {
        private static readonly List<ProductIdent> list = new()
        {
             new() { DriverType = 1, DriverSubtype = 16},
        };

        public static bool Is010VProduct(ProductIdent ident)
        {
            return list.Exists(x => x.DriverType == ident.DriverType && x.DriverSubtype == ident.DriverSubtype);
        }

        public static bool Is010VProduct(int DriverType, int DriverSubtype)
        {
            return list.Exists(x => x.DriverType == DriverType && x.DriverSubtype == DriverSubtype);
        }

        public static List<ProductIdent> Get010VProducts()
        {
            return list;
        }
    }
}
