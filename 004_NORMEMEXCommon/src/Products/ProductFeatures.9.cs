namespace NORMEMEX.Common.Products;

using System.Text.Json.Serialization;

using Product;

using DMOs;

[JsonSerializable(typeof(FeatureJsonIdent))]
[JsonSerializable(typeof(BaseProductModel.BaseFeatureModel<DALIExtensionsDMO>))]
[JsonSerializable(typeof(BaseProductModel.BaseFeatureModel<DMXExtensionsDMO>))]
[JsonSerializable(typeof(BaseProductModel.BaseFeatureModel<NFCAExtensionsDMO>))]
[JsonSerializable(typeof(BaseProductModel.BaseFeatureModel<NFCBExtensionsDMO>))]
[JsonSerializable(typeof(BaseProductModel.BaseFeatureModel<FloorlampExtensionsDMO>))]
public partial class ProductFeatures : JsonSerializerContext;
