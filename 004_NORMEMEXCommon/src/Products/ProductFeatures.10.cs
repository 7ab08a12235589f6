using System.Collections.Generic;
using NORMEMEX.Common.DMOs;
using NORMEMEX.Common.Products.Driver.NFC.B;
using JsonSerializer = System.Text.Json.JsonSerializer;

namespace NORMEMEX.Common.Products
{
    [System.Text.Json.Serialization.JsonSerializable(typeof(NORMEMEX.Common.Product.FeatureJsonIdent))]
    [System.Text.Json.Serialization.JsonSerializable(typeof(BaseProductModel.BaseFeatureModel<DALIExtensionsDMO>))]
    [System.Text.Json.Serialization.JsonSerializable(typeof(BaseProductModel.BaseFeatureModel<DMXExtensionsDMO>))]
    [System.Text.Json.Serialization.JsonSerializable(typeof(BaseProductModel.BaseFeatureModel<NFCAExtensionsDMO>))]
    [System.Text.Json.Serialization.JsonSerializable(typeof(BaseProductModel.BaseFeatureModel<NFCBExtensionsDMO>))]
    [System.Text.Json.Serialization.JsonSerializable(typeof(BaseProductModel.BaseFeatureModel<FloorlampExtensionsDMO>))]
    public partial class ProductFeatures : System.Text.Json.Serialization.JsonSerializerContext
    {
        /// <summary>
        /// Pairs feature items of one extension type with the product records that share their
        /// trade item number, filling data with merged entries.
        /// </summary>
        private sealed class ProductDataCollector<T>
        {
            public List<ProductsDMO> products;

            public List<BaseProductModel.DataModel<T>> data;

            internal void AddProductData(T item)
            {
            	// The GTIN is read by reflection from a property named exactly "gtin"; a null
            	// item, a missing property or a non-string value gives null here.
            	string gtinFromT = item?.GetType().GetProperty("gtin")?.GetValue(item) as string;
            	// Only the first product with an equal gtin is used, so duplicate records after it
            	// are ignored.
            	ProductsDMO product = products.Find((ProductsDMO x) => x.gtin == gtinFromT);
            	// Items with no matching product are dropped without error, so data can end up
            	// shorter than the item list.
            	if (product != null)
            	{
            		// products and data must be set before this call, or it throws.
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
