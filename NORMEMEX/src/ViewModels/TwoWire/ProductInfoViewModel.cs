/*
 * Identifies the connected two-wire driver by its device type and family, shows its model and
 * firmware version, and pushes the matching product's model and current limits into the shared
 * TwoWireInterfaceViewModel. Reading records whether the identified product differs from the one
 * previously held, and it fails when no known product matches. Writing sends nothing to the
 * device: it only rereads the identification and returns null when a different product is now
 * attached.
 */
using NORMEMEX.Common.Config;
using NORMEMEX.Common.Product.Items;
using NORMEMEX.Common.Protocols.TwoWire;
using NORMEMEX.Common.Products;
using NORMEMEX.Common.Products.Interface;
using NORMEMEX.Common.Utils;
using NORMEMEX.Interfaces;
using NORMEMEX.ViewModels.Interfaces;
using Microsoft.Extensions.DependencyInjection;
using ReactiveUI.Fody.Helpers;
using System;
using System.Collections.Generic;
using static System.Runtime.InteropServices.JavaScript.JSType;
using static SkiaSharp.HarfBuzz.SKShaper;

namespace NORMEMEX.ViewModels.TwoWire
{
    public class ProductInfoViewModel : ViewModelBase, IFunction
    {
        public FunctionNames FunctionName => FunctionNames.ProductInfo;

        public byte? Bit => null;

        public bool IsChecked { get ; set; }
        public bool IsSupport { get; set; }

        [Reactive]
        public string ProductModel { get; set; }

        [Reactive]
        public string FirmwareVersion { get; set; }

        [Reactive]
        public int DeviceType { get; set; }

        [Reactive]
        public int DeviceFamily { get; set; }

        [Reactive]
        public bool DisplayMeshPartner { get; set; }

        [Reactive]
        public string MeshPartner { get; set; }

        [Reactive]
        public int MinCurrent { get; set; }

        [Reactive]
        public int MaxCurrent { get; set; }

        [Reactive]
        public ProductIdentModel IdentModel { get; set; }

        public bool IsProductChanged { get; set; }

        public string MapAddress { get => throw new System.NotImplementedException(); set => throw new System.NotImplementedException(); }

        public List<ParamItemType> Writing()
        {
            var items = new List<ParamItemType>();
            // 1. Verify Driver is same product
            var deviceInfo = TwoWireProtocol.Instance.ReadIdentification();

            // A mismatch blocks the write only when the device reports a nonzero type or family.
            // With 5/2 loaded, a device reporting 0/0 passes with an empty list, while one
            // reporting 5/3 returns null.
            if (DeviceType != deviceInfo.DeviceType || DeviceFamily != deviceInfo.DeviceFamilyType)
            {
                if (deviceInfo.DeviceType != 0 || deviceInfo.DeviceFamilyType != 0)
                {
                    return null;
                }
            }

            return items;
        }

        public bool Reading(ReadingParameters item)
        {

            // 1.Read Identification
            IdentificationResponse _identValue = TwoWireProtocol.Instance.ReadIdentification();

            // This comparison runs before DeviceType and DeviceFamily are overwritten below. On
            // the first read both start at 0, so any nonzero identification counts as a change.
            IsProductChanged = _identValue.DeviceType != DeviceType || _identValue.DeviceFamilyType != DeviceFamily;
            DeviceType = _identValue.DeviceType;
            DeviceFamily = _identValue.DeviceFamilyType;
            // The version is shown as the low revision, then the high: low 3 and high 1 give
            // "3.1".
            FirmwareVersion = $"{_identValue.FirmwareRevisionLow}.{_identValue.FirmwareRevisionHigh}";

            var products = TwoWireProductList.GetProduct(DeviceType, DeviceFamily);
            ProductModel = products?.ProductModel;

            // With no product match, ProductModel has already been set to null, the shared view
            // model is left untouched, and Reading reports failure.
            if (products == null)
            {
                return false;
            }

            var twoWireInterfaceViewModel = App.ServiceProvider.GetService<TwoWireInterfaceViewModel>();
            if (twoWireInterfaceViewModel != null && products != null)
            {
                var basic = twoWireInterfaceViewModel.ProductBasicInfo;
                basic.ProductModel = products.ProductModel;
                basic.DeviceTypeName = "MP02-USB";
                // The max and min current come from the product list, not from the device.
                basic.MaxCurrent = products.MaxCurrent;
                basic.MinCurrent = products.MinCurrent;
                
                // This only ever sets support to true; for any other subtype, Dim010VViewModel
                // keeps whatever support value it already had.
                if (products.DriverSubtype == 0x01 || products.DriverSubtype == 0x0A)
                {
                    twoWireInterfaceViewModel.TwoWireConfig.Dim010VViewModel.IsSupport = true;
                }
            }

            return true;
        }

        public ValidationMessage Validate()
        {
            return new ValidationMessage { IsValid = true };
        }
        public string CheckAfterCompleting()
        {
            return string.Empty;
        }
    }
}
