/*
 * Drives the DALI interface window: it owns one view model per feature page, follows the node
 * picked in the device tree, and reads or writes the selected gear through DALIManager, DALIDevice
 * and BatchCommandExecutor. Picking a node hands it to the quick-test and scene pages and resets
 * the tab to the first page. A node with a short address then has that page read. The root node or
 * a group node instead has the menus hidden and every feature page marked unsupported. Addressing
 * rebuilds both device trees from a bus scan, and interface state changes published on the
 * driver's thread are posted to the UI thread.
 */
using Avalonia.Controls;
using Avalonia.Media.Imaging;
using Avalonia.ReactiveUI;
using Avalonia.Threading;
using NORMEMEX.Common;
using NORMEMEX.Common.Core;
using NORMEMEX.Common.Devices;
using NORMEMEX.Common.Devices.DALI;
using NORMEMEX.Common.Product;
using NORMEMEX.Common.Products;
using NORMEMEX.Common.Programs;
using NORMEMEX.Common.Utils;
using NORMEMEX.Helpers;
using NORMEMEX.Settings;
using NORMEMEX.ViewModels.Controls.Configs;
using NORMEMEX.ViewModels.Controls.Models;
using NORMEMEX.Views;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Reactive;
using System.Runtime.CompilerServices;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Threading.Tasks;
using static NORMEMEX.Common.Product.ProductDALIGears;
using Productmodels = NORMEMEX.Common.Product.ProductDALIGears;

namespace NORMEMEX.ViewModels.IDALI
{
    public partial class DALIInterfaceViewModel : ViewModelBase, IInterfaceView
    {
        #region private(私有变量)

        private ProductFeatures _ProductFeatures;//设备特性和功能
        private MemoryLayoutMapping _ProductMappings;//内存映射
        /// <summary>
        /// Taken from the program initializer in the constructor, like the two fields above.
        /// </summary>
        private Productmodels _ProductDALIGears;
        /// <summary>
        /// Backing field of SelectedNode; null until the user picks a node, and read by every
        /// method that addresses the selected gear.
        /// </summary>
        private DeviceNode _selectedNode;//选择设备节点

        /// <summary>
        /// Backing fields of IsBusy, SelectedDeviceIndex and FunctionTabIndex; writing them
        /// directly skips the change notification their properties raise.
        /// </summary>
        private bool _IsBusy;
        private int _SelectedDeviceIndex;
        private int _FunctionTabIndex;

        #endregion private(私有变量)
        #region public(公开变量)
        /// <summary>
        /// Backing field of AddressingOptionsType; assigning it directly raises no property change,
        /// so bound controls only follow writes made through the property.
        /// </summary>
        public NORMEMEX.Common.Devices.DALI.DALIAddressingOptions _AddressingOptionsType;
        //主窗口
        public Avalonia.Controls.Window _MainWindow { get; set; } = null;
        //调试工具窗口
        public Avalonia.Controls.Window _InterfaceWindow { get; set; }
        //地址分配窗口
        Window _AddressingWindow { get; set; }

        /// <summary>
        /// 应用程序图标
        /// </summary>
        public WindowIcon AppIco { get; }

