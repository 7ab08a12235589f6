/*
 * Main-window view model that tracks the connection state and display names of the NFC, DALI and
 * two-wire controllers, chooses which interface view is shown, and builds the commands that open
 * the settings, diagnostic, DALI and firmware windows. The constructor receives the per-interface
 * view models, subscribes to the static NFC and DALI device-state publishers, builds every
 * command, then runs one HID check and one update check. Device events, HID changes and MP02
 * selection changes all end up in reactive properties the view binds to. SetWindow must be called
 * after construction, because the dialog commands use MainWindow as their owner and the update
 * view only opens once MainWindow is set.
 */
using System;
using Avalonia.Controls;
using Avalonia.Media.Imaging;
using Avalonia.Threading;
using NORMEMEX.Common;
using NORMEMEX.Common.Core;
using NORMEMEX.Common.Devices;
using NORMEMEX.Common.Programs;
using NORMEMEX.Common.Protocols;
using NORMEMEX.Common.Protocols.TwoWire;
using NORMEMEX.Common.Reader;
using NORMEMEX.Configs;
using NORMEMEX.Helpers;
using NORMEMEX.Settings;
using Microsoft.Extensions.DependencyInjection;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using System.IO;
using System.Reactive;
using System.Threading;
using System.Threading.Tasks;
using NORMEMEX.ViewModels.IDALI;
using NORMEMEX.ViewModels.INFC;
using NORMEMEX.ViewModels.ICOM;
using NORMEMEX.ViewModels.TwoWire;
using NORMEMEX.ViewModels.Tools;
using NORMEMEX.Views;
using NORMEMEX.Views.IDALI;
using NORMEMEX.Views.Tools;
using MsBox.Avalonia.Enums;
using NORMEMEX.Views.Settings;

namespace NORMEMEX.ViewModels;

public class MainWindowViewModel : ViewModelBase
{
    /// <summary>
    /// Kept between runs of OpenDaliDiagnosticCommand so that a visible diagnostic window is
    /// brought forward instead of duplicated. It is rebuilt once it has been closed or hidden.
    /// </summary>
    private NORMEMEX.Views.IDALI.DaliDiagnosticWindow _daliDiagnosticWindow = null!;

    private CancellationTokenSource cts;

    [Reactive] public bool HasNews { get; set; }
    
    [Reactive] public bool IsMandatoryUpdate {get;set;}
    
    [Reactive] public string LatestVersion { get; set; } = "1.0.1";
    [Reactive] public string UpdateContent { get; set; } = 
        "This is a mandatory update with new features and bug fixes.";

    [Reactive]public string CurrentVersion { get; set; } = "1.1.0";

    [Reactive] public string HolidayImagePath { get; set; } = "";
    [Reactive] public string HolidayGreeting { get; set; } = "";
    [Reactive] public string NewsTitle { get; set; } = "news";
    public ReactiveCommand<Unit, Unit> NewsClickCommand { get; set; } = null!;
    
    /// <summary>
    /// Set to true by NFC status 0 and by MP02 selection, and set to false by status 2 or by
    /// deselecting MP02. The HID handler reads it to decide whether to auto-connect an MP02, and
    /// the burn command reads it to seed its own subscriber.
    /// </summary>
    [Reactive] public bool NFCControllerConnected { get; set; } = false;
    [Reactive] public string NFCControllerConnectedName { get; set; } = string.Empty;
    public Subscriber<int> NFCControllerStateSubscriber { get; set; } = null!;
    
    /// <summary>
    /// Set by DALI status 3 and cleared by status 4. OpenDALIBatchProgrammerCommand uses it to seed
    /// the batch programmer's state.
    /// </summary>
    [Reactive] public bool DALIControllerConnected { get; set; } = false;
    [Reactive] public string DALIControllerConnectedName { get; set; } = string.Empty;
    public Subscriber<int> DALIControllerStateSubscriber = null!;

