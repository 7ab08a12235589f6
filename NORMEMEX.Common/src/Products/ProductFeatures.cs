/*
 * Holds five per-driver product catalogs (DALI, DMX, floorlamp, NFC-A, NFC-B) and fills them from
 * one of two sources. One source is an SQLite database, where each extension table is joined by
 * gtin to the shared products table. The other is an encrypted file whose decoded parts are JSON
 * documents. The class is also the System.Text.Json source-generation context, so the
 * JsonSerializable attributes on it produce the type info Load deserializes with. LoadEdb replaces
 * all five properties and Load only those named in the file; then Exists and the two Find
 * overloads pick one catalog by driver type or by extension type and search its data list.
 */
using NORMEMEX.Common.DMOs;
using NORMEMEX.Common.EMF;
using NORMEMEX.Common.SQLite;
using NORMEMEX.Common.Product;

using System;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Collections.Generic;
using System.Text;
using System.Text.Json;
using System.Text.Json.Serialization;
using static NORMEMEX.Common.Products.BaseProductModel;
using static NORMEMEX.Common.Products.ProductTypes;

namespace NORMEMEX.Common.Products
{
    [JsonSerializable(typeof(FeatureJsonIdent))]
    [JsonSerializable(typeof(BaseProductModel.BaseFeatureModel<DALIExtensionsDMO>))]
    [JsonSerializable(typeof(BaseProductModel.BaseFeatureModel<DMXExtensionsDMO>))]
    [JsonSerializable(typeof(BaseProductModel.BaseFeatureModel<NFCAExtensionsDMO>))]
    [JsonSerializable(typeof(BaseProductModel.BaseFeatureModel<NFCBExtensionsDMO>))]
    [JsonSerializable(typeof(BaseProductModel.BaseFeatureModel<FloorlampExtensionsDMO>))]
    [SuppressMessage("AOT", "IL3050")]
    public partial class ProductFeatures : JsonSerializerContext
    {
        /// <summary>
        /// The five catalogs start as empty-constructed models, and a loader replaces a whole model
        /// rather than merging rows into it.
        /// </summary>
        public BaseFeatureModel<DALIExtensionsDMO> DALIFeatures { get; set; } = new BaseFeatureModel<DALIExtensionsDMO>();

        public BaseFeatureModel<DMXExtensionsDMO> DMXFeatures { get; set; } = new BaseFeatureModel<DMXExtensionsDMO>();

        public BaseFeatureModel<FloorlampExtensionsDMO> FLFeatures { get; set; } = new BaseFeatureModel<FloorlampExtensionsDMO>();

        public BaseFeatureModel<NFCAExtensionsDMO> NFCAFeatures { get; set; } = new BaseFeatureModel<NFCAExtensionsDMO>();

        public BaseFeatureModel<NFCBExtensionsDMO> NFCBFeatures { get; set; } = new BaseFeatureModel<NFCBExtensionsDMO>();


        /// <summary>
        /// Builds one DataModel per extension row by copying the shared columns from the products
        /// row with the same gtin. Extension rows whose gtin has no matching product
        /// are dropped silently, so the result can be shorter than values. If several products
        /// share a gtin, only the first in list order is used.
        /// </summary>
        private List<BaseProductModel.DataModel<T>> _Parse<T>(List<ProductsDMO> products, List<T> values)
        {
            // The collector carries the shared products list and an output list, and ForEach feeds
            // it the extension rows in order, so the output keeps the order of values. For
            // example, extension gtins [A, B, C] against products holding only A and C give data
            // for A then C.
            var collector = new ProductDataCollector<T> { products = products, data = new List<DataModel<T>>() };
            values.ForEach(collector.AddProductData);
            return collector.data;
        }

        /// <summary>
        /// These attributes keep the public properties of the row and JSON types from being
        /// trimmed, since SQLite query mapping and the gtin lookup in AddProductData reach them by
        /// reflection.
        /// </summary>
        [DynamicDependency(DynamicallyAccessedMemberTypes.PublicProperties, typeof(FeatureJsonIdent))]
        [DynamicDependency(DynamicallyAccessedMemberTypes.PublicProperties, typeof(BaseDMO))]
        [DynamicDependency(DynamicallyAccessedMemberTypes.PublicProperties, typeof(ProductsDMO))]
        [DynamicDependency(DynamicallyAccessedMemberTypes.PublicProperties, typeof(DALIExtensionsDMO))]
        [DynamicDependency(DynamicallyAccessedMemberTypes.PublicProperties, typeof(DMXExtensionsDMO))]
        [DynamicDependency(DynamicallyAccessedMemberTypes.PublicProperties, typeof(FloorlampExtensionsDMO))]
        [DynamicDependency(DynamicallyAccessedMemberTypes.PublicProperties, typeof(NFCAExtensionsDMO))]
        [DynamicDependency(DynamicallyAccessedMemberTypes.PublicProperties, typeof(NFCBExtensionsDMO))]

