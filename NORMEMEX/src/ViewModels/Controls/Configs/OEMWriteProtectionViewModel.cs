/*
 * Holds a device's OEM write-protection settings and moves them between the UI and an NFC tag:
 * per-function lock bits, an 8-byte master key, an 8-byte service key and two channel current
 * limits. Update(product) must run first, because TestScanDevice checks the tag's identification
 * against that product. The read command loads the tag's OEM block into Update(ParamItemType),
 * which fills the key bytes, LockBits and the OEMItems check boxes, and GetParams turns the same
 * state back into parameter items. The update command writes those items with another subpage's
 * settings, a dirty-byte flag and a check pattern, then reports one result for all of the writes.
 * The lock and unlock commands gate editing by comparing a truncated MD5 of typed text with the
 * stored key bytes.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Threading;
using NORMEMEX.Common.Config;
using NORMEMEX.Common.Constants;
using NORMEMEX.Common.Devices;
using NORMEMEX.Common.Mapping;
using NORMEMEX.Common.Product.Items;
using NORMEMEX.Common.Products;
using NORMEMEX.Common.Programs;
using NORMEMEX.Common.Reader;
using NORMEMEX.Common.Utils;
using NORMEMEX.Helpers;
using NORMEMEX.ViewModels.Controls.Models;
using NORMEMEX.ViewModels.INFC;
using Microsoft.Extensions.DependencyInjection;
using MsBox.Avalonia.Enums;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reactive;
using System.Threading.Tasks;

namespace NORMEMEX.ViewModels.Controls.Configs
{
    /// <summary>
    /// OEM写保护视图配置模型
    /// </summary>
    public class OEMWriteProtectionViewModel : ViewModelBase, ViewModels.Controls.Models.ISubpageViewModel
    {
        /// <summary>
        /// Product chosen through Update(Product); TestScanDevice reads its IdentModel, so it must
        /// be set before any command that touches a tag.
        /// </summary>
        private NORMEMEX.Common.Products.Product NewProduct;

        /// <summary>
        /// Decides, in Update(ParamItemType), whether the shared "locked_dali_setting" bit ticks
        /// the DIM_SETTING_PAGE item (true) or the DALI_SETTING_PAGE item (false); it is computed
        /// from the product's type and subtype.
        /// </summary>
        [Reactive] public bool IsBLEProduct { get; set; } = false;
        private bool _EnableOWP;
        /// <summary>
        /// When true, GetParams emits the "locked_owp" bit plus one bit per known OEMItems page;
        /// when false, the lock-bit prop goes out with value 0 and no bits at all.
        /// </summary>
        public bool EnableOWP { get => _EnableOWP; set => this.RaiseAndSetIfChanged(ref _EnableOWP, value); }
        public bool _WithChannel2 = false;
        /// <summary>
        /// Selects the path in HandleUpdateCommand: false writes the AOC subpage and its dirty bit,
        /// while true writes the tunable-white subpage, this model's channel current limits and the
        /// warm-and-cold-white dirty bit.
        /// </summary>
        public bool WithChannel2 { get => _WithChannel2; set => this.RaiseAndSetIfChanged(ref _WithChannel2, value); }

        /// <summary>
        /// True while the protected function list is locked; set by the lock command and cleared
        /// only after a matching master key, or at once when the master key is still the default.
        /// </summary>
        [Reactive] public bool ProtectedFuncLockedStatus { get; set; } = false;
        /// <summary>
        /// Text typed to unlock; it is hashed and compared, never stored as key bytes, and is
        /// cleared on each lock.
        /// </summary>
        [Reactive] public string ProtectedFuncKeyContent { get; set; } = string.Empty;

        /// <summary>
        /// Same lock state for the current-limit settings, checked against the service key instead
        /// of the master key.
        /// </summary>
        [Reactive] public bool AOCLimitationLockedStatus { get; set; } = false;
        [Reactive] public string AOCLimitationKeyContent { get; set; } = string.Empty;

        [Reactive] public bool ShowOldMasterKey { get; set; } = false;
        [Reactive] public string OldMasterKeyContent { get; set; } = string.Empty;
        /// <summary>
        /// New master key and its confirmation, used by the reset command with "MASTER"; the two
        /// must be equal, and an empty key asks to restore the default key.
        /// </summary>
        [Reactive] public string MasterKeyContent { get; set; } = string.Empty;
        [Reactive] public string ConfirmMasterKeyContent { get; set; } = string.Empty;
        [Reactive] public bool NoMasterKey { get; set; } = false;

        [Reactive] public bool ShowOldServiceKey { get; set; } = false;
        [Reactive] public string OldServiceKeyContent { get; set; } = string.Empty;
        /// <summary>
        /// New service key and its confirmation, used by the reset command with "SERVICE" under the
        /// same equality and empty-key rules.
        /// </summary>
        [Reactive] public string ServiceKeyContent { get; set; } = string.Empty;
        [Reactive] public string ConfirmServiceKeyContent { get; set; } = string.Empty;
        [Reactive] public bool NoServiceKey { get; set; } = false;

        /// <summary>
        /// Stored master key as the 8 bytes kept on the tag. All 0xFF is the default, no-password
        /// state: unlock then skips the comparison and ResetPasswordText reads "Set".
        /// Update(ParamItemType) overwrites the elements in place, so the array reference never
        /// changes.
        /// </summary>
        private byte[] MasterKeyBytes = new byte[8] { 255, 255, 255, 255, 255, 255, 255, 255 };
        /// <summary>
        /// Service key bytes with the same all-0xFF default and the same in-place update; they
        /// guard only the current-limit unlock.
        /// </summary>
        private byte[] ServiceKeyBytes = new byte[8] { 255, 255, 255, 255, 255, 255, 255, 255 };

        /// <summary>
        /// Brush value for the overlay on the protected function list: "Transparent" when unlocked,
        /// and a different colour string while locked.
        /// </summary>
        [Reactive] public string OEMEnabledMask { get; set; } = "Transparent";

        /// <summary>
        /// Takes "MASTER" or "SERVICE", compared without regard to case; any other argument does
        /// nothing.
        /// </summary>
        [Reactive] public ReactiveCommand<string, Unit> ResetPassword { get; set; }
        /// <summary>
        /// Label of the reset button, recomputed at the end of every Update(ParamItemType): "Set"
        /// while the master key is the default, otherwise "Reset".
        /// </summary>
        [Reactive] public string ResetPasswordText { get; set; } = "Reset";

        [Reactive] public ReactiveCommand<Unit, Unit> LockFuncsCommand { get; set; }
        [Reactive] public ReactiveCommand<Unit, Unit> UnlockFuncsCommand { get; set; }
        [Reactive] public ReactiveCommand<Unit, Unit> LockAOCLimitationCommand { get; set; }
        [Reactive] public ReactiveCommand<Unit, Unit> UnlockAOCLimitationCommand { get; set; }

        /// <summary>
        /// Mirror of every lock bit read from the tag, including bits with no OEMItems entry such
        /// as "locked_ztv"; GetParams builds its bits from OEMItems and EnableOWP, not from this
        /// object.
        /// </summary>
        private OEMLockBits LockBits { get; set; }

        /// <summary>
        /// One check box per lockable function page. Update(ParamItemType) can tick only items
        /// already in this collection, so it must be filled before a read.
        /// </summary>
        public ObservableCollection<OEMItem> OEMItems { get; set; } = new ObservableCollection<OEMItem>();
        [Reactive] public ReactiveCommand<Unit, Unit> ReadCommand { get; set; }
        [Reactive] public ReactiveCommand<Unit, Unit> UpdateCommand { get; set; }

        /// <summary>
        /// Owner window passed to every dialog; set through SetWindow.
        /// </summary>
        private Window _MainWnd { get; set; }

        private int _MinCurrent = 0;
        /// <summary>
        /// Value a channel current field falls back to when its input is emptied; both setters
        /// below use it.
        /// </summary>
        public int MinCurrent
        {
            get => _MinCurrent;
            set => this.RaiseAndSetIfChanged(ref _MinCurrent, value);
        }

        private int _MaxCurrent = 1000;
        /// <summary>
        /// Upper current bound; in the shown code it serves only as the fallback for the
        /// previous-value fields.
        /// </summary>
        public int MaxCurrent
        {
            get => _MaxCurrent;
            set => this.RaiseAndSetIfChanged(ref _MaxCurrent, value);
        }

        private int PreviousAOCChannel01CurrentValue = 0;
        private int? _AOCChannel01CurrentValue = 0;
        /// <summary>
        /// Maximum current for channel 1, sent as "channel_01_maximum_current". A null value, as
        /// from an emptied input, is replaced by MinCurrent.
        /// </summary>
        public int? AOCChannel01CurrentValue
        {
            get => _AOCChannel01CurrentValue;
            set
            {
                if (value == null)
                {
                    // RaiseAndSetIfChanged raises nothing when the value is unchanged. So when the
                    // field already equals MinCurrent, it is first set to MinCurrent+1 and then
                    // back, giving change notifications that push MinCurrent back into the emptied
                    // control. Example: MinCurrent 0, field 0, input cleared: the field goes
                    // 0→1→0.
                    if (_AOCChannel01CurrentValue == MinCurrent)
                        this.RaiseAndSetIfChanged(ref _AOCChannel01CurrentValue, MinCurrent + 1);
                    this.RaiseAndSetIfChanged(ref _AOCChannel01CurrentValue, MinCurrent);
                }
                else
                {
                    this.RaiseAndSetIfChanged(ref _AOCChannel01CurrentValue, value);
                }
                // After either branch the field holds a value, so this records the current value;
                // MaxCurrent is used only if the field is still null.
                PreviousAOCChannel01CurrentValue = _AOCChannel01CurrentValue ?? MaxCurrent;
            }
        }

        private int PreviousAOCChannel02CurrentValue = 0;
        private int? _AOCChannel02CurrentValue = 0;
        /// <summary>
        /// Channel 2 counterpart with the same null handling, sent as "channel_02_maximum_current"
        /// only on the WithChannel2 update path.
        /// </summary>
        public int? AOCChannel02CurrentValue
        {
            get => _AOCChannel02CurrentValue;
            set
            {
                if (value == null)
                {
                    if (_AOCChannel02CurrentValue == MinCurrent)
                        this.RaiseAndSetIfChanged(ref _AOCChannel02CurrentValue, MinCurrent + 1);
                    this.RaiseAndSetIfChanged(ref _AOCChannel02CurrentValue, MinCurrent);
                }
                else
                {
                    this.RaiseAndSetIfChanged(ref _AOCChannel02CurrentValue, value);
                }
                PreviousAOCChannel02CurrentValue = _AOCChannel02CurrentValue ?? MaxCurrent;
            }
        }

        private ReaderModule _ReaderModule;
        private ProgramInitializer _ProgInitializer;

        /// <summary>
        /// The module performs tag reads and writes, and the initializer supplies the NFC
        /// memory-layout mapping pointer that each of those calls needs. All commands are created
        /// here, so they exist before the view binds to them.
        /// </summary>
        public OEMWriteProtectionViewModel(ProgramInitializer initializer, ReaderModule module)
        {
            _ProgInitializer = initializer;
            _ReaderModule = module;
            LockBits = new OEMLockBits();
            ResetPassword = ReactiveCommand.CreateFromTask<string>(HandleResetPasswordCommand);
            LockFuncsCommand = ReactiveCommand.CreateFromTask(HandleLockFuncTasksCommand);
            UnlockFuncsCommand = ReactiveCommand.CreateFromTask(HandleUnlockFuncTasksCommand);
            LockAOCLimitationCommand = ReactiveCommand.CreateFromTask(HandleLockAOCLimitationCommand);
            UnlockAOCLimitationCommand = ReactiveCommand.CreateFromTask(HandleUnlockAOCLimitationCommand);
            ReadCommand = ReactiveCommand.CreateFromTask(HandleReadCommand);
            UpdateCommand = ReactiveCommand.CreateFromTask(HandleUpdateCommand);
        }

        /// <summary>
        /// Every dialog uses this window as its owner, so call this before any command runs.
        /// </summary>
        public void SetWindow(Window window) => _MainWnd = window;
        
        /// <summary>
        /// Returns a tag handle only when a tag is present, its identification block can be read,
        /// and its device type and subtype equal those of NewProduct. Every failure shows an error
        /// dialog and returns IntPtr.Zero, which all callers test before touching the tag.
        /// </summary>
        private async Task<IntPtr> TestScanDevice()
        {
            List<string> tags = NativeReader.ScanTags(NFCDevice.Instance.CurrentReaderPtr);
            // Only the first tag found is used; GetTag runs only when the scan returned at least
            // one tag.
            var pTag = tags.Count > 0 ? NativeReader.GetTag(NFCDevice.Instance.CurrentReaderPtr, tags[0]) : IntPtr.Zero;

            bool checkStatus = tags.Count > 0 && pTag != IntPtr.Zero;
            if (!checkStatus)
            {
                await UIHelper.ShowDialogAsyncInUI("Error", "No device was detected.", _MainWnd, MsBox.Avalonia.Enums.Icon.Error, ButtonEnum.Ok);
                return IntPtr.Zero;
            }

            // Check Device is Legacy
            List<JsonDataItemType> identData = _ReaderModule.ReadDataByPropName(pTag, _ProgInitializer.MemLayoutMappingInstance.NFCMappingInstancePtr, NFCDataNames.NFC_DATA_ADDR_COMMON_PRODUCT_IDENTIFICATION_NAME);
            // An empty result means the identification block could not be read, so the type check
            // cannot run.
            if (identData.Count == 0)
            {
                await UIHelper.ShowDialogAsyncInUI("Error", "Read IDENT data failed.", _MainWnd, MsBox.Avalonia.Enums.Icon.Error, ButtonEnum.Ok);
                return IntPtr.Zero;
            }

            int deviceType = 0;
            int deviceSubtype = 0;
            // A missing "device_type" or "device_subtype" field leaves its value at 0, and that 0
            // then has to equal the product's value to pass.
            identData.ForEach(x =>
            {
                if (x.name == "device_type")
                {
                    deviceType = (int)x.value;
                }

                if (x.name == "device_subtype")
                {
                    deviceSubtype = (int)x.value;
                }

            });

            // Example: a product with type 5 and subtype 2 against a tag reporting subtype 3
            // aborts here, before any OEM read or write.
            if (deviceType != NewProduct.IdentModel.DeviceType || deviceSubtype != NewProduct.IdentModel.DeviceSubType)
            {
                await UIHelper.ShowDialogAsyncInUI("Error", "Device not match, abort operation!", _MainWnd, MsBox.Avalonia.Enums.Icon.Error, ButtonEnum.Ok);
                return IntPtr.Zero;
            }

            return pTag;
        }

        /// <summary>
        /// Call this before commands that use a tag, and before Update(ParamItemType), so that
        /// IsBLEProduct routes the shared setting bit correctly.
        /// </summary>
        public void Update(NORMEMEX.Common.Products.Product product)
        {
            NewProduct = product;
            IsBLEProduct = BLEProductList.IsBLEProduct(NewProduct.IdentModel.DeviceType, NewProduct.IdentModel.DeviceSubType);
        }
        /// <summary>
        /// Returns two items in fixed order: index 0 is the OEM write-protection block and index 1
        /// the tunable-white current limits. HandleUpdateCommand picks them by these indices.
        /// </summary>
        public List<ParamItemType> GetParams()
        {
            ParamItemType paramItem = new ParamItemType();
            paramItem.name = NFCDataNames.NFC_DATA_ADDR_COMMON_OEM_WRITE_PROTECTION_NAME;

            // props[0] is always the lock-bit field; its bits list is filled only when write
            // protection is enabled.
            paramItem.props.Add(new()
            {
                name = "locked_function_bits",
                value = 0
            });

            if (EnableOWP)
            {
                paramItem.props[0].bits = new List<PropBitsItemType>();

                // bits was created on the line above, so these null-conditional adds always reach
                // the list.
                paramItem.props[0].bits?.Add(new()
                {
                    name = "locked_owp",
                    value = 1
                });

                // Each check box becomes a bit of 1 when ticked and 0 otherwise; items whose page
                // has no case add nothing.
                foreach (var item in OEMItems)
                {
                    switch (item.PageNameEnum)
                    {
                        case FuncPageNameEnums.AOC_PAGE:
                            paramItem.props[0].bits?.Add(new()
                            {
                                name = "locked_aoc",
                                value = item.IsChecked ? 1 : 0
                            });
                            break;
                        case FuncPageNameEnums.CLO_PAGE:
                            paramItem.props[0].bits?.Add(new()
                            {
                                name = "locked_clo",
                                value = item.IsChecked ? 1 : 0
                            });
                            break;
                        case FuncPageNameEnums.DC_EMERGENCY_PAGE:
                            paramItem.props[0].bits?.Add(new()
                            {
                                name = "locked_dc_emergency",
                                value = item.IsChecked ? 1 : 0
                            });
                            break;
                        case FuncPageNameEnums.LAMP_ON_TIME_PAGE:
                            paramItem.props[0].bits?.Add(new()
                            {
                                name = "locked_lamp_on_time",
                                value = item.IsChecked ? 1 : 0
                            });
                            break;
                        case FuncPageNameEnums.DIMMING_LIMIT_PAGE:
                            paramItem.props[0].bits?.Add(new()
                            {
                                name = "locked_dali_min_dim_level",
                                value = item.IsChecked ? 1 : 0
                            });
                            break;
                        case FuncPageNameEnums.TUNABLE_WHITE_PAGE:
                            paramItem.props[0].bits?.Add(new()
                            {
                                name = "locked_warm_and_cold_white",
                                value = item.IsChecked ? 1 : 0
                            });
                            break;
                        // DIM_SETTING_PAGE and DALI_SETTING_PAGE both write "locked_dali_setting";
                        // on read, IsBLEProduct decides which of the two items receives the bit.
                        case FuncPageNameEnums.DIM_SETTING_PAGE:
                            paramItem.props[0].bits?.Add(new()
                            {
                                name = "locked_dali_setting",
                                value = item.IsChecked ? 1 : 0
                            });
                            break;
                        case FuncPageNameEnums.DALI_SETTING_PAGE:
                            paramItem.props[0].bits?.Add(new()
                            {
                                name = "locked_dali_setting",
                                value = item.IsChecked ? 1 : 0
                            });
                            break;
                        case FuncPageNameEnums.DALI_ADDRESSING_PAGE:
                            paramItem.props[0].bits?.Add(new()
                            {
                                name = "locked_dali_addressing",
                                value = item.IsChecked ? 1 : 0
                            });
                            break;
                        case FuncPageNameEnums.CORRIDOR_PAGE:
                            paramItem.props[0].bits?.Add(new()
                            {
                                name = "locked_corridor",
                                value = item.IsChecked ? 1 : 0
                            });
                            break;
                        case FuncPageNameEnums.MEMORY_BANK_01_PAGE:
                            paramItem.props[0].bits?.Add(new()
                            {
                                name = "locked_mb1",
                                value = item.IsChecked ? 1 : 0
                            });
                            break;
                        case FuncPageNameEnums.MEMORY_BANK_207_PAGE:
                            paramItem.props[0].bits?.Add(new()
                            {
                                name = "locked_mb207",
                                value = item.IsChecked ? 1 : 0
                            });
                            break;
                        case FuncPageNameEnums.LUMINAIRE_TEMPERATURE_PROTECTION_PAGE:
                            paramItem.props[0].bits?.Add(new()
                            {
                                name = "locked_luminaire_temperature_protection",
                                value = item.IsChecked ? 1 : 0
                            });
                            break;
                        case FuncPageNameEnums.AC_AMPLITUDE_DIMMING_PAGE:
                            paramItem.props[0].bits?.Add(new()
                            {
                                name = "locked_ac_amplitude_dimming",
                                value = item.IsChecked ? 1 : 0
                            });
                            break;
                        case FuncPageNameEnums.END_OF_LIFE_PAGE:
                            paramItem.props[0].bits?.Add(new()
                            {
                                name = "locked_end_of_life",
                                value = item.IsChecked ? 1 : 0
                            });
                            break;
                        case FuncPageNameEnums.NIGHT_ENERGY_SAVING_MODE_PAGE:
                            paramItem.props[0].bits?.Add(new()
                            {
                                name = "locked_night_energy_saving_mode",
                                value = item.IsChecked ? 1 : 0
                            });
                            break;
                        case FuncPageNameEnums.INTEGRATED_DALI_POWER_SUPPLY_PAGE:
                            paramItem.props[0].bits?.Add(new()
                            {
                                name = "locked_integrated_dali_power_supply",
                                value = item.IsChecked ? 1 : 0
                            });
                            break;
                        case FuncPageNameEnums.INTELLIGENT_CLO_PAGE:
                            paramItem.props[0].bits?.Add(new()
                            {
                                name = "locked_intelligent_clo",
                                value = item.IsChecked ? 1 : 0
                            });
                            break;
                        default:
                            break;
                    }
                }
            }

            // Keys travel as the decimal string of the 8 bytes packed into one unsigned 64-bit
            // value. The default all-0xFF bytes give ulong.MaxValue, 18446744073709551615, which
            // is the same value the reset command uses for the default key.
            paramItem.props.Add(new()
            {
                name = "master_password",
                arrayValue = DataUtils.MultiBytesToUnsignedLong(MasterKeyBytes).ToString()
            });
            paramItem.props.Add(new()
            {
                name = "service_password",
                arrayValue = DataUtils.MultiBytesToUnsignedLong(ServiceKeyBytes).ToString()
            });

            ParamItemType paramAocLimitItem = new ParamItemType();
            paramAocLimitItem.name = NFCDataNames.NFC_DATA_ADDR_FUNC_TUNABLE_WHITE_AOC_LIMITATION_NAME;
            // Convert.ToInt64 turns a null channel value into 0.
            paramAocLimitItem.props.Add(new()
            {
                name = "channel_01_maximum_current",
                value = Convert.ToInt64(AOCChannel01CurrentValue)
            });
            paramAocLimitItem.props.Add(new()
            {
                name = "channel_02_maximum_current",
                value = Convert.ToInt64(AOCChannel02CurrentValue)
            });

            return new List<ParamItemType>
            {
                paramItem,
                paramAocLimitItem
            };
        }

        /// <summary>
        /// Applies props read from the tag. The two keys go into the key byte arrays, and each lock
        /// bit goes into LockBits and, when its page is present, into the matching OEMItems check
        /// box. Props with other names are ignored.
        /// </summary>
        public void Update(ParamItemType item, bool? isChannel2 = false)
        {
            item.props.ForEach(p =>
            {
                switch (p.name)
                {
                    case "service_password":
                        {
                            // A missing arrayValue parses as "0", and text that is not an unsigned
                            // 64-bit number makes ulong.Parse throw. Only the first 8 bytes of the
                            // conversion are copied.
                            ulong uMax = ulong.Parse(p.arrayValue?.ToString() ?? "0");
                            byte[] keyBytes = DataUtils.UnsignedLongToMultilBytes(uMax);
                            for (int i = 0; i < 8; i++)
                            {
                                ServiceKeyBytes[i] = keyBytes[i];
                            }
                        }
                        break;

                    case "master_password":
                        {
                            ulong uMax = ulong.Parse(p.arrayValue?.ToString() ?? "0");
                            byte[] keyBytes = DataUtils.UnsignedLongToMultilBytes(uMax);
                            for (int i = 0; i < 8; i++)
                            {
                                MasterKeyBytes[i] = keyBytes[i];
                            }
                        }
                        break;
                    case "locked_owp":
                        // A tag read sets EnableOWP from this bit, and with it whether GetParams
                        // writes bits later.
                        EnableOWP = p.value == 1;
                        break;
                    case "locked_aoc":
                        LockBits.locked_aoc = p.value == 1;
                        // FirstOrDefault takes the first item for the page; when the page is
                        // missing from OEMItems, only LockBits changes.
                        var aocItem = OEMItems.FirstOrDefault(x => x.PageNameEnum == FuncPageNameEnums.AOC_PAGE);
                        if (aocItem != null)
                            aocItem.IsChecked = p.value == 1;
                        break;
                    // Bits such as this one have no check box and are kept only in LockBits.
                    case "locked_ztv":
                        LockBits.locked_ztv = p.value == 1;
                        break;
                    case "locked_clo":
                        LockBits.locked_clo = p.value == 1;
                        var cloItem = OEMItems.FirstOrDefault(x => x.PageNameEnum == FuncPageNameEnums.CLO_PAGE);
                        if (cloItem != null)
                            cloItem.IsChecked = p.value == 1;
                        break;
                    case "locked_dc_emergency":
                        LockBits.locked_dc_emergency = p.value == 1;
                        var dcEmergencyItem = OEMItems.FirstOrDefault(x => x.PageNameEnum == FuncPageNameEnums.DC_EMERGENCY_PAGE);
                        if (dcEmergencyItem != null)
                            dcEmergencyItem.IsChecked = p.value == 1;
                        break;
                    case "locked_lamp_on_time":
                        LockBits.locked_lamp_on_time = p.value == 1;
                        var lampOnTimeItem = OEMItems.FirstOrDefault(x => x.PageNameEnum == FuncPageNameEnums.LAMP_ON_TIME_PAGE);
                        if (lampOnTimeItem != null)
                            lampOnTimeItem.IsChecked = p.value == 1;
                        break;
                    case "locked_diagnostics_read":
                        LockBits.locked_diagnostics_read = p.value == 1;
                        break;
                    case "locked_dali_min_dim_level":
                        LockBits.locked_dali_min_dim_level = p.value == 1;
                        var dimLevelItem = OEMItems.FirstOrDefault(x => x.PageNameEnum == FuncPageNameEnums.DIMMING_LIMIT_PAGE);
                        if (dimLevelItem != null)
                            dimLevelItem.IsChecked = p.value == 1;
                        break;
                    case "locked_warm_and_cold_white":
                        LockBits.locked_warm_and_cold_white = p.value == 1;
                        var tunableWhiteItem = OEMItems.FirstOrDefault(x => x.PageNameEnum == FuncPageNameEnums.TUNABLE_WHITE_PAGE);
                        if (tunableWhiteItem != null)
                            tunableWhiteItem.IsChecked = p.value == 1;
                        break;
                    case "locked_dali_setting":
                        // The same bit name serves two pages; which one is ticked depends on
                        // IsBLEProduct from the last Update(Product).
                        if (IsBLEProduct)
                        {
                            // Bluetooth
                            LockBits.locked_dim_setting = p.value == 1;
                            var dimSettingItem = OEMItems.FirstOrDefault(x => x.PageNameEnum == FuncPageNameEnums.DIM_SETTING_PAGE);
                            if (dimSettingItem != null)
                                dimSettingItem.IsChecked = p.value == 1;
                        }
                        else
                        {
                            // DALI
                            LockBits.locked_dali_setting = p.value == 1;
                            var daliSettingItem = OEMItems.FirstOrDefault(x => x.PageNameEnum == FuncPageNameEnums.DALI_SETTING_PAGE);
                            if (daliSettingItem != null)
                                daliSettingItem.IsChecked = p.value == 1;
                        }
                        break;

                    case "locked_dali_addressing":
                        LockBits.locked_dali_addressing = p.value == 1;
                        var addressingItem = OEMItems.FirstOrDefault(x => x.PageNameEnum == FuncPageNameEnums.DALI_ADDRESSING_PAGE);
                        if (addressingItem != null)
                            addressingItem.IsChecked = p.value == 1;
                        break;

                    case "locked_corridor":
                        LockBits.locked_corridor = p.value == 1;
                        var corridorItem = OEMItems.FirstOrDefault(x => x.PageNameEnum == FuncPageNameEnums.CORRIDOR_PAGE);
                        if (corridorItem != null)
                            corridorItem.IsChecked = p.value == 1;
                        break;
                    case "locked_aux_power":
                        LockBits.locked_aux_power = p.value == 1;
                        break;
                    case "locked_start_up_time":
                        LockBits.locked_start_up_time = p.value == 1;
                        break;
                    case "locked_mb1":
                        LockBits.locked_mb1 = p.value == 1;
                        var mb1Item = OEMItems.FirstOrDefault(x => x.PageNameEnum == FuncPageNameEnums.MEMORY_BANK_01_PAGE);
                        if (mb1Item != null)
                            mb1Item.IsChecked = p.value == 1;
                        break;
                    case "locked_mb207":
                        LockBits.locked_mb207 = p.value == 1;
                        var mb207Item = OEMItems.FirstOrDefault(x => x.PageNameEnum == FuncPageNameEnums.MEMORY_BANK_207_PAGE);
                        if (mb207Item != null)
                            mb207Item.IsChecked = p.value == 1;
                        break;
                    case "locked_luminaire_temperature_protection":
                        LockBits.locked_luminaire_temperature_protection = p.value == 1;
                        var temperatureItem = OEMItems.FirstOrDefault(x => x.PageNameEnum == FuncPageNameEnums.LUMINAIRE_TEMPERATURE_PROTECTION_PAGE);
                        if (temperatureItem != null)
                            temperatureItem.IsChecked = p.value == 1;
                        break;
                    case "locked_ac_amplitude_dimming":
                        LockBits.locked_ac_amplitude_dimming = p.value == 1;
                        var acDimmingItem = OEMItems.FirstOrDefault(x => x.PageNameEnum == FuncPageNameEnums.AC_AMPLITUDE_DIMMING_PAGE);
                        if (acDimmingItem != null)
                            acDimmingItem.IsChecked = p.value == 1;
                        break;
                    case "locked_end_of_life":
                        LockBits.locked_end_of_life = p.value == 1;
                        var endOfLifeItem = OEMItems.FirstOrDefault(x => x.PageNameEnum == FuncPageNameEnums.END_OF_LIFE_PAGE);
                        if (endOfLifeItem != null)
                            endOfLifeItem.IsChecked = p.value == 1;
                        break;
                    case "locked_night_energy_saving_mode":
                        LockBits.locked_nignt_energy_saving_mode = p.value == 1;
                        var nightSavingItem = OEMItems.FirstOrDefault(x => x.PageNameEnum == FuncPageNameEnums.NIGHT_ENERGY_SAVING_MODE_PAGE);
                        if (nightSavingItem != null)
                            nightSavingItem.IsChecked = p.value == 1;
                        break;
                    case "locked_integrated_dali_power_supply":
                        LockBits.locked_integrated_dali_power_supply = p.value == 1;
                        var powerSupplyItem = OEMItems.FirstOrDefault(x => x.PageNameEnum == FuncPageNameEnums.INTEGRATED_DALI_POWER_SUPPLY_PAGE);
                        if (powerSupplyItem != null)
                            powerSupplyItem.IsChecked = p.value == 1;
                        break;
                    case "locked_intelligent_clo":
                        LockBits.locked_intelligent_clo = p.value == 1;
                        var intelligentCloItem = OEMItems.FirstOrDefault(x => x.PageNameEnum == FuncPageNameEnums.INTELLIGENT_CLO_PAGE);
                        if (intelligentCloItem != null)
                            intelligentCloItem.IsChecked = p.value == 1;
                        break;
                    default:
                        break;
                }
            });

            // Runs after all props are applied, so the label reflects the master key just read.
            if (MasterKeyBytes.All(x => x == 255))
                ResetPasswordText = "Set";
            else
                ResetPasswordText = "Reset";
        }

        /// <summary>
        /// Unlocks the protected function list. With the default master key no text is needed.
        /// Otherwise the first 8 bytes of the MD5 of the typed text must equal the stored key
        /// bytes, which is the same truncation the reset command uses to build a key. A mismatch
        /// leaves the list locked and shows an error.
        /// </summary>
        private async Task HandleUnlockFuncTasksCommand()
        {
            // 如果是默认密码则直接关闭锁定功能
            if (MasterKeyBytes.All(x => x == 255))
            {
                OEMEnabledMask = "Transparent";
                ProtectedFuncLockedStatus = false;
                return;
            }

            // 比较密码
            byte[] inputMd5Keys = NORMEMEX.Common.Utils.DataUtils.CalcMD5Hash(ProtectedFuncKeyContent).Take(8).ToArray();

            // 密码相等则取消写保护, 否则提示密码错误
            if (inputMd5Keys.SequenceEqual(MasterKeyBytes))
            {
                OEMEnabledMask = "Transparent";
                ProtectedFuncLockedStatus = false;
            }
            else
            {
                await UIHelper.ShowDialogAsyncInUI("Error", "Master Key not match!", _MainWnd, MsBox.Avalonia.Enums.Icon.Error, ButtonEnum.Ok, null);
            }
        }

        /// <summary>
        /// Locks the list and sets the overlay, clearing the typed key so each unlock needs the key
        /// typed again; nothing is written to the tag.
        /// </summary>
        private async Task HandleLockFuncTasksCommand()
        {
            OEMEnabledMask = "#33999999";
            ProtectedFuncLockedStatus = true;
            ProtectedFuncKeyContent = string.Empty;
        }

        /// <summary>
        /// Locks the current-limit settings and clears their typed key; this is local only.
        /// </summary>
        private async Task HandleLockAOCLimitationCommand()
        {
            AOCLimitationLockedStatus = true;
            AOCLimitationKeyContent = string.Empty;
        }

        /// <summary>
        /// Same scheme as the function unlock, but checked against the service key.
        /// </summary>
        private async Task HandleUnlockAOCLimitationCommand()
        {
            // 如果是默认密码则直接关闭锁定功能
            if (ServiceKeyBytes.All(x => x == 255))
            {
                AOCLimitationLockedStatus = false;
                return;
            }

            // 比较密码
            byte[] inputMd5Keys = NORMEMEX.Common.Utils.DataUtils.CalcMD5Hash(AOCLimitationKeyContent).Take(8).ToArray();

            // 密码相等则取消写保护, 否则提示密码错误
            if (inputMd5Keys.SequenceEqual(ServiceKeyBytes))
            {
                AOCLimitationLockedStatus = false;
            }
            else
            {
                await UIHelper.ShowDialogAsyncInUI("Error", "Service Key not match!", _MainWnd, MsBox.Avalonia.Enums.Icon.Error, ButtonEnum.Ok, null);
            }
        }
        
        /// <summary>
        /// Validates a new master or service key. The key and its confirmation must match. An empty
        /// key needs Yes in the confirmation dialog to go back to the default ulong.MaxValue, and a
        /// typed key is cut to the first 8 bytes of its MD5 and packed into a decimal string. It
        /// then requires a tag matching the product through TestScanDevice and returns when none is
        /// found.
        /// </summary>
        private async Task HandleResetPasswordCommand(string pwdType)
        {
            if(pwdType.ToUpper()=="SERVICE")
            {
                if (ServiceKeyContent != ConfirmServiceKeyContent)
                {
                    await UIHelper.ShowDialogAsyncInUI("Error", "Service key not equal to Confirm Service Key!", _MainWnd, MsBox.Avalonia.Enums.Icon.Error, ButtonEnum.Ok, null);
                    return;
                }

                // 获取密码, 并转换为long
                List<PropJsonType> writeJsons = new List<PropJsonType>();
                // Starts as the default all-0xFF bytes and is replaced only when a key is typed.
                byte[] md5Keys = DataUtils.UnsignedLongToMultilBytes(ulong.MaxValue);

                if (ServiceKeyContent == string.Empty)
                {
                    // 删除密码
                    bool confirm = false;
                    // confirm is set only in the callback on Yes; if it stays false, the method
                    // stops below.
                    await UIHelper.ShowDialogAsyncInUI("Tips", "Sure to reset password to default?", _MainWnd, MsBox.Avalonia.Enums.Icon.Setting, ButtonEnum.YesNo,
                       async res =>
                       {
                           if (res == MsBox.Avalonia.Enums.ButtonResult.Yes)
                           {
                               // Default password 0xFFFF FFFF FFFF FFFF
                               writeJsons.Add(new PropJsonType { propName = "service_password", arrayValue = ulong.MaxValue.ToString() });
                               // update view
                               confirm = true;
                           }
                       }
                    );

                    if (!confirm)
                        return;
                }
                else
                {
                    md5Keys = NORMEMEX.Common.Utils.DataUtils.CalcMD5Hash(ServiceKeyContent).Take(8).ToArray();
                    writeJsons.Add(new PropJsonType { propName = "service_password", arrayValue = DataUtils.MultiBytesToUnsignedLong(md5Keys).ToString() });
                }
                var pTag = await TestScanDevice();
                if (pTag == IntPtr.Zero)
                    return;

            }
        else if(pwdType.ToUpper() == "MASTER")
            {
                if (MasterKeyContent != ConfirmMasterKeyContent)
                {
                    await UIHelper.ShowDialogAsyncInUI("Error", "Master key not equal to Confirm Master Key!", _MainWnd, MsBox.Avalonia.Enums.Icon.Error, ButtonEnum.Ok, null);
                    return;
                }

                // 获取密码, 并转换为long
                List<PropJsonType> writeJsons = new List<PropJsonType>();
                // Same default-first start as the service branch; replaced only by a typed master
                // key.
                byte[] md5Keys = DataUtils.UnsignedLongToMultilBytes(ulong.MaxValue);

                if (MasterKeyContent == string.Empty)
                {
                    // 删除密码
                    bool confirm = false;
                    // As in the service branch, only a Yes answer sets confirm and lets the method
                    // go on.
                    await UIHelper.ShowDialogAsyncInUI("Tips", 
                       "Sure to reset password to default?",
                        _MainWnd,
                         MsBox.Avalonia.Enums.Icon.Setting,
                          ButtonEnum.YesNo,
                       async res =>
                       {
                           if (res == MsBox.Avalonia.Enums.ButtonResult.Yes)
                           {
                               // Default password 0xFFFF FFFF FFFF FFFF
                               writeJsons.Add(new PropJsonType { propName = "master_password", arrayValue = ulong.MaxValue.ToString() });
                               // update view
                               confirm = true;
                           }
                       });

                    if (!confirm)
                        return;
                }
                else
                {
                    md5Keys = NORMEMEX.Common.Utils.DataUtils.CalcMD5Hash(MasterKeyContent).Take(8).ToArray();
                    writeJsons.Add(new PropJsonType { propName = "master_password", arrayValue = DataUtils.MultiBytesToUnsignedLong(md5Keys).ToString() });
                }
                var pTag = await TestScanDevice();
                if (pTag == IntPtr.Zero)
                    return;
            }
        }

        /// <summary>
        /// Reads only the OEM write-protection block, not the channel current limits. After
        /// mapping, Update(ParamItemType) refreshes the keys, lock bits and check boxes before the
        /// completion dialog appears.
        /// </summary>
        private async Task HandleReadCommand()
        {
            var pTag = await TestScanDevice();
            if (pTag == IntPtr.Zero)
            {
                // 直接返回
                return;
            }

            List<JsonDataItemType> owpData = _ReaderModule.ReadDataByPropName(pTag, _ProgInitializer.MemLayoutMappingInstance.NFCMappingInstancePtr, NFCDataNames.NFC_DATA_ADDR_COMMON_OEM_WRITE_PROTECTION_NAME);
            // An empty read aborts before Update, so the current state stays untouched.
            if (owpData.Count == 0)
            {
                await UIHelper.ShowDialogAsyncInUI("Error", "Read OEM data failed.", _MainWnd, MsBox.Avalonia.Enums.Icon.Error, ButtonEnum.Ok, null);
                return;
            }

            ParamItemType _oemProps = Parameters.MappingToParamItem(NFCDataNames.NFC_DATA_ADDR_COMMON_OEM_WRITE_PROTECTION_NAME, "", owpData, new List<PropReportItemType>());
            Update(_oemProps, false);

            // 更新UI
            await UIHelper.ShowDialogAsyncInUI("Tips", "Read data completed.", _MainWnd, MsBox.Avalonia.Enums.Icon.Warning, ButtonEnum.Ok);
        }

        /// <summary>
        /// After the tag check, writes in a fixed order: the OEM block, then one subpage chosen by
        /// WithChannel2, then a dirty-byte flag for that subpage, then a fixed check pattern. Every
        /// write is attempted even if an earlier one failed, and a single dialog reports success
        /// only when all results are true.
        /// </summary>
        private async Task HandleUpdateCommand()
        {
            var pTag = await TestScanDevice();
            if (pTag == IntPtr.Zero)
            {
                // 直接返回
                return;
            }

            // Index 0 of GetParams is the OEM block; it is rebuilt here so the latest check boxes
            // and keys are written.
            ParamItemType paramOEMItem = GetParams()[0];
            // Converts the item into the prop list that WriteDataByPropName takes; that call
            // addresses the block by its name through the mapping pointer.
            List<PropJsonType> writeProps = Parameters.ParamItemToWriteProps(paramOEMItem);
            bool updateOEMRet = _ReaderModule.WriteDataByPropName(pTag, _ProgInitializer.MemLayoutMappingInstance.NFCMappingInstancePtr, paramOEMItem.name, writeProps);

            // updateTunableAocRet starts true because only the WithChannel2 path writes the
            // tunable-white limits, so on the other path it cannot spoil the final check.
            bool updateAocRet = false, updateTunableAocRet = true, updateDirtyBytesRet = false;
            if (!WithChannel2)
            {
                // writeProps is reused, so it is cleared after the OEM write and before each new
                // block.
                writeProps.Clear();
                // Takes the AOC subpage's current parameters from the NFCInterfaceViewModel in the
                // service provider, which must be registered. Only each prop's name and value are
                // copied, and only the first returned item is written.
                var aocParams = App.ServiceProvider.GetService<NFCInterfaceViewModel>()!.ConfigControlViewModel.AOCSubpageViewModel.GetParams();
                aocParams.First().props.ForEach(x =>
                {
                    writeProps.Add(new PropJsonType { propName = x.name, value = x.value });
                });
                updateAocRet = _ReaderModule.WriteDataByPropName(pTag, _ProgInitializer.MemLayoutMappingInstance.NFCMappingInstancePtr, aocParams.First().name, writeProps);

                List<PropJsonType> writeDirtyBytesProps = new List<PropJsonType>();
                // Marks the AOC bit in the dirty-bytes block after the AOC data is written.
                writeDirtyBytesProps.Add(new() { propName = DirtyBytesBitsStatusPropNames.DIRTY_BYTE_STATUS_AOC_PROP_NAME, value = 0, bitValue = 1 });
                updateDirtyBytesRet = _ReaderModule.WriteDataByPropName(pTag, _ProgInitializer.MemLayoutMappingInstance.NFCMappingInstancePtr, NFCDataNames.NFC_DATA_ADDR_COMMON_DIRTY_BYTES_NAME, writeDirtyBytesProps);
            }
            else
            {
                writeProps.Clear();
                // Tunable-white path: its first parameter item goes out with prop names and values
                // only.
                var twParams = App.ServiceProvider.GetService<NFCInterfaceViewModel>()!.ConfigControlViewModel.TunableWhiteSubpageViewModel.GetParams();
                twParams.First().props.ForEach(x =>
                {
                    writeProps.Add(new PropJsonType { propName = x.name, value = x.value });
                });
                updateAocRet = _ReaderModule.WriteDataByPropName(pTag, _ProgInitializer.MemLayoutMappingInstance.NFCMappingInstancePtr, twParams.First().name, writeProps);


                writeProps.Clear();
                // Index 1 of GetParams holds this model's channel 1 and channel 2 limits.
                writeProps.AddRange(Parameters.ParamItemToWriteProps(this.GetParams()[1]));
                updateTunableAocRet = _ReaderModule.WriteDataByPropName(pTag, _ProgInitializer.MemLayoutMappingInstance.NFCMappingInstancePtr, NFCDataNames.NFC_DATA_ADDR_FUNC_TUNABLE_WHITE_AOC_LIMITATION_NAME, writeProps);

                List<PropJsonType> writeDirtyBytesProps = new List<PropJsonType>();
                writeDirtyBytesProps.Add(new() { propName = DirtyBytesBitsStatusPropNames.DIRTY_BYTE_STATUS_WARM_AND_COLD_WHITE_PROP_NAME, value = 0, bitValue = 1 });
                updateDirtyBytesRet = _ReaderModule.WriteDataByPropName(pTag, _ProgInitializer.MemLayoutMappingInstance.NFCMappingInstancePtr, NFCDataNames.NFC_DATA_ADDR_COMMON_DIRTY_BYTES_NAME, writeDirtyBytesProps);
            }

            // Four fixed check-byte values, written to the dirty-bytes check block after the data
            // and the dirty flags.
            List<PropJsonType> writeCheckProps = new List<PropJsonType>();
            writeCheckProps.Add(new() { propName = "check_byte_01", value = 0xAA });
            writeCheckProps.Add(new() { propName = "check_byte_02", value = 0x55 });
            writeCheckProps.Add(new() { propName = "check_byte_03", value = 0x5A });
            writeCheckProps.Add(new() { propName = "check_byte_04", value = 0xA5 });
            bool updateCheckRet = _ReaderModule.WriteDataByPropName(pTag, _ProgInitializer.MemLayoutMappingInstance.NFCMappingInstancePtr, NFCDataNames.NFC_DATA_ADDR_COMMON_DIRTY_BYTES_CHECK_NAME, writeCheckProps);

            // All five results must be true; with WithChannel2 false, updateTunableAocRet keeps
            // its initial true.
            if (updateOEMRet && updateAocRet && updateTunableAocRet && updateCheckRet && updateDirtyBytesRet)
            {
                // 更新UI
                await UIHelper.ShowDialogAsyncInUI("Tips", "Update data completed.", _MainWnd, MsBox.Avalonia.Enums.Icon.Warning, ButtonEnum.Ok);

            }
            else
            {   
                await UIHelper.ShowDialogAsyncInUI("Error", "Update data failed.", _MainWnd, MsBox.Avalonia.Enums.Icon.Error, ButtonEnum.Ok);
            }
        }

    }
}