    [Reactive] public bool COMControllerConnected { get; set; } = false;
    [Reactive] public string COMControllerConnectedName { get; set; } = string.Empty;
    public Subscriber<int> COMControllerStateSubscriber { get; set; } = null!;

    /// <summary>
    /// Copied from AppConfig once, in the constructor.
    /// </summary>
    [Reactive] public bool ShowBurnFunction { get; set; }
    
    /// <summary>
    /// Does its work through Dispatcher.UIThread.InvokeAsync, so it can be called from the settings
    /// event or from the HID handler whatever thread they run on. When MP02 is selected it marks
    /// NFC as connected and builds the name from the antenna mode plus the firmware version that
    /// MP02UpdateProtocol.Instance.Init() returns. Otherwise it clears both the flag and the name.
    /// </summary>
    private void OnMP02SelectionChanged()
    {
        Dispatcher.UIThread.InvokeAsync(() =>
        {
            var isMp02 = AppConfig.IsMP02Selected;
            if (isMp02)
            {
                NFCControllerConnected = true;
                if (AppConfig.IsMP02TopMode)
                {
                    NFCControllerConnectedName =  $"MP02-USB Top Antenna";
                }
                else
                {
                    NFCControllerConnectedName = $"MP02-USB Front Antenna";
                }
                // The first two tuple items are used as major and minor. For example (2, 5) in
                // front mode gives "MP02-USB Front Antenna (2.5)".
                var tuple = MP02UpdateProtocol.Instance.Init();
                byte major = tuple.Item1;
                byte minor = tuple.Item2;
                string version = $"{major}.{minor}";
                NFCControllerConnectedName = NFCControllerConnectedName + " (" + version + ")";
            }
            else
            {
                NFCControllerConnected = false;
                NFCControllerConnectedName = string.Empty;
            }
        });
    }

    /// <summary>
    /// Stays null in the designer, because the constructor only assigns it outside design mode.
    /// </summary>
    private GlobalSetting GlobalSetting { get; set; } = null!;

    private ReaderModule _ReaderModule { get; set; } = null!;

    public string AppVersion { get; } = AppConfig.Version;
    public Bitmap AppLogo { get; } = new Bitmap(Path.Combine(AppContext.BaseDirectory, "Assets/logo.png"));

    public Avalonia.Controls.WindowIcon AppIco { get; } =
        new Avalonia.Controls.WindowIcon(Path.Combine(AppContext.BaseDirectory, "Assets/ico.ico"));

    // Navbar
    public ReactiveCommand<Unit, Unit> OpenSettingCommand { get; set; } = null!;
    public ReactiveCommand<Unit, Unit> OpenDiagnosticCommand { get; set; } = null!;
    public ReactiveCommand<Unit, Unit> OpenBinaryFileBurnCommand { get; set; } = null!;
    public ReactiveCommand<Unit, Unit> OpenDALIAdministratorCommand { get; set; } = null!;
    public ReactiveCommand<Unit, Unit> OpenDALIMonitorCommand { get; set; } = null!;
    public ReactiveCommand<Unit, Unit> OpenDaliDiagnosticCommand { get; set; } = null!;
    public ReactiveCommand<Unit, Unit> OpenDALIBatchProgrammerCommand { get; set; } = null!;
    public ReactiveCommand<Unit, Unit> OpenValidationCommand { get; set; } = null!;
    public ReactiveCommand<Unit, Unit> ShowUpdateWindowCommand { get; set; } = null!;

    // APP InitConfig  
    private ProgramInitializer _ProgramInitializer { get; set; } = null!;
    public NORMEMEX.Views.IDALI.DALIMonitorWindow DALIMonitorWindow { get; set; } = null!;

