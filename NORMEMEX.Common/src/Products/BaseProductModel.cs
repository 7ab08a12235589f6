/*
 * Declares generic containers for product data. A BaseFeatureModel<T> groups named, typed
 * DataModel<T> rows. Each row carries fixed identity and electrical fields plus a caller-chosen
 * extensions payload of type T.
 */
using System.Collections.Generic;

namespace NORMEMEX.Common.Products
{
    public class BaseProductModel
    {
        /// <summary>
        /// Being a struct, a row read from the data list is a copy, so changing a property on it
        /// does not update the stored row.
        /// </summary>
        public struct DataModel<T>
        {
            public string current_unit { get; set; }
            public string voltage_unit { get; set; }
            public string gtin { get; set; }
            public int driver_type { get; set; }
            public int driver_subtype { get; set; }
            public string chip_model { get; set; }
            public string product_model { get; set; }   
            public int min_current { get; set; }
            public int max_current { get; set; }
            public int min_voltage { get; set; }
            public int max_voltage { get; set; }
            /// <summary>
            /// The product's logical control gear count in memory bank 0, telling variants of one
            /// model apart.
            /// </summary>
            public long code_for_tests { get; set; }
            public T extensions { get; set; }
        }

        public class BaseFeatureModel<T>
        {
            public string name { get; set; } = string.Empty;
            public string type { get; set; } = string.Empty;
            /// <summary>
            /// Starts as an empty list rather than null, so callers can add rows or enumerate
            /// without a null check unless they assign null.
            /// </summary>
            public List<DataModel<T>> data { get; set; } = new();
        }
    }
}
