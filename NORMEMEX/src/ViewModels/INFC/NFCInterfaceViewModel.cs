/*
 * Drives a device's configuration over an NFC reader: reading it, writing it, importing it from a
 * file, exporting it and opening firmware burning. Product-specific work goes to four page view
 * models (the DALI/NFC page, DMX, floor lamp and NFCB), and TabIndex chooses among them. A read
 * takes the first scanned tag, or the loaded local data in local mode, and reads the
 * identification block through the IDENT mapping. It then looks the type and subtype up in the
 * product features, activates the matching memory layout, hands the work to the matching page and
 * switches to that tab. A write picks the page by the current tab and goes ahead only if the tag's
 * identity matches what that page holds. The active mapping in _ProductMappings,
 * _GlobalSetting.LocalMode and _ConfigType are shared state: imports set them and call OnRead, and
 * OnRead clears LocalMode once its progress window closes.
 */
using Avalonia.Controls;
using NORMEMEX.Common.Core;
using NORMEMEX.Common.Devices;
using NORMEMEX.Common.Product;
using NORMEMEX.Common.Reader;
using NORMEMEX.Common.Traces;
using NORMEMEX.Common.Products;
using NORMEMEX.Common.Products.Interface;
using NORMEMEX.Helpers;
using NORMEMEX.Interfaces;
using NORMEMEX.Settings;
using MsBox.Avalonia;
using MsBox.Avalonia.Enums;
using ReactiveUI.Fody.Helpers;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reactive;
using System.Threading.Tasks;
using NORMEMEX.Common.Programs;
using NORMEMEX.Configs;
using NORMEMEX.Common.Config;
using System.Net.Http;
using static NORMEMEX.Common.Config.Parameters;
using NORMEMEX.Common.Helpers;
using NORMEMEX.ViewModels.Interfaces;
using NORMEMEX.ViewModels.Controls;
using NORMEMEX.Common.Constants;
using Avalonia.Platform.Storage;
using NORMEMEX.Common.Utils;
using NORMEMEX.ViewModels.FloorLamp;
using Avalonia.Threading;
using Avalonia;
using System.Data.Common;
using ReactiveUI;
using MsBox.Avalonia.Base;
using Microsoft.Extensions.DependencyInjection;
using NORMEMEX.Views.Tools;
using NORMEMEX.ViewModels.Tools;
using NORMEMEX.Common.Mapping;
using NORMEMEX.Common.DMOs;

namespace NORMEMEX.ViewModels.INFC
{
    /// <summary>
    /// View model for the NFC interface screen. The window-facing members are SetWindow,
    /// GetBasicInfo and OnInit, and the commands it binds are built in the constructor.
    /// </summary>
    public class NFCInterfaceViewModel : ViewModelBase, IInterfaceView, IFirmwareBurning
    {
        /// <summary>
        /// Reader module passed in by the constructor. It is handed on to the DMX, NFCB and
        /// firmware burning view models, it does the identification read in _ReadNewProduct, and a
        /// binary import replaces its LocalBins contents.
        /// </summary>
        private ReaderModule _ReaderModule = null;
        /// <summary>
        /// Product feature database taken from the program initializer. The read path uses it to
        /// check that a type/subtype pair exists and to fetch the model name and GTIN for the log.
        /// </summary>
        private ProductFeatures _ProductFeatures = null;
        /// <summary>
        /// Memory layout mappings shared with the rest of the program. Activate switches which
        /// register layout later reads and writes use, so each read or write path activates IDENT
        /// first and then the layout of the device or tab it settles on.
        /// </summary>
        private MemoryLayoutMapping _ProductMappings = null;
        /// <summary>
        /// Global settings. The field that matters here is LocalMode, which tells the read and
        /// write paths to use IntPtr.Zero in place of a scanned tag.
        /// </summary>
        private GlobalSetting _GlobalSetting = null;
        private ProgramInitializer _ProgramInitializer = null;
        /// <summary>
        /// Config type of the last successful file import, 0 until one happens. When it equals
        /// ConfigType.NFCB the identification read is done with the NFC_B mapping: in any mode when
        /// reading, and only in local mode when writing.
        /// </summary>
        private ConfigType _ConfigType = 0;
        public Subscriber<int>? DeviceStateSubscriber = null;

        // File Filters
        private FilePickerFileType ReadConfigAllFileFilter = null;
        private FilePickerFileType WriteConfigAllFileFilter = null;

        /// <summary>
        /// The DALI/NFC page. It also serves NFC_A devices and NFCA config files, so both product
        /// families share its selection state, validation and export.
        /// </summary>
        public ConfigControlViewModel? ConfigControlViewModel { get; set; } = null;

        public DMXControlViewModel? DMXControlViewModel { get; set; } = null;

        /// <summary>
        /// Resolved through App.FloorLampServiceProvider on every access rather than held in a
        /// field, so which instance each use gets depends on how the provider registers
        /// FloorLampConfigViewModel.
        /// </summary>
        public FloorLampConfigViewModel FloorLampViewModel
        {
            get
            {
                return App.FloorLampServiceProvider.GetService<FloorLampConfigViewModel>();
            }
        }

        public NFCBControlViewModel? NFCBControlViewModel { get; set; } = null;

        [Reactive] public string ProductName { get; set; } = string.Empty;

        [Reactive] public string ProductType { get; set; } = string.Empty;

        [Reactive] public string ProductSubtype { get; set; } = string.Empty;

        [Reactive] public string ProductMinCurrent { get; set; } = string.Empty;

        [Reactive] public string ProductMaxCurrent { get; set; } = string.Empty;

        /// <summary>
        /// The read and write commands bound by the view. Read runs OnRead and write runs OnWrite.
        /// </summary>
        public ReactiveCommand<Unit, Unit> ReadConfigCommand { get; set; } = null;
        public ReactiveCommand<Unit, Unit> WriteConfigCommand { get; set; } = null;

        /// <summary>
        /// The import commands. The first opens the picker for encrypted, binary and XML files
        /// through OnLoad; the second opens an XML-only picker through OnLoadXml.
        /// </summary>
        public ReactiveCommand<Unit, Unit> ImportConfigCommand { get; set; } = null;
        public ReactiveCommand<Unit, Unit> ImportXmlConfigCommand { get; set; } = null;

        /// <summary>
        /// Runs OnSave, which validates the current tab's page and opens the export window.
        /// </summary>
        public ReactiveCommand<Unit, Unit> ExportConfigCommand { get; set; } = null;

        /// <summary>
        /// Parameter is the burn type string passed to OnBurning. The value "new" skips profile
        /// validation; any other value validates the current tab first.
        /// </summary>
        public ReactiveCommand<string, Unit> ProgrammingCommand { get; set; } = null;

        /// <summary>
        /// True until a read succeeds. _ReadCommonDataAsync hides the start page after a successful
        /// read and shows it again after a failed one. OnRead skips its selection check while this
        /// is true.
        /// </summary>
        [Reactive] public bool ShowStartUpPage { get; set; } = true;
        /// <summary>
        /// Copied from AppConfig once, in the constructor, so later changes to
        /// AppConfig.ShowBurnFunction do not reach this view model.
        /// </summary>
        [Reactive] public bool ShowBurnFunction { get; set; } = true;

        // MainWindowView
        public Window MainWindow { get; set; } = null;

        /// <summary>
        /// Wires the shared services into the fields, builds the page view models and the commands.
        /// The page view models exist before the commands are created, so any command can reach
        /// them from its first use.
        /// </summary>
        public NFCInterfaceViewModel(ProgramInitializer programInitializer, GlobalSetting globalSetting, ReaderModule readerModule)
        {
            _ProgramInitializer = programInitializer;
            _GlobalSetting = globalSetting;
            _ReaderModule = readerModule;
            _ProductFeatures = programInitializer.ProductFeatures;
            _ProductMappings = programInitializer.MemLayoutMappingInstance;

            // Patterns accepted by OnLoad's picker: the encrypted NFC config extension, the binary
            // extension in lower case, and XML.
            ReadConfigAllFileFilter = new FilePickerFileType("NFC Config/Binary File")
            {
                Patterns = [$"*{FileExtensions.ENCRYPETED_NFC_CONFIG_FILE_EXT}", $"*{FileExtensions.BIN_FILE_EXT.ToLower()}", "*.xml"]
            };

            // The DALI/NFC page reports its checked pages back, which OnRead and OnWrite check.
            ConfigControlViewModel = new ConfigControlViewModel();
            // The manual callback receives the page's selection count as well as the select-all
            // flag and stores the count for OnRead and OnWrite. The auto callback only syncs the
            // flag.
            ConfigControlViewModel.CallBackManualUpdateAllDelegate = CallbackAllDelegate;
            ConfigControlViewModel.CallBackAutoUpdateAllDelegate = CallbackUpdateAllDelegate;
            // DMX and NFCB pages get the same initializer, reader and settings as this view model,
            // so they read through the same shared mapping state.
            DMXControlViewModel = new DMXControlViewModel(programInitializer, readerModule, globalSetting);
            NFCBControlViewModel = new NFCBControlViewModel(programInitializer, globalSetting, readerModule);

            ShowBurnFunction = AppConfig.ShowBurnFunction;

            // OnRead is async void, so this command counts as finished as soon as OnRead reaches
            // its first await, not when its dialog closes.
            ReadConfigCommand = ReactiveCommand.Create(OnRead);
            // Built from a Task, so the command stays executing until OnWrite's task completes,
            // including the time its progress window or message boxes are open.
            WriteConfigCommand = ReactiveCommand.CreateFromTask(OnWrite);
            ImportConfigCommand = ReactiveCommand.Create(OnLoad);
            ImportXmlConfigCommand = ReactiveCommand.Create(OnLoadXml);
            ExportConfigCommand = ReactiveCommand.Create(OnSave);
            // The burn type string from the view is passed straight through to OnBurning.
            ProgrammingCommand = ReactiveCommand.CreateFromTask<string>(OnBurning);
        }