        public bool LoadEdb(string path)
        {
            byte[] key = UTF8Encoding.UTF8.GetBytes("<EDB_DATABASE_KEY>");

            // The key is turned into UTF-8 bytes and back into a string, which is what
            // SQLiteConnectionString receives with the path.
            SQLiteConnectionString connectionString = new SQLiteConnectionString(path, UTF8Encoding.UTF8.GetString(key));
            SQLiteConnection connection = new SQLiteConnection(connectionString);

            string ProductQuery = "select * from products";

            string DaliQuery = "select * from dali_extensions";
            string FlQuery = "select * from floorlamp_extensions";
            string DmxQuery = "select * from dmx_extensions";
            string NfcaQuery = "select * from nfca_extensions";
            string NfcbQuery = "select * from nfcb_extensions";

            // The products table is read once and reused as the join source for all five extension
            // tables below.
            List<ProductsDMO> ProductRes = connection.Query<ProductsDMO>(ProductQuery);

            List<DALIExtensionsDMO> DaliRes = connection.Query<DALIExtensionsDMO>(DaliQuery);
            List<DMXExtensionsDMO> DmxRes = connection.Query<DMXExtensionsDMO>(DmxQuery);
            List<FloorlampExtensionsDMO> FlRes = connection.Query<FloorlampExtensionsDMO>(FlQuery);
            List<NFCAExtensionsDMO> NfcaRes = connection.Query<NFCAExtensionsDMO>(NfcaQuery);
            List<NFCBExtensionsDMO> NfcbRes = connection.Query<NFCBExtensionsDMO>(NfcbQuery);

            // Each catalog is rebuilt from a new model, so rows from any earlier Load or LoadEdb
            // are discarded rather than merged.
            DALIFeatures = new BaseFeatureModel<DALIExtensionsDMO>();

            DALIFeatures.name = "DALI-Products";
            // The type strings set here are the same values Load switches on, so a model written
            // out after LoadEdb is routed back to the same property.
            DALIFeatures.type = "dali";
            DALIFeatures.data = _Parse(ProductRes, DaliRes);

            DMXFeatures = new BaseFeatureModel<DMXExtensionsDMO>();

            DMXFeatures.name = "DMX-Products";
            DMXFeatures.type = "dmx";
            DMXFeatures.data = _Parse(ProductRes, DmxRes);

            FLFeatures = new BaseFeatureModel<FloorlampExtensionsDMO>();

            FLFeatures.name = "FLOORLAMP-Products";
            FLFeatures.type = "floorlamp";
            FLFeatures.data = _Parse(ProductRes, FlRes);

            NFCAFeatures = new BaseFeatureModel<NFCAExtensionsDMO>();

            NFCAFeatures.name = "NFCA-Products";
            NFCAFeatures.type = "nfca";
            NFCAFeatures.data = _Parse(ProductRes, NfcaRes);

            NFCBFeatures = new BaseFeatureModel<NFCBExtensionsDMO>();

            NFCBFeatures.name = "NFCB-Products";
            NFCBFeatures.type = "nfcb";
            NFCBFeatures.data = _Parse(ProductRes, NfcbRes);

            // The connection is closed only after every query has run, because all six result
            // lists are read through it.
            connection.Close();

            return true;
        }

