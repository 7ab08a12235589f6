/*
 * Backs the manufacturer debug settings: ShowDebug opens once the key typed into ManufacturerPwd
 * passes GlobalSetting validation, and two switches turn on the BLE debug mode and the DALI memory
 * banks tool. Each switch setter pushes its value into another view model resolved from the
 * service provider and persists it through GlobalSetting before raising change notification. The
 * constructor seeds every value from GlobalSetting straight into the backing fields.
 */
using Avalonia.Collections;
using Avalonia.Controls.Models.TreeDataGrid;
using NORMEMEX.Settings;
using NORMEMEX.ViewModels.Interfaces;
using NORMEMEX.ViewModels.IDALI;
using NORMEMEX.ViewModels.INFC;
using LiveChartsCore.Defaults;
using Microsoft.Extensions.DependencyInjection;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using System.Reactive;
using System.Web;

namespace NORMEMEX.ViewModels.Settings
{
    public class DebugViewModel : ViewModelBase
    {
        [Reactive] public bool ShowDebug { get; set; }

        // BLE Debug Mode
        private bool _EnabledBLEDebugMode;

        public bool EnabledBLEDebugMode
        {
            set
            {
                var nfcInterfaceViewModel = App.ServiceProvider.GetService<NFCInterfaceViewModel>();
                nfcInterfaceViewModel.ConfigControlViewModel.DimSettingSubpageViewModel.ShowFailureOutputChannel = value;
                var globalSettings = App.ServiceProvider.GetService<GlobalSetting>();
                globalSettings.UpdateConfig(GlobalSetting.ManufacturerFunctions.BLE_DEBUG_MODE, value);
                // The view-model update and UpdateConfig run on every set, even when the value is
                // unchanged; only the notification is skipped then.
                this.RaiseAndSetIfChanged(ref _EnabledBLEDebugMode, value);
            }                
            
            get => _EnabledBLEDebugMode;
        }

       

        // DALI MB Function
        private bool _EnabledDALIMBFunction;

        public bool EnabledDALIMBFunction
        {
            set
            {
                var dALIInterfaceViewModel = App.ServiceProvider.GetService<DALIInterfaceViewModel>();
                dALIInterfaceViewModel.DALICommandsViewModel.ShowMemoryBanksFunction = value;
                var globalSettings = App.ServiceProvider.GetService<GlobalSetting>();
                globalSettings.UpdateConfig(GlobalSetting.ManufacturerFunctions.DALI_MEMORY_BANKS_TOOL, value);
                this.RaiseAndSetIfChanged(ref _EnabledDALIMBFunction, value);
            }

            get => _EnabledDALIMBFunction;
        }

        [Reactive] public bool NotMatchPws { get; set; }

        private string _ManufacturerPwd;
        public string ManufacturerPwd
        {
            set
            {
                // Any edit to the password clears the mismatch flag, so the error shows only until
                // the user types again.
                NotMatchPws = false;
                this.RaiseAndSetIfChanged(ref _ManufacturerPwd, value);
            }
            get => _ManufacturerPwd;
        }

        [Reactive] public ReactiveCommand<Unit, Unit> ValidateCommand { get; set; }

        // constructor
        public DebugViewModel()
        {
            this.ShowDebug = App.ServiceProvider.GetService<GlobalSetting>().EnableManufacturerEntry;
            // Writing the backing fields rather than the properties keeps construction from
            // calling UpdateConfig or touching the other view models.
            this._EnabledBLEDebugMode = App.ServiceProvider.GetService<GlobalSetting>().EnabledBLEDebugModeFunction;
            this._EnabledDALIMBFunction = App.ServiceProvider.GetService<GlobalSetting>().EnabledDALIMBFunction;

            this.NotMatchPws = false;
            this._ManufacturerPwd = string.Empty;
            this.ValidateCommand = ReactiveCommand.Create(() =>
            {
                // Validate manufacturer key
                if (App.ServiceProvider.GetService<GlobalSetting>().ValidateManufacturerKey(this.ManufacturerPwd))
                {
                    ShowDebug = true;
                }
                else
                {
                    // A failed key also hides a debug section that was already open.
                    ShowDebug = false;
                    NotMatchPws = true;
                }
            });
        }
    }
}
