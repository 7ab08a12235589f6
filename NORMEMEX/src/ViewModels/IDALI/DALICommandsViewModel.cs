/*
 * Acts as the parent view model for the DALI command pages. Its constructor builds the
 * administrator, quick test, memory bank and sequences subpage view models, SetWindow hands them
 * the host window, and node selection goes to the quick test page while the title suffix is
 * updated. The memory bank flag is copied once from GlobalSetting.
 */
using System;
using System.Reactive;
using System.Threading.Tasks;
using Avalonia.Controls;
using Avalonia.Logging;
using Avalonia.Media.Imaging;
using NORMEMEX.Common.Devices.DALI;
using NORMEMEX.Settings;
using DynamicData;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using NORMEMEX.Views;
using NORMEMEX.Views.IDALI;

namespace NORMEMEX.ViewModels.IDALI;

public class DALICommandsViewModel : ViewModelBase
{
    public WindowIcon AppIco { get; }
    [Reactive] public string OptTitle { get; set; }
    
    [Reactive] public DALIAdministratorSubpageViewModel DALIAdministratorSubpageViewModel { get; set; }
    [Reactive] public DALIQuickTestSubpageViewModel DALIQuickTestSubpageViewModel { get; set; }
    [Reactive] public DALIMemoryBankSubpageViewModel DALIMemoryBankSubpageViewModel { get; set; }
    [Reactive] public DALISequencesSubpageViewModel DALISequencesSubpageViewModel { get; set; }

    private Window _MainWnd { get; set; }
    private GlobalSetting _GlobalSetting { get; set; }
    /// <summary>
    /// Snapshot of setting.EnabledDALIMBFunction taken in the constructor; later changes to the
    /// setting do not update it.
    /// </summary>
    public bool ShowMemoryBanksFunction { get; set; }

    /// <summary>
    /// Relies on the four subpages already existing, which the constructor ensures; a subpage
    /// assigned later through its setter does not receive the window.
    /// </summary>
    public void SetWindow(Window wnd)
    {
        _MainWnd = wnd;
        DALIAdministratorSubpageViewModel.SetWindow(wnd);
        DALIQuickTestSubpageViewModel.SetWindow(wnd);
        DALIMemoryBankSubpageViewModel.SetWindow(wnd);
        DALISequencesSubpageViewModel.SetWindow(wnd);
    }

    /// <summary>
    /// Only the quick test page receives the node, and it is awaited before the title changes. Null
    /// or a root node gives (Broadcast); otherwise a node titled Lamp 1 gives (Lamp 1).
    /// </summary>
    public async Task SetSelectedNode(DeviceNode node)
    {
        await DALIQuickTestSubpageViewModel.SetSelectedNode(node);
        if (node != null)
        {
            if (node.IsRoot)
            {
                OptTitle = $"({"Broadcast"})";
            }
            else
            {
                OptTitle = $"({node.Title})";
            }
        }
        else
        {
            OptTitle = $"({"Broadcast"})";
        }
    }

    public void EnableAllFunctions()
    {
        DALIQuickTestSubpageViewModel.EnableAllFunctions = true;
    }
    public DALICommandsViewModel(GlobalSetting setting)
    {
        AppIco = ApplicationInfo.GetCustomizeInfo().AppIco;

        OptTitle = String.Empty;
        _GlobalSetting = setting;
        ShowMemoryBanksFunction = setting.EnabledDALIMBFunction;
        DALIQuickTestSubpageViewModel = new DALIQuickTestSubpageViewModel();
        DALIAdministratorSubpageViewModel = new DALIAdministratorSubpageViewModel();
        DALIMemoryBankSubpageViewModel = new DALIMemoryBankSubpageViewModel();
        DALISequencesSubpageViewModel = new DALISequencesSubpageViewModel();
    }
}