        // Tab Index
        private enum TabIndexEnum : int
        {
            /// <summary>
            /// TabIndex is compared against these values in every tab-dependent branch, so the
            /// numbers must stay in step with the order of tabs that sets TabIndex.
            /// </summary>
            TAB_DALI_NFC = 0,
            TAB_FLOOR_LAMP_NFC = 1,
            TAB_DMX_NFC = 2,
            TAB_NFCB_NFC = 3
        }

        // Device Tab Index
        private int _tabIndex = 0;
        /// <summary>
        /// Changing tab also decides whether the select-all box is shown: only the DALI/NFC and
        /// floor lamp tabs show it. For example, setting 2 (DMX) sets ShowSelectedAll to false
        /// before the new index is stored and raised.
        /// </summary>
        public int TabIndex
        {
            get => _tabIndex;
            set
            {
                if (value == (int)TabIndexEnum.TAB_DALI_NFC ||
                    value == (int)TabIndexEnum.TAB_FLOOR_LAMP_NFC)
                {
                    ShowSelectedAll = true;
                }
                else
                {
                    ShowSelectedAll = false;
                }
                // Change notification for TabIndex is raised only when the value actually differs.
                this.RaiseAndSetIfChanged(ref _tabIndex, value);
            }
        } // end of TabIndex

        /// <summary>
        /// Bound visibility of the select-all control, kept in step by the TabIndex setter.
        /// </summary>
        [Reactive] public bool ShowSelectedAll { get; set; } = true;

        // Select Items
        private int SelectedItemsCount = 0;
        /// <summary>
        /// When true, setting SelectedAll is forwarded to the current tab's page. The callbacks set
        /// it to false while they assign SelectedAll, so a value reported by a page is not pushed
        /// back into that page. It starts false and becomes true after the first callback, so
        /// before any callback a change from the view is stored but not forwarded.
        /// </summary>
        private bool isNoTriggerFromSubpage = false;

        private bool _SelectedAll = false;
        /// <summary>
        /// Select-all flag for the current tab. Its setter forwards to that tab's page only while
        /// isNoTriggerFromSubpage is true, then stores and raises the value.
        /// </summary>
        public bool SelectedAll
        {
            get => _SelectedAll;
            set
            {
                if (isNoTriggerFromSubpage)
                {
                    if (TabIndex == (int)TabIndexEnum.TAB_DALI_NFC) ConfigControlViewModel.UpdateSelectedAll(value);
                    else if (TabIndex == (int)TabIndexEnum.TAB_DMX_NFC) DMXControlViewModel.UpdateSelectedAll(value);
                    else if (TabIndex == (int)TabIndexEnum.TAB_NFCB_NFC) NFCBControlViewModel.UpdateSelectedAll(value);
                    else if (TabIndex == (int)TabIndexEnum.TAB_FLOOR_LAMP_NFC) FloorLampViewModel.UpdateSelectedAll(value);
                }
                this.RaiseAndSetIfChanged(ref _SelectedAll, value);
            }
        } // end of SelectedAll

        /// <summary>
        /// Called by the DALI/NFC page when the user checks items. SelectedAll is assigned only
        /// when it differs, with forwarding turned off, and the count is stored every time.
        /// Example: the page reports (false, 3) while SelectedAll is true, so SelectedAll becomes
        /// false without being forwarded and SelectedItemsCount becomes 3. The input flag is
        /// returned unchanged.
        /// </summary>
        public bool CallbackAllDelegate(bool isSelectedAll, int selectedItemsCount)
        {
            if (SelectedAll != isSelectedAll)
            {
                isNoTriggerFromSubpage = false;
                SelectedAll = isSelectedAll;
                isNoTriggerFromSubpage = true;
            }
            SelectedItemsCount = selectedItemsCount;
            return isSelectedAll;
        } // end of CallbackAllDelegate

        /// <summary>
        /// Called by the DALI/NFC page when it changes its own selection. SelectedAll is assigned
        /// unconditionally with forwarding turned off, SelectedItemsCount is left as it was, and
        /// the input flag is returned.
        /// </summary>
        public bool CallbackUpdateAllDelegate(bool isSelectedAll, int selectedItemsCount)
        {
            isNoTriggerFromSubpage = false;
            SelectedAll = isSelectedAll;
            isNoTriggerFromSubpage = true;
            return isSelectedAll;
        } // end of CallbackUpdateAllDelegate

        // Product
        public Product Product { get; set; } = null;

        // New Product
        [Reactive] public BasicInfo ProductBasicInfo { get; set; } = null;

        // Read New Product Ident
        private ProductIdentModel _ReadNewProduct(IntPtr pInTag)
        {
            // Reads the identification block by name through whichever mapping the caller has just
            // activated (IDENT or NFC_B). In local mode IntPtr.Zero is passed in place of the tag.
            var rets = _ReaderModule.ReadDataByPropName(_GlobalSetting.LocalMode ? IntPtr.Zero : pInTag, _ProductMappings.NFCMappingInstancePtr, NFCDataNames.NFC_DATA_ADDR_COMMON_PRODUCT_IDENTIFICATION_NAME);

            // Fields whose names are missing from the result keep their default values, so a
            // failed or partial read yields type 0 and subtype 0.
            ProductIdentModel ret = new ProductIdentModel();

            // Each returned entry is matched by its exact name; names not listed here are ignored.
            // The GTIN comes from arrayValue, while the numeric fields come from value cast to
            // int.
            rets.ForEach(x =>
            {
                if (x.name == "firmware_version_major")
                {
                    ret.FirmwareVersionMajor = (int)x.value;
                }
                else if (x.name == "firmware_version_minor")
                {
                    ret.FirmwareVersionMinor = (int)x.value;
                }
                else if (x.name == "firmware_version_patch")
                {
                    ret.FirmwareVersionPatch = (int)x.value;
                }
                else if (x.name == "device_type")
                {
                    ret.DeviceType = (int)x.value;
                }
                else if (x.name == "device_subtype")
                {
                    ret.DeviceSubType = (int)x.value;
                }
                else if (x.name == "gtin")
                {
                    ret.GTIN = x.arrayValue;
                }
            });
            return ret;
        } // end of _ReadNewProduct

