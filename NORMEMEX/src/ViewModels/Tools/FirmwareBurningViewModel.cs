/*
 * Loads a tag configuration and programs it onto NFC tags found by the connected reader. The
 * configuration comes from a local file or from the product open in the NFC interface, and is kept
 * either as raw bytes for block writes or as a parsed parameter set for writes by property name.
 * GoToWorkCommand runs a scan, optional type check and write loop on a pool task. That loop polls
 * IsCancelWorkThread, which CancelWorkCommand sets from the UI, and it pushes most display changes
 * through Dispatcher.UIThread.Invoke. The success and failure tag lists, the counters and
 * BurnReportItems persist across runs until a new config or a clear resets them, so later scans
 * skip tags that already succeeded. A config has to be loaded first, which sets _ConfigType and
 * the basic info through UpdateNewConfig. Both GoToWorkCommand and DetectCommand refuse to start
 * without one.
 */
using Avalonia.Controls;
using Avalonia.Controls.ApplicationLifetimes;
using Avalonia.Platform.Storage;
using Avalonia.Threading;
using NORMEMEX.Common;
using NORMEMEX.Common.Config;
using NORMEMEX.Common.Constants;
using NORMEMEX.Common.Core;
using NORMEMEX.Common.Devices;
using NORMEMEX.Common.Helpers;
using NORMEMEX.Common.Logger;
using NORMEMEX.Common.Mapping;
using NORMEMEX.Common.Product;
using NORMEMEX.Common.Products;
using static NORMEMEX.Common.Products.ProductTypes;
using NORMEMEX.Common.Programs;
using NORMEMEX.Common.Protocols;
using NORMEMEX.Common.Reader;
using NORMEMEX.Common.Utils;
using NORMEMEX.Configs;
using NORMEMEX.Helpers;
using NORMEMEX.Interfaces;
using NORMEMEX.Settings;
using NORMEMEX.ViewModels.Controls.Configs;
using NORMEMEX.ViewModels.INFC;
using NORMEMEX.ViewModels.Tools.Models;
using NORMEMEX.Views.INFC;
using NORMEMEX.Views.Settings;
using DynamicData;
using Microsoft.Extensions.DependencyInjection;
using MsBox.Avalonia;
using MsBox.Avalonia.Enums;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Reactive;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;

namespace NORMEMEX.ViewModels.Tools
{
    /// <summary>
    /// Screen model for programming a loaded config onto NFC tags: loads a BIN or ENC config,
    /// checks each tag's type and OEM password, writes and verifies, and keeps success and failure
    /// tallies plus a report list.
    /// </summary>
    public class FirmwareBurningViewModel : ViewModelBase
    {
        /// <summary>
        /// Values are indices into the status display and must keep this order.
        /// </summary>
        private enum BurnStatusSelectedIndexEnums
        {
            /// <summary>
            /// Waiting is the idle value. The worker's finally block, DetectCommand's end and each
            /// password-failure path all return the display to it.
            /// </summary>
            WAITING_INDEX = 0,
            SUCCESS_INDEX = 1,
            ERROR_INDEX = 2,
            /// <summary>
            /// Programming is shown for each tag just before its write starts. Validating covers
            /// the type-check pass in the worker and the whole of DetectCommand.
            /// </summary>
            PROGRAMMING_INDEX = 3,
            VALIDATING_INDEX = 4
        }

        private class OEMMessage
        {
            public long? Password1 { get; set; }
            public long? Password2 { get; set; }
            public long? Password3 { get; set; }
            public long? Password4 { get; set; }
            public long? FunctionBits { get; set; }
        }

        /// <summary>
        /// GoToWorkCommand compares its string argument with these two values. Only "onetime" makes
        /// the loop stop after one non-empty pass, and only "auto" runs the box-mode countdown. Any
        /// other string is labelled AUTOMATIC MODE and keeps looping until cancelled, but without
        /// the countdown.
        /// </summary>
        private static readonly string ONETIME_MODE = "onetime";
        private static readonly string AUTOMATIC_MODE = "auto";
        private Dictionary<string, OEMMessage> oemDic = new();
        private IFirmwareBurning _NFCInterfaceViewModel;
        private ReaderModule _ReaderModule;
        private ProgramInitializer _ProgramInitializer;
        private ProductFeatures _ProductFeatures;
        /// <summary>
        /// The ENC branch of SyncLocalCommand stores CONFIG_TYPE_JSON, so "json" in _ConfigType
        /// marks a decrypted ENC config everywhere in this class. "bin" marks raw bytes in
        /// _BinFiles, whether they came from a BIN file or from SyncCurrent.
        /// </summary>
        private static readonly string CONFIG_TYPE_BIN = "bin";
        private static readonly string CONFIG_TYPE_JSON = "json";
        private MemoryLayoutMapping _ProductMappings;
        private GlobalSetting _GlobalSetting;
        /// <summary>
        /// Empty until the first successful load sets it. While it is empty, GoToWorkCommand stops
        /// with "Internal error." and ShowSummaryCommand does nothing. SetBurnType does not reset
        /// it.
        /// </summary>
        private string _ConfigType = "";
        private static readonly int BURNING_FUNCTION_START_ADDRESS = 20;
        /// <summary>
        /// Guards only the cancel flag below. Every other field the worker touches is shared
        /// without this lock.
        /// </summary>
        private object locker = new object();
        protected bool _IsCancelWorkThread;
        /// <summary>
        /// Assigned once in the constructor. Its handler only ever changes IsProgrammerConnected
        /// and ConnectorName.
        /// </summary>
        public Subscriber<int> NFCControllerStateSubscriber;

        /// <summary>
        /// A lock is used because the UI thread sets this flag through CancelWorkCommand while the
        /// worker thread polls it.
        /// </summary>
        public bool IsCancelWorkThread
        {
            get { lock (locker) { return _IsCancelWorkThread; } }
            set { lock (locker) { _IsCancelWorkThread = value; } }
        }
        /// <summary>
        /// Raised by CancelWorkCommand and lowered only in the worker's finally block, so it stays
        /// true from the click until the loop has actually ended.
        /// </summary>
        [ReactiveUI.Fody.Helpers.Reactive] public bool IsCancelling { get; set; }
        /// <summary>
        /// True from just before Task.Run until that task has completed, and CanClose reads it.
        /// IsOnWorking is a separate flag that DetectCommand and the password-failure paths also
        /// drive.
        /// </summary>
        [ReactiveUI.Fody.Helpers.Reactive] public bool IsTaskRunning { get; set; }
        /// <summary>
        /// Shows where the loaded config came from. It holds "No file selected", a "JSON Format:"
        /// or "Binary Format:" label with the file name, or the version string that SyncCurrent
        /// writes.
        /// </summary>
        [ReactiveUI.Fody.Helpers.Reactive] public string BinFileSourcePath { get; set; } = string.Empty;
        private bool _OverrideMode = false;
        [ReactiveUI.Fody.Helpers.Reactive] public int BinFileSize { get; set; } = 0;
        /// <summary>
        /// When false, the worker checks every scanned tag's type against the loaded config before
        /// writing. When true, that check is skipped. BIN file loads set it true and ENC loads set
        /// it false, while SyncCurrent leaves it unchanged.
        /// </summary>
        public bool OverrideMode { get { return this._OverrideMode; } set { this.RaiseAndSetIfChanged(ref _OverrideMode, value); } }
        /// <summary>
        /// Set by UpdateNewConfig and again by SyncCurrent, so after SyncCurrent the later
        /// assignment there decides its value.
        /// </summary>
        [ReactiveUI.Fody.Helpers.Reactive] public bool ShowOverrideMode { get; set; } = false;
        /// <summary>
        /// Its DeviceType and DeviceSubtype are what tags are compared against, and they also make
        /// up the report's target device. A type or subtype of 0 is treated as "no config loaded".
        /// SetBurnType("new") replaces the object, while UpdateNewConfig updates the existing one
        /// in place.
        /// </summary>
        [ReactiveUI.Fody.Helpers.Reactive] public BasicInfoSubpageViewModel BasicInfoSubpageViewModel { get; set; } = new BasicInfoSubpageViewModel();
        public ObservableCollection<BurnLogItem> BurnLogItems { get; set; }
        /// <summary>
        /// Set only by the ENC branch of SyncLocalCommand. It is cleared again when the decrypted
        /// config does not identify a product, or when the load ends in the unknown-type branch.
        /// </summary>
        public NFCConfig? _NFCConfig { get; set; }
        /// <summary>
        /// Gains one entry for each tag outcome and lasts across runs and config changes. Only
        /// DeleteReportCommand empties it, and a later success removes one earlier failure entry
        /// for the same tag.
        /// </summary>
        public ObservableCollection<BurnReportItem> BurnReportItems { get; set; } = new ObservableCollection<BurnReportItem>();
        /// <summary>
        /// Incremented once for each successful tag write, on the UI thread.
        /// </summary>
        [ReactiveUI.Fody.Helpers.Reactive] public int BurnSuccessCount { get; set; } = 0;
        /// <summary>
        /// Counts distinct tags in GBurnFailureTags, plus 1 for each password-check failure. Those
        /// failures add to this count without adding the tag to that list or to the report.
        /// </summary>
        [ReactiveUI.Fody.Helpers.Reactive] public int BurnFailCount { get; set; } = 0;
        /// <summary>
        /// Set to the size of the latest scan, and back to 0 when the worker ends.
        /// </summary>
        [ReactiveUI.Fody.Helpers.Reactive] public int BurnDetectedCount { get; set; } = 0;
        [ReactiveUI.Fody.Helpers.Reactive] public int BurnStatusSelectedIndex { get; set; } = 0;
        /// <summary>
        /// When true, one pass writes every scanned tag, and progress is shared out per tag. When
        /// false, a pass stops after the first tag that reaches a write attempt.
        /// </summary>
        [ReactiveUI.Fody.Helpers.Reactive] public bool IsBoxProgramming { get; set; } = false;
        /// <summary>
        /// Compared with the scanned count using int? inequality. A null value never equals a
        /// count, so manual box mode rejects every scan while this is null.
        /// </summary>
        private int? _BurnBoxSizeCount = 0;

