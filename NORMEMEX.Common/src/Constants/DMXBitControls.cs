/*
 * Lists the two DMX bit-size options, index 0 for "8 Bit" and index 1 for "16 Bit", as items that
 * display like "1 (16 Bit)"; GetList returns a new list on each call.
 */
using System.Collections.Generic;

namespace NORMEMEX.Common.Constants
{
    public class DMXBitControls
    {
        public class Item
        {
            public int BitIndex { get; set; }
            public string BitSizeName { get; set; } = string.Empty; // e.g., "8 Bit", "16 Bit"

            public override string ToString() => $"{BitIndex} ({BitSizeName})";
        }

        public static List<Item> GetList()
        {
            return new List<Item>
            {
                new() { BitIndex = 0, BitSizeName = "8 Bit" },
                new() { BitIndex = 1, BitSizeName = "16 Bit" }
            };
        }
    }
}