        // Read Config Regsiter Data
        private OptStatus _ReadCommonDataAsync(OptAsyncProgressDelegate progress)
        {
            // Id shared by every log record of this one read; format "N" gives 32 hex digits, here
            // upper-cased.
            string callUniqueId = Guid.NewGuid().ToString("N").ToUpper();
            // Starts as a failure. If the type is in the database but matches none of the branches
            // below, this failure is returned with no message.
            OptStatus ret = new OptStatus() { status = OptStatusEnum.OPT_FAILURE };

            var reader = _ReaderModule;

            // Select Common Register Mapping for Read Operation
            _ProductMappings.Activate(MemoryLayoutMapping.MappingType.IDENT);

            // First progress tick, before any reader I/O.
            progress(1);

            //Get Tag from Reader
            IntPtr pInTag = IntPtr.Zero;
            // In local mode no tag is scanned and pInTag stays IntPtr.Zero.
            if (!_GlobalSetting.LocalMode)
            {
                // Only the first scanned tag is used. With no tag the method returns before the
                // start page state is touched.
                var tags = NativeReader.ScanTags(NFCDevice.Instance.CurrentReaderPtr);
                if (tags.Count == 0)
                {
                    ret.message = "Not found Tag.";
                    return ret;
                }

                pInTag = NativeReader.GetTag(NFCDevice.Instance.CurrentReaderPtr, tags[0]);
                LogService.Record(callUniqueId, LogService.LogLevel.INFO, LogService.LogType.READ_DATA_OPT, "[0] Scan Tag", tags[0]);
                // NTAG tags are identified through the NFC_B layout in place of IDENT.
                var manufactureType = NFCUtils.getNFCTagManufactureType(tags[0]);
                if (manufactureType == NFCManufactureType.NTAG)
                {
                    _ProductMappings.Activate(MemoryLayoutMapping.MappingType.NFC_B);
                }
            }
            // A previous NFCB file import also forces the NFC_B layout for the identification
            // read, whether or not local mode is on.
            if (_ConfigType == ConfigType.NFCB)
            {
                _ProductMappings.Activate(MemoryLayoutMapping.MappingType.NFC_B);
            }

            // Get Product Common Info
            ProductIdentModel newProduct = _ReadNewProduct(pInTag);

            // Get New Device Type and Subtype
            byte[] referenceId = [Convert.ToByte(newProduct.DeviceType), Convert.ToByte(newProduct.DeviceSubType)];
            // referenceId packs type and subtype into two bytes; Convert.ToByte throws
            // OverflowException for values above 255.
            LogService.Record(callUniqueId, LogService.LogLevel.INFO, LogService.LogType.READ_DATA_OPT,
            "[1] Found New Device", string.Format("{0}:{1}", newProduct.DeviceType, newProduct.DeviceSubType), referenceId);

            // The cast to the driver type enum prints the member name, or just the number when the
            // value has no named member.
            LogService.Record(callUniqueId, LogService.LogLevel.INFO, LogService.LogType.READ_DATA_OPT,
            "[2] New Device Type", ((ProductTypes.ProductDriverType)newProduct.DeviceType).ToString(), referenceId);

            // Get Product Features
            bool bFound = _ProductFeatures.Exists((int)newProduct.DeviceType, (int)newProduct.DeviceSubType);
            // Only type/subtype pairs known to the product features are read further; others fall
            // to the unsupported branch.
            LogService.Record(callUniqueId, LogService.LogLevel.INFO, LogService.LogType.READ_DATA_OPT,
            "[3] Query New Device In Database", bFound.ToString(), referenceId);

            if (bFound)
            {
                // Floor lamps read through their page without the tag pointer or progress
                // delegate, after activating the FLOOR_LAMP layout.
                if (newProduct.DeviceType == (int)ProductTypes.ProductDriverType.NFC_FLOOR_LAMP)
                {
                    _ProductMappings.Activate(MemoryLayoutMapping.MappingType.FLOOR_LAMP);

                    var prodFeatures = _ProductFeatures.Find<FloorlampExtensionsDMO>((int)newProduct.DeviceType, (int)newProduct.DeviceSubType);


                    LogService.Record(callUniqueId, LogService.LogLevel.INFO, LogService.LogType.READ_DATA_OPT,
                    "[4] New Device Name", prodFeatures.Value.product_model);
                    LogService.Record(callUniqueId, LogService.LogLevel.INFO, LogService.LogType.READ_DATA_OPT,
                    "[5] New Device GTIN", prodFeatures.Value.gtin);

                    // Unlike the other device branches, the floor lamp read needs at least one
                    // item selected. This early return skips the start page update at the end.
                    if (FloorLampViewModel.SelectedCount() == 0)
                    {
                        return new OptStatus()
                        {
                            status = OptStatusEnum.OPT_FAILURE,
                            message = "Please select config item(s) to read!",
                        };
                    }

                    ret = FloorLampViewModel.Read();
                    if (ret.status == OptStatusEnum.OPT_SUCCESS)
                    {
                        // The floor lamp read reports no progress itself, so the bar is stepped to
                        // 20, 40, 60, 80 and 100 with 20 ms pauses, about 100 ms in all.
                        for (int i = 20; i <= 100; i += 20)
                        {
                            progress(i);
                            System.Threading.Thread.Sleep(20);
                        }

                        LogService.Record(callUniqueId, LogService.LogLevel.SUCCESS, LogService.LogType.READ_DATA_OPT,
                        "[6] Read Result", "Read Completed!");

                        ProductBasicInfo = FloorLampViewModel.GetBasicInfo();

                        // TabIndex is set on the UI thread; its setter also updates
                        // ShowSelectedAll.
                        Dispatcher.UIThread.Invoke(() =>
                        {
                            TabIndex = (int)TabIndexEnum.TAB_FLOOR_LAMP_NFC;
                        });
                    }
                }
                else if (newProduct.DeviceType == (int)ProductTypes.ProductDriverType.NFC_DMX)
                {
                    // DMX devices use the DMX layout. The page gets the identity first, on the UI
                    // thread, then reads with the tag and progress delegate.
                    _ProductMappings.Activate(MemoryLayoutMapping.MappingType.DMX);

                    var prodFeatures = _ProductFeatures.Find<DMXExtensionsDMO>((int)newProduct.DeviceType, (int)newProduct.DeviceSubType);


                    LogService.Record(callUniqueId, LogService.LogLevel.INFO, LogService.LogType.READ_DATA_OPT,
                    "[4] New Device Name", prodFeatures.Value.product_model);
                    LogService.Record(callUniqueId, LogService.LogLevel.INFO, LogService.LogType.READ_DATA_OPT,
                    "[5] New Device GTIN", prodFeatures.Value.gtin);

                    Dispatcher.UIThread.Invoke(() =>
                    {
                        DMXControlViewModel.Update(new Product() { IdentModel = newProduct });
                    });

                    // The page's own status becomes the result, so a failed DMX read leaves the
                    // tab and ProductBasicInfo unchanged.
                    ret = DMXControlViewModel.Read(pInTag, progress);
                    if (ret.status == OptStatusEnum.OPT_SUCCESS)
                    {

                        LogService.Record(callUniqueId, LogService.LogLevel.SUCCESS, LogService.LogType.READ_DATA_OPT,
                        "[6] Read Result", "Read Completed!");

                        ProductBasicInfo = DMXControlViewModel.GetBasicInfo();

                        Dispatcher.UIThread.Invoke(() =>
                        {
                            TabIndex = (int)TabIndexEnum.TAB_DMX_NFC;
                        });
                    }
                }
                else if (newProduct.DeviceType == (int)ProductTypes.ProductDriverType.NFC_DALI)
                {
                    // DALI devices read through the DALI/NFC page under the DALI layout.
                    _ProductMappings.Activate(MemoryLayoutMapping.MappingType.DALI);

                    var prodFeatures = _ProductFeatures.Find<DALIExtensionsDMO>((int)newProduct.DeviceType, (int)newProduct.DeviceSubType);

                    LogService.Record(callUniqueId, LogService.LogLevel.INFO, LogService.LogType.READ_DATA_OPT,
                    "[4] New Device Name", prodFeatures.Value.product_model);
                    LogService.Record(callUniqueId, LogService.LogLevel.INFO, LogService.LogType.READ_DATA_OPT,
                    "[5] New Device GTIN", prodFeatures.Value.gtin);

                    Dispatcher.UIThread.Invoke(() =>
                    {
                        ConfigControlViewModel.Update(new Product() { IdentModel = newProduct });
                    });

                    // Read Config Params
                    ret = ConfigControlViewModel.Read(pInTag, progress);
                    if (ret.status == OptStatusEnum.OPT_SUCCESS)
                    {
                        LogService.Record(callUniqueId, LogService.LogLevel.SUCCESS, LogService.LogType.READ_DATA_OPT,
                        "[6] Read Result", "Read Completed!");

                        ProductBasicInfo = ConfigControlViewModel.GetBasicInfo();

                        Dispatcher.UIThread.Invoke(() =>
                        {
                            TabIndex = (int)TabIndexEnum.TAB_DALI_NFC;
                        });
                    }

                }
                else if (newProduct.DeviceType == (int)ProductTypes.ProductDriverType.NFC_A)
                {
                    // NFC_A devices share the DALI/NFC page but read under the NFC_A layout, and a
                    // successful read also lands on the DALI/NFC tab.
                    _ProductMappings.Activate(MemoryLayoutMapping.MappingType.NFC_A);

                    var prodFeatures = _ProductFeatures.Find<NFCAExtensionsDMO>((int)newProduct.DeviceType, (int)newProduct.DeviceSubType);


                    LogService.Record(callUniqueId, LogService.LogLevel.INFO, LogService.LogType.READ_DATA_OPT,
                    "[4] New Device Name", prodFeatures.Value.product_model);
                    LogService.Record(callUniqueId, LogService.LogLevel.INFO, LogService.LogType.READ_DATA_OPT,
                    "[5] New Device GTIN", prodFeatures.Value.gtin);

                    Dispatcher.UIThread.Invoke(() =>
                    {
                        ConfigControlViewModel.Update(new Product() { IdentModel = newProduct });
                    });

                    // Read Config Params
                    ret = ConfigControlViewModel.Read(pInTag, progress);
                    if (ret.status == OptStatusEnum.OPT_SUCCESS)
                    {
                        LogService.Record(callUniqueId, LogService.LogLevel.SUCCESS, LogService.LogType.READ_DATA_OPT,
                        "[6] Read Result", "Read Completed!");

                        ProductBasicInfo = ConfigControlViewModel.GetBasicInfo();

                        Dispatcher.UIThread.Invoke(() =>
                        {
                            TabIndex = (int)TabIndexEnum.TAB_DALI_NFC;
                        });
                    }
                }
                else if (newProduct.DeviceType == (int)ProductTypes.ProductDriverType.NFC_B)
                {
                    // NFC_B devices read through their own page under the NFC_B layout.
                    _ProductMappings.Activate(MemoryLayoutMapping.MappingType.NFC_B);

                    var prodFeatures = _ProductFeatures.Find<NFCBExtensionsDMO>((int)newProduct.DeviceType, (int)newProduct.DeviceSubType);


                    LogService.Record(callUniqueId, LogService.LogLevel.INFO, LogService.LogType.READ_DATA_OPT,
                    "[4] New Device Name", prodFeatures.Value.product_model);
                    LogService.Record(callUniqueId, LogService.LogLevel.INFO, LogService.LogType.READ_DATA_OPT,
                    "[5] New Device GTIN", prodFeatures.Value.gtin);


                    Dispatcher.UIThread.Invoke(() =>
                    {
                        NFCBControlViewModel.Update(new Product() { IdentModel = newProduct });
                    });

                    ret = NFCBControlViewModel.Read(pInTag, progress);
                    if (ret.status == OptStatusEnum.OPT_SUCCESS)
                    {
                        LogService.Record(callUniqueId, LogService.LogLevel.SUCCESS, LogService.LogType.READ_DATA_OPT,
                        "[6] Read Result", "Read Completed!");

                        ProductBasicInfo = NFCBControlViewModel.GetBasicInfo();

                        Dispatcher.UIThread.Invoke(() =>
                        {
                            TabIndex = (int)TabIndexEnum.TAB_NFCB_NFC;
                        });
                    }
                }
            }
            else
            {
                // Type/subtype not in the product features: reported as unsupported and logged as
                // a warning.
                ret.status = OptStatusEnum.OPT_FAILURE;
                ret.message = "Unsupported Device!";

                LogService.Record(callUniqueId, LogService.LogLevel.WARNING, LogService.LogType.READ_DATA_OPT,
                "[Error] Detected Device", "UNKNOWN DEVICE");
            }

            // The start page is hidden only after a successful read and shown after any failed
            // one. The early returns above (no tag, nothing selected for a floor lamp) skip this
            // and leave it as it was.
            if (ret.status == OptStatusEnum.OPT_SUCCESS)
            {
                Dispatcher.UIThread.Invoke(() =>
                {
                    ShowStartUpPage = !true;
                });
            }
            else
            {
                Dispatcher.UIThread.Invoke(() =>
                {
                    ShowStartUpPage = true;
                });
            }

            return ret;
        } // end of _ReadCommonDataAsync

