/*
 * Holds the product identity details shown for the selected device. The constructor fills the
 * display fields with the "---" placeholder and keeps the product feature lookup from the program
 * initializer. Update chooses an extension record type from the device type, reads the model and
 * current limits from that lookup, and then formats the firmware version or falls back to "---"
 * when the type or subtype is zero. GetBasicInfo copies the current fields into a BasicInfo, so it
 * reflects whatever the last Update left.
 */
using Avalonia.Controls;
using NORMEMEX.Common.DMOs;
using NORMEMEX.Common.Product;
using NORMEMEX.Common.Products;
using NORMEMEX.Common.Products.Interface;
using NORMEMEX.Common.Programs;
using NORMEMEX.Common.Constants;
using NORMEMEX.ViewModels.Controls.Configs;
using NORMEMEX.ViewModels.Controls.Models;
using DynamicData;
using DynamicData.Binding;
using LiveChartsCore.Defaults;
using LiveChartsCore.SkiaSharpView;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using SkiaSharp;
using System;
using System.Buffers.Binary;
using System.ComponentModel.DataAnnotations;
using System.Diagnostics.Contracts;
using System.Linq.Expressions;
using System.Net.Http;
using System.Net.WebSockets;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Text.Json.Nodes;
using System.Text.Json;
using Microsoft.Extensions.Configuration;
using ProductDriverType = NORMEMEX.Common.Products.ProductTypes.ProductDriverType;



namespace NORMEMEX.ViewModels.Controls.Configs
{
    public class ProductInfoSubpageViewModel: ViewModelBase
    {
        /// <summary>
        /// The feature lookup comes from the initializer in the constructor; null! only silences
        /// the nullable warning until then.
        /// </summary>
        ProductFeatures _ProductFeatures = null!;
        [Reactive] public string ProductModel { get; set; }
        [Reactive] public string FirmwareVersion { get; set; }

        [Reactive] public string DeviceTypeName { get; set; }
        [Reactive] public string DeviceFamily { get; set; }

        [Reactive] public bool DisplayMeshPartner { get; set; }

        [Reactive] public string MeshPartner { get; set; }

        [Reactive] public int MinCurrent { get; set; }

        [Reactive] public int MaxCurrent { get; set; }
        [Reactive] public ProductIdentModel IdentModel { get; set; }

        public ProductInfoSubpageViewModel(ProgramInitializer programInitializer)
        {
            ProductModel = string.Empty;
            FirmwareVersion = string.Empty;
            DeviceTypeName = string.Empty;
            DeviceFamily = string.Empty;
            DisplayMeshPartner = false;
            // Starts with the name MeshPartners gives for code 255; nothing in this class changes
            // MeshPartner or DisplayMeshPartner afterwards.
            MeshPartner = MeshPartners.GetMeshPartnerName(255);
            // These "---" values replace the empty strings assigned just above and match the
            // placeholder Update uses for unidentified products.
            ProductModel = "---";
            FirmwareVersion = "---";
            DeviceTypeName = "---";
            DeviceFamily = "---";
            _ProductFeatures = programInitializer.ProductFeatures;
        }

