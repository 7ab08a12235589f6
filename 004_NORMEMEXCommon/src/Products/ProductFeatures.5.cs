using NORMEMEX.Common.DMOs;
using System.Diagnostics.CodeAnalysis;
using System.Text.Json.Serialization;

namespace NORMEMEX.Common.Products
{
    [JsonSerializable(typeof(Product.FeatureJsonIdent))]
    [JsonSerializable(typeof(BaseProductModel.BaseFeatureModel<DALIExtensionsDMO>))]
    [JsonSerializable(typeof(BaseProductModel.BaseFeatureModel<DMXExtensionsDMO>))]
    [JsonSerializable(typeof(BaseProductModel.BaseFeatureModel<NFCAExtensionsDMO>))]
    [JsonSerializable(typeof(BaseProductModel.BaseFeatureModel<NFCBExtensionsDMO>))]
    [JsonSerializable(typeof(BaseProductModel.BaseFeatureModel<FloorlampExtensionsDMO>))]
    [SuppressMessage("AOT", "IL3050")]
    public partial class ProductFeatures : JsonSerializerContext
    {

    }
}