    private NFCInterfaceViewModel _NFCInterfaceViewModel { get; set; } = null!;
    private TwoWireInterfaceViewModel _TwoWireInterfaceViewModel { get; set; } = null!;
    private DALIInterfaceViewModel _DALIInterfaceViewModel { get; set; } = null!;
    private COMInterfaceViewModel _COMInterfaceViewModel { get; set; } = null!;
    private DALIMonitorWindowViewModel _DALIMonitorWindowViewModel { get; set; } = null!;

    // Setting
    public SettingViewModel SettingViewModel { get; set; } = null!;
    /// <summary>
    /// HideDALIInterface and HideCOMInterface are get-only and read from AppConfig once, so later
    /// changes to AppConfig do not reach the view.
    /// </summary>
    public bool HideDALIInterface { get; }
    public bool HideCOMInterface { get; }

    [Reactive] public bool DisplayNFCInterfaceView { get; set; }
    [Reactive] public bool DisplayDALIInterfaceView { get; set; }
    [Reactive] public bool DisplayCOMInterfaceView { get; set; }
    [Reactive] public bool DisplayTwoWireInterfaceView { get; set; }

    [Reactive] public bool TwoWireControllerConnected { get; set; } = false;
    public  bool HideHelp { get; }
    public bool HideLog { get; }

    [Reactive] public FirmwareUpdateViewModel FirmwareUpdateViewModel { get; set; } = null!;

    private int _InterfaceIndex = 0;
    /// <summary>
    /// Index 0 shows the NFC view and index 1 shows the DALI view; each of these hides the other
    /// views and records the interface type in GlobalSetting. Index 2 shows the two-wire view and
    /// hides only NFC and DALI. Any other value leaves every display flag unchanged. The setter
    /// dereferences GlobalSetting for 0 and 1, so it must not run before GlobalSetting is assigned.
    /// </summary>
    public int InterfaceIndex
    {
        get => _InterfaceIndex;
        set
        {
            if (value == 0)
            {
                DisplayNFCInterfaceView = true;
                DisplayDALIInterfaceView = false;
                DisplayCOMInterfaceView = false;
                DisplayTwoWireInterfaceView = false;
                GlobalSetting.InterfaceType = GlobalSetting.ProgramInterfaceType.NFC;
            }
            else if (value == 1)
            {
                DisplayDALIInterfaceView = true;
                DisplayCOMInterfaceView = false;
                DisplayNFCInterfaceView = false;
                DisplayTwoWireInterfaceView = false;
                GlobalSetting.InterfaceType = GlobalSetting.ProgramInterfaceType.DALI;
            }
            else if (value == 2)
            {
                DisplayTwoWireInterfaceView = true;
                DisplayDALIInterfaceView = false;
                DisplayNFCInterfaceView = false;
            }
            // The flags above are written on every set, even when the index is the same. Change
            // notification for InterfaceIndex itself is raised only when the value differs.
            this.RaiseAndSetIfChanged(ref _InterfaceIndex, value);
        }
    }

    public Avalonia.Controls.Window MainWindow { get; set; } = null!;
    
    /// <summary>
    /// Hands the window to the NFC, DALI and COM view models, but not to the two-wire one. Every
    /// dialog command below uses MainWindow as its owner.
    /// </summary>
    public void SetWindow(Avalonia.Controls.Window window)
    {
        MainWindow = window;
        _NFCInterfaceViewModel.SetWindow(window);
        _DALIInterfaceViewModel.SetWindow(window);
        _COMInterfaceViewModel.SetWindow(window);
    }

    /// <summary>
    /// Created once in the constructor and shown or hidden through IsVisible rather than opened as
    /// a dialog. Its DataContext supplies FirmwareUpdateViewModel.
    /// </summary>
    private FirmwareUpdateView _firmwareUpdateView = null!;

