using System.Text.Json;
using PdfSharp.Pdf.Filters;
using NORMEMEX.Common.DMOs;
using System.Reflection.Metadata;
using HidApi;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using HidApi.Reactive;
using System.Reflection.Metadata.Ecma335;
using System.Reactive.Concurrency;
using System.Diagnostics.CodeAnalysis;
using NORMEMEX.Common.Product;
using System.Text.Json.Serialization;
using NORMEMEX.Common.Products;

namespace NORMEMEX.Common.Products
{
    [JsonSerializable(typeof(FeatureJsonIdent))]
    [JsonSerializable(typeof(BaseProductModel.BaseFeatureModel<DALIExtensionsDMO>))]
    [JsonSerializable(typeof(BaseProductModel.BaseFeatureModel<DMXExtensionsDMO>))]
    [JsonSerializable(typeof(BaseProductModel.BaseFeatureModel<NFCAExtensionsDMO>))]
    [JsonSerializable(typeof(BaseProductModel.BaseFeatureModel<NFCBExtensionsDMO>))]
    [JsonSerializable(typeof(BaseProductModel.BaseFeatureModel<FloorlampExtensionsDMO>))]
    public partial class ProductFeatures: JsonSerializerContext {}
}