        public int? BurnBoxSizeCount
        {
            get
            {
                return _BurnBoxSizeCount;
            }
            set
            {
                if (value == null)
                {
                    // A null value first pushes 0 (only if the current value is 1) and then 1, so
                    // a change notification is always raised. The final assignment below still
                    // stores null.
                    if(_BurnBoxSizeCount == 1)
                    {
                        this.RaiseAndSetIfChanged(ref _BurnBoxSizeCount, 0);
                    }

                    this.RaiseAndSetIfChanged(ref _BurnBoxSizeCount, 1);
                }
                // Non-null values, and null after the steps above, are stored here as given.
                this.RaiseAndSetIfChanged(ref _BurnBoxSizeCount, value);
            }
        }
        [ReactiveUI.Fody.Helpers.Reactive] public bool IsProgrammerConnected { get; set; } = false;
        [ReactiveUI.Fody.Helpers.Reactive] public bool CanBurn { get; set; } = false;
        [ReactiveUI.Fody.Helpers.Reactive] public bool IsReady { get; set; } = false;
        [ReactiveUI.Fody.Helpers.Reactive] public bool IsOnWorking { get; set; } = false;
        /// <summary>
        /// Only matters together with IsBoxProgramming. Automatic box mode skips the exact-count
        /// check and uses the current scan's size as the box size for progress.
        /// </summary>
        [ReactiveUI.Fody.Helpers.Reactive]
        public bool IsAutoBoxProgramming { get; set; } = false;
        private string _connectorName = string.Empty;
        public string ConnectorName
        {
            get
            {
                return _connectorName;
            }
            set
            {
                // With MP02 selected the assigned value is ignored. The name comes from the HID
                // connection and the antenna mode instead.
                if (AppConfig.IsMP02Selected)
                {
                    if (HIDDeviceHandler.Instance.IsDeviceConnected)
                    {
                        if (AppConfig.IsMP02TopMode)
                        {
                            this.RaiseAndSetIfChanged(ref _connectorName, "MP02-USB Top Antenna");
                        }
                        else
                        {
                            this.RaiseAndSetIfChanged(ref _connectorName, "MP02-USB Front Antenna");
                        }
                    }
                    else
                    {
                        this.RaiseAndSetIfChanged(ref _connectorName, "---");
                    }
                }
                else
                {
                    this.RaiseAndSetIfChanged(ref _connectorName, value);
                }
            }
        }

        /// <summary>
        /// Shows "READY" when idle and the mode name while the worker runs. The worker's finally
        /// block restores "READY".
        /// </summary>
        [ReactiveUI.Fody.Helpers.Reactive] public string StatusTips { get; set; } = "READY";
        [ReactiveUI.Fody.Helpers.Reactive] public string BurnMessage { get; set; } = string.Empty;
        /// <summary>
        /// True only after SetBurnType("new"), and false after SetBurnType("current").
        /// </summary>
        [ReactiveUI.Fody.Helpers.Reactive] public bool ShowLocalFileOption { get; set; } = false;
        /// <summary>
        /// A percentage from 0 to 100 for the bar. Single mode restarts it for each tag, while box
        /// mode accumulates it across the tags of a box.
        /// </summary>
        [ReactiveUI.Fody.Helpers.Reactive] public int TaskProgress { get; set; } = 0;
        public ReactiveCommand<Unit, Unit> ExportReportCommand { get; set; }
        public ReactiveCommand<Unit, Unit> DeleteReportCommand { get; set; }
        public ReactiveCommand<Unit, Unit> ShowSettingCommand { get; set; }
        public ReactiveCommand<Unit, Unit> SyncLocalCommand { get; set; }
        public ReactiveCommand<Unit, Unit> OpenFileCommand { get; set; }
        public ReactiveCommand<Unit, Unit> BurnCommand { get; set; }
        public ReactiveCommand<Unit, Unit> ShowSummaryCommand { get; set; }
        public ReactiveCommand<Unit, Unit> DetectCommand { get; set; }
        /// <summary>
        /// The string argument is the mode, compared against ONETIME_MODE and AUTOMATIC_MODE.
        /// </summary>
        public ReactiveCommand<string, Unit> GoToWorkCommand { get; set; }
        public ReactiveCommand<Unit, Unit> CancelWorkCommand { get; set; }
        public ReactiveCommand<Unit, Unit> ClearBurnResultsCommand { get; set; }
        /// <summary>
        /// Tag IDs that were written successfully since the last CleanUp. The worker skips them,
        /// uses them for the starting progress and checks them to decide whether a whole box is
        /// done.
        /// </summary>
        private List<string> GBurnSuccessTags = new List<string>();
        /// <summary>
        /// Tags whose latest outcome is a failed write, each listed once. A later success removes
        /// the tag and decrements BurnFailCount.
        /// </summary>
        private List<string> GBurnFailureTags = new List<string>();

        /// <summary>
        /// The exact bytes written in BIN mode, starting at tag address 0. Each BIN load and
        /// SyncCurrent clears and refills it, and ENC loads leave it empty.
        /// </summary>
        private List<byte> _BinFiles = new List<byte>();
        /// <summary>
        /// Owner for every dialog here, and the source of the storage provider that the file
        /// pickers use through TopLevel.GetTopLevel.
        /// </summary>
        public Avalonia.Controls.Window? MainWindow { get; set; } = null;

        public void SetWindow(Avalonia.Controls.Window window)
        {
            this.MainWindow = window;
        }

        private Thread? _WorkThread = null;

        /// <summary>
        /// "new" clears the loaded state and waits for a local file. "current" takes the config
        /// from the open product. Other values do nothing.
        /// </summary>
        public void SetBurnType(string burnType)
        {
            // CanBurn drops and the source label resets, but _ConfigType and the loaded bytes or
            // config are left as they were.
            if (burnType == "new")
            {
                this.CanBurn = false;
                this.BinFileSourcePath = "No file selected";
                this.ShowLocalFileOption = true;
                this.BasicInfoSubpageViewModel = new BasicInfoSubpageViewModel();
            }
            else if (burnType == "current")
            {
                this.ShowLocalFileOption = false;
                // SyncCurrent does the loading. This branch only hides the local-file option.
                this.SyncCurrent();
            }
        }

        /// <summary>
        /// Only .bin and .enc files are offered in the open picker. Any other extension falls
        /// through both branches of SyncLocalCommand.
        /// </summary>
        private FilePickerFileType ReadConfigAllFileFilter = new("Product Config file")
        {
            Patterns = new string[] { "*.bin", "*.enc" },
            MimeTypes = new string[] { }
        };

