/*
 * Lists the three DMX dimming strategies, numbered 0 to 2, as items whose ToString gives text such
 * as "1 (DMX Dual)"; GetList returns a new list in number order on every call.
 */
using System.Collections.Generic;

namespace NORMEMEX.Common.Constants
{
    public class DMXDimmingStrategies
    {
        public class Item
        {
            public int Strategy { get; set; }
            public string StrategyName { get; set; } = string.Empty;

            public override string ToString() => $"{Strategy} ({StrategyName})";
        }

        public static List<Item> GetList()
        {
            return new List<Item>
            {
                new() { Strategy = 0, StrategyName = "DMX Tunable White Driver" },
                new() { Strategy = 1, StrategyName = "DMX Dual" },
                new() { Strategy = 2, StrategyName = "DMX Solo" }
            };
        }
    }
}