        #endregion public(公开变量)
        #region Observable (计划任务)
        /// <summary>
        /// Created in the constructor and attached to DALIDevice.DeviceStatePublisher; it receives
        /// interface state codes on the driver's thread.
        /// </summary>
        public NORMEMEX.Common.Core.Subscriber<int> DeviceStateSubscriber;
        #endregion Observable (计划任务)
        //ReactiveUI模式
        #region 子界面
        /// <summary>
        /// 指令
        /// </summary>
        [Reactive]
        public DALICommandsViewModel DALICommandsViewModel { get; set; }
        /// <summary>
        /// 快速测试
        /// </summary>
        [Reactive]
        public DALIQuickTestSubpageViewModel DALIQuickTestSubpageViewModel { get; set; }
        /// <summary>
        /// DALI设置
        /// </summary>
        [Reactive]
        public DALISettingSubpageViewModel DALISettingSubpageViewModel { get; set; }
        /// <summary>
        /// DALI Devices寻址界面
        /// </summary>
        [Reactive]
        public DALIAddressingSubpageViewModel DALIAddressingSubpageViewModel { get; set; }
        /// <summary>
        /// DALI LED驱动设置界面
        /// </summary>
        [Reactive]
        public DALILEDSubpageViewModel DALILEDSubpageViewModel { get; set; }
        /// <summary>
        /// 可调白
        /// </summary>
        [Reactive]
        public TunableWhiteSubpageViewModel TunableWhiteSubpageViewModel { get; set; }
        /// <summary>
        /// 输出电流配置
        /// </summary>
        [Reactive]
        public AOCSubpageViewModel AOCSubpageViewModel { get; set; }
        /// <summary>
        /// DALI输出电流配置
        /// </summary>
        [Reactive]
        public DALIAOCSubpageViewModel DALIAOCSubpageViewModel { get; set; }
        /// <summary>
        /// 恒光通
        /// </summary>
        [Reactive]
        public CLOSubpageViewModel CLOSubpageViewModel { get; set; }
        /// <summary>
        /// DC应急
        /// </summary>
        [Reactive]
        public DCEmergencySubpageViewModel DCEmergencySubpageViewModel { get; set; }
        /// <summary>
        /// 走廊模式配置
        /// </summary>
        [Reactive]
        public CorridorSubpageViewModel CorridorSubpageViewModel { get; set; }
        /// <summary>
        /// 基本信息
        /// </summary>
        [Reactive]
        public DALIBasicInfoSubpageViewModel DALIBasicInfoSubpageViewModel { get; set; }
        /// <summary>
        /// 场景
        /// </summary>
        [Reactive]
        public DALISceneSubpageViewModel SceneSubpageViewModel { get; set; }
        /// <summary>
        /// 分组
        /// </summary>
        [Reactive]
        public DALIGroupSubpageViewModel GroupSubpageViewModel { get; set; }
        /// <summary>
        /// 一体化DALI电源配置
        /// </summary>
        [Reactive]
        public IntegratedDALIPowerSupplySubpageViewModel IntegratedDALIPowerSupplySubpageViewModel { get; set; }
        /// <summary>
        /// Memory Bank 01
        /// </summary>
        [Reactive]
        public MemoryBank01SubpageViewModel MemoryBank01SubpageViewModel { get; set; }
        /// <summary>
        /// 能耗数据
        /// </summary>
        [Reactive]
        public EnergyDataSubpageViewModel EnergyDataSubpageViewModel { get; set; }
        /// <summary>
        /// 诊断与维护
        /// </summary>
        [Reactive]
        public DiagnosticsAndMaintenanceSubpageViewModel DiagnosticsAndMaintenanceSubpageViewModel { get; set; }
        /// <summary>
        /// 灯具温度保护
        /// </summary>
        [Reactive]
        public LuminaireTemperatureProtectionSubpageViewModel LuminaireTemperatureProtectionSubpageViewModel { get; set; }
        /// <summary>
        /// 交流调幅配置
        /// </summary>
        public ACAmplitudeDimmingSubpageViewModel ACAmplitudeDimmingSubpageViewModel { get; set; }
        /// <summary>
        /// 寿命终止配置
        /// </summary>
        [Reactive]
        public EndOfLifeSubpageViewModel EndOfLifeSubpageViewModel { get; set; }
        /// <summary>
        /// 夜间节能模式
        /// </summary>
        [Reactive]
        public NightEnergySavingModeSubpageViewModel NightEnergySavingModeSubpageViewModel { get; set; }
        /// <summary>
        /// DALI紧急照明控制
        /// </summary>
        [Reactive]
        public DALIEmergencyLightingSubpageViewModel DALIEmergencyLightingSubpageViewModel { get; set; }
        /// <summary>
        /// 设备节点集合
        /// </summary>
        public ObservableCollection<DeviceNode> DeviceNodes { get; set; }