        [DynamicDependency(DynamicallyAccessedMemberTypes.PublicProperties, typeof(FeatureJsonIdent))]
        [DynamicDependency(DynamicallyAccessedMemberTypes.PublicProperties, typeof(BaseDMO))]
        [DynamicDependency(DynamicallyAccessedMemberTypes.PublicProperties, typeof(ProductsDMO))]
        [DynamicDependency(DynamicallyAccessedMemberTypes.PublicProperties, typeof(DALIExtensionsDMO))]
        [DynamicDependency(DynamicallyAccessedMemberTypes.PublicProperties, typeof(DMXExtensionsDMO))]
        [DynamicDependency(DynamicallyAccessedMemberTypes.PublicProperties, typeof(FloorlampExtensionsDMO))]
        [DynamicDependency(DynamicallyAccessedMemberTypes.PublicProperties, typeof(NFCAExtensionsDMO))]
        [DynamicDependency(DynamicallyAccessedMemberTypes.PublicProperties, typeof(NFCBExtensionsDMO))]
        public bool Load(string path) 
        {

            // The whole file is read into memory and decoded with the fixed EMF key and IV; each
            // entry of plainContents is treated as one JSON document.
            byte[] bytes = System.IO.File.ReadAllBytes(path);
            EmfHandler.EmfObject json = EmfHandler.Decode(bytes, EmfFileKeys.GetKey(), EmfFileKeys.GetIV());
            json.plainContents.ForEach(plainText =>
            {
                // Each document is first read only as a FeatureJsonIdent to learn its type, then
                // read a second time below as the matching feature model.
                FeatureJsonIdent ident = JsonSerializer.Deserialize(plainText, ProductFeatures.Default.FeatureJsonIdent);

                // Only the property for the matching type is replaced, so catalogs missing from
                // the file keep their earlier contents. If two documents share a type, the later
                // one wins, and an unrecognized type is skipped without a message.
                if (ident.type == "dali")
                {
                    BaseFeatureModel<DALIExtensionsDMO>? Dmx = JsonSerializer.Deserialize(plainText, ProductFeatures.Default.BaseFeatureModelDALIExtensionsDMO);
                    // A null result keeps the old DALI catalog and only logs the error.
                    if (Dmx != null) DALIFeatures = Dmx;
                    else
                        NORMEMEX.Common.Utils.LogHelper.PrintError("Load DALI File was occured an error.");
                }
                else if (ident.type == "dmx")
                {
                    BaseFeatureModel<DMXExtensionsDMO>? Dmx = JsonSerializer.Deserialize(plainText, ProductFeatures.Default.BaseFeatureModelDMXExtensionsDMO);
                    if (Dmx != null) DMXFeatures = Dmx;
                    else
                        NORMEMEX.Common.Utils.LogHelper.PrintError("Load DMX File was occured an error.");
                }
                else if (ident.type == "nfca")
                {
                    BaseFeatureModel<NFCAExtensionsDMO>? Nfca = JsonSerializer.Deserialize(plainText, ProductFeatures.Default.BaseFeatureModelNFCAExtensionsDMO);
                    if (Nfca != null) NFCAFeatures = Nfca;
                    else
                        NORMEMEX.Common.Utils.LogHelper.PrintError("Load NFC-A File was occured an error.");
                }
                else if (ident.type == "nfcb")
                {
                    BaseFeatureModel<NFCBExtensionsDMO>? Nfcb = JsonSerializer.Deserialize(plainText, ProductFeatures.Default.BaseFeatureModelNFCBExtensionsDMO);
                    if (Nfcb != null) NFCBFeatures = Nfcb;
                    else
                        NORMEMEX.Common.Utils.LogHelper.PrintError("Load NFC-B File was occured an error.");
                }
                else if (ident.type == "floorlamp")
                {
                    BaseFeatureModel<FloorlampExtensionsDMO>? Floorlamp = JsonSerializer.Deserialize(plainText, ProductFeatures.Default.BaseFeatureModelFloorlampExtensionsDMO);
                    if (Floorlamp != null) FLFeatures = Floorlamp;
                    else
                        NORMEMEX.Common.Utils.LogHelper.PrintError("Load FLOORLAMP File was occured an error.");
                }
            });

            // The result is true once the ForEach has run, whether or not any document matched a
            // known type.
            return true;
        }

        public bool Exists(int driverType, int driverSubType)
        {

            // The driver type picks the catalog. Within it both driver_type and driver_subtype
            // must match, so an unknown driver type or a subtype absent from that catalog gives
            // false.
            if (driverType == ProductDriverType.NFC_FLOOR_LAMP.GetHashCode())
            {
                // List.Exists stops at the first row where both numbers match.
                return FLFeatures.data.Exists((x) => x.driver_type == driverType && x.driver_subtype == driverSubType);
            }
            else if (driverType == ProductDriverType.NFC_DMX.GetHashCode())
            {
                return DMXFeatures.data.Exists((x) => x.driver_type == driverType && x.driver_subtype == driverSubType);
            }
            else if (driverType == ProductDriverType.NFC_DALI.GetHashCode())
            {
                return DALIFeatures.data.Exists((x) => x.driver_type == driverType && x.driver_subtype == driverSubType);
            }
            else if (driverType == ProductDriverType.NFC_A.GetHashCode())
            {
                return NFCAFeatures.data.Exists((x) => x.driver_type == driverType && x.driver_subtype == driverSubType);
            }
            else if (driverType == ProductDriverType.NFC_B.GetHashCode())
            {
                return NFCBFeatures.data.Exists((x) => x.driver_type == driverType && x.driver_subtype == driverSubType);
            }

            return false;
        }