        public BasicInfo GetBasicInfo()
        {
            // Underscores in the type name become hyphens, e.g. NFC_DALI becomes NFC-DALI.
            // DeviceType and DeviceSubtype are read from IdentModel, which only Update assigns,
            // and only for a nonzero type and subtype.
            return new BasicInfo
            {
                DeviceFamily = DeviceFamily,
                ProductModel = ProductModel,
                DeviceTypeName = DeviceTypeName.Replace("_", "-"),
                FirmwareVersion = FirmwareVersion,
                DeviceType = IdentModel.DeviceType,
                DeviceSubtype = IdentModel.DeviceSubType,
                MinCurrent = MinCurrent,
                MaxCurrent = MaxCurrent
            };

        }
        /// <summary>
        /// Each branch handles one driver type with its own extension record type. A device type
        /// that matches no branch leaves ProductModel, DeviceTypeName and the current limits at
        /// their previous values.
        /// </summary>
        public void Update(Product selectedProduct)
        {
            if (selectedProduct.IdentModel.DeviceType == (int)ProductDriverType.NFC_FLOOR_LAMP)
            {
                // The result is read through ! and .Value, so a record is expected for every type
                // and subtype pair reaching this branch; a driver_type of 0 in it shows the model
                // as "---".
                var floorlampInfoFromJson = _ProductFeatures.Find<FloorlampExtensionsDMO>(selectedProduct.IdentModel.DeviceType, selectedProduct.IdentModel.DeviceSubType);
                ProductModel = floorlampInfoFromJson!.Value.driver_type == 0 ? "---" : floorlampInfoFromJson!.Value.product_model;
                // The enum member name becomes the display name here, and GetBasicInfo later turns
                // its underscores into hyphens.
                DeviceTypeName = ((ProductDriverType)selectedProduct.IdentModel.DeviceType).ToString();
                MinCurrent = floorlampInfoFromJson!.Value.min_current;
                MaxCurrent = floorlampInfoFromJson!.Value.max_current;
            }
            else if (selectedProduct.IdentModel.DeviceType == ( int)ProductDriverType.NFC_DMX)
            {
                var dmxInfoFromJson = _ProductFeatures.Find<DMXExtensionsDMO>(selectedProduct.IdentModel.DeviceType, selectedProduct.IdentModel.DeviceSubType);
                ProductModel = dmxInfoFromJson!.Value.driver_type == 0 ? "---" : dmxInfoFromJson!.Value.product_model;
                DeviceTypeName = ((ProductDriverType)selectedProduct.IdentModel.DeviceType).ToString();
                MinCurrent = dmxInfoFromJson!.Value.min_current;
                MaxCurrent = dmxInfoFromJson!.Value.max_current;
            }
            else if (selectedProduct.IdentModel.DeviceType == (int)ProductDriverType.NFC_DALI)
            {
                var daliInfoFromJson = _ProductFeatures.Find<DALIExtensionsDMO>(selectedProduct.IdentModel.DeviceType, selectedProduct.IdentModel.DeviceSubType);
                ProductModel = daliInfoFromJson!.Value.driver_type == 0 ? "---" : daliInfoFromJson!.Value.product_model;
                DeviceTypeName = ((ProductDriverType)selectedProduct.IdentModel.DeviceType).ToString();
                MinCurrent = daliInfoFromJson!.Value.min_current;
                MaxCurrent = daliInfoFromJson!.Value.max_current;
            }
            else if (selectedProduct.IdentModel.DeviceType == (int)ProductDriverType.NFC_A)
            {
                var nfcaInfoFromJson = _ProductFeatures.Find<NFCAExtensionsDMO>(selectedProduct.IdentModel.DeviceType, selectedProduct.IdentModel.DeviceSubType);
                ProductModel = nfcaInfoFromJson!.Value.driver_type == 0 ? "---" : nfcaInfoFromJson!.Value.product_model;
                DeviceTypeName = ((ProductDriverType)selectedProduct.IdentModel.DeviceType).ToString();
                MinCurrent = nfcaInfoFromJson!.Value.min_current;
                MaxCurrent = nfcaInfoFromJson!.Value.max_current;
            }
            else if (selectedProduct.IdentModel.DeviceType == (int)ProductDriverType.NFC_B)
            {
                var nfcbInfoFromJson = _ProductFeatures.Find<NFCBExtensionsDMO>(selectedProduct.IdentModel.DeviceType, selectedProduct.IdentModel.DeviceSubType);
                ProductModel = nfcbInfoFromJson!.Value.driver_type == 0 ? "---" : nfcbInfoFromJson!.Value.product_model;
                DeviceTypeName = ((ProductDriverType)selectedProduct.IdentModel.DeviceType).ToString();
                MinCurrent = nfcbInfoFromJson!.Value.min_current;
                MaxCurrent = nfcbInfoFromJson!.Value.max_current;
            }

            // Builds major.minor.patch text, e.g. 1, 4 and 0 give "1.4.0"; it is only used when
            // the product is identified.
            var version = string.Format("{0}.{1}.{2}", selectedProduct.IdentModel.FirmwareVersionMajor, selectedProduct.IdentModel.FirmwareVersionMinor, selectedProduct.IdentModel.FirmwareVersionPatch);


            // A zero type or subtype marks an unidentified product. Version, family and type name
            // show "---", overriding any type name set above, while the model and current limits
            // keep whatever the matching branch set, and IdentModel keeps its previous value.
            if (selectedProduct.IdentModel.DeviceType == 0 || selectedProduct.IdentModel.DeviceSubType == 0)
            {
                FirmwareVersion = "---";
                DeviceFamily = "---";
                DeviceTypeName = "---";
            }
            else
            {
                FirmwareVersion = version;
                // The family shows the subtype number as text, e.g. subtype 3 gives "3".
                DeviceFamily = selectedProduct.IdentModel.DeviceSubType.ToString();
                IdentModel = selectedProduct.IdentModel;
            }
        }


    }
}