        // Write Config Registers Data
        private OptStatus _WriteCommonDataAsync(OptAsyncProgressDelegate progress)
        {
            progress(1);
            // Returned as is when the current tab matches none of the branches below.
            OptStatus ret = new OptStatus() { status = OptStatusEnum.OPT_FAILURE, message = "Unsupported Operation" };
            string callUniqueId = Guid.NewGuid().ToString("N").ToUpper();

            // First we need to check the product type and reload the corresponding profile
            _ProductMappings.Activate(MemoryLayoutMapping.MappingType.IDENT);

            IntPtr pInTag = IntPtr.Zero;
            // On a connected reader the tag's manufacturer type decides the identification layout;
            // in local mode only an NFCB import does.
            if (!_GlobalSetting.LocalMode)
            {
                var tags = NativeReader.ScanTags(NFCDevice.Instance.CurrentReaderPtr);
                if (tags.Count == 0)
                {
                    ret.message = "Tag not found.";
                    return ret;
                }

                // Only the first scanned tag is written to.
                pInTag = NativeReader.GetTag(NFCDevice.Instance.CurrentReaderPtr, tags[0]);

                LogService.Record(callUniqueId, LogService.LogLevel.INFO, LogService.LogType.WRITE_DATA_OPT,
                "Scan Tag", tags[0]);

                var manufactureType = NFCUtils.getNFCTagManufactureType(tags[0]);
                if (manufactureType == NFCManufactureType.NTAG)
                {
                    _ProductMappings.Activate(MemoryLayoutMapping.MappingType.NFC_B);
                }
            }
            else
            {
                if (_ConfigType == ConfigType.NFCB)
                {
                    _ProductMappings.Activate(MemoryLayoutMapping.MappingType.NFC_B);
                }
            }

            // Get Product Common Info
            ProductIdentModel newProduct = _ReadNewProduct(pInTag);

            // Same two-byte reference as the read path; a type or subtype above 255 makes
            // Convert.ToByte throw.
            byte[] referenceId = [Convert.ToByte(newProduct.DeviceType), Convert.ToByte(newProduct.DeviceSubType)];
            LogService.Record(callUniqueId, LogService.LogLevel.INFO, LogService.LogType.WRITE_DATA_OPT,
            "Found new Device", string.Format("{0}:{1}", newProduct.DeviceType, newProduct.DeviceSubType), referenceId);

            LogService.Record(callUniqueId, LogService.LogLevel.INFO, LogService.LogType.WRITE_DATA_OPT,
            "New device Type", ((ProductTypes.ProductDriverType)newProduct.DeviceType).ToString(), referenceId);

            // Floor lamp writes need a selection and compare against the page's
            // ProductInfoViewModel, not a NewProduct identity like the other pages.
            if (TabIndex == (int)TabIndexEnum.TAB_FLOOR_LAMP_NFC)
            {
                _ProductMappings.Activate(MemoryLayoutMapping.MappingType.FLOOR_LAMP);

                var VM = FloorLampViewModel;

                if (FloorLampViewModel.SelectedCount() == 0)
                {
                    return new OptStatus()
                    {
                        status = OptStatusEnum.OPT_FAILURE,
                        message = "Please select config item(s) to save!",
                    };
                }

                if (newProduct.DeviceType == VM.ProductInfoViewModel.DeviceType &&
                    newProduct.DeviceSubType == VM.ProductInfoViewModel.DeviceSubType)
                {
                    // The floor lamp write reports no progress itself, so the bar steps by 10 up
                    // to 100 with 10 ms pauses, ten steps of about 100 ms in all, and only after a
                    // successful write.
                    ret = VM.Write();
                    if (ret.status == OptStatusEnum.OPT_SUCCESS)
                    {
                        for (int i = 10; i <= 100; i += 10)
                        {
                            progress(i);
                            System.Threading.Thread.Sleep(10);
                        }
                    }
                }
                else
                {

                    LogService.Record(callUniqueId, LogService.LogLevel.WARNING, LogService.LogType.WRITE_DATA_OPT,
                    "No match device", newProduct.DeviceSubType.ToString(), referenceId);

                    return new OptStatus
                    {
                        status = OptStatusEnum.OPT_FAILURE,
                        message = "Scanned device did not match."
                    };
                }
            }
            else if (TabIndex == (int)TabIndexEnum.TAB_DMX_NFC)
            {
                _ProductMappings.Activate(MemoryLayoutMapping.MappingType.DMX);

                var VM = DMXControlViewModel;
                // Compares against the identity the DMX page holds in NewProduct, which a read
                // passes in through Update, so the same tag type and subtype are required.
                if (newProduct.DeviceType == VM.NewProduct.IdentModel.DeviceType &&
                    newProduct.DeviceSubType == VM.NewProduct.IdentModel.DeviceSubType)
                {
                    ret = VM.Write(pInTag, progress);
                }
                else
                {
                    LogService.Record(callUniqueId, LogService.LogLevel.WARNING, LogService.LogType.WRITE_DATA_OPT,
                    "No match device", newProduct.DeviceSubType.ToString(), referenceId);

                    return new OptStatus
                    {
                        status = OptStatusEnum.OPT_FAILURE,
                        message = "Scanned device did not match."
                    };
                }

            }
            else if (TabIndex == (int)TabIndexEnum.TAB_DALI_NFC)
            {
                // DALI tab writes under the DALI layout, also for NFC_A devices shown on this tab.
                _ProductMappings.Activate(MemoryLayoutMapping.MappingType.DALI);

                var VM = ConfigControlViewModel;
                if (newProduct.DeviceType == VM.NewProduct.IdentModel.DeviceType && newProduct.DeviceSubType == VM.NewProduct.IdentModel.DeviceSubType)
                {
                    // Write Config Params
                    ret = VM.Write(pInTag, progress);
                }
                else
                {
                    LogService.Record(callUniqueId, LogService.LogLevel.WARNING, LogService.LogType.WRITE_DATA_OPT,
                    "No match device", newProduct.DeviceSubType.ToString(), referenceId);

                    return new OptStatus
                    {
                        status = OptStatusEnum.OPT_FAILURE,
                        message = "Scanned device did not match."
                    };
                }

            }
            else if (TabIndex == (int)TabIndexEnum.TAB_NFCB_NFC)
            {
                // NFCB tab writes under the NFC_B layout.
                _ProductMappings.Activate(MemoryLayoutMapping.MappingType.NFC_B);

                var VM = NFCBControlViewModel;
                if (newProduct.DeviceType == VM.NewProduct.IdentModel.DeviceType && newProduct.DeviceSubType == VM.NewProduct.IdentModel.DeviceSubType)
                {
                    ret = VM.Write(pInTag, progress);
                }
                else
                {
                    // This branch clears AppConfig.IsWriting before its early return.
                    AppConfig.IsWriting = false;
                    LogService.Record(
                        callUniqueId,
                        LogService.LogLevel.WARNING,
                        LogService.LogType.WRITE_DATA_OPT,
                        "No match device",
                        newProduct.DeviceSubType.ToString(),
                        referenceId
                    );
                    return new OptStatus
                    {
                        status = OptStatusEnum.OPT_FAILURE,
                        message = "Scanned device did not match."
                    };
                }
            }

            // Any non-success result, including a page's own write failure, is logged under
            // "Unsupported Operation" with the subtype.
            if (ret.status == OptStatusEnum.OPT_SUCCESS)
            {

                LogService.Record(callUniqueId, LogService.LogLevel.SUCCESS, LogService.LogType.WRITE_DATA_OPT,
                "Write result", "Write completed!", referenceId);
            }
            else
            {
                LogService.Record(callUniqueId, LogService.LogLevel.WARNING, LogService.LogType.WRITE_DATA_OPT,
                "Unsupported Operation", newProduct.DeviceSubType.ToString(), referenceId);
            }

            // Clears the writing flag on the normal exit from the write callback.
            AppConfig.IsWriting = false;
            return ret;
        } // end of _WriteCommonDataAsync