        /// <summary>
        /// 选择设备节点
        /// </summary>
        public DeviceNode SelectedNode
        {
            get => _selectedNode;
            set
            {
                // The selection is raised and handed on before any check, so the quick-test and
                // scene pages also receive a null selection.
                this.RaiseAndSetIfChanged(ref _selectedNode, value);
                // The quick-test page gets the node through its synchronous setter, the scene page
                // through its plain one.
                this.DALIQuickTestSubpageViewModel.SetSelectedNodeSync(_selectedNode);
                SceneSubpageViewModel.SetSelectedNode(_selectedNode);
                //选择节点是设备
                if (_selectedNode != null)
                {
                    // The FunctionTabIndex setter returns early for 0, so this assignment starts
                    // no read by itself; page 0 is read explicitly below only for a node with a
                    // short address.
                    FunctionTabIndex = 0;//切换到第一个功能   
                    //如果选择的是Broadcast 设备地址则不调用这里的方法
                    //如果选择的是 Group设备的地址也不用调用这里的方法
                    if (_selectedNode.ShortAddress == -1)
                    {

                    }
                    else
                    {
                        // A real gear shows all four menus again before its first page is read,
                        // undoing what an earlier root or group selection hid.
                        HideBasicInfo = false;
                        HideReadAndWrite = false;
                        HideDALISetting = false;
                        HideSceneAndGroup = false;
                        // The tab was just set to 0, so this casts 0 to DALIFunctionIndexEnums and
                        // reads the first page of the newly selected gear.
                        OnReadFunctionAsync((DALIFunctionIndexEnums)FunctionTabIndex);
                    }
                    // Runs after the read above, for the root (its GroupID and ShortAddress are -1
                    // and IsRoot is true) and for any node with a group ID; such nodes only get
                    // menus hidden and each listed feature page switched off.
                    if (_selectedNode.GroupID != -1 || _selectedNode.IsRoot)
                    {
                        HideBasicInfo = true;
                        HideReadAndWrite = true;
                        HideDALISetting = true;
                        HideSceneAndGroup = true;
                        // Each feature page's IsSupport is cleared here; the pages are not
                        // re-enabled in this setter when a real gear is chosen again.
                        DALILEDSubpageViewModel.IsSupport = false;
                        DALIAOCSubpageViewModel.IsSupport = false;
                        CLOSubpageViewModel.IsSupport = false;
                        DCEmergencySubpageViewModel.IsSupport = false;
                        CorridorSubpageViewModel.IsSupport = false;
                        MemoryBank01SubpageViewModel.IsSupport = false;
                        TunableWhiteSubpageViewModel.IsSupport = false;
                        EnergyDataSubpageViewModel.IsSupport = false;//能源数据
                        IntegratedDALIPowerSupplySubpageViewModel.IsSupport = false;//一体化DALI电源配置
                        DiagnosticsAndMaintenanceSubpageViewModel.IsSupport = false;//诊断与维护
                        LuminaireTemperatureProtectionSubpageViewModel.IsSupport = false;//灯具温度保护
                        EndOfLifeSubpageViewModel.IsSupport = false;//寿命终止
                        ACAmplitudeDimmingSubpageViewModel.IsSupport = false;//交流调幅配置
                        NightEnergySavingModeSubpageViewModel.IsSupport = false;//夜间节能模式
                        DALIEmergencyLightingSubpageViewModel.IsSupport = false; // DALI 紧急照明控制界面
                       
                    }
                }
            }
        }
        /// <summary>
        /// 是否正忙
        /// </summary>
        public bool IsBusy
        {
            get => _IsBusy;
            set
            {
                // Raises only when the value changes, so setting true twice notifies once.
                this.RaiseAndSetIfChanged(ref _IsBusy, value);
            }
        }

        /// <summary>
        /// 忙状态底部Tips
        /// </summary>
        [Reactive]
        public string BusyTips { get; set; }
        public void SetReadingBusyTips()
        {
            // Used when no percentage is known yet.
            BusyTips = $"Reading data....";
        }

        /// <summary>
        /// 读功能时更新界面进度条进度
        /// </summary>
        /// <param name="progress"></param>
        public void SetReadingBusyTips(int progress)
        {
            // For example, progress 40 gives "Reading data: 40%"; the value is printed as given,
            // with no clamping to 0..100.
            BusyTips = $"Reading data: {progress}%";
        }
        /// <summary>
        /// 写功能时更新界面进度条进度
        /// </summary>
        /// <param name="progress"></param>
        public void SetWritingBusyTips(int progress)
        {
            // For example, progress 75 gives "Writing data: 75%".
            BusyTips = $"Writing data: {progress}%";
        }

        /// <summary>
        /// 当前操作对象的场景组
        /// </summary>
        public ObservableCollection<DALIScene> DALIScenes { get; set; }


        /// <summary>
        /// 当前选中场景
        /// </summary>
        [Reactive]
        public int SelectedSceneIndex { get; set; } = 0;

        /// <summary>
        /// DALI总线设备列表
        /// </summary>
        [Reactive]
        public ObservableCollection<DALIBusItem> DALIBusDeviceList { get; set; } = new ObservableCollection<DALIBusItem>();

