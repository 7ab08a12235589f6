/*
 * Loads a list of DALI gear feature records from an encrypted file and looks them up by GTIN. Load
 * reads the whole file, decodes it with EmfHandler using the key and IV from EmfFileKeys, and
 * deserializes only the first plain content entry as JSON through the source-generated context
 * that this class itself is. On success the new list replaces the held one. Find and GetVendor
 * read whatever list is held, which until a successful Load is the default list.
 */
using NORMEMEX.Common.EMF;

namespace NORMEMEX.Common.Product
{
    [global::System.Text.Json.Serialization.JsonSerializable(typeof(global::System.Collections.Generic.List<global::NORMEMEX.Common.Product.DALIGearFeatureItem>))]
    [global::System.Text.Json.Serialization.JsonSerializable(typeof(global::NORMEMEX.Common.Product.DALIGearFeatureList))]
    public partial class ProductDALIGears : global::System.Text.Json.Serialization.JsonSerializerContext
    {
        /// <summary>
        /// The default list has an empty SubFolder, so before a successful Load, Find returns null
        /// and GetVendor returns the default vendor.
        /// </summary>
        private Product.DALIGearFeatureList daliGearFeatureList = new Product.DALIGearFeatureList();

        public string GetVendor()
        {
            return daliGearFeatureList.Vendor;
        } // GetVendor()

        public DALIGearFeatureItem? Find( ulong gtin)
        {
            // This is a linear scan. If several items share a GTIN, the first in list order wins;
            // if none matches, the result is null.
            return daliGearFeatureList.SubFolder.FirstOrDefault(x => x.GTIN == gtin);    
        } // Find()

        public bool Load(string path)
        {
            // File read errors propagate as exceptions rather than producing false.
            var data = System.IO.File.ReadAllBytes(path);
            var eo = EmfHandler.Decode(data, EmfFileKeys.GetKey(), EmfFileKeys.GetIV());
            // Entries after the first are ignored. With no entries, the held list stays unchanged.
            if(eo.plainContents.Count > 0) {
                // Uses generated metadata from this context's Default instance instead of
                // reflection.
                var res = System.Text.Json.JsonSerializer.Deserialize<DALIGearFeatureList>(eo.plainContents[0],
                    Product.ProductDALIGears.Default.DALIGearFeatureList);
                // A JSON literal null deserializes to null, which keeps the old list.
                if(res == null)
                    return false;
                daliGearFeatureList = res;
                return true;
            }
            return false;
        } // Load()
           
    }

    public class DALIGearFeatureItem
    {
        public string Name { get; set; } = string.Empty;
        public ulong GTIN { get; set; } = 0;
        public UInt32 Voltage { get; set; } = 220;
        public string OutPutType { get; set; }  = "CC";
        public int MaxAOC {get; set; } = 1000; 
        public int MinAOC { get; set; } = 500;
        public int SupportIAP { get; set; } = 0;
        public int SupportMB14 { get; set; } = 0;
        public int SupportMB18 { get; set; } = 0;
        public int SupportOperationMode { get; set; } = 0;
        public int SupportMB69 { get; set; } = 0;
        public int SupportMB123 { get; set; } = 0;
        public int SupportPart250 { get; set; } = 0;
        public int SupportPart251 { get; set; } = 0;
        public int SupportPart252 { get; set; } = 0;
        public int SupportPart253 { get; set; } = 0;
        public int LinearMinLevel { get; set; } = 0;
        /// <summary>
        /// When the JSON omits Date, it is set at construction to the current UTC time, formatted
        /// with the current culture.
        /// </summary>
        public string Date { get; set; } = DateTime.UtcNow.ToString();
    } // DALIGearFeatureItem

    public class DALIGearFeatureList
    {
        public string Vendor { get; set; } = ProductVendor.Signify;
        public List<DALIGearFeatureItem> SubFolder { get; set; } = new();
    } // DALIGearFeatureList

} // NORMEMEX.Common.Product