        /// <summary>
        /// Picks the catalog by comparing only the simple name of T with each extension type name;
        /// a T matching none of them returns default, which is null.
        /// </summary>
        public BaseProductModel.DataModel<T>? Find<T>(String gtin)
        {
            if(typeof(T).Name.Equals(typeof(FloorlampExtensionsDMO).Name))
            {
                // The cast through object lets the concrete DataModel list result be returned as
                // DataModel<T>; when List.Find matches nothing it returns null, and the cast
                // passes that null through.
                return (BaseProductModel.DataModel<T>)(object)FLFeatures.data.Find((x) => x.gtin == gtin);
            }
            else if (typeof(T).Name.Equals(typeof(DMXExtensionsDMO).Name))
            {
                return (BaseProductModel.DataModel<T>)(object)DMXFeatures.data.Find((x) => x.gtin == gtin);
            }
            else if (typeof(T).Name.Equals(typeof(DALIExtensionsDMO).Name))
            {
                return (BaseProductModel.DataModel<T>)(object)DALIFeatures.data.Find((x) => x.gtin == gtin);
            }
            else if (typeof(T).Name.Equals(typeof(NFCAExtensionsDMO).Name))
            {
                return (BaseProductModel.DataModel<T>)(object)NFCAFeatures.data.Find((x) => x.gtin == gtin);
            }
            else if (typeof(T).Name.Equals(typeof(NFCBExtensionsDMO).Name))
            {
                return (BaseProductModel.DataModel<T>)(object)NFCBFeatures.data.Find((x) => x.gtin == gtin);
            }

            return default;
        }

        /// <summary>
        /// Same type dispatch as the gtin overload, but a row must match both driver numbers, and
        /// the first matching row in list order is returned.
        /// </summary>
        public BaseProductModel.DataModel<T>? Find<T>(int driverType, int driverSubType)
        {
            if (typeof(T).Name.Equals(typeof(FloorlampExtensionsDMO).Name))
            {
                return (BaseProductModel.DataModel<T>)(object)FLFeatures.data.Find((x) => x.driver_type == driverType && x.driver_subtype == driverSubType);
            }
            else if (typeof(T).Name.Equals(typeof(DMXExtensionsDMO).Name))
            {
                return (BaseProductModel.DataModel<T>)(object)DMXFeatures.data.Find((x) => x.driver_type == driverType && x.driver_subtype == driverSubType);
            }
            else if (typeof(T).Name.Equals(typeof(DALIExtensionsDMO).Name))
            {
                return (BaseProductModel.DataModel<T>)(object)DALIFeatures.data.Find((x) => x.driver_type == driverType && x.driver_subtype == driverSubType);
            }
            else if (typeof(T).Name.Equals(typeof(NFCAExtensionsDMO).Name))
            {
                return (BaseProductModel.DataModel<T>)(object)NFCAFeatures.data.Find((x) => x.driver_type == driverType && x.driver_subtype == driverSubType);
            }
            else if (typeof(T).Name.Equals(typeof(NFCBExtensionsDMO).Name))
            {
                return (BaseProductModel.DataModel<T>)(object)NFCBFeatures.data.Find((x) => x.driver_type == driverType && x.driver_subtype == driverSubType);
            }

            return default;
        }

        /// <summary>
        /// Helper for _Parse that holds the join state so AddProductData can be handed to
        /// List.ForEach as a method group.
        /// </summary>
        private sealed class ProductDataCollector<T>
        {
            public List<ProductsDMO> products;

            public List<BaseProductModel.DataModel<T>> data;

            internal void AddProductData(T item)
            {
            	// The gtin is read by reflection, so T needs a public property named gtin holding
            	// a string. A null item, a missing property or a non-string value leaves gtinFromT
            	// null, and the lookup then matches the first product whose gtin is null, if any.
            	string gtinFromT = item?.GetType().GetProperty("gtin")?.GetValue(item) as string;
            	ProductsDMO product = products.Find((ProductsDMO x) => x.gtin == gtinFromT);
            	// Rows with no matching product add nothing, which is how _Parse drops unmatched
            	// extension rows.
            	if (product != null)
            	{
            		// The common electrical and model columns come from the products row and the
            		// type-specific row is kept whole as extensions, so one DataModel combines
            		// both tables for a gtin.
            		data.Add(new BaseProductModel.DataModel<T>
            		{
            			gtin              = product.gtin,
            			driver_type       = product.driver_type,
            			driver_subtype    = product.driver_subtype,
            			chip_model        = product.chip_model,
            			product_model     = product.product_model,
            			current_unit      = product.current_unit,
            			voltage_unit      = product.voltage_unit,
            			min_current       = product.min_current,
            			max_current       = product.max_current,
            			min_voltage       = product.min_voltage,
            			max_voltage       = product.max_voltage,
            			extensions        = item
            		});
            	}
            }
        }
    }
}
