/*
 * Provides a fixed table of sixteen fade-time choices, pairing gears 0 to 15 with duration labels
 * from "None" to "90.5s", listed in gear order so each list index equals its gear.
 */
using System.Collections.Generic;

namespace NORMEMEX.Common.Constants
{
    public class DALIFadeTimeSteps
    {
        public class Item
        {
            public int gear { get; set; }
            public string steps { get; set; } = string.Empty;
            /// <summary>
            /// Renders an entry for display, e.g. gear 4 gives "4 (2s)".
            /// </summary>
            public override string ToString() => $"{gear} ({steps})";
        }

        public static List<Item> GetList()
        {
            // Each call allocates a fresh list, so edits by one caller never reach another.
            return new List<Item>([
                new() { gear = 0,  steps = "None" },
                new() { gear = 1,  steps = "0.7s" },
                new() { gear = 2,  steps = "1s" },
                new() { gear = 3,  steps = "1.4s" },
                new() { gear = 4,  steps = "2s" },
                new() { gear = 5,  steps = "2.8s" },
                new() { gear = 6,  steps = "4s" },
                new() { gear = 7,  steps = "5.6s" },
                new() { gear = 8,  steps = "8s" },
                new() { gear = 9,  steps = "11.3s" },
                new() { gear = 10, steps = "16s" },
                new() { gear = 11, steps = "22.6s" },
                new() { gear = 12, steps = "32s" },
                new() { gear = 13, steps = "45.2s" },
                new() { gear = 14, steps = "64s" },
                new() { gear = 15, steps = "90.5s" },
            ]);
        }
    }
}
