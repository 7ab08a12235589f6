/*
 * Identifies the connected device over the two-wire protocol and fills the product information
 * shown in the UI. Reading copies the device type, family and firmware revision into bindable
 * properties, looks the pair up in the product list and pushes model and current limits into the
 * shared interface view model. Writing sends nothing; it only checks that the device still matches
 * the type and family last read.
 */
using System.Collections.Generic;

using NORMEMEX.Common;
using NORMEMEX.Common.Products;
using NORMEMEX.Common.Products.Interface;
using NORMEMEX.Common.Product;
using NORMEMEX.Common.Product.Items;
using NORMEMEX.Interfaces;
using NORMEMEX.ViewModels.Interfaces;
using NORMEMEX.Common.Config;
using NORMEMEX.Common.Protocols.TwoWire;
using Microsoft.Extensions.DependencyInjection;
using ReactiveUI.Fody.Helpers;

namespace NORMEMEX.ViewModels.NFCMP02
{
    public class MP02ProductInfoViewModel : ViewModelBase, IFunction
    {
        public FunctionNames FunctionName => FunctionNames.ProductInfo;
        
        public byte? Bit => null;
        
        public bool IsChecked { get; set; } 

        public bool IsSupport { get; set; }
        
        [Reactive] public string ProductModel { get; set; }
        
        [Reactive] public string FirmwareVersion { get; set; }
        
        [Reactive] public int DeviceType { get; set; }
        
        [Reactive] public int DeviceFamily { get; set; }
        
        [Reactive] public bool DisplayMeshPartner { get; set; }
        
        [Reactive] public string MeshPartner { get; set; }
        
        [Reactive] public int MinCurrent { get; set; }
        
        [Reactive] public int MaxCurrent { get; set; }
        
        [Reactive] public ProductIdentModel IdentModel { get; set; }
        
        public bool IsProductChanged { get; set; }
        
        public string MapAddress { get; set; }

        /// <summary>
        /// Returns null instead of a list when the device's type or family differs from the stored
        /// ones, unless the device reports both as 0, in which case the mismatch is ignored.
        /// </summary>
        public List<ParamItemType> Writing()
        {
            List<ParamItemType> messages = new List<ParamItemType>();

            var id = TwoWireProtocol.Instance.ReadIdentification();

            bool diffOrders = DeviceType != id.DeviceType || DeviceFamily != id.DeviceFamilyType;
            if (diffOrders && (id.DeviceType != 0 || id.DeviceFamilyType != 0))
            {
                messages = null;
                return messages;
            }

            return new List<ParamItemType>();
        }

        public bool Reading(ReadingParameters item)
        {
            var id = TwoWireProtocol.Instance.ReadIdentification();

            // Computed before the properties are overwritten, so it compares the new
            // identification with the previous read.
            IsProductChanged = id.DeviceType != DeviceType || id.DeviceFamilyType != DeviceFamily;
            DeviceType = id.DeviceType;
            DeviceFamily = id.DeviceFamilyType;
            // Joins the low revision, a dot, then the high revision, e.g. low 2 and high 5 give
            // "2.5".
            FirmwareVersion = id.FirmwareRevisionLow + "." + id.FirmwareRevisionHigh;
            var product = TwoWireProductList.GetProduct(DeviceType, DeviceFamily);
            ProductModel = product?.ProductModel;
            // An unknown type and family pair leaves ProductModel null and returns false before
            // touching the shared view model.
            if (product == null) return false;
            var viewModel = App.NFCMP02ServiceProvider.GetService<MP02InterfaceViewModel>();
            if (viewModel != null && product != null)
            {
                BasicInfo item1 = viewModel.ProductBasicInfo;
                item1.ProductModel = product.ProductModel;
                item1.DeviceTypeName = "MP02-USB";
                item1.MaxCurrent = product.MaxCurrent;
                item1.MinCurrent = product.MinCurrent;
                // Only driver subtypes 1 and 10 turn on support for the Dim010V view; other
                // subtypes leave its IsSupport as it was.
                if (product.DriverSubtype == 1 || product.DriverSubtype == 10)
                {
                    viewModel.MP02Config.Dim010VViewModel.IsSupport = true;
                }
            }
            return true;
        }

        public ValidationMessage Validate()
        {
            return new ValidationMessage() { IsValid = true };
        }

        public string CheckAfterCompleting()
        {
            return string.Empty;
        } 
    } //MP02ProductInfo
}
