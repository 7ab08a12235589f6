using System;
using System.Collections.Generic;

namespace NORMEMEX.Common.Product
{
    /// <summary>
    /// Name/type pair describing one feature entry.
    /// </summary>
    public struct FeatureJsonIdent
    {
        public string name { get; set; }

        public string type { get; set; }
    }

    /// <summary>
    /// One product's feature set keyed by GTIN; the Support fields are integer flags that default
    /// to 0.
    /// </summary>
    public class DALIGearFeatureItem
    {

        public  string Name { get; set; } = string.Empty;

        public  UInt64 GTIN { get; set; } = 0;

        public UInt32 Voltage { get; set; } = 0;

        public string OutPutType { get; set; } = string.Empty;

        public Int32 MaxAOC { get; set; } = 0;

        public Int32 MinAOC { get; set; } = 0;

        public Int32 SupportIAP { get; set; } = 0;

        public Int32 SupportMB14 { get; set; } = 0;

        public Int32 SupportMB18 { get; set; } = 0;

        public Int32 SupportOperationMode { get; set; } = 0;

        public Int32 SupportMB69 { get; set; } = 0;

        public Int32 SupportMB123 { get; set; } = 0;

        public Int32 SupportPart250 { get; set; } = 0;

        public Int32 SupportPart251 { get; set; } = 0;

        public Int32 SupportPart252 { get; set; } = 0;

        public Int32 SupportPart253 { get; set; } = 0;

        /// <summary>
        /// Defaults to 3 rather than 0 when the value is absent.
        /// </summary>
        public Int32 LinearMinLevel { get; set; } = 3;

        public string Date { get; set; } = String.Empty;

    }


    /// <summary>
    /// Vendor with the list of its products; SubFolder starts empty, never null.
    /// </summary>
    public class DALIGearFeatureList
    {
        public string Vendor { get; set; } = string.Empty;

        public List<DALIGearFeatureItem> SubFolder { get; set; } = new List<DALIGearFeatureItem>();
    }


}