        // Write Config Registers Data
        public async Task OnWrite()
        {
            // Check If selected: only the DALI/NFC page reports its selection count
            if (SelectedItemsCount == 0 && TabIndex == (int)TabIndexEnum.TAB_DALI_NFC)
            {
                // With nothing checked on the DALI/NFC page, the write stops here: the writing
                // flag is cleared and a warning shown. Other tabs are not checked here; the floor
                // lamp write checks its own selection inside _WriteCommonDataAsync.
                AppConfig.IsWriting = false;
                var box11 = MessageBoxManager.GetMessageBoxStandard("Warning", "Please select config item(s) to save!",
                                           MsBox.Avalonia.Enums.ButtonEnum.Ok, MsBox.Avalonia.Enums.Icon.Warning, WindowStartupLocation.CenterOwner);
                await box11.ShowWindowDialogAsync(MainWindow);
                return;
            }

            // Check If Device Connected
            if (NativeReader.IsConnected(NFCDevice.Instance.CurrentReaderPtr))
            {
                // Each tab's page is validated before the progress window opens. On success the
                // page's summary runs (all tabs but floor lamp) and the progress window runs
                // _WriteCommonDataAsync with the flag that OnRead passes as false.
                if (TabIndex == (int)TabIndexEnum.TAB_DMX_NFC)
                {
                    var vm = DMXControlViewModel;
                    // Validation Check Only Write
                    if (vm.Validate().IsValid)
                    {
                        vm.Summary();

                        var progressWnd = new Views.DataProgressWindow();
                        progressWnd.DataContext = new ReadWriteWindowViewModel(_GlobalSetting, progressWnd,
                        true, _WriteCommonDataAsync);
                        // Awaiting the dialog keeps OnWrite, and so WriteConfigCommand, running
                        // until the progress window closes.
                        await progressWnd.ShowDialog(MainWindow);
                    }
                    else
                    {
                        // Validate is called again to collect its messages, which are joined one
                        // per line for the dialog and echoed to the console in red.
                        string msg = string.Empty;
                        vm.Validate().Messages.ForEach(x =>
                        {
                            Console.ForegroundColor = ConsoleColor.Red;
                            msg += x;
                            msg += "\n";
                            Console.WriteLine(x);
                            Console.ResetColor();
                        });

                        var box12 = MessageBoxManager.GetMessageBoxStandard("Warning", string.Format("Validate the profile failed: {0}", msg),
                                                   MsBox.Avalonia.Enums.ButtonEnum.Ok, MsBox.Avalonia.Enums.Icon.Error, WindowStartupLocation.CenterOwner);
                        await box12.ShowWindowDialogAsync(MainWindow);
                    }
                }
                else if (TabIndex == (int)TabIndexEnum.TAB_DALI_NFC)
                {
                    var vm = ConfigControlViewModel;
                    // Validation Check Only Write
                    if (vm.Validate().IsValid)
                    {
                        vm.Summary();

                        var progressWnd = new Views.DataProgressWindow();
                        progressWnd.DataContext = new ReadWriteWindowViewModel(_GlobalSetting, progressWnd,
                        true, _WriteCommonDataAsync);
                        await progressWnd.ShowDialog(MainWindow);
                    }
                    else
                    {
                        string msg = string.Empty;
                        vm.Validate().Messages.ForEach(x =>
                        {
                            Console.ForegroundColor = ConsoleColor.Red;
                            msg += x;
                            msg += "\n";
                            Console.WriteLine(x);
                            Console.ResetColor();
                        });

                        var box13 = MessageBoxManager.GetMessageBoxStandard("Warning", string.Format("Validate the profile failed: \n{0}", msg),
                                                   MsBox.Avalonia.Enums.ButtonEnum.Ok, MsBox.Avalonia.Enums.Icon.Error, WindowStartupLocation.CenterOwner);
                        await box13.ShowWindowDialogAsync(MainWindow);
                    }
                }
                else if (TabIndex == (int)TabIndexEnum.TAB_FLOOR_LAMP_NFC)
                {
                    // The floor lamp page has no summary step before writing.
                    var vm = FloorLampViewModel;
                    // Validation Check Only Write
                    if (vm.Validate().IsValid)
                    {
                        var progressWnd = new Views.DataProgressWindow();
                        progressWnd.DataContext = new ReadWriteWindowViewModel(_GlobalSetting, progressWnd,
                        true, _WriteCommonDataAsync);
                        await progressWnd.ShowDialog(MainWindow);
                    }
                    else
                    {
                        string msg = string.Empty;
                        vm.Validate().Messages.ForEach(x =>
                        {
                            Console.ForegroundColor = ConsoleColor.Red;
                            msg += x;
                            msg += "\n";
                            Console.WriteLine(x);
                            Console.ResetColor();
                        });

                        var box14 = MessageBoxManager.GetMessageBoxStandard("Warning", string.Format("Validate the profile failed: \n{0}", msg),
                                                   MsBox.Avalonia.Enums.ButtonEnum.Ok, MsBox.Avalonia.Enums.Icon.Error, WindowStartupLocation.CenterOwner);
                        await box14.ShowWindowDialogAsync(MainWindow);
                    }
                }
                else if (TabIndex == (int)TabIndexEnum.TAB_NFCB_NFC)
                {
                    var vm = NFCBControlViewModel;
                    // Validation Check Only Write
                    if (vm.Validate().IsValid)
                    {
                        vm.Summary();
                        var progressWnd = new Views.DataProgressWindow();
                        progressWnd.DataContext = new ReadWriteWindowViewModel(_GlobalSetting, progressWnd,
                        true, _WriteCommonDataAsync);
                        await progressWnd.ShowDialog(MainWindow);
                    }
                    else
                    {
                        string msg = string.Empty;
                        // The null-conditional skips message collection when the NFCB page returns
                        // no list, leaving the dialog with just the heading.
                        vm.Validate().Messages?.ForEach(x =>
                        {
                            Console.ForegroundColor = ConsoleColor.Red;
                            msg += x;
                            msg += "\n";
                            Console.WriteLine(x);
                            Console.ResetColor();
                        });

                        var box1 = MessageBoxManager.GetMessageBoxStandard("Warning", string.Format("Validate the profile failed: \n{0}", msg),
                                                   MsBox.Avalonia.Enums.ButtonEnum.Ok, MsBox.Avalonia.Enums.Icon.Error, WindowStartupLocation.CenterOwner);
                        await box1.ShowWindowDialogAsync(MainWindow);
                    }
                }

            }
            else
            {
                // No connected reader: only a warning, nothing is written.
                var box1 = MessageBoxManager.GetMessageBoxStandard("Warning", "Please connect NFC reader first!",
                                           MsBox.Avalonia.Enums.ButtonEnum.Ok, MsBox.Avalonia.Enums.Icon.Warning, WindowStartupLocation.CenterOwner);
                await box1.ShowWindowDialogAsync(MainWindow);
            }
            // Reached after every path except the early return above, which clears the flag
            // itself.
            AppConfig.IsWriting = false;
        } // end of OnWrite

        // Read Config Registers Data
        public async void OnRead()
        {
            // Check If Selection: only the DALI/NFC page reports its selection count, and the
            // start page has none
            if (SelectedItemsCount == 0 && !ShowStartUpPage && TabIndex == (int)TabIndexEnum.TAB_DALI_NFC)
            {
                // The selection check applies only on the DALI/NFC tab and not while the start
                // page is still shown, so a first read from the start page always proceeds.
                var box11 = MessageBoxManager.GetMessageBoxStandard("Warning", "Please select config item(s) to read!",
                                           MsBox.Avalonia.Enums.ButtonEnum.Ok, MsBox.Avalonia.Enums.Icon.Warning, WindowStartupLocation.CenterOwner);
                await box11.ShowWindowDialogAsync(MainWindow);
            }
            else
            {
                // Check If Device Connected
                if (_GlobalSetting.LocalMode || NativeReader.IsConnected(NFCDevice.Instance.CurrentReaderPtr))
                {
                    // Runs _ReadCommonDataAsync in a progress window, either against the connected
                    // reader or, in local mode, against the loaded local data without a reader.
                    var progressWnd = new Views.DataProgressWindow();

                    progressWnd.DataContext = new ReadWriteWindowViewModel(_GlobalSetting, progressWnd,
                    false, _ReadCommonDataAsync);
                    await progressWnd.ShowDialog(MainWindow);

                    // Local mode is cleared once the read window closes, so an imported file feeds
                    // one read and later reads go back to the tag. Imports call OnRead without
                    // awaiting it, so they return before this point.
                    _GlobalSetting.LocalMode = false;

                }
                else
                {
                    var box1 = MessageBoxManager.GetMessageBoxStandard("Warning", "Please connect NFC reader first!",
                                               MsBox.Avalonia.Enums.ButtonEnum.Ok, MsBox.Avalonia.Enums.Icon.Warning, WindowStartupLocation.CenterOwner);
                    await box1.ShowWindowDialogAsync(MainWindow);
                }
            }



        } // end of OnRead

