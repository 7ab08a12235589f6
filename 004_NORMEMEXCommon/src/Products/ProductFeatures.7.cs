namespace NORMEMEX.Common.Products;


using NORMEMEX.Common.DMOs;
using NORMEMEX.Common.Product;
using System.Text.Json.Serialization;


[JsonSerializable(typeof(FeatureJsonIdent))]
[JsonSerializable(typeof(BaseProductModel.BaseFeatureModel<DALIExtensionsDMO>))]
[JsonSerializable(typeof(BaseProductModel.BaseFeatureModel<DMXExtensionsDMO>))]
[JsonSerializable(typeof(BaseProductModel.BaseFeatureModel<NFCAExtensionsDMO>))]
[JsonSerializable(typeof(BaseProductModel.BaseFeatureModel<NFCBExtensionsDMO>))]
[JsonSerializable(typeof(BaseProductModel.BaseFeatureModel<FloorlampExtensionsDMO>))]
public partial class ProductFeatures : JsonSerializerContext
{
}