        /// <summary>
        /// DALI总线设备
        /// </summary>
        [Reactive]
        public DALIBusItem SelectedDeviceItem { get; set; }
        /// <summary>
        /// 当前选中设备索引
        /// </summary>
        public int SelectedDeviceIndex
        {
            get => _SelectedDeviceIndex;
            set
            {
                // ConfirmToChangeDevice uses this value to index DALIBusDeviceList, so it must
                // stay within that list's bounds whenever the list is not empty.
                this.RaiseAndSetIfChanged(ref _SelectedDeviceIndex, value);
            }
        }
        /// <summary>
        /// 当前功能界面索引（0：基本信息，其他：不用关注）
        /// </summary>
        public int FunctionTabIndex
        {
            get => _FunctionTabIndex;
            set
            {
                // The new index is stored and raised before the check, so tabs 0 and 5 still
                // become current; they just trigger no read.
                this.RaiseAndSetIfChanged(ref _FunctionTabIndex, value);
                //当前是第一页不执行
                //清除安装信息不执行
                if (value == 0 || value == 5) return;
                // The tab index is cast straight to DALIFunctionIndexEnums, so the tab order must
                // match the enum's values; for example, tab 3 reads the page whose enum value is
                // 3.
                OnReadFunctionAsync((DALIFunctionIndexEnums)value);
            }
        }


        /// <summary>
        /// 隐藏基本信息菜单
        /// </summary>
        [Reactive]
        public bool HideBasicInfo { get; set; }

        /// <summary>
        /// 隐藏读写操作菜单
        /// </summary>
        [Reactive]
        public bool HideReadAndWrite { get; set; }

        /// <summary>
        /// 隐藏基本设置
        /// </summary>
        [Reactive]
        public bool HideDALISetting { get; set; }

        /// <summary>
        /// 隐藏场景与分组
        /// </summary>
        [Reactive]
        public bool HideSceneAndGroup { get; set; }

        /// <summary>
        /// 打开地址分配界面
        /// </summary>
        public ReactiveCommand<Unit, Unit> ShowAddressingCommand { get; set; }

        /// <summary>
        /// 全面寻址完成
        /// </summary>
        public ReactiveCommand<Unit, Unit> AddressingCommand { get; set; }

        /// <summary>
        /// 地址分配界面设备树
        /// </summary>
        public ObservableCollection<DeviceNode> AddressingDeviceNodes { get; set; }


        /// <summary>
        /// DALI导出配置选项
        /// </summary>
        public List<CheckBoxItem> DALIExportConfigItems { get; set; }


        /// <summary>
        /// 地址分配模式
        /// </summary>
        public NORMEMEX.Common.Devices.DALI.DALIAddressingOptions AddressingOptionsType
        {
            // Read by DoAddressing to choose between a new search and an extension search of the
            // bus.
            get => _AddressingOptionsType;
            set
            {
                // Goes through RaiseAndSetIfChanged so the addressing window's option controls
                // stay in sync.
                this.RaiseAndSetIfChanged(ref _AddressingOptionsType, value);
            }
        }

        /// <summary>
        /// Set from the progress callback DoAddressing hands to the DALI manager, so the addressing
        /// window shows each step's text as the scan runs.
        /// </summary>
        [Reactive]
        public string AddressingTips { get; set; }
        #endregion 子界面
        #region ReactiveCommand
        //ReactiveUI命令

        /// <summary>
        /// 读功能
        /// </summary>
        public ReactiveCommand<Unit, Unit> ReadCommand { get; set; }
        /// <summary>
        /// 保存功能
        /// </summary>
        public ReactiveCommand<Unit, Unit> SaveCommand { get; set; }
        /// <summary>
        /// 导出配置
        /// </summary>
        public ReactiveCommand<Unit, Unit> ExportCommand { get; set; }

        /// <summary>
        /// 打开指令界面
        /// </summary>
        public ReactiveCommand<Unit, Unit> OpenCommandsCommand { get; set; }

        /// <summary>
        /// DALI总线连接
        /// </summary>
        public ReactiveCommand<Unit, Unit> ConnectBusCommand { get; set; }

        /// <summary>
        /// 打开DALI总线
        /// </summary>
        public ReactiveCommand<Unit, Unit> OpenBusInterfaceWndCommand { get; set; }
        #endregion ReactiveCommand

        // Progress window titles and explanation texts of the page reads and writes.
        private const string 此功能K1 = "Writing";
        /// <summary>
        /// 此功能K1 to 此功能K4 are only referenced by the progress windows of page reads and writes.
        /// </summary>
        private const string 此功能K2 = "Writing data";
        private const string 此功能K3 = "Reading";
        private const string 此功能K4 = "Reading data";

        /// <summary>
        /// Channel currents of the last multi-channel DT6 read, per gear, and the table shown of them.
        /// </summary>
        private readonly List<MultiDT6CurrentsProduct> productList = new();
        /// <summary>
        /// One inner list per gear, built from the channel currents of a multi-channel DT6 read.
        /// </summary>
        private readonly List<List<MultiDT6CurrentsProduct>> DALIMultiGearProductLists = new();
        [Reactive]
        public TableSheetModel? MultiDT6CurrentsTable { get; set; }