        /// <summary>
        /// Builds every command and the controller subscription. The features and mapping instance
        /// are taken from programInitializer, and the worker later switches that mapping with
        /// ActivateByProductType.
        /// </summary>
        public FirmwareBurningViewModel(ProgramInitializer programInitializer, GlobalSetting globalSetting, IFirmwareBurning nfcInterfaceViewModel, ReaderModule readerModule)
        {
            this._ReaderModule = readerModule;
            this._ProgramInitializer = programInitializer;
            this._NFCInterfaceViewModel = nfcInterfaceViewModel;
            this._ProductFeatures = this._ProgramInitializer.ProductFeatures;
            this._ProductMappings = this._ProgramInitializer.MemLayoutMappingInstance;
            this._GlobalSetting = globalSetting;
            // Controller status 0 marks the reader connected and 2 marks it disconnected. Other
            // values leave the state unchanged.
            this.NFCControllerStateSubscriber = new Subscriber<int>(TopicManager.NFC_CONTROLLER_STATE_TOPIC, (status) =>
            {
                if (status == 0)
                {
                    this.IsProgrammerConnected = true;
                    // The name goes through the ConnectorName setter, which replaces it with an
                    // MP02 string or "---" whenever MP02 is selected.
                    this.ConnectorName = NFCDevice.Instance.CurrentDeviceName;
                }
                else if (status == 2)
                {
                    this.IsProgrammerConnected = false;
                    this.ConnectorName = "---";
                }
            });


            // Writes one line per report entry, using each item's Print text, to a .log file
            // chosen by the user.
            this.ExportReportCommand = ReactiveCommand.CreateFromTask(async () =>
            {
                var FileType = new FilePickerFileType("Report file")
                {
                    Patterns = new[] { "*.log" }
                };
                var topLevel = TopLevel.GetTopLevel(MainWindow);
                var files = await topLevel.StorageProvider.SaveFilePickerAsync(new FilePickerSaveOptions()
                {
                    Title = "Export Report File",
                    DefaultExtension = "log",
                    FileTypeChoices = [FileType]
                });

                // A null result means the save dialog was cancelled, and nothing is written.
                if (files != null)
                {
                    // The writer is declared after the stream, so it is disposed first and flushes
                    // its buffer into the still-open stream before the stream closes.
                    await using var stream = await files.OpenWriteAsync();
                    using var streamWriter = new StreamWriter(stream);
                    var logBuilder = new StringBuilder();
                    // The text is built outside the try, so only the write and the success dialog
                    // are inside the catch.
                    foreach (var log in BurnReportItems)
                        logBuilder.AppendLine(log.Print());
                    try
                    {
                        var resultString = logBuilder.ToString();
                        await streamWriter.WriteAsync(resultString);
                        // The success dialog appears once WriteAsync returns. The file is complete
                        // only after both usings dispose at the end of this block.
                        var box = MessageBoxManager.GetMessageBoxStandard("Success", "Export report file successfully!", icon: MsBox.Avalonia.Enums.Icon.Success);
                        await box.ShowWindowDialogAsync(this.MainWindow);
                    }
                    catch (Exception)
                    {
                        var box = MessageBoxManager.GetMessageBoxStandard("Error", "Export report file failure!", icon: MsBox.Avalonia.Enums.Icon.Error);
                        await box.ShowWindowDialogAsync(this.MainWindow);
                    }
                }
            });
            // Empties the report list only after OK. The counters and tag lists stay as they are,
            // which is the opposite of ClearBurnResultsCommand.
            this.DeleteReportCommand = ReactiveCommand.CreateFromTask(async () =>
            {
                var box = MessageBoxManager.GetMessageBoxStandard("Tips", "Clean up the reports?", ButtonEnum.OkCancel, MsBox.Avalonia.Enums.Icon.Question);
                var result = await box.ShowWindowDialogAsync(this.MainWindow);
                if (result is ButtonResult.Ok)
                {
                    this.BurnReportItems.Clear();
                }
            });
            // Gets the setting view model from the MainWindowViewModel in the service provider and
            // gives it the new window before showing it modally. The command finishes only when
            // that window closes.
            this.ShowSettingCommand = ReactiveCommand.CreateFromTask(async () =>
            {
                var settingWindow = new SettingWindow()
                { DataContext = App.ServiceProvider.GetService<MainWindowViewModel>().SettingViewModel };
                App.ServiceProvider.GetService<MainWindowViewModel>().SettingViewModel.SetWindow(settingWindow);
                await settingWindow.ShowDialog(this!.MainWindow!);
            }, outputScheduler: RxApp.MainThreadScheduler);
            // Opens one file and dispatches on its extension. ENC files are decrypted into a
            // parameter config, and BIN files are validated as raw bytes.
            this.SyncLocalCommand = ReactiveCommand.CreateFromTask(async () =>
            {
                var topLevel = TopLevel.GetTopLevel(MainWindow);
                var files = await topLevel.StorageProvider.OpenFilePickerAsync(new FilePickerOpenOptions()
                {
                    Title = "Open NFC Config File",
                    FileTypeFilter = new[] { ReadConfigAllFileFilter },
                    AllowMultiple = false
                });
                // An empty selection means the picker was cancelled.
                if (files.Count >= 1)
                {
                    // A single read stream serves both branches. Each branch reads it fully
                    // through DataHelper.ReadFromStream.
                    await using var stream = await files[0].OpenReadAsync();
                    var ext = Path.GetExtension(files[0].Path.LocalPath).ToUpper();
                    var readerModule = this._ReaderModule;
                    byte[] contentBytes = System.Array.Empty<byte>();
                    // The extension is uppercased before the ENC check, so letter case in the file
                    // name does not matter for it.
                    if (ext == FileExtensions.ENCRYPETED_NFC_CONFIG_FILE_EXT.ToUpper())
                    {
                        // 处理 JSON 配置文件
                        this._ConfigType = CONFIG_TYPE_JSON;
                        this.OverrideMode = false;
                        using var streamReader = new StreamReader(stream);
                        var bytes = DataHelper.ReadFromStream(stream);
                        // The whole file is decrypted at once. A null result is treated as a
                        // failed load, and the earlier config state stays in place.
                        var configString = EncryptTextHelper.DecryptEncryptedContent(bytes);
                        if (configString == null)
                        {
                            await UIHelper.ShowDialogAsyncInUI("Error", "Load file failure.", this.MainWindow,
                            Icon.Error);
                            return;
                        }
                        // A null config from deserialization leaves _ConfigType already set to
                        // json and _NFCConfig null. GoToWorkCommand then asks for an ENC config to
                        // be loaded.
                        this._NFCConfig = NFCConfigHelper.Deserialize(configString);
                        if (this._NFCConfig == null)
                        {
                            await UIHelper.ShowDialogAsyncInUI("Error", "Load file failure.", this.MainWindow,
                           Icon.Error);
                            return;
                        }
                        // The parameters are serialized back to JSON so that GetBasicInfo can read
                        // the device type, subtype and model from them.
                        var pp = ParametersTypeJsonHelper.ToJsonString(this._NFCConfig.Params);
                        var info = ProductHelper.GetBasicInfo(this._ProgramInitializer, pp);
                        // Type or subtype 0 means the decrypted config does not identify a
                        // product, so it is rejected before anything is shown.
                        if (info.DeviceType == 0 || info.DeviceSubtype == 0)
                        {
                            this._NFCConfig = null;
                            this.CanBurn = false;
                            await UIHelper.ShowDialogAsyncInUI("Error", "Unknown config type!", this.MainWindow,
                     Icon.Error);
                            return;
                        }
                        // Shows the loaded config in the export window in read-only use. State is
                        // updated before the dialog, and CanBurn is only set after the dialog
                        // closes.
                        var window = new ExportConfigWindow();
                        var exportConfigWindowViewModel = new ExportConfigWindowViewModel(this._ProgramInitializer, true);
                        exportConfigWindowViewModel.SetNFCConfigContent(configString);
                        window.DataContext = exportConfigWindowViewModel;
                        exportConfigWindowViewModel.SetWindow(window);
                        // UpdateNewConfig also resets counters and tag lists, so results from a
                        // previous config do not carry over.
                        UpdateNewConfig(info);
                        this.BinFileSourcePath = $"JSON Format: {files[0].Name}";
                        // Awaited modally. The CanBurn assignment further down waits until the
                        // user closes this window.
                        await window.ShowDialog(this.MainWindow);
                    }
                    else if (ext == FileExtensions.BIN_FILE_EXT)
                    {
                        this._ConfigType = CONFIG_TYPE_BIN;
                        // BIN loads turn override mode on, so the worker skips the tag type check
                        // for them unless the user turns it off.
                        this.OverrideMode = true;
                        var bytes = DataHelper.ReadFromStream(stream);
                        // Reference marker bytes and their offset. A file is accepted only if the
                        // matching slice of it equals one of these markers.
                        var validationDaliBytes = NFCConstants.NFC_VALIDATION_DALI_BYTES;
                        var validationNFCABytes = NFCConstants.NFC_VALIDATION_NFC_A_BYTES;
                        var validationNFCBBytes = NFCConstants.NFC_VALIDATION_NFC_B_BYTES;
                        var validationAddress = NFCConstants.NFC_VALIDATION_BYTES_ADDRESS;
                        var isValidBinFileContent = false;
                        var deviceInfo = new BasicInfo();
                        // Files shorter than 496 bytes are accepted only at exactly 52 bytes, with
                        // the 4 bytes at offset 16 matching the NFC-B marker. Longer files must
                        // carry the DALI or NFC-A marker in the 4 bytes at
                        // NFC_VALIDATION_BYTES_ADDRESS.
                        if (bytes.Length < 496)
                        {
                            if (bytes.Length == 52)
                            {
                                // A 52-byte file is compared on bytes 16 to 19 only.
                                isValidBinFileContent = bytes.Skip(16).Take(4).ToArray().SequenceEqual(validationNFCBBytes);
                            }
                            else
                            {
                                isValidBinFileContent = false;
                            }

                        }
                        else
                        {
                            // The same 4-byte slice is compared with the DALI marker first and
                            // then with the NFC-A marker. Either one makes the file acceptable.
                            isValidBinFileContent = bytes.Skip(validationAddress).Take(4).ToArray()
                                     .SequenceEqual(validationDaliBytes) || (bytes.Skip(validationAddress).Take(4).ToArray().SequenceEqual(validationNFCABytes));
                        }
                        if (isValidBinFileContent)
                        {
                            // Type, subtype and model come from the file bytes themselves, and
                            // they become the reference values for the later tag checks and the
                            // report.
                            deviceInfo = ProductHelper.GetBasicInfo(this._ProgramInitializer, bytes);
                            foreach (var type in Enum.GetValues<ProductDriverType>())
                            {
                                if (deviceInfo.DeviceType == (int)type)
                                {
                                    isValidBinFileContent = true;
                                    break;
                                }
                            }
                        }
                        // A type or subtype of 0 rejects the file even when its marker bytes
                        // matched.
                        if (deviceInfo.DeviceType == 0 || deviceInfo.DeviceSubtype == 0)
                        {
                            isValidBinFileContent = false;
                        }
                        if (isValidBinFileContent == false)
                        {
                            var box = MessageBoxManager.GetMessageBoxStandard("Error", "Unknown config type!", icon: MsBox.Avalonia.Enums.Icon.Error);
                            await box.ShowWindowDialogAsync(this.MainWindow);
                            return;
                        }
                        // The label and UpdateNewConfig run only after every check has passed, so
                        // a rejected file leaves the previous display and counters alone.
                        this.BinFileSourcePath = $"Binary Format: {files[0].Name}";
                        contentBytes = bytes;
                        this.UpdateNewConfig(deviceInfo);
                    }

                    // For ENC configs contentBytes stays empty, and burning uses _NFCConfig
                    // instead of _BinFiles.
                    if (this._ConfigType == CONFIG_TYPE_BIN)
                    {
                        // A BIN file that passed validation always has bytes here. This else is
                        // reached when _ConfigType is still "bin" from an earlier load and the
                        // chosen file matched neither extension, so contentBytes stayed empty.
                        if (contentBytes.Length > 0)
                        {
                            this.CanBurn = true;
                            _BinFiles.Clear();
                            _BinFiles.AddRange(contentBytes);
                            var box = MessageBoxManager.GetMessageBoxStandard("Tips", "Read local config successfully!",
                                icon: MsBox.Avalonia.Enums.Icon.Success);
                            await box.ShowWindowDialogAsync(this.MainWindow);
                        }
                        else
                        {
                            this.CanBurn = false;
                            var box = MessageBoxManager.GetMessageBoxStandard("Error", "Read local config failure!",
                                icon: MsBox.Avalonia.Enums.Icon.Error);
                            await box.ShowWindowDialogAsync(this.MainWindow);
                        }
                    }
                    else if (this._ConfigType == CONFIG_TYPE_JSON)
                    {
                        // Reached only after the ENC summary window has closed. _BinFiles is
                        // emptied here because ENC burning writes parameters by name.
                        this.CanBurn = true;
                        _BinFiles.Clear();
                        _BinFiles.AddRange(contentBytes);
                    }
                    else
                    {
                        // Reached only when no earlier load set _ConfigType and the file matched
                        // neither extension. The config is cleared and burning stays disabled.
                        this.CanBurn = false;
                        this._NFCConfig = null;
                        _BinFiles.Clear();
                        _BinFiles.AddRange(contentBytes);
                        await UIHelper.ShowDialogAsyncInUI("Error", "Unknown error!", this.MainWindow,
                            Icon.Error);
                    }
                }
            });
            // Checks the loaded config and the reader connection on the calling thread, then runs
            // the whole scan and write loop inside Task.Run.
            this.GoToWorkCommand = ReactiveCommand.CreateFromTask<string>(async (mode) =>
            {
                // Burning needs a BIN config with bytes or a parsed ENC config. Any other config
                // type stops here.
                if (this._ConfigType == CONFIG_TYPE_BIN)
                {
                    if (_BinFiles.Count == 0)
                    {
                        var box = MessageBoxManager.GetMessageBoxStandard("Error", "Please load BIN config.", icon: MsBox.Avalonia.Enums.Icon.Error);
                        await box.ShowWindowDialogAsync(this.MainWindow);
                        return;
                    }
                }

                else if (this._ConfigType == CONFIG_TYPE_JSON)
                {
                    if (this._NFCConfig == null)
                    {
                        await UIHelper.ShowDialogAsyncInUI("Error", "Please load ENC config.", this.MainWindow,
                       MsBox.Avalonia.Enums.Icon.Error);
                        return;
                    }
                }
                else
                {
                    await UIHelper.ShowDialogAsyncInUI("Error", "Internal error.", this.MainWindow,
                       MsBox.Avalonia.Enums.Icon.Error);
                    return;
                }
                // The reader must be connected before the worker starts, because the loop talks to
                // it directly.
                if (!NativeReader.IsConnected(NFCDevice.Instance.CurrentReaderPtr))
                {
                    var box = MessageBoxManager.GetMessageBoxStandard("Error", "Please connect to NFC Reader.", icon: MsBox.Avalonia.Enums.Icon.Error);
                    await box.ShowWindowDialogAsync(this.MainWindow);
                    return;
                }

                if (mode == FirmwareBurningViewModel.ONETIME_MODE)
                {
                    this.StatusTips = "ONE-TIME MODE";
                }
                else
                {
                    this.StatusTips = "AUTOMATIC MODE";
                }

                this.IsOnWorking = true;
                this.IsTaskRunning = true;
                // The command awaits the task, so it stays executing until the worker ends. A
                // ReactiveCommand cannot be executed again while it is executing, so a second run
                // cannot start in parallel.
                await Task.Run(async () =>
                {
                    try
                    {
                        // One GUID per run is stamped on every report entry, so entries can be
                        // grouped by run when exported.
                        var taskId = Guid.NewGuid();
                        var taskName = this.BasicInfoSubpageViewModel.ProductModel;
                        var type = this.BasicInfoSubpageViewModel.DeviceType;
                        var subtype = this.BasicInfoSubpageViewModel.DeviceSubtype;
                        // Example: type 5 and subtype 2 give "5:2". It is captured once, so
                        // reloading a config during a run does not relabel this run's entries.
                        var targetDevice = $"{type}:{subtype}";
                        // Limits the box-size check to the first scan of this run.
                        var isOpen = true;
                        while (!this.IsCancelWorkThread)
                        {
                            // Invoke is synchronous, so the UI shows "Waiting" before the blocking
                            // scan below starts.
                            Dispatcher.UIThread.Invoke(() =>
                            {
                                this.BurnStatusSelectedIndex = (int)BurnStatusSelectedIndexEnums.WAITING_INDEX;
                                this.BurnMessage = "Waiting....";
                                // Box mode keeps the bar's value between scans, so a partly
                                // finished box continues from where it stopped.
                                if (!this.IsBoxProgramming)
                                {
                                    this.TaskProgress = 0;
                                }
                            });

                            // Blocks the worker until the reader returns the tag IDs it found. The
                            // result is used both with Count and with Contains.
                            var _ScanTags = NativeReader.ScanTags(NFCDevice.Instance.CurrentReaderPtr);
                            Dispatcher.UIThread.Invoke(() =>
                            {
                                this.BurnDetectedCount = _ScanTags.Count();
                            });


                            //Check Count if switch to Box mode
                            if (this.IsBoxProgramming && !this.IsAutoBoxProgramming && isOpen)
                            {
                                // In manual box mode the scanned count must equal BurnBoxSizeCount
                                // exactly. A mismatch cancels the run and shows a warning.
                                if (_ScanTags.Count() != this.BurnBoxSizeCount)
                                {
                                    // The message is set directly from the worker and then shown
                                    // in a dialog through UIHelper before the run is cancelled.
                                    this.BurnMessage = $"Detected Tags count({_ScanTags.Count}) is not equal to target Box Size({this.BurnBoxSizeCount})";
                                    await UIHelper.ShowDialogAsyncInUI("Warning", this.BurnMessage, this.MainWindow,
                                                        MsBox.Avalonia.Enums.Icon.Error);
                                    // Setting the flag and breaking both end the loop. The finally
                                    // block then resets the display and clears the flag again.
                                    this.IsCancelWorkThread = true;
                                    break;
                                }

                                // After the first pass, later scans in the same automatic run are
                                // no longer held to the box size.
                                isOpen = false;
                            }

                            // An empty scan skips everything below, including the one-time break.
                            // One-time mode therefore keeps scanning until at least one tag is
                            // present, unless it is cancelled.
                            if (_ScanTags.Count() != 0)
                            {
                                //不管是Box模式还是独立模式，都需要进行匹配校验
                                if (!this.OverrideMode)
                                {
                                    var noMatchCount = 0;


                                    //Validating
                                    Dispatcher.UIThread.Invoke(() =>
                                    {
                                        this.BurnStatusSelectedIndex = (int)BurnStatusSelectedIndexEnums.VALIDATING_INDEX;
                                        this.BurnMessage = "Validating....";
                                    });

                                    noMatchCount = 0;

                                    foreach (var tagIDD in _ScanTags)
                                    {
                                        // Cancelling stops the check partway. Mismatches found so
                                        // far still show the error below.
                                        if (this.IsCancelWorkThread)
                                        {
                                            break;
                                        }
                                        // Looks up the handle for this ID on the current reader. A
                                        // zero handle is the reader's way of signalling that the
                                        // tag could not be opened.
                                        var tag = NativeReader.GetTag(NFCDevice.Instance.CurrentReaderPtr, tagIDD);

                                        // A tag handle of zero is reported as "Invalid" and
                                        // skipped, and it does not add to the mismatch count.
                                        if (tag == IntPtr.Zero)
                                        {
                                            Dispatcher.UIThread.Invoke(() =>
                                            {
                                                this.BurnMessage = "Tag: " + tagIDD + " invalid, skip this....";
                                                this.BurnReportItems.Add(new BurnReportItem()
                                                {
                                                    Index = this.BurnReportItems.Count + 1,
                                                    IDD = tagIDD,
                                                    Success = false,
                                                    Timestamp = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff"),
                                                    Result = "Invalid",
                                                    TargetDevice = targetDevice,
                                                    TaskID = taskId,
                                                    TaskName = taskName
                                                });
                                            });
                                            continue;
                                        }
                                        // Reads the product identification fields by name. Only
                                        // device_type and device_subtype are used, and a missing
                                        // field leaves its value at 0, which never matches a
                                        // loaded config.
                                        var datas = this._ReaderModule.ReadDataByPropName(tag, this._ProductMappings.NFCMappingInstancePtr, NFCDataNames.NFC_DATA_ADDR_COMMON_PRODUCT_IDENTIFICATION_NAME);
                                        var deviceType = 0;
                                        var deviceSubtype = 0;
                                        datas.ForEach(x =>
                                        {
                                            if (x.name == "device_type")
                                            {
                                                deviceType = Convert.ToInt32(x.value);
                                            }
                                            else if (x.name == "device_subtype")
                                            {
                                                deviceSubtype = Convert.ToInt32(x.value);
                                            }
                                        });
                                        if (deviceType != this.BasicInfoSubpageViewModel.DeviceType ||
                                            deviceSubtype != this.BasicInfoSubpageViewModel.DeviceSubtype)
                                        {
                                            noMatchCount++;
                                        }
                                    }

                                    // Any mismatched tag cancels the whole run after a 3 s error
                                    // display, and nothing is written.
                                    if (noMatchCount > 0)
                                    {
                                        Dispatcher.UIThread.Invoke(() =>
                                        {
                                            this.BurnMessage = $"{noMatchCount} device(s) are not match current type!";
                                            this.BurnStatusSelectedIndex = (int)BurnStatusSelectedIndexEnums.ERROR_INDEX;
                                        });
                                        this.IsCancelWorkThread = true;
                                        // The 3 s wait keeps the error on screen before the
                                        // finally block clears it.
                                        await Task.Delay(3000);
                                        break;
                                    }
                                    else
                                    {
                                        // A 1 s pause after successful validation before
                                        // programming starts.
                                        await Task.Delay(1000);
                                    }
                                }

                                // A lazy query. It is evaluated inside the Invoke below, against
                                // the success list as it stands at that moment.
                                var previousSuccessDevice = this.GBurnSuccessTags.Where(x => _ScanTags.Contains(x));

                                // Progress starts at the share of scanned tags already programmed.
                                // Example: 2 of 4 tags already done gives 50.
                                Dispatcher.UIThread.Invoke(() =>
                                {
                                    // The scan count is at least 1 here, because this block runs
                                    // only for non-empty scans.
                                    this.TaskProgress = Convert.ToInt32(((double)previousSuccessDevice.Count()
                                                                        / (double)_ScanTags.Count() * 100));
                                });

                                // Used only for the elapsed-time line printed to the console after
                                // the pass.
                                var startTime = DateTime.Now;
                                this.oemDic.Clear();

                                // Runs the write itself. Cancelling is checked before each tag, so
                                // a tag already being written is finished first.
                                foreach (var tagIDD in _ScanTags)
                                {
                                    if (this.IsCancelWorkThread)
                                    {
                                        break;
                                    }
                                    var tag = NativeReader.GetTag(NFCDevice.Instance.CurrentReaderPtr, tagIDD);

                                    // A tag that was invalid in the check pass and is still
                                    // invalid here gets a second "Invalid" report entry in the
                                    // same pass.
                                    if (tag == IntPtr.Zero)
                                    {

                                        Dispatcher.UIThread.Invoke(() =>
                                        {
                                            this.BurnMessage = "Tag: " + tagIDD + " invalid, skip this....";
                                            this.BurnReportItems.Add(new BurnReportItem()
                                            {
                                                Index = this.BurnReportItems.Count + 1,
                                                IDD = tagIDD,
                                                Success = false,
                                                Timestamp = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff"),
                                                Result = "Invalid",
                                                TargetDevice = targetDevice,
                                                TaskID = taskId,
                                                TaskName = taskName
                                            });
                                        });
                                        continue;
                                    }
                                    NORMEMEX.Common.Logger.Logger.LogToSTDOUT($"::TASK=> GetTAG:{tag}, {tagIDD}");
                                    // Tags that already succeeded in this session are skipped, so
                                    // re-scanning a box only programs the remaining ones.
                                    if (this.GBurnSuccessTags.Contains(tagIDD))
                                    {
                                        Dispatcher.UIThread.Invoke(() =>
                                        {
                                            this.BurnMessage = $"This tag:{tagIDD} has been processed.";
                                        });
                                        continue;
                                    }

                                    Dispatcher.UIThread.Invoke(() =>
                                    {
                                        this.BurnMessage = "Programming....";
                                        this.BurnStatusSelectedIndex = (int)BurnStatusSelectedIndexEnums.PROGRAMMING_INDEX;
                                    });
                                    // Stays false if the config type is neither bin nor json, so
                                    // that tag is recorded as a failure.
                                    var result = false;
                                    // The bar value before this tag, used as the base for box-mode
                                    // progress. It is read from the worker without Invoke.
                                    var previousTaskProgress = this.TaskProgress;
                                    if (this._ConfigType == CONFIG_TYPE_BIN)
                                    {
                                        NORMEMEX.Common.Logger.Logger.LogToSTDOUT($"::WRITE=> Size:{this._BinFiles.Count}, {tagIDD}, EraseData:{this.OverrideMode}, Status:START");
                                        // Data is sent in 16-byte chunks of 4-byte blocks, so a
                                        // full chunk is written as 4 blocks.
                                        var chunkSize = 16;
                                        var count = 0;
                                        // Starts at 0 and advances by chunkSize after each chunk.
                                        // Example: the third chunk is written at address 32.
                                        var address = 0;

                                        var chunks = DataUtils.SplitDataByChunkSize(this._BinFiles, chunkSize);
                                        var chunkCount = chunks.Count;
                                        var index = 0;
                                        while (index < chunks.Count)
                                        {
                                            // Integer division. A 16-byte chunk gives 4 blocks,
                                            // and a 4-byte chunk gives 1.
                                            var blockCount = chunks[index].Count / 4;
                                            // A write that does not return OK ends this tag at
                                            // once, and chunks written before it stay on the tag.
                                            result = NativeReader.WriteMultipleBlocks(NFCDevice.Instance.CurrentReaderPtr, tag, address, blockCount,
                                                   chunks[index].ToArray()) == NativeReader.StatusCode.OK;
                                            if (result == false)
                                            {
                                                break;
                                            }
                                            //verify
                                            var verifyResult = NativeReader.ReadMultipleBlocks(NFCDevice.Instance.CurrentReaderPtr, tag, address, blockCount).ToList();
                                            if (!verifyResult.SequenceEqual(chunks[index]))
                                            {
                                                result = false;
                                                break;
                                            }
                                            count++;
                                            // Example: 3 of 4 chunks done gives 75.
                                            decimal progress = (decimal)count / chunkCount * 100;
                                            Dispatcher.UIThread.Invoke(() =>
                                            {
                                                if (!this.IsBoxProgramming)
                                                {
                                                    // In single mode the bar shows this tag's own
                                                    // progress directly.
                                                    this.TaskProgress = Convert.ToInt32(progress);
                                                }
                                                else
                                                {
                                                    decimal otherProgress = 1;
                                                    decimal boxTargetSz;
                                                    if (!this.IsAutoBoxProgramming)
                                                    {
                                                        // A null box size counts as 1 here, which avoids
                                                        // dividing by zero.
                                                        boxTargetSz = this.BurnBoxSizeCount == null ? 1 : (decimal)this.BurnBoxSizeCount;
                                                    }
                                                    else
                                                    {
                                                        boxTargetSz = _ScanTags.Count;
                                                    }
                                                    var percent = otherProgress / boxTargetSz;
                                                    // In box mode each tag owns 1 / box size of the bar,
                                                    // added on top of the progress before this tag.
                                                    // Example: box of 4, previous 25, chunk progress 50
                                                    // gives 25 + 50 * 0.25 = 37.5. Math.Round rounds
                                                    // half to even, so this shows 38.
                                                    var expectedValue = (int)Math.Round(previousTaskProgress + (progress / 100 * percent * 100));
                                                    this.TaskProgress = expectedValue;
                                                }

                                            });
                                            // Only advanced after a verified chunk, so the next
                                            // write never skips over a failed range.
                                            address += chunkSize;
                                            index++;
                                        }
                                        NORMEMEX.Common.Logger.Logger.LogToSTDOUT($"::WRITE=> Size:{this._BinFiles.Count}, {tagIDD}, EraseData:{this.OverrideMode}, Status:END, Result: {result}");
                                    }
                                    else if (this._ConfigType == CONFIG_TYPE_JSON)
                                    {
                                        // Without a parsed config the tag is recorded as failed
                                        // without touching it.
                                        if (this._NFCConfig != null)
                                        {
                                            var status = true;
                                            // These are decimals so the percentage below is
                                            // computed without integer truncation.
                                            var totalParamsCount = 0m;
                                            var totalParamsProgress = 0m;
                                            // Only enabled parameters are written, and the
                                            // progress total counts only these.
                                            var props = this._NFCConfig.Params.parameters.Where(x => x.enabled == true);
                                            var targetCount = props.Count();

                                            totalParamsCount += targetCount;
                                            // The mapping is switched to the loaded device type
                                            // before any tag read or write by property name.
                                            this._ProductMappings.ActivateByProductType((ProductDriverType)BasicInfoSubpageViewModel.DeviceType);

                                            // Without an OEM_Protection parameter no password
                                            // check runs at all, and writing starts at once.
                                            var passwordProp = this._NFCConfig.Params.parameters.FirstOrDefault(x => x.alias == "OEM_Protection");
                                            if (passwordProp != null)
                                            {
                                                if (passwordProp.enabled == true)
                                                {
                                                    // Config passwords are summed. A sum of 0 or 1020 is
                                                    // treated here as "no password set", and any other
                                                    // sum means the config carries one.
                                                    var passwords = passwordProp.props.Where(x => x.name.StartsWith("password")).Sum(x => x.value);
                                                    var passwordStr = string.Join("", passwordProp.props.Where(x => x.name.StartsWith("password")).Select(x => x.value).ToList());
                                                    // Entries whose names start with "pre" hold the
                                                    // passwords expected on the device before this
                                                    // write. If there are none, the device must already
                                                    // carry the config's own passwords.
                                                    var newPasswords = passwordProp.props.Where(x => x.name.StartsWith("pre")).ToList();
                                                    if (passwords != 1020 && passwords != 0)
                                                    {
                                                        // Reads the device's password fields and locked
                                                        // function bits by property name.
                                                        var data = this._ReaderModule.ReadDataByPropName(tag, this._ProductMappings.NFCMappingInstancePtr, NFCDataNames.NFC_DATA_FUNC_PASSWORD_PROTECTION);
                                                        // If the read returns null, no comparison runs and
                                                        // writing goes ahead with status still true.
                                                        if (data != null)
                                                        {
                                                            var password1 = data.FirstOrDefault(x => x.name.Equals("PASSWORD1", StringComparison.CurrentCultureIgnoreCase))?.value;
                                                            var password2 = data.FirstOrDefault(x => x.name.Equals("PASSWORD2", StringComparison.CurrentCultureIgnoreCase))?.value;
                                                            var password3 = data.FirstOrDefault(x => x.name.Equals("PASSWORD3", StringComparison.CurrentCultureIgnoreCase))?.value;
                                                            var password4 = data.FirstOrDefault(x => x.name.Equals("PASSWORD4", StringComparison.CurrentCultureIgnoreCase))?.value;
                                                            // All four values are nullable, so a single missing
                                                            // field makes the sum null. Null equals neither 0
                                                            // nor 1020, which sends the device into the
                                                            // comparison branch below.
                                                            var totalPasswordV = password1 + password2 + password3 + password4;
                                                            var FunctionBits = data.FirstOrDefault(x => x.name.Equals("LOCKED_FUNCTION_BITS", StringComparison.CurrentCultureIgnoreCase))?.value;
                                                            // The device also reports no password, so AUTH0 and
                                                            // the password are set on the tag. The 300 ms waits
                                                            // separate the two reader calls.
                                                            if (totalPasswordV == 0 || totalPasswordV == 1020)
                                                            {

                                                                NativeReader.SetAuth0(NFCDevice.Instance.CurrentReaderPtr, tag);
                                                                await Task.Delay(300);
                                                                NativeReader.SetPassword(NFCDevice.Instance.CurrentReaderPtr, tag);
                                                                await Task.Delay(300);
                                                            }
                                                            else
                                                            {
                                                                // With no prePassword entries, each device password
                                                                // must equal the config's password1..4. Otherwise
                                                                // each must equal prePassword1..4, the value
                                                                // expected to be on the device before this write.
                                                                if (newPasswords.Count() == 0)
                                                                {

                                                                    // A device field that is missing from the read, or a
                                                                    // config entry that is missing, makes its side null.
                                                                    // The values then differ unless both are missing.
                                                                    if (password1 != passwordProp.props.FirstOrDefault(x => x.name.Equals("password1", StringComparison.CurrentCultureIgnoreCase))?.value ||
                                                                        password2 != passwordProp.props.FirstOrDefault(x => x.name.Equals("password2", StringComparison.CurrentCultureIgnoreCase))?.value ||
                                                                        password3 != passwordProp.props.FirstOrDefault(x => x.name.Equals("password3", StringComparison.CurrentCultureIgnoreCase))?.value ||
                                                                        password4 != passwordProp.props.FirstOrDefault(x => x.name.Equals("password4", StringComparison.CurrentCultureIgnoreCase))?.value)
                                                                    {
                                                                        status = false;
                                                                        Dispatcher.UIThread.Invoke(() =>
                                                                        {
                                                                            this.BurnMessage = $"Device's oem-password does not equal to current one's oem-password";
                                                                            this.BurnStatusSelectedIndex = (int)BurnStatusSelectedIndexEnums.ERROR_INDEX;
                                                                        });
                                                                        // This return leaves the whole worker task, not just
                                                                        // this tag. No further tags are tried in this run.
                                                                        await Task.Delay(3000);
                                                                        // These four assignments run on the worker thread.
                                                                        // The finally block then runs as well, resetting the
                                                                        // display and clearing the cancel flag. No report
                                                                        // entry is added for this tag, and it is not put on
                                                                        // the failure list.
                                                                        this.BurnMessage = string.Empty;
                                                                        this.BurnStatusSelectedIndex = 0;
                                                                        this.IsOnWorking = false;
                                                                        this.BurnFailCount += 1;
                                                                        return;
                                                                    }
                                                                }
                                                                else
                                                                {
                                                                    // The same check as above, but against
                                                                    // prePassword1..4, because the config supplies the
                                                                    // passwords expected before the write.
                                                                    if (password1 != passwordProp.props.FirstOrDefault(x => x.name.Equals("prePassword1", StringComparison.CurrentCultureIgnoreCase))?.value ||
                                                                      password2 != passwordProp.props.FirstOrDefault(x => x.name.Equals("prePassword2", StringComparison.CurrentCultureIgnoreCase))?.value ||
                                                                      password3 != passwordProp.props.FirstOrDefault(x => x.name.Equals("prePassword3", StringComparison.CurrentCultureIgnoreCase))?.value ||
                                                                      password4 != passwordProp.props.FirstOrDefault(x => x.name.Equals("prePassword4", StringComparison.CurrentCultureIgnoreCase))?.value)
                                                                    {
                                                                        status = false;
                                                                        Dispatcher.UIThread.Invoke(() =>
                                                                        {
                                                                            this.BurnMessage = $"Device's oem-password does not equal to current one's oem-password";
                                                                            this.BurnStatusSelectedIndex = (int)BurnStatusSelectedIndexEnums.ERROR_INDEX;
                                                                        });
                                                                        await Task.Delay(3000);
                                                                        this.BurnMessage = string.Empty;
                                                                        this.BurnStatusSelectedIndex = 0;
                                                                        this.IsOnWorking = false;
                                                                        this.BurnFailCount += 1;
                                                                        // As in the branch above, this return ends the whole
                                                                        // run, and the finally block still runs.
                                                                        return;
                                                                    }
                                                                }
                                                            }
                                                        }
                                                    }
                                                    else
                                                    {
                                                        // Protection is enabled but the config passwords
                                                        // count as unset. A protected device is then
                                                        // accepted only if its concatenated passwords equal
                                                        // the prePassword string or, without prePasswords,
                                                        // the config's password string.
                                                        var data = this._ReaderModule.ReadDataByPropName(tag, this._ProductMappings.NFCMappingInstancePtr, NFCDataNames.NFC_DATA_FUNC_PASSWORD_PROTECTION);
                                                        if (data != null)
                                                        {
                                                            // The same 0 or 1020 rule is applied to the device's
                                                            // own password sum. An unprotected device passes
                                                            // without any string comparison.
                                                            var devicePasswords = data.Where(x => x.name.StartsWith("password")).Sum(x => x.value);
                                                            // The device's password values are joined in the
                                                            // order the read returned them, so the comparison
                                                            // depends on that order matching the config's order.
                                                            var devicePasswordStr = string.Join("", data.Where(x => x.name.StartsWith("password")).Select(x => x.value).ToList());
                                                            if (devicePasswords != 1020 && devicePasswords != 0)
                                                            {
                                                                if (newPasswords.Count() > 0)
                                                                {
                                                                    var newPasswordStr = string.Join("", newPasswords.Select(x => x.value).ToList());
                                                                    // The comparison uses the digits joined as text, so
                                                                    // the order of the props matters. For example,
                                                                    // values 1,23 and 12,3 both give "123".
                                                                    if (newPasswordStr != devicePasswordStr)
                                                                    {
                                                                        status = false;
                                                                        Dispatcher.UIThread.Invoke(() =>
                                                                        {
                                                                            this.BurnMessage = $"The target product has a password, but the config file does not have.";
                                                                            this.BurnStatusSelectedIndex = (int)BurnStatusSelectedIndexEnums.ERROR_INDEX;
                                                                        });
                                                                        await Task.Delay(3000);
                                                                        this.BurnMessage = string.Empty;
                                                                        this.BurnStatusSelectedIndex = 0;
                                                                        this.IsOnWorking = false;
                                                                        this.BurnFailCount += 1;
                                                                        return;
                                                                    }
                                                                }
                                                                else
                                                                {
                                                                    // Without prePassword entries, a protected device
                                                                    // must carry exactly the config's joined password
                                                                    // digits.
                                                                    if (passwordStr != devicePasswordStr)
                                                                    {
                                                                        status = false;
                                                                        Dispatcher.UIThread.Invoke(() =>
                                                                        {
                                                                            this.BurnMessage = $"The target product has a oem-password.";
                                                                            this.BurnStatusSelectedIndex = (int)BurnStatusSelectedIndexEnums.ERROR_INDEX;
                                                                        });
                                                                        await Task.Delay(3000);
                                                                        this.BurnMessage = string.Empty;
                                                                        this.BurnStatusSelectedIndex = 0;
                                                                        this.IsOnWorking = false;
                                                                        this.BurnFailCount += 1;
                                                                        // Ends the run in the same way as the other password
                                                                        // failures, adding one to BurnFailCount.
                                                                        return;
                                                                    }
                                                                }
                                                            }
                                                        }
                                                    }

                                                }
                                                else
                                                {
                                                    // Protection is disabled in the config, so any
                                                    // device whose password sum is not 0 or 1020 is
                                                    // refused.
                                                    var data = this._ReaderModule.ReadDataByPropName(tag, this._ProductMappings.NFCMappingInstancePtr, NFCDataNames.NFC_DATA_FUNC_PASSWORD_PROTECTION);
                                                    if (data != null)
                                                    {
                                                        var passwords = data.Where(x => x.name.StartsWith("password")).Sum(x => x.value);
                                                        // Example: a device sum of 0 or 1020 passes, while
                                                        // any other sum ends the run with an error.
                                                        if (passwords != 1020 && passwords != 0)
                                                        {
                                                            status = false;
                                                            Dispatcher.UIThread.Invoke(() =>
                                                            {
                                                                this.BurnMessage = $"The target product has a oem-password.";
                                                                this.BurnStatusSelectedIndex = (int)BurnStatusSelectedIndexEnums.ERROR_INDEX;
                                                            });
                                                            await Task.Delay(3000);
                                                            this.BurnMessage = string.Empty;
                                                            this.BurnStatusSelectedIndex = 0;
                                                            this.IsOnWorking = false;
                                                            this.BurnFailCount += 1;
                                                            return;
                                                        }
                                                    }
                                                }
                                            }

                                            // Parameters are written in config order, and writing
                                            // stops at the first failed write. A failed write
                                            // leaves earlier parameters already written on the
                                            // tag.
                                            if (status)
                                            {
                                                // Runs only if every password check passed or none
                                                // applied.
                                                foreach (var param in props)
                                                {
                                                    if (status)
                                                    {
                                                        // Converts the config item into the property values
                                                        // the writer takes and writes them by name through
                                                        // the active mapping. False stops the remaining
                                                        // parameters.
                                                        status = this._ReaderModule.WriteDataByPropName(tag, this._ProductMappings.NFCMappingInstancePtr, param.name, NORMEMEX.Common.Config.Parameters.ParamItemToWriteProps(param));
                                                        // Counted even when this write failed, so the bar
                                                        // includes the failed parameter's share before the
                                                        // loop stops.
                                                        totalParamsProgress += decimal.One;
                                                        // Example: the 3rd of 4 enabled parameters gives 3 /
                                                        // 4 * 100 = 75.
                                                        var p = totalParamsProgress / totalParamsCount * 100;
                                                        if (!this.IsBoxProgramming)
                                                        {
                                                            Dispatcher.UIThread.Invoke(() =>
                                                            {
                                                                // Single mode shows the parameter share directly.
                                                                this.TaskProgress = Convert.ToInt32(p);
                                                            });
                                                        }
                                                        else
                                                        {
                                                            Dispatcher.UIThread.Invoke(() =>
                                                            {
                                                                decimal otherProgress = 1;
                                                                decimal boxTargetSz;
                                                                if (!this.IsAutoBoxProgramming)
                                                                {
                                                                    // Box mode computes the bar exactly as on the BIN
                                                                    // path.
                                                                    boxTargetSz = this.BurnBoxSizeCount == null ? 1 : (decimal)this.BurnBoxSizeCount;
                                                                }
                                                                else
                                                                {
                                                                    boxTargetSz = _ScanTags.Count;
                                                                }
                                                                var percent = otherProgress / boxTargetSz;
                                                                // Example: previous 50, box of 2 and parameter
                                                                // progress 75 give 50 + 37.5 = 87.5. Math.Round
                                                                // rounds half to even, so this shows 88.
                                                                var expectedValue = (int)Math.Round(previousTaskProgress + (p / 100 * percent * 100));
                                                                this.TaskProgress = expectedValue;
                                                            });
                                                        }
                                                    }
                                                    else
                                                    {
                                                        break;
                                                    }
                                                }
                                            }
                                            // True only if the password checks passed and every
                                            // enabled parameter was written.
                                            result = status;
                                        }
                                        else
                                        {
                                            result = false;
                                        }
                                    }

                                    if (result)
                                    {
                                        Dispatcher.UIThread.Invoke(() =>
                                        {
                                            // All success bookkeeping runs in one UI-thread call,
                                            // so the counters, lists and report change together.
                                            this.BurnSuccessCount += 1;
                                            this.GBurnSuccessTags.Add(tagIDD);
                                            // Index is one more than the list size at this moment,
                                            // and the report gets a millisecond timestamp.
                                            this.BurnReportItems.Add(new BurnReportItem()
                                            {
                                                Index = this.BurnReportItems.Count + 1,
                                                IDD = tagIDD,
                                                Success = true,
                                                Timestamp = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff"),
                                                Result = "Success",
                                                TargetDevice = targetDevice,
                                                TaskID = taskId,
                                                TaskName = taskName
                                            });
                                            // A success after an earlier failure removes that tag
                                            // from the failure list and decrements BurnFailCount,
                                            // so a retried tag ends up counted only as a success.
                                            var failurIndex = this.GBurnFailureTags.IndexOf(tagIDD);
                                            if (failurIndex != -1)
                                            {
                                                this.GBurnFailureTags.RemoveAt(failurIndex);
                                                this.BurnFailCount -= 1;
                                            }

                                            // Only the first failure entry for this tag is removed
                                            // from the report. Any further failure entries remain.
                                            var removeIndex = this.BurnReportItems.FirstOrDefault(x => x.Success == false && x.IDD == tagIDD);
                                            if (removeIndex != null)
                                            {
                                                this.BurnReportItems.Remove(removeIndex);
                                            }

                                            // This code already runs on the UI thread inside the
                                            // outer Invoke, so this inner Invoke runs at once.
                                            if (!this.IsBoxProgramming)
                                            {
                                                Dispatcher.UIThread.Invoke(() =>
                                                {
                                                    this.BurnMessage = "Programming Successfully!";
                                                    this.BurnStatusSelectedIndex = (int)BurnStatusSelectedIndexEnums.SUCCESS_INDEX;
                                                });
                                            }

                                        });
                                        // The reader's signal is sent from the worker after the
                                        // success has been recorded.
                                        NativeReader.Bee(NFCDevice.Instance.CurrentReaderPtr);
                                    }
                                    else
                                    {
                                        // A failed write always adds a report entry, even when the
                                        // tag is already on the failure list.
                                        Dispatcher.UIThread.Invoke(() =>
                                        {
                                            this.BurnMessage = "Programming Failed!";
                                            this.BurnStatusSelectedIndex =
                                                (int)BurnStatusSelectedIndexEnums.ERROR_INDEX;
                                            this.BurnReportItems.Add(new BurnReportItem()
                                            {
                                                Index = this.BurnReportItems.Count + 1,
                                                IDD = tagIDD,
                                                Success = false,
                                                Timestamp = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff"),
                                                Result = "Failure",
                                                TargetDevice = targetDevice,
                                                TaskID = taskId,
                                                TaskName = taskName
                                            });
                                            // A tag is counted as failed once, however many times
                                            // it fails.
                                            if (!this.GBurnFailureTags.Contains(tagIDD))
                                            {
                                                this.GBurnFailureTags.Add(tagIDD);
                                                this.BurnFailCount += 1;
                                            }
                                        });
                                    }
                                    // Logged for every tag that reached a write attempt, whether
                                    // it succeeded or failed.
                                    NORMEMEX.Common.Logger.Logger.LogToSTDOUT($"::TASK=> BOX:{this.IsBoxProgramming}, {tagIDD}, Status:Finished, Result:{result}");
                                    // Box mode walks every scanned tag. Single mode stops after
                                    // the first tag that reaches a write attempt.
                                    if (this.IsBoxProgramming)
                                    {
                                        // A 100 ms gap between tags in a box.
                                        await Task.Delay(100);
                                    }
                                    else
                                    {
                                        break;
                                    }
                                }
                                var executeEndTime = DateTime.Now;
                                var useResult = executeEndTime - startTime;
                                // Prints the pass duration in seconds to the console only.
                                Console.WriteLine("Using: {0}", useResult.TotalSeconds);
                                if (this.IsBoxProgramming)
                                {
                                    // The box shows success only when every tag in this scan is in
                                    // the success list.
                                    if (_ScanTags.All(x => this.GBurnSuccessTags.Contains(x)))
                                    {
                                        Dispatcher.UIThread.Invoke(() =>
                                        {
                                            this.BurnMessage = "Programming successfully!";
                                            this.BurnStatusSelectedIndex =
                                                (int)BurnStatusSelectedIndexEnums.SUCCESS_INDEX;
                                        });
                                    }
                                    else
                                    {
                                        // With some tags still missing from the success list, the
                                        // box returns to waiting, so the next scan can pick up the
                                        // rest.
                                        Dispatcher.UIThread.Invoke(() =>
                                        {
                                            this.BurnStatusSelectedIndex = (int)BurnStatusSelectedIndexEnums.WAITING_INDEX;
                                            this.BurnMessage = "Waiting...";
                                        });
                                    }
                                }

                                // In automatic box mode, a 2 s countdown runs before the next
                                // scan. The timer ticks on a pool thread and sets BurnMessage from
                                // there.
                                if (mode == FirmwareBurningViewModel.AUTOMATIC_MODE && !this.IsCancelWorkThread)
                                {
                                    if (this.IsBoxProgramming)
                                    {
                                        int seconds = 0;
                                        System.Timers.Timer aTimer = new System.Timers.Timer();

                                        aTimer.Enabled = true;
                                        aTimer.Interval = 1000;
                                        aTimer.Elapsed += delegate (object sender, ElapsedEventArgs args)
                                        {
                                            seconds += 1;
                                            this.BurnMessage = $"Waiting {seconds} second(s)...";
                                        };
                                        aTimer.Start();
                                        // The worker waits 2 s while the timer updates the
                                        // message, then stops the timer.
                                        await Task.Delay(2000);
                                        aTimer.Stop();
                                    }
                                }

                                // Every non-empty pass ends with a 500 ms pause before the next
                                // scan or the one-time exit.
                                await Task.Delay(500);

                                // One-time mode leaves the loop after one scan-and-program pass.
                                // Automatic mode keeps scanning until cancelled.
                                if (mode == FirmwareBurningViewModel.ONETIME_MODE)
                                {
                                    // Reset here directly as well. The finally block sets it to 0
                                    // again on the UI thread.
                                    this.TaskProgress = 0;
                                    break;
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // Exceptions are only written to the console. The user sees the normal
                        // reset from the finally block.
                        Console.ForegroundColor = ConsoleColor.Red;
                        Console.WriteLine("Work Thread Execption!");
                        Console.WriteLine(ex.Message);
                        Console.ResetColor();
                    }
                    finally
                    {
                    // This reset runs after normal exit, cancellation, or a caught exception.
                    // Invoke blocks until the UI has applied it.
                    Dispatcher.UIThread.Invoke(() =>
                    {
                        this.StatusTips = "READY";
                        this.BurnMessage = String.Empty;
                        this.TaskProgress = 0;
                        this.BurnStatusSelectedIndex = (int)BurnStatusSelectedIndexEnums.WAITING_INDEX;
                        this.BurnDetectedCount = 0;
                        this.IsOnWorking = false;
                        this.IsCancelling = false;
                    });

                    // The flag is cleared only after the worker ends, so a cancel request stays in
                    // force for the whole current pass. The next run then starts uncancelled.
                    this.IsCancelWorkThread = false;
                    }
                });
                // Set after the task completes, so closing is allowed again only once the worker
                // has fully ended.
                this.IsTaskRunning = false;
            });
            // Only raises the flags. The worker notices them before the next scan or the next tag,
            // and a tag in progress finishes first.
            this.CancelWorkCommand = ReactiveCommand.CreateFromTask(async () =>
            {
                this.IsCancelling = true;
                this.IsCancelWorkThread = true;
            });
            // Posted so the initial connector name is set on the UI thread once construction has
            // finished.
            Dispatcher.UIThread.Post(() =>
            {
                // When the NFC controller is already connected, the name is left to the controller
                // subscription.
                if (!NFCDevice.Instance.IsConnected)
                {
                    if (HIDDeviceHandler.Instance.IsDeviceConnected)
                    {
                        if (AppConfig.IsMP02TopMode)
                        {
                            this.ConnectorName = "MP02-USB Top Antenna";
                        }
                        else
                        {
                            this.ConnectorName = "MP02-USB Front Antenna";
                        }
                    }
                    else
                    {
                        this.ConnectorName = "---";
                    }
                }
            });
            // A check run without writing. It scans once, applies the manual box-size rule and
            // reports how many tags do not match the loaded type.
            this.DetectCommand = ReactiveCommand.CreateFromTask(async () =>
            {
                // Type or subtype 0 means no config has been loaded yet.
                if (this.BasicInfoSubpageViewModel.DeviceType == 0 || this.BasicInfoSubpageViewModel.DeviceSubtype == 0)
                {
                    await UIHelper.ShowDialogAsyncInUI("Error", "Please load NFC config.", this.MainWindow,
                       MsBox.Avalonia.Enums.Icon.Error);
                    return;
                }

                if (!NativeReader.IsConnected(NFCDevice.Instance.CurrentReaderPtr))
                {
                    await UIHelper.ShowDialogAsyncInUI("Error", "Please connect to NFC Reader.", this.MainWindow,
                       MsBox.Avalonia.Enums.Icon.Error);
                    return;
                }

                Dispatcher.UIThread.Invoke(() =>
                {
                    this.BurnMessage = String.Empty;
                    this.BurnStatusSelectedIndex = (int)BurnStatusSelectedIndexEnums.VALIDATING_INDEX;
                });

                this.IsOnWorking = true;
                // This scan runs on the thread that executed the command, not inside Task.Run as
                // in the work loop.
                var _ScanTags = NativeReader.ScanTags(NFCDevice.Instance.CurrentReaderPtr);
                Dispatcher.UIThread.Invoke(() =>
                {
                    this.BurnDetectedCount = _ScanTags.Count();
                });

                // Detect applies the same exact box-size rule as the work loop, but only in manual
                // box mode.
                if (this.IsBoxProgramming && !this.IsAutoBoxProgramming)
                {
                    if (_ScanTags.Count() != this.BurnBoxSizeCount)
                    {
                        // Unlike the work loop, this path does not touch the cancel flag. It only
                        // clears IsOnWorking and returns.
                        this.BurnMessage = $"Detected Tags count({_ScanTags.Count}) is not equal to target Box Size({this.BurnBoxSizeCount})";
                        await UIHelper.ShowDialogAsyncInUI("Warning", this.BurnMessage, this.MainWindow,
                                            MsBox.Avalonia.Enums.Icon.Error);
                        this.IsOnWorking = false;
                        return;
                    }
                }

                Dispatcher.UIThread.Invoke(() =>
                {
                    this.BurnMessage = "Validating....";
                    this.BurnStatusSelectedIndex = (int)BurnStatusSelectedIndexEnums.VALIDATING_INDEX;
                });

                var noMatchCount = 0;

                // Detect only counts type mismatches and changes nothing on the tags.
                foreach (var tagIDD in _ScanTags)
                {
                    // Each ID is resolved and read in turn, with no cancel check, so every scanned
                    // tag is examined.
                    var tag = NativeReader.GetTag(NFCDevice.Instance.CurrentReaderPtr, tagIDD);
                    var datas = this._ReaderModule.ReadDataByPropName(tag, this._ProductMappings.NFCMappingInstancePtr, NFCDataNames.NFC_DATA_ADDR_COMMON_PRODUCT_IDENTIFICATION_NAME);
                    var deviceType = 0;
                    var deviceSubtype = 0;
                    datas.ForEach(x =>
                    {
                        if (x.name == "device_type")
                        {
                            deviceType = Convert.ToInt32(x.value);
                        }
                        else if (x.name == "device_subtype")
                        {
                            deviceSubtype = Convert.ToInt32(x.value);
                        }
                    });
                    // Example: a loaded config of 5:2 and a tag reporting 5:3 counts as one
                    // mismatch.
                    if (deviceType != this.BasicInfoSubpageViewModel.DeviceType ||
                        deviceSubtype != this.BasicInfoSubpageViewModel.DeviceSubtype)
                    {
                        noMatchCount++;
                    }
                }

                if (noMatchCount > 0)
                {
                    Dispatcher.UIThread.Invoke(() =>
                    {
                        this.BurnMessage = $"{noMatchCount} device(s) are not match current type!";
                        this.BurnStatusSelectedIndex = (int)BurnStatusSelectedIndexEnums.ERROR_INDEX;
                    });
                    // The mismatch message stays for 3 s before the display returns to waiting.
                    await Task.Delay(3000);
                }

                // Reached whether or not any tag mismatched, so Detect always leaves the display
                // idle.
                this.BurnMessage = String.Empty;
                this.BurnStatusSelectedIndex = (int)BurnStatusSelectedIndexEnums.WAITING_INDEX;
                this.IsOnWorking = false;
            });
            // Serializes the stored config again rather than re-reading the file, and shows it in
            // the export window in read-only use.
            this.ShowSummaryCommand = ReactiveCommand.CreateFromTask(async () =>
            {
                // Only ENC configs have a summary. For BIN configs this command does nothing.
                if (this._ConfigType == CONFIG_TYPE_JSON && this._NFCConfig != null)
                {
                    var configContent = NFCConfigHelper.Serialize(this._NFCConfig);
                    var exportConfigWindowViewModel = new ExportConfigWindowViewModel(this._ProgramInitializer, true);
                    exportConfigWindowViewModel.SetNFCConfigContent(configContent);
                    var exportConfigWindow = new ExportConfigWindow() { DataContext = exportConfigWindowViewModel };
                    exportConfigWindowViewModel.SetWindow(exportConfigWindow);
                    await exportConfigWindow.ShowDialog(this.MainWindow);
                }
            }, outputScheduler: RxApp.MainThreadScheduler);
            // Resets the counters and tag lists after OK and keeps the report entries, which is
            // the opposite of DeleteReportCommand.
            this.ClearBurnResultsCommand = ReactiveCommand.CreateFromTask(async () =>
            {
                var box = MessageBoxManager.GetMessageBoxStandard("Tips", "Clean up the report?", ButtonEnum.OkCancel, MsBox.Avalonia.Enums.Icon.Question);
                var result = await box.ShowWindowDialogAsync(this.MainWindow);
                if (result is ButtonResult.Ok)
                {
                    this.CleanUp();
                }
            });
        }

        /// <summary>
        /// Resets counters and tag lists but keeps BurnReportItems, so the exportable report
        /// survives a reset.
        /// </summary>
        private void CleanUp()
        {
            this.BurnSuccessCount = 0;
            this.BurnFailCount = 0;
            this.BurnDetectedCount = 0;
            // Emptying the success list means tags written earlier are programmed again on the
            // next scan.
            this.GBurnSuccessTags.Clear();
            this.GBurnFailureTags.Clear();
        }

        /// <summary>
        /// Closing is refused while a burn task is still running.
        /// </summary>
        public bool CanClose()
        {
            // Tied to IsTaskRunning, so closing is refused from just before Task.Run until the
            // worker has completed.
            return !this.IsTaskRunning;
        }

        /// <summary>
        /// Applies a newly loaded config's basic info and resets the tallies. It is called by both
        /// file branches and by SyncCurrent.
        /// </summary>
        private void UpdateNewConfig(BasicInfo info)
        {
            this.BasicInfoSubpageViewModel.Update(info);
            // Override mode is offered for every device type except 3.
            this.ShowOverrideMode = info.DeviceType != 3;
            // Runs on every config change, so a new config starts with empty success and failure
            // lists.
            this.CleanUp();
        }

        /// <summary>
        /// Loads the product currently open in the NFC interface as a BIN config. If generation
        /// yields no bytes, the previous state is kept.
        /// </summary>
        private void SyncCurrent()
        {
            // Takes the parameter text of the open product and generates BIN bytes from it.
            var currentConfigFileString = this._NFCInterfaceViewModel.GetCurrentProductParams();
            var bytes = GenBinHelper.GenBinFromConfigContent(this._ProgramInitializer, currentConfigFileString);

            if (bytes.Length != 0)
            {
                var configParams = new NORMEMEX.Common.Config.Parameters();
                // The parameters are parsed only to show their version as the source label.
                configParams.Load(currentConfigFileString);
                this.BinFileSourcePath = $"{configParams.ParametersObj.version}";
                // The basic info comes from the NFC interface, not from the generated bytes.
                var info = this._NFCInterfaceViewModel.GetBasicInfo();
                this.UpdateNewConfig(info);
                // The current product is always treated as a BIN config. OverrideMode is left as
                // it was, so the type check follows the user's last setting.
                this._ConfigType = CONFIG_TYPE_BIN;
                this.CanBurn = true;
                this._BinFiles.Clear();
                // For device type 3 only the first 4 generated bytes are programmed, and override
                // mode is hidden.
                if (info.DeviceType == 3)
                {
                    this._BinFiles.AddRange(bytes.Take(4));
                    this.ShowOverrideMode = false;
                }
                else
                {
                    this._BinFiles.AddRange(bytes);
                    this.ShowOverrideMode = true;
                }

            }
        }
    }
}