        /// <summary>
        /// Returns the current tab's exported config text when that page validates, otherwise an
        /// empty string. No dialog is shown.
        /// </summary>
        public string GetCurrentProductParams()
        {
            string strExportInfo = string.Empty;
            if (TabIndex == (int)TabIndexEnum.TAB_NFCB_NFC)
            {
                var vm = NFCBControlViewModel;
                var validMsg = vm.Validate();
                if (validMsg.IsValid)
                {
                    strExportInfo = vm.ExportConfig();
                }
            }
            else if (TabIndex == (int)TabIndexEnum.TAB_DMX_NFC)
            {
                var vm = DMXControlViewModel;
                var validMsg = vm.Validate();
                if (validMsg.IsValid)
                {
                    strExportInfo = vm.ExportConfig();
                }
            }
            else if (TabIndex == (int)TabIndexEnum.TAB_DALI_NFC)
            {
                var vm = ConfigControlViewModel;
                var validMsg = vm.Validate();
                if (validMsg.IsValid)
                {
                    strExportInfo = vm.ExportConfig();
                }
            }
            else if (TabIndex == (int)TabIndexEnum.TAB_FLOOR_LAMP_NFC)
            {
                var vm = FloorLampViewModel;
                var validMsg = vm.Validate();
                if (validMsg.IsValid)
                {
                    strExportInfo = vm.ExportConfig();
                }
            }

            return strExportInfo;
        }
        /// <summary>
        /// Validates the current tab's page and stops with an error dialog on failure; otherwise
        /// exports that page's config and opens the export window with the text.
        /// </summary>
        public async void OnSave()
        {
            if (TabIndex == (int)TabIndexEnum.TAB_NFCB_NFC)
            {
                var vm = NFCBControlViewModel;
                var validMsg = vm.Validate();
                if (!validMsg.IsValid)
                {
                    var box1 = MessageBoxManager.GetMessageBoxStandard("Warning", "Validate the profile failed!",
                                               MsBox.Avalonia.Enums.ButtonEnum.Ok, MsBox.Avalonia.Enums.Icon.Error, WindowStartupLocation.CenterOwner);
                    await box1.ShowWindowDialogAsync(MainWindow);
                    return;
                }
            }
            else if (TabIndex == (int)TabIndexEnum.TAB_DMX_NFC)
            {
                var vm = DMXControlViewModel;
                var validMsg = vm.Validate();
                if (!validMsg.IsValid)
                {
                    var box1 = MessageBoxManager.GetMessageBoxStandard("Warning", "Validate the profile failed!",
                                               MsBox.Avalonia.Enums.ButtonEnum.Ok, MsBox.Avalonia.Enums.Icon.Error, WindowStartupLocation.CenterOwner);
                    await box1.ShowWindowDialogAsync(MainWindow);
                    return;
                }
            }
            else if (TabIndex == (int)TabIndexEnum.TAB_DALI_NFC)
            {
                var vm = ConfigControlViewModel;
                var validMsg = vm.Validate();
                if (!validMsg.IsValid)
                {
                    var box1 = MessageBoxManager.GetMessageBoxStandard("Warning", "Validate the profile failed!",
                                               MsBox.Avalonia.Enums.ButtonEnum.Ok, MsBox.Avalonia.Enums.Icon.Error, WindowStartupLocation.CenterOwner);
                    await box1.ShowWindowDialogAsync(MainWindow);
                    return;
                }
            }
            else if (TabIndex == (int)TabIndexEnum.TAB_FLOOR_LAMP_NFC)
            {
                var vm = FloorLampViewModel;
                var validMsg = vm.Validate();
                if (!validMsg.IsValid)
                {
                    var box1 = MessageBoxManager.GetMessageBoxStandard("Warning", "Validate the profile failed!",
                                               MsBox.Avalonia.Enums.ButtonEnum.Ok, MsBox.Avalonia.Enums.Icon.Error, WindowStartupLocation.CenterOwner);
                    await box1.ShowWindowDialogAsync(MainWindow);
                    return;
                }
            }

            // export the config to file
            string strExportInfo = "";
            // The export source is picked by tab again; a tab outside the four values leaves the
            // text empty.
            if (TabIndex == (int)TabIndexEnum.TAB_DMX_NFC)
            {
                strExportInfo = DMXControlViewModel.ExportConfig();
            }
            else if (TabIndex == (int)TabIndexEnum.TAB_DALI_NFC)
            {
                strExportInfo = ConfigControlViewModel.ExportConfig();
            }
            else if (TabIndex == (int)TabIndexEnum.TAB_FLOOR_LAMP_NFC)
            {
                strExportInfo = FloorLampViewModel.ExportConfig();
            }
            else if (TabIndex == (int)TabIndexEnum.TAB_NFCB_NFC)
            {
                strExportInfo = NFCBControlViewModel.ExportConfig();
            }

            // An exception from parsing the exported text or from building or showing the export
            // window ends in the generic error dialog below.
            try
            {
                ParametersType _par = ParametersTypeJsonHelper.ParseFrom(strExportInfo);
                var _ExportVM = new ExportConfigWindowViewModel(_ProgramInitializer, false);
                _ExportVM.SetContent(strExportInfo);
                var _ExportWnd = new Views.INFC.ExportConfigWindow() { DataContext = _ExportVM };
                // The view model gets its window before the dialog is shown, so it can close its
                // own window.
                _ExportVM.SetWindow(_ExportWnd);
                await _ExportWnd.ShowDialog(MainWindow);
            }
            catch (Exception ex)
            {
                await UIHelper.ShowDialogAsyncInUI("Error", "Export config file failed!", MainWindow, MsBox.Avalonia.Enums.Icon.Error);
            }

        } // end of OnSave

