/*
 * IsMatch reports whether gtin equals one of six fixed long values by linear scan; GetProducts
 * returns that same static list, so edits through it change later IsMatch results.
 */
using System.Collections.Generic;

namespace NORMEMEX.Common.Product.Items
{
    public class DT8ForDALIInterfaceProductList
    {
        private static readonly List<long> list = new()
        {
            6973969161041,
            6973969160907,
            6973969161065,
            6973969161072,
            6973969161089,
            6973969161096,
        };

        public static bool IsMatch(long gtin)
        {
            return list.Exists(x => x == gtin);
        }

        public static List<long> GetProducts()
        {
            return list;
        }
    }
}