        /// <summary>
        /// All subpages are created before any node can be selected, since the SelectedNode setter
        /// dereferences them without null checks.
        /// </summary>
        public DALIInterfaceViewModel(ProgramInitializer programInitializer, GlobalSetting globalSetting)
        {
            // The three product tables come from the shared initializer and are used by the read
            // and write paths.
            _ProductFeatures = programInitializer.ProductFeatures;
            _ProductMappings = programInitializer.MemLayoutMappingInstance;
            _ProductDALIGears = programInitializer.ProductDALIGears;
            // The icon comes from the application's customize info.
            AppIco = ApplicationInfo.GetCustomizeInfo().AppIco;

            // Only the commands page receives the global settings.
            DALICommandsViewModel = new DALICommandsViewModel(globalSetting);
            DALIQuickTestSubpageViewModel = new DALIQuickTestSubpageViewModel();
            DALISettingSubpageViewModel = new DALISettingSubpageViewModel();
            DALIAddressingSubpageViewModel = new DALIAddressingSubpageViewModel();
            DALILEDSubpageViewModel = new DALILEDSubpageViewModel();
            TunableWhiteSubpageViewModel = new TunableWhiteSubpageViewModel();
            DALIBasicInfoSubpageViewModel = new DALIBasicInfoSubpageViewModel();
            // The output current page keeps a reference to the basic info page created just above,
            // so that page must exist first.
            DALIAOCSubpageViewModel = new DALIAOCSubpageViewModel { DALIBasicInfoSubpageViewModel = DALIBasicInfoSubpageViewModel };
            CLOSubpageViewModel = new CLOSubpageViewModel();
            DCEmergencySubpageViewModel = new DCEmergencySubpageViewModel();
            CorridorSubpageViewModel = new CorridorSubpageViewModel();
            SceneSubpageViewModel = new DALISceneSubpageViewModel();
            // The group page must exist before the loop below attaches a toggle command to each of
            // its group models.
            GroupSubpageViewModel = new DALIGroupSubpageViewModel();
            // A group button adds the selected gear to its group or removes it from it.
            foreach (var group in GroupSubpageViewModel.GroupModels)
                group.ToggleCommand = ReactiveCommand.CreateFromTask<string>(Add_Or_Remove_Group);
            IntegratedDALIPowerSupplySubpageViewModel = new IntegratedDALIPowerSupplySubpageViewModel();
            MemoryBank01SubpageViewModel = new MemoryBank01SubpageViewModel();
            EnergyDataSubpageViewModel = new EnergyDataSubpageViewModel();
            DiagnosticsAndMaintenanceSubpageViewModel = new DiagnosticsAndMaintenanceSubpageViewModel();
            LuminaireTemperatureProtectionSubpageViewModel = new LuminaireTemperatureProtectionSubpageViewModel();
            ACAmplitudeDimmingSubpageViewModel = new ACAmplitudeDimmingSubpageViewModel();
            EndOfLifeSubpageViewModel = new EndOfLifeSubpageViewModel();
            NightEnergySavingModeSubpageViewModel = new NightEnergySavingModeSubpageViewModel();
            // Every feature page is created here once and kept for the life of this view model.
            DALIEmergencyLightingSubpageViewModel = new DALIEmergencyLightingSubpageViewModel();
            // The colour limits read from the gear bound the colour temperature of the other pages.
            TunableWhiteSubpageViewModel.SetUpdateDALICTRangeDelegate(ApplyColorTemperatureRange);

            // The export options list starts empty and is filled elsewhere before an export.
            DALIScenes = new ObservableCollection<DALIScene>();
            DALIExportConfigItems = new List<CheckBoxItem>();
            // Each tree gets its own root from NewRootNode, so DoAddressing can clear their
            // sub-node lists independently.
            DeviceNodes = new ObservableCollection<DeviceNode> { NewRootNode() };
            AddressingDeviceNodes = new ObservableCollection<DeviceNode> { NewRootNode() };

            // Each button command wraps an async method; ReactiveUI runs it when invoked and
            // exposes its completion.
            ReadCommand = ReactiveCommand.CreateFromTask(DoReadFunction);
            SaveCommand = ReactiveCommand.CreateFromTask(DoSaveFunction);
            ExportCommand = ReactiveCommand.CreateFromTask(ExportCommandAsync);
            OpenCommandsCommand = ReactiveCommand.CreateFromTask(ShowCommandsWindowAsync);
            // Connecting to a bus interface and opening the interface window are separate
            // commands.
            ConnectBusCommand = ReactiveCommand.CreateFromTask(DoChangeDevice);
            OpenBusInterfaceWndCommand = ReactiveCommand.CreateFromTask(ShowInterfaceWindowAsync);
            // Showing the addressing window and running the scan are separate commands; the scan
            // is DoAddressing.
            ShowAddressingCommand = ReactiveCommand.CreateFromTask(ShowAddressingWindowAsync);
            AddressingCommand = ReactiveCommand.CreateFromTask(DoAddressing);

            // Interface plug-in, removal, open and close are published on the driver's thread.
            DeviceStateSubscriber = new NORMEMEX.Common.Core.Subscriber<int>();
            // Post queues the handler on the UI thread without blocking the driver's thread, since
            // the handler updates bound properties.
            DeviceStateSubscriber.SetAction(status => Dispatcher.UIThread.Post(() => OnDaliConnectionStatusChanged(status)));
            // The publisher is static, so this instance stays referenced through the handler for
            // as long as the subscription remains.
            DALIDevice.DeviceStatePublisher.EventHappened += DeviceStateSubscriber.OnEventHappened;
            // Fills DALIBusDeviceList once at start-up; later changes are reported through the
            // subscriber above.
            UpdateDALIBusList();
        }