        /// <summary>
        /// Imports a config file picked by the user and routes it by upper-cased extension:
        /// encrypted config, raw binary or XML. After a successful import the data is read into the
        /// matching page through OnRead in local mode.
        /// </summary>
        public async void OnLoad()
        {
            // Relies on MainWindow having been set through SetWindow to find the storage provider.
            var topLevel = TopLevel.GetTopLevel(MainWindow);
            var storageProvider = topLevel.StorageProvider;

            var files = await storageProvider.OpenFilePickerAsync(new FilePickerOpenOptions
            {
                Title = "Open Config/Binary File",
                FileTypeFilter = [ReadConfigAllFileFilter],
                AllowMultiple = false
            });

            // A cancelled picker returns an empty list, so nothing happens.
            if (files.Count >= 1)
            {
                try
                {
                    await using var stream = await files[0].OpenReadAsync();
                    // Upper-cased so extensions compare without regard to case against the
                    // upper-cased constants.
                    string fileExtension = Path.GetExtension(files[0].Path.LocalPath).ToUpper();

                    var reader = _ReaderModule;
                    var config = new Parameters();
                    bool retLoadFile = false;

                    // Encrypted config path: the file bytes are decrypted and deserialized, and
                    // the parameters are loaded into a Parameters object through their JSON form.
                    if (fileExtension == FileExtensions.ENCRYPETED_NFC_CONFIG_FILE_EXT.ToUpper())
                    {
                        using (var reader1 = new StreamReader(stream))
                        {
                            byte[] emfBytes = DataHelper.ReadFromStream(stream);
                            // Parse Config File
                            var fileContent = EncryptTextHelper.DecryptEncryptedContent(emfBytes, 0);
                            // A file that does not decrypt leaves retLoadFile false, which leads
                            // to the "Import config file failed" dialog below.
                            if (fileContent == null)
                            {
                                retLoadFile = false;
                            }
                            else
                            {
                                var _nfc = NFCConfigHelper.Deserialize(fileContent);
                                if (_nfc == null)
                                {
                                    retLoadFile = false;
                                }
                                else
                                {
                                    // Load takes the parameters as a JSON string; the duplicate
                                    // DALI address warning is logged only after a successful load.
                                    retLoadFile = config.Load(ParametersTypeJsonHelper.ToJsonString(_nfc.Params));
                                    if (retLoadFile)
                                        RecordDaliAddressingDuplicateAssignedShortWarningIfAny(_nfc.Params);
                                }
                            }

                            if (retLoadFile)
                            {
                                // Local mode is set only once the file has loaded, so a file that
                                // fails leaves the next read on the tag.
                                _GlobalSetting.LocalMode = true;
                                // Stored so later reads pick the NFC_B identification layout for
                                // NFCB configs.
                                _ConfigType = config.Type;
                                // Each config type activates its layout, imports into its page and
                                // then reads in local mode. NFCA configs go to the DALI/NFC page.
                                // Example: a FLOORLAMP file activates FLOOR_LAMP, imports into the
                                // floor lamp page and starts OnRead.
                                if (config.Type == ConfigType.DMX)
                                {
                                    _ProductMappings.Activate(MemoryLayoutMapping.MappingType.DMX);
                                    DMXControlViewModel.ImportConfig(config);
                                    OnRead();
                                }
                                else if (config.Type == ConfigType.DALI)
                                {
                                    _ProductMappings.Activate(MemoryLayoutMapping.MappingType.DALI);
                                    ConfigControlViewModel.ImportConfig(config);
                                    OnRead();
                                }
                                else if (config.Type == ConfigType.FLOORLAMP)
                                {
                                    _ProductMappings.Activate(MemoryLayoutMapping.MappingType.FLOOR_LAMP);
                                    FloorLampViewModel.ImportConfig(config);
                                    OnRead();
                                }
                                else if (config.Type == ConfigType.NFCB)
                                {
                                    _ProductMappings.Activate(MemoryLayoutMapping.MappingType.NFC_B);
                                    NFCBControlViewModel.ImportConfig(config);
                                    OnRead();
                                }
                                else if (config.Type == ConfigType.NFCA)
                                {
                                    _ProductMappings.Activate(MemoryLayoutMapping.MappingType.NFC_A);
                                    ConfigControlViewModel.ImportConfig(config);
                                    OnRead();
                                }
                                else
                                {
                                    var box1 = MessageBoxManager.GetMessageBoxStandard("Error", "Unknown config type!",
                                                               ButtonEnum.Ok, MsBox.Avalonia.Enums.Icon.Error, WindowStartupLocation.CenterOwner);
                                    await box1.ShowWindowDialogAsync(MainWindow);
                                }
                            }
                        }
                    }
                    else if (fileExtension == FileExtensions.BIN_FILE_EXT)
                    {
                        // Raw binary path: local mode is set and the reader's LocalBins are
                        // replaced with the whole file before OnRead runs.
                        _GlobalSetting.LocalMode = true;
                        byte[] bytes = DataHelper.ReadFromStream(stream);
                        reader.LocalBins.Clear();
                        reader.LocalBins.AddRange(bytes);
                        // Only a zero-length file gives false here, which brings up the failure
                        // dialog below after OnRead has already been started.
                        retLoadFile = bytes.Length == 0 ? false : true;
                        // With LocalMode set, the read skips the tag scan and passes IntPtr.Zero
                        // to the reads.
                        OnRead();
                    }
                    else if (fileExtension == ".XML")
                    {
                        // Import XML config file
                        using (var streamReader = new StreamReader(stream))
                        {
                            // XML path inside OnLoad, doing the same steps as OnLoadXml.
                            string xmlContent = await streamReader.ReadToEndAsync();

                            // 2. 反序列化获取 ParametersType
                            ParametersType parameters = NFCConfigHelper.DeserializeFromXml(xmlContent);

                            // Parse and format failures return with their own dialog and do not
                            // reach the generic failure dialog below.
                            if (parameters == null)
                            {
                                await UIHelper.ShowDialogAsyncInUI("Error", "Failed to parse XML file", MainWindow, MsBox.Avalonia.Enums.Icon.Error);
                                return;
                            }

                            // Logged before Load, so the warning is recorded even if the
                            // parameters later fail to load.
                            RecordDaliAddressingDuplicateAssignedShortWarningIfAny(parameters);

                            // 3. 转换为 Parameters
                            retLoadFile = config.Load(ParametersTypeJsonHelper.ToJsonString(parameters));
                            if (!retLoadFile)
                            {
                                await UIHelper.ShowDialogAsyncInUI("Error", "Invalid XML config format", MainWindow, MsBox.Avalonia.Enums.Icon.Error);
                                return;
                            }

                            // Runs before _ConfigType and LocalMode are changed, so a file
                            // rejected by the capability check changes no state.
                            if (!await ValidateImportedXmlCapabilitiesAsync(parameters, config.Type))
                            {
                                return;
                            }

                            // 4. 设置配置并读取
                            _ConfigType = config.Type;
                            // Local mode is set only after all checks pass.
                            _GlobalSetting.LocalMode = true;

                            if (config.Type == ConfigType.DMX)
                            {
                                _ProductMappings.Activate(MemoryLayoutMapping.MappingType.DMX);
                                DMXControlViewModel.ImportConfig(config);
                                OnRead();
                            }
                            else if (config.Type == ConfigType.DALI)
                            {
                                _ProductMappings.Activate(MemoryLayoutMapping.MappingType.DALI);
                                ConfigControlViewModel.ImportConfig(config);
                                OnRead();
                            }
                            else if (config.Type == ConfigType.FLOORLAMP)
                            {
                                _ProductMappings.Activate(MemoryLayoutMapping.MappingType.FLOOR_LAMP);
                                FloorLampViewModel.ImportConfig(config);
                                OnRead();
                            }
                            else if (config.Type == ConfigType.NFCB)
                            {
                                _ProductMappings.Activate(MemoryLayoutMapping.MappingType.NFC_B);
                                NFCBControlViewModel.ImportConfig(config);
                                OnRead();
                            }
                            else if (config.Type == ConfigType.NFCA)
                            {
                                _ProductMappings.Activate(MemoryLayoutMapping.MappingType.NFC_A);
                                ConfigControlViewModel.ImportConfig(config);
                                OnRead();
                            }
                            else
                            {
                                await UIHelper.ShowDialogAsyncInUI("Error", "Unknown config type in XML", MainWindow, MsBox.Avalonia.Enums.Icon.Error);
                            }
                        }
                    }

                    // Shown for encrypted files that fail to decrypt, deserialize or load, for
                    // empty binaries and for an extension matching none of the branches.
                    if (!retLoadFile)
                    {
                        await UIHelper.ShowDialogAsyncInUI("Error", "Import config file failed", MainWindow, MsBox.Avalonia.Enums.Icon.Error);
                    }
                }
                catch (Exception ex)
                {
                    // An InvalidOperationException's own message is shown to the user; any other
                    // exception gets the generic text.
                    var errorMsg = ex is InvalidOperationException ? ex.Message : "Import config file failed";
                    await UIHelper.ShowDialogAsyncInUI("Error", errorMsg, MainWindow, MsBox.Avalonia.Enums.Icon.Error);
                }
            }
        }

