/*
 * Lists driver pairs with per-product feature flags; GetSpecialProducts returns the shared list
 * and callers search it themselves, with any flag an entry leaves unset reading false.
 */
using System.Collections.Generic;

namespace NORMEMEX.Common.Product.Items
{
    public class SpecialProductList
    {
        /// <summary>
        /// Being a struct, every element read from the list is a copy, so setting a property on it
        /// leaves the stored entry unchanged.
        /// </summary>
        public struct SpecialProductItem
        {
            public int DriverType { get; set; }
            public int DriverSubtype { get; set; }
            public bool SupportDT8ModeChange { get; set; }
            public bool DT8ProductOnlyOneChannelAOC { get; set; }
            public bool SupportColorTemperature { get; set; }          // 是否支持色温设置
        }

        /// <summary>
        /// Only (2,75) and (1,37) set DT8ProductOnlyOneChannelAOC, and both leave
        /// SupportDT8ModeChange false; the first three entries allow mode change.
        /// </summary>
        private static readonly List<SpecialProductItem> list = new()
        {
            new SpecialProductItem() { DriverType = 2, DriverSubtype = 68, SupportDT8ModeChange = true, SupportColorTemperature = true },
            new SpecialProductItem() { DriverType = 1, DriverSubtype = 16,  SupportDT8ModeChange = true, SupportColorTemperature = false },
            new SpecialProductItem() { DriverType = 2, DriverSubtype = 72, SupportDT8ModeChange = true, SupportColorTemperature = true },
            new SpecialProductItem() { DriverType = 2, DriverSubtype = 75, SupportDT8ModeChange = false, SupportColorTemperature = true, DT8ProductOnlyOneChannelAOC = true },
            new SpecialProductItem() { DriverType = 1, DriverSubtype = 37, SupportDT8ModeChange = false, SupportColorTemperature = true, DT8ProductOnlyOneChannelAOC = true },
        };

        public static List<SpecialProductItem> GetSpecialProducts()
        {
            return list;
        }
    }
}