        /// <summary>
        /// GroupID and ShortAddress of -1 together with IsRoot make the SelectedNode setter skip
        /// the read and hide all menus for this node.
        /// </summary>
        private static DeviceNode NewRootNode() => new DeviceNode
        {
            Title = "NO Device",
            IsRoot = true,
            GroupID = -1,
            ShortAddress = -1,
            SubNodes = new ObservableCollection<DeviceNode>()
        };

        /// <summary>
        /// Scans the bus as AddressingOptionsType says (the addresses in use, those plus addresses
        /// for new gear, or all gear addressed anew) and rebuilds both device trees from the result.
        /// </summary>
        private async Task DoAddressing()
        {
            // Only the text argument is used; the node, address and valid arguments the manager
            // passes are ignored here.
            DALIManager.OptTipsDelegate tips = (text, node, addr, valid) => AddressingTips = text;
            // NEW_INITIZLIZATION addresses all gear anew. Any other option runs an extension
            // search, whose flag is true only for SYSTEM_EXTENSION.
            var nodes = AddressingOptionsType == DALIAddressingOptions.NEW_INITIZLIZATION
                ? await DALIManager.NewSearchDevices(tips)
                : await DALIManager.ExtensionSearchDevices(tips, AddressingOptionsType == DALIAddressingOptions.SYSTEM_EXTENSION);
            // A null result means the scan failed; both trees are left as they were and only the
            // failure dialog is shown.
            if (nodes == null)
            {
                await SendDataFailureAsync();
                return;
            }
            // Both trees are cleared only after a successful scan. First() is the root node
            // created in the constructor.
            DeviceNodes.First().SubNodes.Clear();
            AddressingDeviceNodes.First().SubNodes.Clear();
            // Group nodes are added before the gear nodes, one per distinct group ID in ascending
            // order; for example, gears in groups {3, 1} and {1, 5} give group nodes 1, 3, 5.
            nodes.SelectMany(x => x.GroupIDs).Distinct().OrderBy(x => x).ToList().ForEach(AddGroupNode);
            nodes.ForEach(AddDeviceNode);
            // Recounts the devices once both trees are rebuilt.
            CalculateDeviceCount();
        }

        /// <summary>
        /// Writes one page to the gear: the commands the DALI config export builds for that page.
        /// </summary>
        private async Task<bool> _OnWriteFunction(byte shortAddr, bool isBlockDA24, DALIFunctionIndexEnums function, Action<int>? cb)
        {
            // For a blocked DA24 write, quiescent mode is started before the batch and stopped
            // after Execute returns.
            if (isBlockDA24)
                await DALIManager.SendStartQuiescentModeCmd();
            // The page is turned into the same command list the config export builds, here for a
            // one-element page list, and executed against the given short address; cb receives
            // progress.
            var ret = await BatchCommandExecutor.Execute(shortAddr, _OnExportCommands([function]), cb);
            if (isBlockDA24)
                await DALIManager.SendStopQuiescentModeCmd();
            // The result is that of the batch execution alone; the quiescent mode commands do not
            // affect it.
            return ret;
        }