    /// <summary>
    /// The order matters. Dependencies and GlobalSetting are assigned before InterfaceIndex = 0,
    /// because that setter writes GlobalSetting.InterfaceType. The views and subscribers exist
    /// before the commands that capture them, and the HID handler is attached before its first
    /// manual call.
    /// </summary>
    public MainWindowViewModel(ProgramInitializer programInitializer, GlobalSetting globalSetting, ReaderModule readerModule,
        NFCInterfaceViewModel nfcInterfaceViewModel, DALIInterfaceViewModel daliInterfaceViewModel, COMInterfaceViewModel comInterfaceViewModel,
        TwoWireInterfaceViewModel twoWireInterfaceViewModel, DALIMonitorWindowViewModel daliMonitorWindowViewModel)
    {
        _ProgramInitializer = programInitializer;
        _ReaderModule = readerModule;
        _NFCInterfaceViewModel = nfcInterfaceViewModel;
        _DALIInterfaceViewModel = daliInterfaceViewModel;
        _COMInterfaceViewModel = comInterfaceViewModel;
        _TwoWireInterfaceViewModel = twoWireInterfaceViewModel;
        _DALIMonitorWindowViewModel = daliMonitorWindowViewModel;
        HideDALIInterface = AppConfig.HideDALIInterface;
        HideCOMInterface = AppConfig.HideCOMInterface;
        HideHelp = AppConfig.HideHelp;
        HideLog = AppConfig.HideLog;
        ShowBurnFunction = AppConfig.ShowBurnFunction;

        if(!Design.IsDesignMode)
            GlobalSetting = globalSetting;
        // Captured for the burn command's closure. It is null when running in the designer.
        var setting = GlobalSetting;

        SettingViewModel = new SettingViewModel();
        // Lets MP02 choices made in the settings window update the NFC status line straight away.
        SettingViewModel.MP02SelectionChanged += OnMP02SelectionChanged;
        // Built once and reused by OpenDALIMonitorCommand. The view model gets the window as its
        // owner so it can refer back to it.
        DALIMonitorWindow = new DALIMonitorWindow { DataContext = _DALIMonitorWindowViewModel };
        _DALIMonitorWindowViewModel.OwnerWindow = DALIMonitorWindow;
        _firmwareUpdateView = new FirmwareUpdateView();
        // Takes the view model that the view's DataContext already holds. A DataContext of another
        // type throws InvalidCastException here.
        FirmwareUpdateViewModel = (FirmwareUpdateViewModel)_firmwareUpdateView.DataContext!;

        // Status 0 marks NFC as connected, with a name shaped like "Name(ID)" taken from
        // NFCDevice, but only when MP02 is not selected; this keeps the MP02 name in place. Status
        // 2 clears the flag even with MP02 selected and leaves the name as it was. Other statuses
        // are ignored.
        NFCControllerStateSubscriber = new Subscriber<int>(status =>
        {
            if (status == 0)
            {
                if (!AppConfig.IsMP02Selected)
                {
                    NFCControllerConnected = true;
                    NFCControllerConnectedName = $"{NFCDevice.Instance.CurrentDeviceName}({NFCDevice.Instance.CurrentDeviceID})";
                }
            }
            else if (status == 2)
            {
                NFCControllerConnected = false;
            }
        });

        // Status 3 marks DALI as connected, with the name "ProductName(IdentName)". Status 4
        // clears the flag and keeps the last name. Other statuses are ignored.
        DALIControllerStateSubscriber = new Subscriber<int>(status =>
        {
            if (status == 3)
            {
                DALIControllerConnected = true;
                DALIControllerConnectedName = $"{DALIDevice.Instance.CurrentProductName}({DALIDevice.Instance.CurrentIdentName})";
            }
            else if (status == 4)
            {
                DALIControllerConnected = false;
            }
        });

        COMControllerStateSubscriber = new Subscriber<int>(status => { });

        // The publishers are static, so these subscriptions feed the flags for the lifetime of the
        // publishers.
        NFCDevice.DeviceStatePublisher.EventHappened += NFCControllerStateSubscriber.OnEventHappened;
        DALIDevice.DeviceStatePublisher.EventHappened += DALIControllerStateSubscriber.OnEventHappened;

        NewsClickCommand = ReactiveCommand.Create(() => { });

        // The settings window is recreated each time but shares the single SettingViewModel, so
        // settings state and its MP02 event subscription carry over between openings.
        OpenSettingCommand = ReactiveCommand.CreateFromTask(async () =>
        {
            var window = new SettingWindow
            {
                DataContext = SettingViewModel
            };
            SettingViewModel.SetWindow(window);
            await window.ShowDialog(MainWindow);
        });
        
        OpenDaliDiagnosticCommand = ReactiveCommand.Create(() =>
        {
            // The diagnostic window and its view model are rebuilt only when none exists yet or
            // the previous window is no longer visible. It opens modeless, unlike the other tools.
            if (_daliDiagnosticWindow is null || !_daliDiagnosticWindow.IsVisible)
            {
                var viewModel = new DaliDiagnosticWindowViewModel(_ProgramInitializer.ProductDALIGears);
                _daliDiagnosticWindow = new DaliDiagnosticWindow()
                {
                    DataContext = viewModel
                };
                viewModel.OwnerWindow = _daliDiagnosticWindow;
            }

            _daliDiagnosticWindow.Show();
            _daliDiagnosticWindow.Activate();
        });

        OpenDALIAdministratorCommand = ReactiveCommand.CreateFromTask(async () =>
        {
            var viewModel = App.ServiceProvider.GetService<DALIInterfaceViewModel>();
            var dia = new DALICommandsWindow()
            {
                DataContext = viewModel
            };
            await dia.ShowDialog(MainWindow);
        });
        
        // Turning Topmost on and then off raises the reused monitor window above the others
        // without pinning it there. Exceptions are only written to the console.
        OpenDALIMonitorCommand = ReactiveCommand.CreateFromTask(async () =>
        {
            try
            {
                DALIMonitorWindow.Topmost = true;
                DALIMonitorWindow.Show();
                DALIMonitorWindow.Activate();
                DALIMonitorWindow.Topmost = false;
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
            }
        });

        // Each opening gets a fresh batch-programmer view model and window.
        OpenDALIBatchProgrammerCommand = ReactiveCommand.CreateFromTask(async () =>
        {
            var viewModel = new DALIBatchProgrammerWindowViewModel(_ProgramInitializer);
            var wnd = new DALIBatchProgrammerWindow()
            {
                DataContext = viewModel
            };
            // Seeds the new subscriber with the current state, using 3 for connected and 4 for not
            // connected as the main DALI subscriber does, because the publisher only reports later
            // changes.
            viewModel.DALIControllerStateSubscriber.OnEventHappened(DALIControllerConnected ? 3 : 4);
            bool confirmed = false;
            // The first close attempt is always cancelled. A running task shows a warning and
            // keeps the window open. Otherwise a confirmation appears, and on OK the subscriber is
            // detached from the static publisher, confirmed is set and Close runs again. That
            // second close passes this check. Without the detach, the publisher would keep calling
            // the closed window's view model.
            wnd.Closing += (s, ev) =>
            {
                if (!confirmed)
                {
                    ev.Cancel = true;
                    if (!viewModel.CanClose())
                    {
                        UIHelper.ShowDialogAsyncInUI("Warning", "Task is running, please stop it first.", wnd);
                        return;
                    }

                    UIHelper.ShowDialogAsyncInUI("Warning", "Confirm to close?", wnd,
                        icon: MsBox.Avalonia.Enums.Icon.Warning,
                        button: MsBox.Avalonia.Enums.ButtonEnum.OkCancel,
                        callback: res =>
                    {
                        if (res == MsBox.Avalonia.Enums.ButtonResult.Ok)
                        {
                            Console.ForegroundColor = ConsoleColor.DarkYellow;
                            Console.WriteLine("[DALI Batch Programmer] Cancel Device Suvscribe Event!");
                            Console.ResetColor();
                            DALIDevice.DeviceStatePublisher.EventHappened -= viewModel.DALIControllerStateSubscriber.OnEventHappened;
                            confirmed = true;
                            (s as Avalonia.Controls.Window)?.Close();
                        }
                    });
                }
            };
            // Live updates are attached only after the seeding call, so the seeded state comes
            // first.
            DALIDevice.DeviceStatePublisher.EventHappened += viewModel.DALIControllerStateSubscriber.OnEventHappened;
            viewModel.SetWindow(wnd);
            await wnd.ShowDialog(MainWindow);
        });
        
        // Uses the same seed, subscribe and confirm-on-close pattern as the batch programmer, but
        // with the NFC publisher and codes 0 and 2. The burn view model shares the injected NFC
        // interface view model and reader module, and gets the captured setting.
        OpenBinaryFileBurnCommand = ReactiveCommand.CreateFromTask(async (CancellationToken token) =>
        {
            var viewModel = new FirmwareBurningViewModel(_ProgramInitializer, setting, _NFCInterfaceViewModel, _ReaderModule);
            var wnd = new FirmwareBurningWindow()
            {
                DataContext = viewModel
            };
            bool confirmed = false;
            viewModel.NFCControllerStateSubscriber.OnEventHappened(NFCControllerConnected ? 0 : 2);
            wnd.Closing += (s, e) =>
            {
                if (!confirmed)
                {
                    e.Cancel = true;
                    if (!viewModel.CanClose())
                    {
                        UIHelper.ShowDialogAsyncInUI("Warning", "Task is running, please stop it first.", wnd);
                        return;
                    }

                    UIHelper.ShowDialogAsyncInUI("Warning", "Confirm to close?", wnd,
                        icon: MsBox.Avalonia.Enums.Icon.Warning,
                        button: MsBox.Avalonia.Enums.ButtonEnum.OkCancel,
                        callback: res =>
                    {
                        if (res == MsBox.Avalonia.Enums.ButtonResult.Ok)
                        {
                            Console.ForegroundColor = ConsoleColor.DarkYellow;
                            Console.WriteLine("[NFC Firmware Burning] Cancel Device Suvscribe Event!");
                            Console.ResetColor();
                            NFCDevice.DeviceStatePublisher.EventHappened -= viewModel.NFCControllerStateSubscriber.OnEventHappened;
                            confirmed = true;
                            (s as Avalonia.Controls.Window)?.Close();
                        }
                    });
                }
            };

            NFCDevice.DeviceStatePublisher.EventHappened += viewModel.NFCControllerStateSubscriber.OnEventHappened;
            viewModel.SetWindow(wnd);
            // Chooses the "new" burn type before the window is shown.
            viewModel.SetBurnType("new");
            await wnd.ShowDialog(MainWindow);
        });
        
        // The diagnostic and validation tools each open as a modal dialog with a fresh view model,
        // and they need no close confirmation.
        OpenDiagnosticCommand = ReactiveCommand.CreateFromTask(async () =>
        {
            var viewModel = new DiagnosticWindowViewModel();
            var wnd = new DiagnosticWindow()
            {
                DataContext = viewModel
            };
            viewModel.SetWindow(wnd);
            await wnd.ShowDialog(MainWindow);
        });
        
        OpenValidationCommand = ReactiveCommand.CreateFromTask(async () =>
        {
            var viewModel = new ValidationWindowViewModel();
            var wnd = new ValidationWindow()
            {
                DataContext = viewModel
            };
            viewModel.SetWindow(wnd);
            await wnd.ShowDialog(MainWindow);
        });
        // Refreshes FirmwareUpdateViewModel from the view's DataContext. It opens the update view
        // only once SetWindow has supplied MainWindow, and it leaves CanUpdate unchanged.
        ShowUpdateWindowCommand = ReactiveCommand.Create(() =>
        {
            if (_firmwareUpdateView.DataContext is FirmwareUpdateViewModel viewModel)
            {
                FirmwareUpdateViewModel = viewModel;
            }
            if (MainWindow != null)
            {
                _firmwareUpdateView.IsVisible = true;
            }
        });
        cts = new CancellationTokenSource();
        // Runs the setter so that the NFC view is shown at startup and NFC is recorded as the
        // interface type.
        InterfaceIndex = 0;
        
        // Runs on every HID change. It first awaits an update check on the UI thread: a newer
        // version with MainWindow set enables CanUpdate and shows the update view, and any other
        // result hides the view and disables updating. It then mirrors the HID state into
        // TwoWireControllerConnected and auto-connects or disconnects the MP02.
        Action onHidDeviceChanged = async () =>
        {
            await Dispatcher.UIThread.InvokeAsync(async () =>
            {
                if (_firmwareUpdateView.DataContext is FirmwareUpdateViewModel viewModel)
                {
                    FirmwareUpdateViewModel = viewModel;
                    bool bo = await viewModel.HasNewVersion();
                    if (bo && MainWindow != null)
                    {
                        viewModel.CanUpdate = true;
                        if (!_firmwareUpdateView.IsVisible)
                        {
                            _firmwareUpdateView.IsVisible = true;
                        }
                    }
                    else
                    {
                        _firmwareUpdateView.IsVisible = false;
                        FirmwareUpdateViewModel.CanUpdate = false;
                    }
                }
            });

            // Read once, so the posted UI update uses this value and not a later one.
            var hidConnected = HIDDeviceHandler.Instance.IsDeviceConnected;
            Dispatcher.UIThread.Post(() => TwoWireControllerConnected = hidConnected);
            // The removal check runs before the connect check. Once removal has cleared
            // IsMP02Selected, the second condition reads HID as disconnected and does not
            // reconnect.
            if (AppConfig.IsMP02Selected && !HIDDeviceHandler.Instance.IsDeviceConnected)
            {
                AppConfig.IsMP02Selected = false;
                NativeReader.IsMp02 = false;
                OnMP02SelectionChanged();
                Console.WriteLine("[NFC Interface] HID device removed, disconnect MP02");
            }

            // Auto-connects only when no other NFC controller is connected. It selects the mode
            // with IsMP02TopMode false, which OnMP02SelectionChanged names as the front antenna.
            if (!NFCControllerConnected && !AppConfig.IsMP02Selected && HIDDeviceHandler.Instance.IsDeviceConnected)
            {
                AppConfig.IsMP02Selected = true;
                AppConfig.IsMP02TopMode = false;
                NativeReader.IsMp02 = true;
                NativeReader.SetMp02TopOrFront(1);
                OnMP02SelectionChanged();
                Console.WriteLine("[NFC Interface] HID device connected, auto-connect to MP02-USB Front Antenna");
            }
        };
        HIDDeviceHandler.Instance.DeviceChanged += onHidDeviceChanged;
        // The handler scanned once before anyone listened: take an MP02 already plugged in.
        onHidDeviceChanged();

        // Startup update check. Unlike the HID handler, it does not set CanUpdate when a newer
        // version exists, and when there is none it acts only if the update view is already
        // visible. MainWindow is usually still null here, so the view stays hidden unless
        // SetWindow runs before HasNewVersion returns.
        _ = Dispatcher.UIThread.InvokeAsync(async () =>
        {
            if (_firmwareUpdateView.DataContext is FirmwareUpdateViewModel viewModel)
            {
                FirmwareUpdateViewModel = viewModel;
                var bo = await viewModel.HasNewVersion();
                if (bo && MainWindow != null)
                {
                    if (!_firmwareUpdateView.IsVisible)
                    {
                        _firmwareUpdateView.IsVisible = true;
                    }
                }
                else if (_firmwareUpdateView.IsVisible)
                {
                    FirmwareUpdateViewModel.CanUpdate = false;
                    _firmwareUpdateView.IsVisible = false;
                }
            }
        });
    }
}
