/*
 * Holds the access permission option chosen on the access-control page and its list of permission
 * items, which starts empty.
 */
using System.Collections.ObjectModel;
using ReactiveUI.Fody.Helpers;
using NORMEMEX.ViewModels.Common;
using NORMEMEX.ViewModels.Controls.Configs.DataModels;

namespace NORMEMEX.ViewModels.Controls.Configs;

public class ConfigAccessControlSubpageViewModel : ViewModelBase
{
    [Reactive]
    public AccessPermissionOptions AccessPermissionOption { get; set; }

    public ObservableCollection<AccessPermissionItem> AccessPermissionItems { get; set; }

    public ConfigAccessControlSubpageViewModel()
    {
        AccessPermissionItems = [];
    }
}