        /// <summary>
        /// These three helpers differ only in the fixed page index they pass on.
        /// </summary>
        private Task<bool> _OnWriteDALISetting(byte shortAddr, bool isBlockDA24, Action<int>? cb = null) =>
            _OnWriteFunction(shortAddr, isBlockDA24, DALIFunctionIndexEnums.DALI_FUNC_INDEX, cb);

        private Task<bool> _OnWriteScene(byte shortAddr, bool isBlockDA24, Action<int>? cb = null) =>
            _OnWriteFunction(shortAddr, isBlockDA24, DALIFunctionIndexEnums.SCENES_FUNC_INDEX, cb);

        private Task<bool> _OnWriteGroup(byte shortAddr, bool isBlockDA24, Action<int>? cb = null) =>
            _OnWriteFunction(shortAddr, isBlockDA24, DALIFunctionIndexEnums.GROUPS_FUNC_INDEX, cb);

        /// <summary>
        /// Closes the progress window of the read or write that just ended.
        /// </summary>
        private Task CloseProgressBar() => Dispatcher.UIThread.InvokeAsync(() =>
        {
            (DALIDevice.Instance.Opration_Wnd_WritingFloat as Window)?.Close();
            // The slot is cleared even when the stored object was not a Window, so it is empty
            // after every call; the work runs on the UI thread and the returned task ends when it
            // has.
            DALIDevice.Instance.Opration_Wnd_WritingFloat = null;
        }).GetTask();

        /// <summary>
        /// Queries the selected gear on the bus (device type and name).
        /// </summary>
        private Task<DALINode> ReadProduct() => DALIManager.QueryDALINodeByShortAddress(SelectedNode.ShortAddress);

        /// <summary>
        /// Reads DTR0, DTR1 or DTR2 (n = 1, 2, 3) of the selected gear; null when it does not answer.
        /// </summary>
        private async Task<byte[]?> ReadDTRs(int n)
        {
            // The index is n - 1, so n = 1 queries DTR0 and n = 3 queries DTR2; any n outside 1..3
            // throws IndexOutOfRangeException.
            byte[] queries = { (byte)DaliGearCommands.QUERY_CONTENT_DTR0, (byte)DaliGearCommands.QUERY_CONTENT_DTR1, (byte)DaliGearCommands.QUERY_CONTENT_DTR2 };
            // The query goes to the selected node's short address, so a node must be selected.
            var value = await DALIManager.SendDataWithAnswer((byte)SelectedNode.ShortAddress, queries[n - 1]);
            // A single answered byte is wrapped in a one-element array.
            return value == null ? null : new[] { value.Value };
        }

        /// <summary>
        /// Sends one forward frame of 2 to 4 bytes (the gear's address is part of the frame) and
        /// waits at most timeoutMs; returns whether it went out and the bytes the gear answered.
        /// </summary>
        private (bool, byte[]) SendAndReceive(byte shortAddr, byte[] frame, int timeoutMs)
        {
            // SendData runs on a thread-pool task so that the wait below can be bounded by
            // timeoutMs.
            var send = Task.Run(() => DALIDevice.Instance.SendData(frame));
            // A send that does not finish in time, or reports failure, returns false with an empty
            // array.
            if (!send.Wait(timeoutMs) || !send.Result.success)
                return (false, Array.Empty<byte>());
            // Only frames carrying answer bits from the gear are kept, and their data bytes are
            // joined in order; an empty array with true means the frame went out but nothing
            // answered.
            return (true, send.Result.frames.Where(x => x.PayloadType == DaliFrame.FramePayloadType.RESPONSE_BITS_ANSWER).SelectMany(x => x.DataBytes).ToArray());
        }

        /// <summary>
        /// Makes sure Config/pathadst.txt names the folder exported DALI configs go to (the user's
        /// documents folder unless set before); the completion message reads it back.
        /// </summary>
        private Task DALICommandConfigs()
        {
            // Both paths are relative to the current working directory. CreateDirectory does
            // nothing when the folder already exists.
            Directory.CreateDirectory("Config");
            // An existing file is never overwritten, so a folder chosen earlier is kept.
            if (!File.Exists("Config/pathadst.txt"))
                File.WriteAllText("Config/pathadst.txt", Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments));
            return Task.CompletedTask;
        }


