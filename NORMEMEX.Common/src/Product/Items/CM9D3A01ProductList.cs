/*
 * Same pair-lookup pattern with a single entry, DriverType 1 and DriverSubtype 23, so both
 * IsCM9D3A01Product overloads return true only for that pair; GetCM9D3A01Products returns the live
 * list.
 */
using System.Collections.Generic;

namespace NORMEMEX.Common.Product.Items
{
    public class CM9D3A01ProductList
    {
        private static readonly List<ProductIdent> list = new()
        {
             new() { DriverType = 1, DriverSubtype = 23},
        };

        public static bool IsCM9D3A01Product(ProductIdent ident)
        {
            return list.Exists(x => x.DriverType == ident.DriverType && x.DriverSubtype == ident.DriverSubtype);
        }

        public static bool IsCM9D3A01Product(int DriverType, int DriverSubtype)
        {
            return list.Exists(x => x.DriverType == DriverType && x.DriverSubtype == DriverSubtype);
        }

        public static List<ProductIdent> GetCM9D3A01Products()
        {
            return list;
        }
    }
}
