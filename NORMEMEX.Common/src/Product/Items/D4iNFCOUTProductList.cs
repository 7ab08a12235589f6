/*
 * GetList builds a new List<ulong> of nine fixed numeric codes on every call, so a caller may
 * change its copy without affecting later calls.
 */
using System.Collections.Generic;

namespace NORMEMEX.Common.Product.Items
{
    public class D4iNFCOUTProductList
    {
        public static List<ulong> GetList()
        {
            return [
                6973969163410,
                6973969163427,
                6973969163458,
                6973969163465,
                6973969163472,
                6973969163489,
                6973969163496,
                6978852111011,
                6978852110991,
                ];
        }
    }
}