        private async void ConfirmToChangeDevice(Window wnd)
        {
            // With an empty list there is nothing to index, so the method returns without a
            // dialog.
            if (DALIBusDeviceList.Count == 0) return;
           
            // The selected entry's IsConnected flag decides whether the user is asked to
            // disconnect or to connect.
            if (DALIBusDeviceList[SelectedDeviceIndex].IsConnected)
            {
                var box = MsBox.Avalonia.MessageBoxManager.GetMessageBoxStandard("Tips", $"Disconnect {DALIBusDeviceList[SelectedDeviceIndex].Name} ?", MsBox.Avalonia.Enums.ButtonEnum.OkCancel, MsBox.Avalonia.Enums.Icon.Warning, WindowStartupLocation.CenterScreen);
                var res = await box.ShowWindowDialogAsync(wnd);
                if (res == MsBox.Avalonia.Enums.ButtonResult.Ok)
                {
                    // The interface is closed before the entry is updated; the update runs
                    // synchronously on the UI thread.
                    DALIDevice.Instance.Close();
                    Dispatcher.UIThread.Invoke(() =>
                    {
                        DALIBusDeviceList[SelectedDeviceIndex].IsConnected = false;
                        // The grey error icon marks the entry as disconnected in the list.
                        DALIBusDeviceList[SelectedDeviceIndex].Icon = AssetsHelper.LoadImageFromResource(new Uri("avares://NORMEMEX/Assets/pngs/ic_error_gray.png"));
                    });
                }
            }
            else
            {
                var box = MsBox.Avalonia.MessageBoxManager.GetMessageBoxStandard("Tips", $"Connect to {DALIBusDeviceList[SelectedDeviceIndex].Name} ?", MsBox.Avalonia.Enums.ButtonEnum.OkCancel, MsBox.Avalonia.Enums.Icon.Setting, WindowStartupLocation.CenterScreen);
                var res = await box.ShowWindowDialogAsync(wnd);
                if (res == MsBox.Avalonia.Enums.ButtonResult.Ok)
                {
                    //  如果已经连接，则关闭上一个
                    if (DALIDevice.Instance.IsConnected)
                    {
                        DALIDevice.Instance.Close();
                    }
                    //检查是否连接到总线
                    DALIDevice.Instance.SelectDevice(DALIBusDeviceList[SelectedDeviceIndex].DevicePath);
                    var ret = DALIDevice.Instance.Open();
                    if (!ret)
                    {
                        // Failure and success each get their own dialog; the list entry itself is
                        // not changed here.
                        await ManualConnectFailure(DALIBusDeviceList[SelectedDeviceIndex].Name);
                    }
                    else
                    {
                        await ManualConnectSuccessfullyAsync(DALIBusDeviceList[SelectedDeviceIndex].Name);
                    }
                }
            }
        }


        #region 手动设置/验证
        private Task ManualConnectSuccessfullyAsync(string Name)
        {
            // The success dialog is owned by the interface window.
            return UIHelper.ShowDialogAsyncInUI("Tips", $"Connect to {Name} successfully", _InterfaceWindow);
        }
        private Task ValidateConfigErrorAsync(string Name)
        {
            // Shows the given name in an error dialog owned by the interface window.
            return UIHelper.ShowDialogAsyncInUI("Error", $"Validate {Name} Config failure!", _InterfaceWindow);
        }

        private Task ManualConnectFailure(string Name)
        {
            // The async lambda runs on the UI thread, and the returned task completes once the
            // dialog is dismissed.
            return Dispatcher.UIThread.InvokeAsync(async () =>
            {
                var box = MsBox.Avalonia.MessageBoxManager.GetMessageBoxStandard("Error", $"Connect to {Name} failure",
                MsBox.Avalonia.Enums.ButtonEnum.Ok, MsBox.Avalonia.Enums.Icon.Error, WindowStartupLocation.CenterScreen);
                // Unlike the success dialog, this one is owned by the main window.
                await box.ShowWindowDialogAsync(_MainWindow);
            });
        }

        /// <summary>
        /// 发送数据失败
        /// </summary>
        /// <returns></returns>
        private Task SendDataFailureAsync()
        {
            // Used by DoAddressing when the scan returns null; the dialog is marshalled to the UI
            // thread and the returned task ends when it is closed.
            return Dispatcher.UIThread.InvokeAsync(async () =>
            {
                var box = MsBox.Avalonia.MessageBoxManager.GetMessageBoxStandard("Error", $"Send data failure",
                MsBox.Avalonia.Enums.ButtonEnum.Ok, MsBox.Avalonia.Enums.Icon.Error, WindowStartupLocation.CenterScreen);
                // The pressed button is returned but discarded by callers, which see it only as a
                // Task.
                return await box.ShowWindowDialogAsync(_MainWindow);
            });
        }


        #endregion
    }
}
