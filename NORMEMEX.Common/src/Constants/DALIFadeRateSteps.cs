/*
 * Provides a fixed table of sixteen fade-rate choices, pairing each integer gear from 0 to 15 with
 * a display label; GetList builds the table and Item.ToString formats one entry for display.
 */
using System.Collections.Generic;

namespace NORMEMEX.Common.Constants
{
    public class DALIFadeRateSteps
    {
        public class Item
        {
            public int gear { get; set; }
            public string steps { get; set; } = string.Empty;
            /// <summary>
            /// Formats as the gear followed by the label in parentheses, e.g. gear 3 gives "3 (179
            /// Steps/s)".
            /// </summary>
            public override string ToString() => $"{gear} ({steps})";
        }

        public static List<Item> GetList()
        {
            // A new list is built on every call, so callers may change it freely; entries are in
            // gear order, so the list index equals the gear.
            return new List<Item>([
                new() { gear = 0, steps = "None" },
                new() { gear = 1, steps = "358 Steps/s" },
                new() { gear = 2, steps = "253 Steps/s" },
                new() { gear = 3, steps = "179 Steps/s" },
                new() { gear = 4, steps = "127 Steps/s" },
                new() { gear = 5, steps = "89 Steps/s" },
                new() { gear = 6, steps = "63 Steps/s" },
                new() { gear = 7, steps = "45 Steps/s" },
                new() { gear = 8, steps = "32 Steps/s" },
                new() { gear = 9, steps = "22 Steps/s" },
                new() { gear = 10, steps = "16 Steps/s" },
                new() { gear = 11, steps = "11.2 Steps/s" },
                new() { gear = 12, steps = "7.9 Steps/s" },
                new() { gear = 13, steps = "5.6 Steps/s" },
                new() { gear = 14, steps = "4.0 Steps/s" },
                new() { gear = 15, steps = "2.8 Steps/s" },
            ]);
        }
    }
}