        /// <summary>
        /// XML-only import with its own picker; the parse, load, capability check, state update and
        /// dispatch by config type follow the XML path of OnLoad.
        /// </summary>
        public async void OnLoadXml()
        {
            // Filter is built on each call and accepts only .xml.
            var XmlFileFilter = new FilePickerFileType("NFC Config XML")
            {
                Patterns = ["*.xml"]
            };
            var topLevel = TopLevel.GetTopLevel(MainWindow);
            var storageProvider = topLevel.StorageProvider;

            var files = await storageProvider.OpenFilePickerAsync(new FilePickerOpenOptions
            {
                Title = "Open XML Config File",
                FileTypeFilter = [XmlFileFilter],
                AllowMultiple = false
            });

            if (files.Count >= 1)
            {
                try
                {
                    await using var stream = await files[0].OpenReadAsync();

                    using (var streamReader = new StreamReader(stream))
                    {
                        string xmlContent = await streamReader.ReadToEndAsync();

                        // 2. 反序列化获取 ParametersType
                        ParametersType parameters = NFCConfigHelper.DeserializeFromXml(xmlContent);

                        // A null result from XML deserialization stops the import with its own
                        // error dialog.
                        if (parameters == null)
                        {
                            await UIHelper.ShowDialogAsyncInUI("Error", "Failed to parse XML file", MainWindow, MsBox.Avalonia.Enums.Icon.Error);
                            return;
                        }

                        RecordDaliAddressingDuplicateAssignedShortWarningIfAny(parameters);

                        // 3. 转换为 Parameters
                        var config = new Parameters();
                        // Parameters are loaded through their JSON form, the same as the other
                        // import paths.
                        bool retLoadFile = config.Load(ParametersTypeJsonHelper.ToJsonString(parameters));
                        if (!retLoadFile)
                        {
                            await UIHelper.ShowDialogAsyncInUI("Error", "Invalid XML config format", MainWindow, MsBox.Avalonia.Enums.Icon.Error);
                            return;
                        }

                        // A blocking capability error ends the import here, before any shared
                        // state changes.
                        if (!await ValidateImportedXmlCapabilitiesAsync(parameters, config.Type))
                        {
                            return;
                        }

                        // 4. 设置配置并读取
                        _ConfigType = config.Type;
                        // Local mode is set only after parsing, loading and the capability check
                        // have passed, so the OnRead below reads the imported data.
                        _GlobalSetting.LocalMode = true;

                        // Same dispatch by config type as OnLoad: activate the layout, import into
                        // the page, then read. NFCA goes to the DALI/NFC page.
                        if (config.Type == ConfigType.DMX)
                        {
                            _ProductMappings.Activate(MemoryLayoutMapping.MappingType.DMX);
                            DMXControlViewModel.ImportConfig(config);
                            OnRead();
                        }
                        else if (config.Type == ConfigType.DALI)
                        {
                            _ProductMappings.Activate(MemoryLayoutMapping.MappingType.DALI);
                            ConfigControlViewModel.ImportConfig(config);
                            OnRead();
                        }
                        else if (config.Type == ConfigType.FLOORLAMP)
                        {
                            _ProductMappings.Activate(MemoryLayoutMapping.MappingType.FLOOR_LAMP);
                            FloorLampViewModel.ImportConfig(config);
                            OnRead();
                        }
                        else if (config.Type == ConfigType.NFCB)
                        {
                            _ProductMappings.Activate(MemoryLayoutMapping.MappingType.NFC_B);
                            NFCBControlViewModel.ImportConfig(config);
                            OnRead();
                        }
                        else if (config.Type == ConfigType.NFCA)
                        {
                            _ProductMappings.Activate(MemoryLayoutMapping.MappingType.NFC_A);
                            ConfigControlViewModel.ImportConfig(config);
                            OnRead();
                        }
                        else
                        {
                            await UIHelper.ShowDialogAsyncInUI("Error", "Unknown config type in XML", MainWindow, MsBox.Avalonia.Enums.Icon.Error);
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Same rule as OnLoad: an InvalidOperationException's message is shown, others
                    // get the generic text.
                    var errorMsg = ex is InvalidOperationException ? ex.Message : "Import XML config file failed";
                    await UIHelper.ShowDialogAsyncInUI("Error", errorMsg, MainWindow, MsBox.Avalonia.Enums.Icon.Error);
                }
            }
        }

        /// <summary>
        /// XML / JSON parameter entries may both contain the same blockName (e.g. dali_addressing), so the
        /// later assignment overwrites earlier ones when building the parameter dictionary. Log to CU Tool LOG
        /// only — avoid blocking MsBox dialogs: this method runs from OnLoad after <c>await files[0].OpenReadAsync()</c>
        /// on the UI thread, and synchronous <c>ShowDialogAsync(owner)</c> there often never completes and freezes the UI.
        /// </summary>
        private static void RecordDaliAddressingDuplicateAssignedShortWarningIfAny(NORMEMEX.Common.Config.ParametersType parameters)
        {
            // Null or empty means no duplicate was found and nothing is logged; otherwise one
            // ERROR record goes out under a fresh id.
            var warn = NFCConfigHelper.GetDaliAddressingDuplicateAssignedShortAddressWarning(parameters);
            if (string.IsNullOrEmpty(warn))
                return;

            var callUniqueId = Guid.NewGuid().ToString("N").ToUpper();
            LogService.Record(callUniqueId, LogService.LogLevel.ERROR, LogService.LogType.OPREATING_OPT,
                "Config import — DALI Addressing", warn);
        }

        /// <summary>
        /// 校验 XML 导入参数能力，不通过时弹窗
        /// </summary>
        private async Task<bool> ValidateImportedXmlCapabilitiesAsync(NORMEMEX.Common.Config.ParametersType parameters, ConfigType configType)
        {
            // 只做一次原子性能力检查（按需开启）
            if (configType != ConfigType.DALI && configType != ConfigType.NFCA)
                return true;

            // Only DALI and NFCA imports are checked, and only once the DALI/NFC page has a
            // product identity loaded. Before any read, every import passes unchecked.
            if (!ConfigControlViewModel.IsProductIdentLoaded)
                return true;

            // Capabilities come from the DALI/NFC page's BasicDeviceCapInfo, filled by an earlier
            // read of the device.
            var caps = ViewModels.Controls.NfcDeviceCapabilitiesMapper.FromBasicDeviceCapInfo(ConfigControlViewModel.BasicDeviceCapInfo);
            var check = NORMEMEX.Common.Config.NfcXmlCapabilityChecker.Validate(parameters.parameters, caps);

            // Errors block the import and return false after listing them one per line. Warnings
            // are shown but the import still proceeds; for example, one warning and no errors
            // shows a warning dialog and returns true.
            if (check.HasErrors)
            {
                await UIHelper.ShowDialogAsyncInUI("Import Error", string.Join("\n", check.Errors), MainWindow, MsBox.Avalonia.Enums.Icon.Error);
                return false;
            }

            if (check.Warnings.Count > 0)
            {
                await UIHelper.ShowDialogAsyncInUI("Import Warning", string.Join("\n", check.Warnings), MainWindow, MsBox.Avalonia.Enums.Icon.Warning);
            }

            return true;
        }


        /// <summary>
        /// Null until a read succeeds; afterwards the basic info of the page that did the last
        /// successful read.
        /// </summary>
        public BasicInfo GetBasicInfo()
        {
            return ProductBasicInfo;
        } // end of GetBasicInfo

        /// <summary>
        /// Must run before any command that opens a dialog, since all of them use MainWindow as
        /// owner. Of the pages, only the DALI/NFC page is given the window here.
        /// </summary>
        public void SetWindow(Window hostWnd)
        {
            MainWindow = hostWnd;
            ConfigControlViewModel.SetWindow(hostWnd);
        } // end of SetWindow

        /// <summary>
        /// Intentionally empty; nothing to set up.
        /// </summary>
        public void OnInit()
        {
        } // end of OnInit

        /// <summary>
        /// Validates the current tab's profile unless the burn type is "new", then opens the
        /// firmware burning window and waits until it closes. Only the DALI/NFC tab lists the
        /// validation messages; the others show a short error.
        /// </summary>
        private async Task OnBurning(string burnType)
        {
            if (burnType != "new")
            {
                if (TabIndex == (int)TabIndexEnum.TAB_DMX_NFC)
                {
                    var validMsg = DMXControlViewModel.Validate();
                    if (!validMsg.IsValid)
                    {
                        await UIHelper.ShowDialogAsyncInUI("Error", "Validate profile failed!", this.MainWindow, MsBox.Avalonia.Enums.Icon.Error);
                        return;
                    }
                }
                else if (TabIndex == (int)TabIndexEnum.TAB_NFCB_NFC)
                {
                    var validMsg = NFCBControlViewModel.Validate();
                    if (!validMsg.IsValid)
                    {
                        await UIHelper.ShowDialogAsyncInUI("Error", "Validate profile failed!", this.MainWindow, MsBox.Avalonia.Enums.Icon.Error);
                        return;
                    }
                }
                else if (TabIndex == (int)TabIndexEnum.TAB_FLOOR_LAMP_NFC)
                {
                    var validMsg = FloorLampViewModel.Validate();
                    if (validMsg.IsValid == false)
                    {
                        await UIHelper.ShowDialogAsyncInUI("Error", "Validate profile failed!", this.MainWindow, MsBox.Avalonia.Enums.Icon.Error);
                        return;
                    }
                }
                else if (TabIndex == (int)TabIndexEnum.TAB_DALI_NFC)
                {
                    var _vm = ConfigControlViewModel;
                    var validMsg = _vm.Validate();
                    if (!validMsg.IsValid)
                    {
                        string msg = string.Empty;
                        validMsg.Messages?.ForEach(x =>
                        {
                            Console.ForegroundColor = ConsoleColor.Red;
                            msg += x;
                            msg += "\n";
                            Console.WriteLine(x);
                            Console.ResetColor();
                        });
                        await UIHelper.ShowDialogAsyncInUI("Error", $"Validate the profile failed: \n{msg}", this.MainWindow, MsBox.Avalonia.Enums.Icon.Error);
                        return;
                    }
                }
            }

            
            // The burning view model gets this instance along with the shared initializer,
            // settings and reader module.
            var fbVM = new FirmwareBurningViewModel(_ProgramInitializer, _GlobalSetting, this, _ReaderModule);
            fbVM.SetBurnType(burnType);

            bool confirmed = false;
            var wnd = new FirmwareBurningWindow
            {
                DataContext = fbVM
            };

            // The current connection state is pushed in once before subscribing, so the window
            // starts with the right reader state.
            fbVM.NFCControllerStateSubscriber.OnEventHappened(NFCDevice.Instance.IsConnected
                                        ? (int)NativeReader.ConnectStatusCode.CONNECTED
                                        : (int)NativeReader.ConnectStatusCode.DISCONNECTED);

            // Every close is cancelled until the user confirms. While a task is running only a
            // warning appears; otherwise an OK/Cancel prompt decides. OK unsubscribes from device
            // state events, sets confirmed and closes again, and that second close passes through.
            wnd.Closing += (s, e) =>
            {
                if (!confirmed)
                {
                    // 首先阻止关闭窗口，避免异步调用失败后关闭窗口
                    e.Cancel = true;

                    // 检查是否可以关闭
                    if (!fbVM.CanClose())
                    {
                        // 显示提示信息
                        UIHelper.ShowDialogAsyncInUI("Warning", "Task is running, please stop it first.", this.MainWindow, MsBox.Avalonia.Enums.Icon.Warning);
                        // The dialogs here are not awaited; the handler returns at once with the
                        // close already cancelled.
                        return;
                    }
                    // The OK/Cancel answer arrives through the callback, after the Closing handler
                    // has returned.
                    UIHelper.ShowDialogAsyncInUI(
                        "Warning",
                        "Confirm to close?",
                        this.MainWindow,
                        MsBox.Avalonia.Enums.Icon.Warning,
                        ButtonEnum.OkCancel,
                        res =>
                        {
                            if (res == ButtonResult.Ok)
                            {
                                Console.ForegroundColor = ConsoleColor.DarkYellow;
                                Console.WriteLine($"[NFC Firmware Burning] Cancel Device Suvscribe Event!");
                                Console.ResetColor();

                                // Unsubscribed only on a confirmed close, so device state events
                                // stop reaching the burning view model once its window is gone.
                                NFCDevice.DeviceStatePublisher.EventHappened -= fbVM.NFCControllerStateSubscriber.OnEventHappened;

                                confirmed = true;

                                wnd.Close();
                            }
                        }
                    );
                }
            };
            // Subscribed after the close handler is attached, so the handler that removes the
            // subscription is already in place before any device event arrives.
            NFCDevice.DeviceStatePublisher.EventHappened += fbVM.NFCControllerStateSubscriber.OnEventHappened;

            // create window and display
            fbVM.SetWindow(wnd);

            // Awaited, so ProgrammingCommand keeps running until the burning window is closed.
            await wnd.ShowDialog(this.MainWindow);
        } // end of OnBurning
    }
}
