/*
 * Holds the identity details shown for a connected product, which read as the unknown text until
 * Update copies them from a BasicInfo.
 */
using NORMEMEX.Common.Constants;
using NORMEMEX.Common.Product;
using NORMEMEX.ViewModels.Controls.Models;

using ReactiveUI.Fody.Helpers;

namespace NORMEMEX.ViewModels.Controls.Configs;

public class BasicInfoSubpageViewModel : ViewModelBase
{
    [Reactive]
    public string ProductModel { get; set; }

    [Reactive]
    public string FirmwareVersion { get; set; }

    [Reactive]
    public string DeviceTypeName { get; set; }

    [Reactive]
    public string DeviceFamily { get; set; }

    [Reactive]
    public int DeviceType { get; set; }

    [Reactive]
    public int DeviceSubtype { get; set; }

    [Reactive]
    public bool DisplayMeshPartner { get; set; }

    [Reactive]
    public string MeshPartner { get; set; }

    public BasicInfoSubpageViewModel()
    {
        ProductModel = string.Empty;
        FirmwareVersion = string.Empty;
        DeviceTypeName = string.Empty;
        DeviceFamily = string.Empty;
        DeviceType = 0;
        DeviceSubtype = 0;
        DisplayMeshPartner = false;
        // The name comes from MeshPartners for code 0xFF. Update leaves it and DisplayMeshPartner
        // untouched.
        MeshPartner = MeshPartners.GetMeshPartnerName(0xFF);

        // These replace the empty strings set just above, so an unread product shows the unknown
        // text rather than blank fields.
        ProductModel = CommonText.CE_UNKNOWNCONTENTS;
        FirmwareVersion = CommonText.CE_UNKNOWNCONTENTS;
        DeviceTypeName = CommonText.CE_UNKNOWNCONTENTS;
        DeviceFamily = CommonText.CE_UNKNOWNCONTENTS;
    }

    public void Update(BasicInfo info)
    {
        ProductModel = info.ProductModel;
        FirmwareVersion = info.FirmwareVersion;
        DeviceTypeName = info.DeviceTypeName;
        DeviceFamily = info.DeviceFamily;
        DeviceSubtype = info.DeviceSubtype;
        DeviceType = info.DeviceType;
    }
}
