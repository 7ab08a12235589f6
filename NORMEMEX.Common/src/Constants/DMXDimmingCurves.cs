/*
 * Lists four dimming-curve options, indices 0 to 3 from "Logarithmic" to "Square"; each GetList
 * call builds a new list, and ToString yields text such as "2 (Gamma 2.2)".
 */
using System.Collections.Generic;

namespace NORMEMEX.Common.Constants
{
    public class DMXDimmingCurves
    {
        public class Item
        {
            public int CurveIndex { get; set; }
            public string CurveName { get; set; } = string.Empty; // e.g., "Logarithmic", "Linear", "Gamma 2.2", "Square"

            public override string ToString() => $"{CurveIndex} ({CurveName})";
        }
        /// <summary>
        /// Entries stay in index order, so the list position matches CurveIndex.
        /// </summary>
        public static List<Item> GetList()
        {
            return new List<Item>
            {
                new() { CurveIndex = 0, CurveName = "Logarithmic" },
                new() { CurveIndex = 1, CurveName = "Linear" },
                new() { CurveIndex = 2, CurveName = "Gamma 2.2" },
                new() { CurveIndex = 3, CurveName = "Square" }
            };
        }
    }
}
