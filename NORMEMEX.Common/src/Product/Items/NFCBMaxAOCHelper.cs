/*
 * Maps a device subtype to a maximum AOC value; GetMaxAOC returns 0 for any subtype outside 1 to
 * 7, so 5 gives 1400 and 8 gives 0.
 */
using System.Collections.Generic;

namespace NORMEMEX.Common.Product.Items
{
    internal class NFCBMaxAOCHelper
    {
        private static readonly Dictionary<int, int> MaxAOCMap = new()
        {
            {  1, 700 },
            {  2, 400 },
            {  3, 400 },
            {  4, 850 },
            {  5, 1400 },
            {  6, 2000 },
            {  7, 2000 },
        };

        public static int GetMaxAOC(int deviceSubType)
        {
            return MaxAOCMap.TryGetValue(deviceSubType, out var aoc) ? aoc : 0;
        }
    }
}
