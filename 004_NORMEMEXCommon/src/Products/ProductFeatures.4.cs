using BaseProductModel;

using NORMEMEX.Common.DMOs;

using System.Text.Json.Serialization;

namespace NORMEMEX.Common.Products
{
    [JsonSerializable(typeof(BaseFeatureModel<DALIExtensionsDMO>))]
    [JsonSerializable(typeof(BaseFeatureModel<DMXExtensionsDMO>))]
    [JsonSerializable(typeof(BaseFeatureModel<NFCBExtensionsDMO>))]
    [JsonSerializable(typeof(BaseFeatureModel<NFCAExtensionsDMO>))]
    [JsonSerializable(typeof(BaseFeatureModel<FloorlampExtensionsDMO>))]
    [JsonSerializable(typeof(NORMEMEX.Common.Product.FeatureJsonIdent))]
    public partial class ProductFeatures : JsonSerializerContext { }
}
