/*
 * Runs the device configuration screen. It holds one page view model per device function, a check
 * flag for each page and the device's capability snapshot. Read pulls the capability block from a
 * tag. When the product or its function bits changed, it rebuilds the supported and checked page
 * lists, then reads each checked block and hands it to its page through the UI dispatcher. Write
 * handles the OEM password first, then queues the checked, unlocked pages and writes their blocks,
 * followed by the dirty-bytes status and the check bytes. Update must run before Read so that
 * NewProduct matches the tag being read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using NORMEMEX.Common.Config;
using NORMEMEX.Common.Constants;
using NORMEMEX.Common.Devices;
using NORMEMEX.Common.DMOs;
using NORMEMEX.Common.Helpers;
using NORMEMEX.Common.Mapping;
using NORMEMEX.Common.Product;
using NORMEMEX.Common.Product.Items;
using NORMEMEX.Common.Products;
using NORMEMEX.Common.Programs;
using NORMEMEX.Common.Reader;
using NORMEMEX.Settings;
using NORMEMEX.ViewModels.Common;
using NORMEMEX.ViewModels.Controls.Configs;
using NORMEMEX.ViewModels.Controls.Models;
using NORMEMEX.ViewModels.Interfaces;
using MsBox.Avalonia;
using MsBox.Avalonia.Base;
using MsBox.Avalonia.Enums;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using Config = NORMEMEX.Common.Config;

namespace NORMEMEX.ViewModels.Controls;

/// <summary>
/// The constructor creates the page view models once, and they live as long as this object. Update,
/// Read, Validate, Write and ExportConfig all act on these same instances, so state left by one
/// call is seen by the next. That state includes capability flags, channel layout and page values.
/// The class takes part in three interfaces: function control, tag I/O and validation.
/// </summary>
public class ConfigControlViewModel : ViewModelBase, IFuncControl, IIOControl, IValidation
{
    /// <summary>
    /// Holds the current product identity. Update replaces this object. Read, Validate and
    /// ExportConfig, as well as the BLE and variant tests, all read its IdentModel. Update must
    /// therefore be called with the tag's product before Read, or those tests judge a different
    /// product than the one being read.
    /// </summary>
    public Product NewProduct;

    /// <summary>
    /// Update sets this by comparing the type and subtype of the old and new product. Read uses it
    /// to choose between a full page rebuild and keeping the user's page selection. At the end of a
    /// successful read it also decides whether the tab is reset.
    /// </summary>
    private bool isEqualToCurrentProduct;
    /// <summary>
    /// This is the progress total built during a full Read rebuild, and it can differ from the
    /// number of pages. Some capabilities add one without having a page. The dim-mode trio adds one
    /// for the three pages together, and the OEM page adds nothing. Example: AOC and ZTV supported
    /// with DALI setting enabled gives a count of 3 but only two pages.
    /// </summary>
    private double mSupportFuncCount;

    /// <summary>
    /// These are the backing fields for the per-page check flags. Each one is meant to change only
    /// through its property setter, because the setter also updates mCheckedFunctionPages. A direct
    /// field write would leave that list out of step.
    /// </summary>
    private bool _isCheckAOC;
    private bool _isCheckStartUpTime;
    private bool _isCheckCLO;
    private bool _isCheckIntelligentCLO;
    private bool _isCheckTunableWhite;
    private bool _isCheckCorridor;
    private bool _isCheckDaliSetting;
    private bool _isCheckDaliAddressing;
    private bool _isCheckDimmingLimit;
    private bool _isCheckDcEmergency;
    private bool _isCheckDiagnostics;
    private bool _isCheckLampOnTime;
    private bool _isCheckMemoryBank01;
    private bool _isCheckMemoryBank207;
    private bool _isCheckDimSetting;
    private bool _isCheckOEMProtection;
    private bool _isCheckDimFor010VSetting;
    private bool _isCheckLTP;
    private bool _isCheckACAmplitudeDimming;
    private bool _isCheckEOL;
    private bool _isCheckNESM;
    private bool _isCheckIDPS;

    /// <summary>
    /// Lists the pages the device supports. It is filled during a full Read rebuild and then sorted
    /// by enum value. UpdateSelectedAll walks this list, and UpdateCheckedPages compares the
    /// checked list against it to decide the select-all state.
    /// </summary>
    private List<FuncPageNameEnums> mSupportFunctionPages;
    /// <summary>
    /// Lists the checked pages, sorted and free of duplicates, and the check-flag setters keep it
    /// current. Its count goes to the manual select-all callback. On an unchanged product, Read
    /// uses it as the progress total.
    /// </summary>
    private List<FuncPageNameEnums> mCheckedFunctionPages;

    /// <summary>
    /// Holds the capability snapshot from the last full Read rebuild. Its support_* flags gate
    /// Validate, ExportConfig, Read and Write one section at a time. Each Read compares
    /// function_bits against the tag to detect a changed device that has the same identity.
    /// </summary>
    public DeviceCapabilitiesInfoData BasicDeviceCapInfo;

    private GlobalSetting mGlobalSetting;
    private ReaderModule mReaderModule;
    private ProductFeatures mProductFeatures;
    /// <summary>
    /// Holds the memory-layout mapping from the program initializer. Its NFC mapping pointer is
    /// passed to every block read and write. Its DALI mapping supplies the capacity for export and
    /// the address mapping for import.
    /// </summary>
    private MemoryLayoutMapping mProductMappings;
    /// <summary>
    /// Holds the DC current and voltage limits, filled from the DC properties block during a full
    /// Read rebuild. ExportConfig writes them out, and every AOC read passes the two currents to
    /// the AOC page.
    /// </summary>
    private DriverBasicProperty _DriverBasicProperty;

    /// <summary>
    /// UpdateCheckedPages invokes this after every check-flag change, passing the select-all state
    /// and the checked count. The call is null-checked, so the delegate may stay unassigned.
    /// </summary>
    public SelectedAllDelegate CallBackManualUpdateAllDelegate;
    /// <summary>
    /// Invoked once per full Read rebuild, on the UI thread, after every supported page has been
    /// checked. It receives true and the number of supported pages.
    /// </summary>
    public SelectedAllDelegate CallBackAutoUpdateAllDelegate;

    /// <summary>
    /// The owner window for the password confirmation dialog in Write. SetWindow assigns it
    /// together with the password page's window.
    /// </summary>
    public Avalonia.Controls.Window _window;
    
    /// <summary>
    /// Identity counts as loaded only when both type and subtype are non-zero.
    /// </summary>
    public bool IsProductIdentLoaded
    {
        get
        {
            // NewProduct is read on every access, so the result follows the latest Update.
            // Validate applies the same rule through its own identity test.
            return NewProduct.IdentModel.DeviceType != 0 && NewProduct.IdentModel.DeviceSubType != 0;
        }
    }
    
    /// <summary>
    /// ReactiveUI.Fody generates change notification for each [Reactive] property, so replacing a
    /// page instance refreshes bound views. The constructor assigns every one of these page
    /// properties.
    /// </summary>
    [Reactive] public ProductInfoSubpageViewModel ProductInfoSubpageViewModel { get; set; }

    [Reactive] public ConfigAccessControlSubpageViewModel ConfigAccessControlSubpageViewModel { get; set; }

    [Reactive] public AOCSubpageViewModel AOCSubpageViewModel { get; set; }

    [Reactive] public CLOSubpageViewModel CLOSubpageViewModel { get; set; }

    [Reactive] public DALISettingSubpageViewModel DALISettingSubpageViewModel { get; set; }
    [Reactive] public DALIAddressingSubpageViewModel DALIAddressingSubpageViewModel { get; set; }

    [Reactive] public DimmingLimitSubpageViewModel DimmingLimitSubpageViewModel { get; set; }

    [Reactive] public DCEmergencySubpageViewModel DCEmergencySubpageViewModel { get; set; }

    [Reactive] public DiagnosticsSubpageViewModel DiagnosticsSubpageViewModel { get; set; }

    [Reactive] public LampOnTimeSubpageViewModel LampOnTimeSubpageViewModel { get; set; }

    [Reactive] public CorridorSubpageViewModel CorridorSubpageViewModel { get; set; }

    [Reactive] public StartUpTimeViewModel StartUpTimeViewModel { get; set; }

    [Reactive] public MemoryBank01SubpageViewModel MemoryBank01SubpageViewModel { get; set; }

    [Reactive] public MemoryBank207SubpageViewModel MemoryBank207SubpageViewModel { get; set; }

    [Reactive] public TunableWhiteSubpageViewModel TunableWhiteSubpageViewModel { get; set; }

    [Reactive] public DimSettingSubpageViewModel DimSettingSubpageViewModel { get; set; }
    
    [Reactive] public DimSettingFor010VSubpageViewModel DimSettingFor010VSubpageViewModel { get; set; }

    [Reactive] public PasswordProtectionViewModel PasswordProtectionViewModel { get; set; }
    
    [Reactive] public LuminaireTemperatureProtectionSubpageViewModel LuminaireTemperatureProtectionSubpageViewModel { get; set; }
    
    [Reactive] public ACAmplitudeDimmingSubpageViewModel ACAmplitudeDimmingSubpageViewModel { get; set; }

    [Reactive] public EndOfLifeSubpageViewModel EndOfLifeSubpageViewModel { get; set; }
    
    [Reactive] public NightEnergySavingModeSubpageViewModel NightEnergySavingModeSubpageViewModel { get; set; }

    [Reactive] public IntegratedDALIPowerSupplySubpageViewModel IntegratedDALIPowerSupplySubpageViewModel { get; set; }
    
    [Reactive] public IntelligentCLOSubpageViewModel IntelligentCLOSubpageViewModel { get; set; }

    /// <summary>
    /// The index of the selected tab. At the end of a successful Read it is set to 0, but only when
    /// the product model changed.
    /// </summary>
    [Reactive] public int SeletedIndex { get; set; } = 0;
    /// <summary>
    /// UpdateCheckedPages runs on every assignment, even when RaiseAndSetIfChanged finds no change
    /// and raises no notification. Setting true twice still leaves the page in the checked list
    /// once, because that method removes duplicates.
    /// </summary>
    public bool isCheckAOC
    {
        get => _isCheckAOC;
        set
        {
            this.RaiseAndSetIfChanged(ref _isCheckAOC, value);
            UpdateCheckedPages(FuncPageNameEnums.AOC_PAGE, value);
        }
    }
    public bool isCheckStartUpTime
    {
        get => _isCheckStartUpTime;
        set
        {
            this.RaiseAndSetIfChanged(ref _isCheckStartUpTime, value);
            UpdateCheckedPages(FuncPageNameEnums.START_UP_TIME_PAGE, value);
        }
    }

    public bool isCheckCLO
    {
        get => _isCheckCLO;
        set
        {
            this.RaiseAndSetIfChanged(ref _isCheckCLO, value);
            UpdateCheckedPages(FuncPageNameEnums.CLO_PAGE, value);
        }
    }

    public bool isCheckIntelligentCLO
    {
        get => _isCheckIntelligentCLO;
        set
        {
            this.RaiseAndSetIfChanged(ref _isCheckIntelligentCLO, value);
            UpdateCheckedPages(FuncPageNameEnums.INTELLIGENT_CLO_PAGE, value);
        }
    }

    /// <summary>
    /// Besides its own page, this flag decides whether Read fetches the second CLO channel. It also
    /// decides whether Write tells the tunable-white lock check, inside the DALI setting branch,
    /// that this page is unchecked.
    /// </summary>
    public bool isCheckTunableWhite
    {
        get => _isCheckTunableWhite;
        set
        {
            this.RaiseAndSetIfChanged(ref _isCheckTunableWhite, value);
            UpdateCheckedPages(FuncPageNameEnums.TUNABLE_WHITE_PAGE, value);
        }
    }

    public bool isCheckCorridor
    {
        get => _isCheckCorridor;
        set
        {
            this.RaiseAndSetIfChanged(ref _isCheckCorridor, value);
            UpdateCheckedPages(FuncPageNameEnums.CORRIDOR_PAGE, value);
        }
    }

    public bool isCheckDaliSetting
    {
        get => _isCheckDaliSetting;
        set
        {
            this.RaiseAndSetIfChanged(ref _isCheckDaliSetting, value);
            UpdateCheckedPages(FuncPageNameEnums.DALI_SETTING_PAGE, value);
        }
    }

    public bool isCheckDaliAddressing
    {
        get => _isCheckDaliAddressing;
        set
        {
            this.RaiseAndSetIfChanged(ref _isCheckDaliAddressing, value);
            UpdateCheckedPages(FuncPageNameEnums.DALI_ADDRESSING_PAGE, value);
        }
    }

    public bool isCheckDimmingLimit
    {
        get => _isCheckDimmingLimit;
        set
        {
            this.RaiseAndSetIfChanged(ref _isCheckDimmingLimit, value);
            UpdateCheckedPages(FuncPageNameEnums.DIMMING_LIMIT_PAGE, value);
        }
    }

    public bool isCheckDcEmergency
    {
        get => _isCheckDcEmergency;
        set
        {
            this.RaiseAndSetIfChanged(ref _isCheckDcEmergency, value);
            UpdateCheckedPages(FuncPageNameEnums.DC_EMERGENCY_PAGE, value);
        }
    }

    public bool isCheckDiagnostics
    {
        get => _isCheckDiagnostics;
        set
        {
            this.RaiseAndSetIfChanged(ref _isCheckDiagnostics, value);
            UpdateCheckedPages(FuncPageNameEnums.DIAGNOSTICS_PAGE, value);
        }
    }

    public bool isCheckLampOnTime
    {
        get => _isCheckLampOnTime;
        set
        {
            this.RaiseAndSetIfChanged(ref _isCheckLampOnTime, value);
            UpdateCheckedPages(FuncPageNameEnums.LAMP_ON_TIME_PAGE, value);
        }
    }
    
    /// <summary>
    /// The tab title for the Memory Bank 01 page. Update switches it between this default and a BLE
    /// title every time a product is set.
    /// </summary>
    [Reactive] public string MemoryBank01TagTitle { get; set; } = "Memory Bank 01";
    public bool isCheckMemoryBank01
    {
        get => _isCheckMemoryBank01;
        set
        {
            this.RaiseAndSetIfChanged(ref _isCheckMemoryBank01, value);
            UpdateCheckedPages(FuncPageNameEnums.MEMORY_BANK_01_PAGE, value);
        }
    }

    [Reactive] public string MemoryBank207TagTitle { get; set; } = "Memory Bank 207";
    public bool isCheckMemoryBank207
    {
        get => _isCheckMemoryBank207;
        set
        {
            this.RaiseAndSetIfChanged(ref _isCheckMemoryBank207, value);
            UpdateCheckedPages(FuncPageNameEnums.MEMORY_BANK_207_PAGE, value);
        }
    }

    public bool isCheckDimSetting
    {
        get => _isCheckDimSetting;
        set
        {
            this.RaiseAndSetIfChanged(ref _isCheckDimSetting, value);
            UpdateCheckedPages(FuncPageNameEnums.DIM_SETTING_PAGE, value);
        }
    }

    /// <summary>
    /// Write checks this flag to choose between handling the typed OEM password and loading the
    /// device's stored lock state. Read lists the OEM page as supported only when password
    /// protection is supported.
    /// </summary>
    public bool isCheckOEMProtection
    {
        get => _isCheckOEMProtection;
        set
        {
            this.RaiseAndSetIfChanged(ref _isCheckOEMProtection, value);
            UpdateCheckedPages(FuncPageNameEnums.OEM_PROTECTION, value);
        }
    }

    public bool isCheckDimFor010VSetting
    {
        get => _isCheckDimFor010VSetting;
        set
        {
            this.RaiseAndSetIfChanged(ref _isCheckDimFor010VSetting, value);
            UpdateCheckedPages(FuncPageNameEnums.DIM_FOR_010V_SETTING_PAGE, value);
        }
    }

    public bool isCheckLTP
    {
        get => _isCheckLTP;
        set
        {
            this.RaiseAndSetIfChanged(ref _isCheckLTP, value);
            UpdateCheckedPages(FuncPageNameEnums.LUMINAIRE_TEMPERATURE_PROTECTION_PAGE, value);
        }
    }

    public bool isCheckACAmplitudeDimming
    {
        get => _isCheckACAmplitudeDimming;
        set
        {
            this.RaiseAndSetIfChanged(ref _isCheckACAmplitudeDimming, value);
            UpdateCheckedPages(FuncPageNameEnums.AC_AMPLITUDE_DIMMING_PAGE, value);
        }
    }

    /// <summary>
    /// The property name differs from its backing field, _isCheckEOL, so search for both names when
    /// tracing this flag.
    /// </summary>
    public bool isCheckEndOfLife
    {
        get => _isCheckEOL;
        set
        {
            this.RaiseAndSetIfChanged(ref _isCheckEOL, value);
            UpdateCheckedPages(FuncPageNameEnums.END_OF_LIFE_PAGE, value);
        }
    }
    
    public bool isCheckNightEnergySavingMode
    {
        get => _isCheckNESM;
        set
        {
            this.RaiseAndSetIfChanged(ref _isCheckNESM, value);
            UpdateCheckedPages(FuncPageNameEnums.NIGHT_ENERGY_SAVING_MODE_PAGE, value);
        }
    }
    
    public bool isCheckIntegratedDALIPowerSupply
    {
        get => _isCheckIDPS;
        set
        {
            this.RaiseAndSetIfChanged(ref _isCheckIDPS, value);
            UpdateCheckedPages(FuncPageNameEnums.INTEGRATED_DALI_POWER_SUPPLY_PAGE, value);
        }
    }

    /// <summary>
    /// Only the constructor reads this property, passing its value at that moment to the AOC page.
    /// </summary>
    public bool IsTwoWire { get; set; }

    /// <summary>
    /// Services come from the application provider; the password page is its shared instance.
    /// </summary>
    public ConfigControlViewModel()
    {
        // All services come from App.ServiceProvider, so the provider must be ready before this
        // view model is created. The initializer supplies both the product feature table and the
        // memory-layout mapping used for every tag read and write.
        var initializer = App.ServiceProvider.GetService<ProgramInitializer>();
        mGlobalSetting = App.ServiceProvider.GetService<GlobalSetting>();
        mReaderModule = App.ServiceProvider.GetService<ReaderModule>();
        mProductFeatures = initializer.ProductFeatures;
        mProductMappings = initializer.MemLayoutMappingInstance;

        // These start as fresh placeholders until Update and Read fill them. Both page lists start
        // empty, so UpdateSelectedAll has nothing to toggle before the first full Read.
        NewProduct = new Product();
        BasicDeviceCapInfo = new DeviceCapabilitiesInfoData();
        _DriverBasicProperty = new DriverBasicProperty();
        mSupportFunctionPages = new List<FuncPageNameEnums>();
        mCheckedFunctionPages = new List<FuncPageNameEnums>();

        // The product info page is the only page given the initializer. Most other pages are
        // created with no arguments, and Update and Read fill them later.
        ProductInfoSubpageViewModel = new ProductInfoSubpageViewModel(initializer);
        ConfigAccessControlSubpageViewModel = new ConfigAccessControlSubpageViewModel();
        // The AOC page is the only one given the two-wire setting, and it receives it here, once,
        // at construction.
        AOCSubpageViewModel = new AOCSubpageViewModel(IsTwoWire);
        CLOSubpageViewModel = new CLOSubpageViewModel();
        DALISettingSubpageViewModel = new DALISettingSubpageViewModel();
        DALIAddressingSubpageViewModel = new DALIAddressingSubpageViewModel();
        DimmingLimitSubpageViewModel = new DimmingLimitSubpageViewModel();
        DCEmergencySubpageViewModel = new DCEmergencySubpageViewModel();
        DiagnosticsSubpageViewModel = new DiagnosticsSubpageViewModel();
        LampOnTimeSubpageViewModel = new LampOnTimeSubpageViewModel();
        CorridorSubpageViewModel = new CorridorSubpageViewModel();
        StartUpTimeViewModel = new StartUpTimeViewModel();
        MemoryBank01SubpageViewModel = new MemoryBank01SubpageViewModel();
        MemoryBank207SubpageViewModel = new MemoryBank207SubpageViewModel();
        TunableWhiteSubpageViewModel = new TunableWhiteSubpageViewModel();
        // The dim setting page is the only one given the global settings object.
        DimSettingSubpageViewModel = new DimSettingSubpageViewModel(mGlobalSetting);
        DimSettingFor010VSubpageViewModel = new DimSettingFor010VSubpageViewModel();
        // Write clears and then inspects this page's WritingFunctions list. ExportConfig and Write
        // both take the password block from its Writing method.
        PasswordProtectionViewModel = App.ServiceProvider.GetService<PasswordProtectionViewModel>();
        LuminaireTemperatureProtectionSubpageViewModel = new LuminaireTemperatureProtectionSubpageViewModel();
        ACAmplitudeDimmingSubpageViewModel = new ACAmplitudeDimmingSubpageViewModel();
        EndOfLifeSubpageViewModel = new EndOfLifeSubpageViewModel();
        NightEnergySavingModeSubpageViewModel = new NightEnergySavingModeSubpageViewModel();
        IntegratedDALIPowerSupplySubpageViewModel = new IntegratedDALIPowerSupplySubpageViewModel();
        IntelligentCLOSubpageViewModel = new IntelligentCLOSubpageViewModel();
    }
    
    /// <summary>
    /// Delegates entirely to the product info page and adds nothing to the result.
    /// </summary>
    public BasicInfo GetBasicInfo()
    {
        return ProductInfoSubpageViewModel.GetBasicInfo();
    }

    
    /// <summary>
    /// Only supported pages are toggled. Unsupported flags keep their value.
    /// </summary>
    public void UpdateSelectedAll(bool isSelectedAll)
    {
        // Each supported page is matched against the if statements below and its setter is called.
        // So UpdateCheckedPages, and the manual callback, run once for every supported page.
        // Example: with AOC and CLO supported, isCheckAOC and isCheckCLO are set and the callback
        // fires twice.
        mSupportFunctionPages.ForEach(page =>
        {
            if (page == FuncPageNameEnums.AOC_PAGE) isCheckAOC = isSelectedAll;
            if (page == FuncPageNameEnums.CLO_PAGE) isCheckCLO = isSelectedAll;
            if (page == FuncPageNameEnums.INTELLIGENT_CLO_PAGE) isCheckIntelligentCLO = isSelectedAll;
            if (page == FuncPageNameEnums.LAMP_ON_TIME_PAGE) isCheckLampOnTime = isSelectedAll;
            if (page == FuncPageNameEnums.TUNABLE_WHITE_PAGE) isCheckTunableWhite = isSelectedAll;
            if (page == FuncPageNameEnums.DC_EMERGENCY_PAGE) isCheckDcEmergency = isSelectedAll;
            if (page == FuncPageNameEnums.CORRIDOR_PAGE) isCheckCorridor = isSelectedAll;
            if (page == FuncPageNameEnums.START_UP_TIME_PAGE) isCheckStartUpTime = isSelectedAll;
            if (page == FuncPageNameEnums.DALI_SETTING_PAGE) isCheckDaliSetting = isSelectedAll;
            if (page == FuncPageNameEnums.DALI_ADDRESSING_PAGE) isCheckDaliAddressing = isSelectedAll;
            if (page == FuncPageNameEnums.DIAGNOSTICS_PAGE) isCheckDiagnostics = isSelectedAll;
            if (page == FuncPageNameEnums.DIMMING_LIMIT_PAGE) isCheckDimmingLimit = isSelectedAll;
            if (page == FuncPageNameEnums.MEMORY_BANK_01_PAGE) isCheckMemoryBank01 = isSelectedAll;
            if (page == FuncPageNameEnums.MEMORY_BANK_207_PAGE) isCheckMemoryBank207 = isSelectedAll;
            if (page == FuncPageNameEnums.DIM_SETTING_PAGE) isCheckDimSetting = isSelectedAll;
            if (page == FuncPageNameEnums.OEM_PROTECTION) isCheckOEMProtection = isSelectedAll;
            if (page == FuncPageNameEnums.DIM_FOR_010V_SETTING_PAGE) isCheckDimFor010VSetting = isSelectedAll;
            if (page == FuncPageNameEnums.LUMINAIRE_TEMPERATURE_PROTECTION_PAGE) isCheckLTP = isSelectedAll;
            if (page == FuncPageNameEnums.AC_AMPLITUDE_DIMMING_PAGE) isCheckACAmplitudeDimming = isSelectedAll;
            if (page == FuncPageNameEnums.END_OF_LIFE_PAGE) isCheckEndOfLife = isSelectedAll;
            if (page == FuncPageNameEnums.NIGHT_ENERGY_SAVING_MODE_PAGE) isCheckNightEnergySavingMode = isSelectedAll;
            if (page == FuncPageNameEnums.INTEGRATED_DALI_POWER_SUPPLY_PAGE) isCheckIntegratedDALIPowerSupply = isSelectedAll;
        });
        // The checked list is rebuilt directly after the setters ran. It ends as an exact copy of
        // the supported pages, or empty.
        mCheckedFunctionPages.Clear();
        if (isSelectedAll) mCheckedFunctionPages.AddRange(mSupportFunctionPages);
    }
    
    /// <summary>
    /// Adding then de-duplicating and sorting keeps the checked list a sorted set. Select-all is
    /// then judged by SequenceEqual against the supported list, which is sorted by Read.
    /// </summary>
    void UpdateCheckedPages(FuncPageNameEnums page, bool isChecked)
    {
        // Sort orders entries by the enum's numeric value. Example: with AOC already checked,
        // setting CLO true adds CLO. A second true for CLO adds a duplicate that Distinct removes,
        // leaving two entries. Remove drops only the first match, which is enough because the list
        // never keeps duplicates.
        if (isChecked)
        {
            mCheckedFunctionPages.Add(page);
        }
        else
        {
            mCheckedFunctionPages.Remove(page);
        }

        var distinctPages = mCheckedFunctionPages.Distinct().ToList();
        mCheckedFunctionPages.Clear();
        mCheckedFunctionPages.AddRange(distinctPages);
        mCheckedFunctionPages.Sort();

        // SequenceEqual compares the lists element by element, so select-all is true only when
        // both hold the same pages in the same order. Example: supported {AOC, CLO} with checked
        // {AOC} gives false, and checking CLO then gives true.
        bool isSelectedAll = mSupportFunctionPages.SequenceEqual(mCheckedFunctionPages);

        CallBackManualUpdateAllDelegate?.Invoke(isSelectedAll, mCheckedFunctionPages.Count);
    }

    /// <summary>
    /// Only pages that are both supported and checked are validated. Missing product identity,
    /// meaning type or subtype is 0, makes the result invalid with no message.
    /// </summary>
    public ValidationMessage Validate()
    {
        // Messages starts as an empty list, so callers can enumerate it even when everything is
        // valid.
        var r = new ValidationMessage();
        r.Messages = new List<string>();
        bool isConfigValid = true;

        // NOTE: 根据DeviceType和DeviceSubType判断是否读取到设备识别信息
        bool isIdentInfoEmpty = NewProduct.IdentModel.DeviceType == 0 || NewProduct.IdentModel.DeviceSubType == 0;
        // The identity test does not stop validation. Each page that is supported and checked is
        // still validated, so all messages are gathered in one pass.
        isConfigValid = isConfigValid && (!isIdentInfoEmpty);
        
        if (BasicDeviceCapInfo.support_aoc && isCheckAOC)
        {
            var aocResult = AOCSubpageViewModel.Validate();
            if (!aocResult.IsValid)
                if (aocResult.Messages != null)
                    r.Messages.AddRange(aocResult.Messages!);
            // Each page's Validate runs before its result is combined with the && operator. A
            // failure in an earlier page therefore does not skip later pages, and isConfigValid
            // can only go from true to false.
            isConfigValid = isConfigValid && aocResult.IsValid;
        }
        
        if (BasicDeviceCapInfo.support_clo && isCheckCLO)
        {
            var cloResult = CLOSubpageViewModel.Validate();
            if (!cloResult.IsValid)
                if (cloResult.Messages != null)
                    r.Messages.AddRange(cloResult.Messages!);
            isConfigValid = isConfigValid && cloResult.IsValid;
        }
        
        // The name cloResult is reused here in its own block scope. This check is keyed on the
        // intelligent CLO capability, not the plain CLO one.
        if (BasicDeviceCapInfo.support_intelligent_clo && isCheckIntelligentCLO)
        {
            var cloResult = IntelligentCLOSubpageViewModel.Validate();
            if (!cloResult.IsValid)
                if (cloResult.Messages != null)
                    r.Messages.AddRange(cloResult.Messages!);
            isConfigValid = isConfigValid && cloResult.IsValid;
        }

        if (BasicDeviceCapInfo.support_corridor && isCheckCorridor)
        {
            var corridorResult = CorridorSubpageViewModel.Validate();
            if (!corridorResult.IsValid)
                if (corridorResult.Messages != null)
                    r.Messages.AddRange(corridorResult.Messages!);
            isConfigValid = isConfigValid && corridorResult.IsValid;
        }
        
        if (BasicDeviceCapInfo.support_start_up_time && isCheckStartUpTime)
        {
            var startUpTimeResult = StartUpTimeViewModel.Validate();
            if (!startUpTimeResult.IsValid)
                if (startUpTimeResult.Messages != null)
                    r.Messages.AddRange(startUpTimeResult.Messages!);
            isConfigValid = isConfigValid && startUpTimeResult.IsValid;
        }

        if (BasicDeviceCapInfo.support_dali_setting && isCheckDaliSetting)
        {
            var daliSettingMemoryResult = DALISettingSubpageViewModel.Validate();
            if (!daliSettingMemoryResult.IsValid)
                if (daliSettingMemoryResult.Messages != null)
                    r.Messages.AddRange(daliSettingMemoryResult.Messages!);

            // DALI setting also validates tunable white when it is supported, even if the
            // tunable-white page is unchecked. The tunable-white messages can then appear twice.
            bool isTwCtValid = true;
            if (BasicDeviceCapInfo.support_warm_and_cold_white)
            {
                var twCtValidResult = TunableWhiteSubpageViewModel.Validate();
                if (!twCtValidResult.IsValid)
                    if (twCtValidResult.Messages != null)
                        r.Messages.AddRange(twCtValidResult.Messages!);
                isTwCtValid = twCtValidResult.IsValid;
            }
            
            isConfigValid = isConfigValid && daliSettingMemoryResult.IsValid && isTwCtValid;
        }

        if (BasicDeviceCapInfo.support_dali_addressing && isCheckDaliAddressing)
        {
            var daliAddressingMemoryResult = DALIAddressingSubpageViewModel.Validate();
            if (!daliAddressingMemoryResult.IsValid)
                if (daliAddressingMemoryResult.Messages != null)
                    r.Messages.AddRange(daliAddressingMemoryResult.Messages!);
            isConfigValid = isConfigValid && daliAddressingMemoryResult.IsValid;
        }
        
        if (BasicDeviceCapInfo.support_warm_and_cold_white && isCheckTunableWhite)
        {
            var twCtValidResult = TunableWhiteSubpageViewModel.Validate();
            if (!twCtValidResult.IsValid)
                if (twCtValidResult.Messages != null)
                    r.Messages.AddRange(twCtValidResult.Messages!);
            isConfigValid = isConfigValid && twCtValidResult.IsValid;
        }

        // The dimming-limit page is gated by the support_dali_min_dim_level capability. Read and
        // Write use the same capability for this page.
        if (BasicDeviceCapInfo.support_dali_min_dim_level && isCheckDimmingLimit)
        {
            var diimingLimitResult = DimmingLimitSubpageViewModel.Validate();
            if (!diimingLimitResult.IsValid)
                if (diimingLimitResult.Messages != null)
                    r.Messages.AddRange(diimingLimitResult.Messages!);
            isConfigValid = isConfigValid && diimingLimitResult.IsValid;
        }

        if (BasicDeviceCapInfo.support_dc_emergency && isCheckDcEmergency)
        {
            var dceResult = DCEmergencySubpageViewModel.Validate();
            if (!dceResult.IsValid)
                if (dceResult.Messages != null)
                    r.Messages.AddRange(dceResult.Messages!);
            isConfigValid = isConfigValid && dceResult.IsValid;
        }

        if (BasicDeviceCapInfo.support_mb1 && isCheckMemoryBank01)
        {
            var mb01Result = MemoryBank01SubpageViewModel.Validate();
            if (!mb01Result.IsValid)
                if (mb01Result.Messages != null)
                    r.Messages.AddRange(mb01Result.Messages!);
            isConfigValid = isConfigValid && mb01Result.IsValid;
        }

        if (BasicDeviceCapInfo.support_mb207 && isCheckMemoryBank207)
        {
            var mb207Result = MemoryBank207SubpageViewModel.Validate();
            if (!mb207Result.IsValid)
                if (mb207Result.Messages != null)
                    r.Messages.AddRange(mb207Result.Messages!);
            isConfigValid = isConfigValid && mb207Result.IsValid;
        }
        
        // Dim setting and 0-10V setting are validated like the other pages, even though Write
        // queues them without a dirty-byte status bit.
        if (BasicDeviceCapInfo.support_dim_setting && isCheckDimSetting)
        {
            var currentRatioResult = DimSettingSubpageViewModel.Validate();
            if (!currentRatioResult.IsValid)
                if (currentRatioResult.Messages != null)
                    r.Messages.AddRange(currentRatioResult.Messages!);
            isConfigValid = isConfigValid && currentRatioResult.IsValid;
        }

        if (BasicDeviceCapInfo.support_010v_setting && isCheckDimFor010VSetting)
        {
            var dim010vSettingRatioResult = DimSettingFor010VSubpageViewModel.Validate();
            if (!dim010vSettingRatioResult.IsValid)
                if (dim010vSettingRatioResult.Messages != null)
                    r.Messages.AddRange(dim010vSettingRatioResult.Messages!);
            isConfigValid = isConfigValid && dim010vSettingRatioResult.IsValid;
        }

        if (BasicDeviceCapInfo.support_luminaire_temperature_protection && isCheckLTP)
        {
            var ltpResult = LuminaireTemperatureProtectionSubpageViewModel.Validate();
            if (!ltpResult.IsValid)
                if (ltpResult.Messages != null)
                    r.Messages.AddRange(ltpResult.Messages!);
            isConfigValid = isConfigValid && ltpResult.IsValid;
        }
        
        if (BasicDeviceCapInfo.support_ac_amplitude_dimming && isCheckACAmplitudeDimming)
        {
            var acResult = ACAmplitudeDimmingSubpageViewModel.Validate();
            if (!acResult.IsValid)
                if (acResult.Messages != null)
                    r.Messages.AddRange(acResult.Messages!);
            isConfigValid = isConfigValid && acResult.IsValid;
        }

        if (BasicDeviceCapInfo.support_end_of_life && isCheckEndOfLife)
        {
            var eolResult = EndOfLifeSubpageViewModel.Validate();
            if (!eolResult.IsValid)
                if (eolResult.Messages != null)
                    r.Messages.AddRange(eolResult.Messages!);
            isConfigValid = isConfigValid && eolResult.IsValid;
        }
        
        if (BasicDeviceCapInfo.support_night_energy_saving_mode && isCheckNightEnergySavingMode)
        {
            var nesmResult = NightEnergySavingModeSubpageViewModel.Validate();
            if (!nesmResult.IsValid)
                if (nesmResult.Messages != null)
                    r.Messages.AddRange(nesmResult.Messages!);
            isConfigValid = isConfigValid && nesmResult.IsValid;
        }
        
        if (BasicDeviceCapInfo.support_integrated_dali_power_supply && isCheckIntegratedDALIPowerSupply)
        {
            var idpsResult = IntegratedDALIPowerSupplySubpageViewModel.Validate();
            if (!idpsResult.IsValid)
                if (idpsResult.Messages != null)
                    r.Messages.AddRange(idpsResult.Messages!);
            isConfigValid = isConfigValid && idpsResult.IsValid;
        }
        
        // Example: identity present, AOC valid and CLO invalid with one message gives IsValid
        // false and a list holding that one message.
        r.IsValid = isConfigValid;
        return r;
    }
    
    /// <summary>
    /// Pairs a function's parameter blocks with the dirty-byte status prop that is recorded once
    /// those blocks are written. statusBitsProp stays null for the password block and for dim and
    /// 0-10V settings, so Write records no status bit for them.
    /// </summary>
    private struct WriteParamType
    {
        public List<ParamItemType> paramsTypes { get; set; }
        
        public PropJsonType statusBitsProp { get; set; }
    }
    
    /// <summary>
    /// The model is compared before NewProduct is replaced. The result, isEqualToCurrentProduct,
    /// tells Read whether it may keep the current page setup.
    /// </summary>
    public void Update(Product product)
    {
        // WARNING: 当型号没有变化的情况下不要重置config UI
        if (NewProduct.IdentModel.DeviceType == product.IdentModel.DeviceType && NewProduct.IdentModel.DeviceSubType == product.IdentModel.DeviceSubType)
        {
            isEqualToCurrentProduct = true;
        }
        else
        {
            isEqualToCurrentProduct = false;
        }
        NewProduct = product;
        
        // Uses the incoming product, so the tab titles and the password page's BLE flag follow the
        // product just set.
        bool isIncludeBLE = BLEProductList.IsBLEProduct(product.IdentModel.DeviceType, product.IdentModel.DeviceSubType);
        
        // BLE products reuse the memory bank pages under different titles.
        MemoryBank207TagTitle = isIncludeBLE ? "Luminaire Maintenance" : "Memory Bank 207";
        MemoryBank01TagTitle = isIncludeBLE ? "Luminaire Infomation" : "Memory Bank 01";
        PasswordProtectionViewModel.IsBlueTooth = isIncludeBLE;
        // NOTE: 初始化显示信息，设置为单路情况下的显示
        CLOSubpageViewModel.WithTwoChannel = false;
        // Every Update returns these multi-channel pages to the single-channel layout, even when
        // the model is unchanged.
        DALISettingSubpageViewModel.WithTwoChannel = false;
        DALIAddressingSubpageViewModel.WithTwoChannel = false;
        DimmingLimitSubpageViewModel.WithTwoChannel = false;
        DCEmergencySubpageViewModel.WithTwoChannel = false;
        DiagnosticsSubpageViewModel.WithTwoChannel = false;
        LampOnTimeSubpageViewModel.WithTwoChannel = false;
        MemoryBank207SubpageViewModel.WithTwoChannel = false;
        
        // Only these five pages receive the product here. DALI setting gets it later inside Read,
        // and AOC gets it through SetProduct during its read.
        TunableWhiteSubpageViewModel.Update(product);
        
        DimmingLimitSubpageViewModel.Update(product);
        
        DCEmergencySubpageViewModel.Update(product);
        
        MemoryBank01SubpageViewModel.Update(product);

        MemoryBank207SubpageViewModel.Update(product);
    }
    
    /// <summary>
    /// The config is converted to binary images through the DALI address mapping. These replace
    /// every local image held by the reader module. The method always returns true.
    /// </summary>
    public bool ImportConfig(Config.Parameters config)
    {
        // The DALI mapping is used whatever the device type.
        AddressMappingType addressMapping = mProductMappings.DALIMapping;
        
        // The images are generated before LocalBins is cleared, so if generation throws, the
        // previous images stay in place.
        var bins = GenBinHelper.GenBinFromConfig(mProductMappings.NFCMappingInstancePtr, addressMapping, config.ParametersObj);
        mReaderModule.LocalBins.Clear();
        mReaderModule.LocalBins.AddRange(bins);
        
        return true;
    }

    /// <summary>
    /// Builds the full export as JSON. Fixed device sections come first, then each supported page's
    /// params, then the password block, the dirty-bytes status and its check bytes, in that order.
    /// </summary>
    public string ExportConfig()
    {
        // The fields are filled top to bottom, and the order in which items are added to
        // parameters is the order they appear in the JSON.
        var param = new ParametersType();

        var productInfoName = string.Empty;
        // DeviceType 1 is treated as NFCA and any other type as DALI. This choice sets the config
        // type, the version label and the validation bytes.
        if (NewProduct.IdentModel.DeviceType == 1) // NFCA
        {
            // A missing feature entry gives a null model name. In the version string it shows as
            // empty brackets, as in "[]-[TYPE]-[...]", while the identification report below shows
            // "/".
            var nfcaExt = mProductFeatures.Find<NFCAExtensionsDMO>(NewProduct.IdentModel.DeviceType, NewProduct.IdentModel.DeviceSubType);
            productInfoName = nfcaExt?.product_model;

            param.type = Config.Parameters.ConfigTypeName.NFCA_NAME;
            // The version string embeds the model, the type name and the local export time.
            // Example: "[X]-[TYPE]-[01/02/2024 13:05:00]".
            param.version = $"[{productInfoName}]-[{Config.Parameters.ConfigTypeName.NFCA_NAME.ToUpper()}]-[{DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss")}]";
        }
        else
        {
            var dintExt = mProductFeatures.Find<DALIExtensionsDMO>(NewProduct.IdentModel.DeviceType, NewProduct.IdentModel.DeviceSubType);
            productInfoName = dintExt?.product_model;

            param.type = Config.Parameters.ConfigTypeName.DALI_NAME;
            param.version = $"[{productInfoName}]-[{Config.Parameters.ConfigTypeName.DALI_NAME.ToUpper()}]-[{DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss")}]";
        }

        // Capacity always comes from the DALI mapping, for NFCA products as well.
        param.capacity = mProductMappings.DALIMapping.capacity;
        
        param.parameters = new List<ParamItemType>();

        #region [Product Info Data]
        {
            // This block is exported with selectable and enabled both false, like the capability,
            // DC and GTIN blocks below. The validation block sets only selectable.
            var productIdent = NewProduct.IdentModel.ConvertToPropItems();
            productIdent.alias = "Product Identification";
            productIdent.section = SectionNames.SECTION_DEFAULT;
            productIdent.selectable = false;
            productIdent.enabled = false;
            // A missing model name is reported as "/".
            productIdent.reports.Add(new PropReportItemType { name = "Product Model Name", value = productInfoName ?? "/" });
            param.parameters.Add(productIdent);
        }
        #endregion

        #region [Func Validation Data]
        {
            // DeviceType 1 picks the NFC-A validation bytes. Every other type picks the DALI
            // bytes, including 0 when no product identity has been read.
            var dataBytes = NewProduct.IdentModel.DeviceType == 1 ? NFCConstants.NFC_VALIDATION_NFC_A_BYTES : NFCConstants.NFC_VALIDATION_DALI_BYTES;

            var valItem = new ParamItemType();
            valItem.name = NFCDataNames.NFC_DATA_ADDR_COMMON_VALIDATION_BYTES_NAME;
            valItem.section = SectionNames.SECTION_DEFAULT;
            valItem.selectable = false;
            valItem.props = new List<PropItemType>
            {
                new PropItemType
                {
                    // The bytes travel as text, while the numeric value stays 0. Example: bytes 10
                    // and 255 become "0x0A,0xFF".
                    name = "bytes_array",
                    value = 0,
                    arrayValue = string.Join(",", dataBytes.Select(x => "0x" + x.ToString("X2")))
                }
            };

            param.parameters.Add(valItem);
        }
        #endregion
        
        #region [OTA Capabilities Data]
        
        {
            var itemOptions = new ParamItemType();
            itemOptions.name = NFCDataNames.NFC_DATA_ADDR_FUNC_CAPABILITIES_OPTIONS_NAME;
            itemOptions.section = SectionNames.SECTION_DEFAULT;
            itemOptions.selectable = false;
            itemOptions.enabled = false;
            // Booleans are written as 1 or 0, the same form Read's capability parse tests with
            // value == 1. The two integer fields are copied unchanged. The prop names match the
            // names that parse handles.
            itemOptions.props = new List<PropItemType>
            { 
                new PropItemType { name = "function_bits", value = BasicDeviceCapInfo.function_bits },

                new PropItemType { name = "is_dim_percentage_limit", value = BasicDeviceCapInfo.is_dim_percentage_limit ? 1 : 0 },

                new PropItemType { name = "dali_and_dim_setting_func_flag", value = BasicDeviceCapInfo.dali_and_dim_setting_func_flag },
                
                new PropItemType { name = "display_dc_light_level_and_param_locked", value = BasicDeviceCapInfo.display_dc_light_level_and_param_locked ? 1 : 0 },

                new PropItemType { name = "display_lock_into_corridor_mode", value = BasicDeviceCapInfo.display_lock_into_corridor_mode ? 1 : 0 },

                new PropItemType { name = "display_max_dimming_level", value = BasicDeviceCapInfo.display_max_dimming_level ? 1 : 0 },

                new PropItemType { name = "dt8_with_channel2", value = BasicDeviceCapInfo.dt8_with_channel2 ? 1 : 0 },

                new PropItemType { name = "dali_mb1_support_format4", value = BasicDeviceCapInfo.dali_mb1_support_format4 ? 1 : 0 }
            };
            param.parameters.Add(itemOptions);
        }
        #endregion

        #region [DC Driver Basic Properties Data]
        
        {
            // The values come from the DC properties block loaded during the last full Read
            // rebuild.
            var dcPropItem = new ParamItemType();
            dcPropItem.name = NFCDataNames.NFC_DATA_ADDR_COMMON_DC_PRODUCT_PROPERTIES_NAME;
            dcPropItem.alias = "Product DC Properties";
            dcPropItem.selectable = false;
            dcPropItem.enabled = false;
            dcPropItem.section = SectionNames.SECTION_DEFAULT;

            dcPropItem.props = new List<PropItemType>
            {
                new PropItemType { name = "dc_min_current", value = _DriverBasicProperty.MinCurrent },
                new PropItemType { name = "dc_max_current", value = _DriverBasicProperty.MaxCurrent },
                new PropItemType { name = "dc_max_voltage", value = _DriverBasicProperty.MaxVoltage }
            };
            // The reports add units for display. Example: MinCurrent 150 gives the text "150mA".
            dcPropItem.reports.AddRange(new List<PropReportItemType>{
                new PropReportItemType { name = "Minimum Current", value = $"{_DriverBasicProperty.MinCurrent}mA" },
                new PropReportItemType { name = "Maximum Current", value = $"{_DriverBasicProperty.MaxCurrent}mA" },
                new PropReportItemType { name = "Maximum Voltage", value = $"{_DriverBasicProperty.MaxVoltage}V" }
            });
            param.parameters.Add(dcPropItem);
        }
        #endregion

        #region [GTIN Data]
        
        {
            var gtinPropItem = new ParamItemType();
            gtinPropItem.alias = "Product GTIN";
            gtinPropItem.selectable = false;
            gtinPropItem.enabled = false;
            gtinPropItem.section = SectionNames.SECTION_DEFAULT;
            gtinPropItem.name = NFCDataNames.NFC_DATA_ADDR_COMMON_GTIN_NAME;
            // All 48 bits set marks "no GTIN". It is kept when no feature entry exists or the
            // string does not parse as long, and it is reported as "/".
            long gtinValue = 0xffffffffffff;


            // Only types 2 and 1 look up a GTIN, each in its own feature table. Any other type
            // keeps the marker value, so "/" is reported.
            if (NewProduct.IdentModel.DeviceType == 2)
            {
                var fr = mProductFeatures.Find<DALIExtensionsDMO>(NewProduct.IdentModel.DeviceType, NewProduct.IdentModel.DeviceSubType);
                string? gtinString = fr?.gtin;
                // TryParse only tests the string, and Convert.ToInt64 then parses it again.
                // Example: "4012345678901" becomes 4012345678901, while null or "abc" keeps the
                // marker.
                gtinValue = long.TryParse(gtinString, out long _) ? Convert.ToInt64(gtinString) : gtinValue;
            }
            else if (NewProduct.IdentModel.DeviceType == 1) 
            {
                var fr = mProductFeatures.Find<NFCAExtensionsDMO>(NewProduct.IdentModel.DeviceType, NewProduct.IdentModel.DeviceSubType);
                string? gtinString = fr?.gtin;
                gtinValue = long.TryParse(gtinString, out long _) ? Convert.ToInt64(gtinString) : gtinValue;
            }
            
            // A parsed GTIN that happens to equal the marker is also reported as "/".
            gtinPropItem.reports.Add(new PropReportItemType { name = "GTIN", value = gtinValue == 0xffffffffffff ? "/" : gtinValue.ToString() });
            // The GTIN is split into six bytes, most significant first. Example: 0x0123456789AB
            // gives 0x01, 0x23, 0x45, 0x67, 0x89, 0xAB.
            gtinPropItem.props = new List<PropItemType>
            { 
                new PropItemType { name = "gtin_num_01", value = (gtinValue >> 40) & 0xff },
                new PropItemType { name = "gtin_num_02", value = (gtinValue >> 32) & 0xff },
                new PropItemType { name = "gtin_num_03", value = (gtinValue >> 24) & 0xff },
                new PropItemType { name = "gtin_num_04", value = (gtinValue >> 16) & 0xff },
                new PropItemType { name = "gtin_num_05", value = (gtinValue >> 8) & 0xff },
                new PropItemType { name = "gtin_num_06", value = (gtinValue >> 0) & 0xff },
            };
            // Only bits 0 to 47 reach the six bytes, while the report above shows the full decimal
            // value.
            param.parameters.Add(gtinPropItem);
        }

        #endregion
        
        #region [Dirty Bytes Data]
        // The status item is built here but added only after all pages and the password block.
        // That way its bits list can collect one entry for each exported page.
        var dirtyBytesParamItem = new ParamItemType();
        dirtyBytesParamItem.name = NFCDataNames.NFC_DATA_ADDR_COMMON_DIRTY_BYTES_NAME;
        dirtyBytesParamItem.section = SectionNames.SECTION_DEFAULT;
        dirtyBytesParamItem.selectable = false;
        dirtyBytesParamItem.props = new List<PropItemType>
        {
            new PropItemType { name = "dirty_bytes_bits", value = BasicDeviceCapInfo.function_bits }
        };
        // The bits list starts empty. Each page section below that exports with a status bit
        // appends its name with value 1, in section order.
        dirtyBytesParamItem.props[0].bits = new List<PropBitsItemType>();
        #endregion
        
        // Export is decided by support alone, with the one exception commented further down. Check
        // flags are otherwise ignored, so a supported but unchecked page is still exported
        // together with its dirty bit.
        if (BasicDeviceCapInfo.support_aoc)
        {
            param.parameters.AddRange(AOCSubpageViewModel.GetParams());
            dirtyBytesParamItem.props[0].bits.Add(new PropBitsItemType
                { name = DirtyBytesBitsStatusPropNames.DIRTY_BYTE_STATUS_AOC_PROP_NAME, value = 1 });
        }
        
        if (BasicDeviceCapInfo.support_clo)
        {
            param.parameters.AddRange(CLOSubpageViewModel.GetParams());
            dirtyBytesParamItem.props[0].bits.Add(new PropBitsItemType
                { name = DirtyBytesBitsStatusPropNames.DIRTY_BYTE_STATUS_CLO_PROP_NAME, value = 1 });
        }
        
        if (BasicDeviceCapInfo.support_start_up_time)
        {
            param.parameters.AddRange(StartUpTimeViewModel.GetParams());
            dirtyBytesParamItem.props[0].bits.Add(new PropBitsItemType
                { name = DirtyBytesBitsStatusPropNames.DIRTY_BYTE_STATUS_START_UP_TIME_PROP_NAME, value = 1 });
        }
        
        if (BasicDeviceCapInfo.support_intelligent_clo)
        {
            param.parameters.AddRange(IntelligentCLOSubpageViewModel.GetParams());
            dirtyBytesParamItem.props[0].bits.Add(new PropBitsItemType
                { name = DirtyBytesBitsStatusPropNames.DIRTY_BYTE_STATUS_INTELLIGENT_CLO_PROP_NAME, value = 1 });
        }

        if (BasicDeviceCapInfo.support_warm_and_cold_white)
        {
            param.parameters.AddRange(TunableWhiteSubpageViewModel.GetParams());
            dirtyBytesParamItem.props[0].bits.Add(new PropBitsItemType
                { name = DirtyBytesBitsStatusPropNames.DIRTY_BYTE_STATUS_WARM_AND_COLD_WHITE_PROP_NAME, value = 1 });
        }

        // Tunable white is added just above. When both are supported, the tunable-white block
        // therefore comes before DALI setting in the export, the reverse of the queue order in
        // Write.
        if (BasicDeviceCapInfo.support_dali_setting)
        {
            param.parameters.AddRange(DALISettingSubpageViewModel.GetParams());
            dirtyBytesParamItem.props[0].bits.Add(new PropBitsItemType
                { name = DirtyBytesBitsStatusPropNames.DIRTY_BYTE_STATUS_DALI_SETTING_PROP_NAME, value = 1 });
        }
        if (BasicDeviceCapInfo.support_dali_addressing)
        {
            param.parameters.AddRange(DALIAddressingSubpageViewModel.GetParams());
            dirtyBytesParamItem.props[0].bits.Add(new PropBitsItemType
                { name = DirtyBytesBitsStatusPropNames.DIRTY_BYTE_STATUS_DALI_ADDRESSING_PROP_NAME, value = 1 });
        }
        
        if (BasicDeviceCapInfo.support_dali_min_dim_level)
        {
            param.parameters.AddRange(DimmingLimitSubpageViewModel.GetParams());
            dirtyBytesParamItem.props[0].bits.Add(new PropBitsItemType
                { name = DirtyBytesBitsStatusPropNames.DIRTY_BYTE_STATUS_DALI_MIN_DIM_LEVEL_PROP_NAME, value = 1 });
        }
        if (BasicDeviceCapInfo.support_dc_emergency)
        {
            param.parameters.AddRange(DCEmergencySubpageViewModel.GetParams());
            dirtyBytesParamItem.props[0].bits.Add(new PropBitsItemType
                { name = DirtyBytesBitsStatusPropNames.DIRTY_BYTE_STATUS_DC_EMERGENCY_PROP_NAME, value = 1 });
        }
        
        // Diagnostics, dim setting and 0-10V setting are exported without a dirty bit.
        if (BasicDeviceCapInfo.support_diagnostics_read)
        {
            param.parameters.AddRange(DiagnosticsSubpageViewModel.GetParams());
        }
        
        if (BasicDeviceCapInfo.support_lamp_on_time)
        {
            param.parameters.AddRange(LampOnTimeSubpageViewModel.GetParams());
            dirtyBytesParamItem.props[0].bits.Add(new PropBitsItemType
                { name = DirtyBytesBitsStatusPropNames.DIRTY_BYTE_STATUS_LAMP_ON_TIME_PROP_NAME, value = 1 });
        }

        if(BasicDeviceCapInfo.support_corridor)
        {
            param.parameters.AddRange(CorridorSubpageViewModel.GetParams());
            dirtyBytesParamItem.props[0].bits.Add(new PropBitsItemType
                { name = DirtyBytesBitsStatusPropNames.DIRTY_BYTE_STATUS_CORRIDOR_PROP_NAME, value = 1 });
        }

        if(BasicDeviceCapInfo.support_mb1)
        {
            param.parameters.AddRange(MemoryBank01SubpageViewModel.GetParams());
            dirtyBytesParamItem.props[0].bits.Add(new PropBitsItemType
                { name = DirtyBytesBitsStatusPropNames.DIRTY_BYTE_STATUS_MEMORY_BANK_01_PROP_NAME, value = 1 });
        }

        if (BasicDeviceCapInfo.support_mb207)
        {
            param.parameters.AddRange(MemoryBank207SubpageViewModel.GetParams());
            dirtyBytesParamItem.props[0].bits.Add(new PropBitsItemType
                { name = DirtyBytesBitsStatusPropNames.DIRTY_BYTE_STATUS_MEMORY_BANK_207_PROP_NAME, value = 1 });
        }
        
        if(BasicDeviceCapInfo.support_dim_setting)
        {
            param.parameters.AddRange(DimSettingSubpageViewModel.GetParams());
        }

        // Unlike the other pages, 0-10V setting is exported only when its page is checked.
        if (BasicDeviceCapInfo.support_010v_setting && isCheckDimFor010VSetting)
        {
            param.parameters.AddRange(DimSettingFor010VSubpageViewModel.GetParams());
        }
        
        if (BasicDeviceCapInfo.support_luminaire_temperature_protection)
        {
            param.parameters.AddRange(LuminaireTemperatureProtectionSubpageViewModel.GetParams());
            dirtyBytesParamItem.props[0].bits.Add(new PropBitsItemType
                { name = DirtyBytesBitsStatusPropNames.DIRTY_BYTE_STATUS_LUMINAIRE_TEMPERATURE_PROTECTION_PROP_NAME, value = 1 });
        }

        if (BasicDeviceCapInfo.support_ac_amplitude_dimming)
        {
            param.parameters.AddRange(ACAmplitudeDimmingSubpageViewModel.GetParams());
            dirtyBytesParamItem.props[0].bits.Add(new PropBitsItemType
                { name = DirtyBytesBitsStatusPropNames.DIRTY_BYTE_STATUS_AC_AMPLITUDE_DIMMING_PROP_NAME, value = 1 });
        }

        if (BasicDeviceCapInfo.support_end_of_life)
        {
            param.parameters.AddRange(EndOfLifeSubpageViewModel.GetParams());
            dirtyBytesParamItem.props[0].bits.Add(new PropBitsItemType
                { name = DirtyBytesBitsStatusPropNames.DIRTY_BYTE_STATUS_END_OF_LIFE_PROP_NAME, value = 1 });
        }
        
        if (BasicDeviceCapInfo.support_night_energy_saving_mode)
        {
            param.parameters.AddRange(NightEnergySavingModeSubpageViewModel.GetParams());
            dirtyBytesParamItem.props[0].bits.Add(new PropBitsItemType
                { name = DirtyBytesBitsStatusPropNames.DIRTY_BYTE_STATUS_NIGHT_ENERGY_SAVING_MODE_PROP_NAME, value = 1 });
        }
        
        if (BasicDeviceCapInfo.support_integrated_dali_power_supply)
        {
            param.parameters.AddRange(IntegratedDALIPowerSupplySubpageViewModel.GetParams());
            dirtyBytesParamItem.props[0].bits.Add(new PropBitsItemType
                { name = DirtyBytesBitsStatusPropNames.DIRTY_BYTE_STATUS_INTEGRATED_DALI_POWER_SUPPLY_PROP_NAME, value = 1 });
        }
        
        // The password page supplies its own parameter items, and they carry no dirty bit.
        param.parameters.AddRange(PasswordProtectionViewModel.Writing());

        param.parameters.Add(dirtyBytesParamItem);
        
        // A new item is built on each call, so setting selectable here does not affect the item
        // Write builds.
        var checkBytesParamItem = _WriteDirtyBytesCheck();
        checkBytesParamItem.selectable = false;
        param.parameters.Add(checkBytesParamItem);
        // Serialization is the last step. Nothing is written to a tag here.
        return ParametersTypeJsonHelper.ToJsonString(param);
    }

    /// <summary>
    /// These four fixed bytes form the check block that follows the dirty-bytes status, both in
    /// export and in Write.
    /// </summary>
    private ParamItemType _WriteDirtyBytesCheck()
    {
        var props = new List<PropJsonType>();
        props.Add(new PropJsonType { propName = "check_byte_01", value = 0xAA });
        props.Add(new PropJsonType { propName = "check_byte_02", value = 0x55 });
        props.Add(new PropJsonType { propName = "check_byte_03", value = 0x5A });
        props.Add(new PropJsonType { propName = "check_byte_04", value = 0xA5 });

        // The item name is the dirty-bytes check block name, the same name Write targets when it
        // writes these bytes.
        return
            Config.Parameters.WritePropsToParamItem(NFCDataNames.NFC_DATA_ADDR_COMMON_DIRTY_BYTES_CHECK_NAME, "", "",
                props, new List<PropReportItemType>());
    }

    /// <summary>
    /// Only prints a fixed line to the console. It gathers no data.
    /// </summary>
    public void Summary()
    {
        Console.WriteLine("config...summary");
    }

    /// <summary>
    /// Both windows must be set before Write shows its password dialog, which uses _window as its
    /// owner.
    /// </summary>
    public void SetWindow(Avalonia.Controls.Window wnd)
    {
        PasswordProtectionViewModel.Window = wnd;
        _window = wnd;
    }

    /// <summary>
    /// Local mode reads from a zero tag pointer instead of the given tag.
    /// </summary>
    public OptStatus Read(IntPtr pInTag, OptAsyncProgressDelegate progress)
    {
        // This status is returned only by the two early exits. The normal end of the method
        // returns a new status object.
        OptStatus optStatus = new OptStatus { status = OptStatusEnum.OPT_FAILURE };

        bool isLocalMode = mGlobalSetting.LocalMode;
        var nfcDataHandle = mReaderModule;
        // isUpdateAll chains the sections together. It starts true, and any section whose block
        // comes back empty sets it false. Every later section's guard then skips both its read and
        // its progress step.
        bool isUpdateAll = true;

        // readSupportFuncCount is the progress denominator and checkedItemNum the numerator. Each
        // attempted section adds one to the numerator once its reads are done.
        double readSupportFuncCount = 0;
        double checkedItemNum = 0;
        IntPtr readTag = pInTag;

        if (isLocalMode)
        {
            readTag = IntPtr.Zero;
        }
        
        // NOTE:读取设备能力快照，用于判断是否需要全量初始化UI
        // -------------------读取设备能力快照-------------------
        var retDeviceCap = nfcDataHandle.ReadDataByPropName(readTag, mProductMappings.NFCMappingInstancePtr, NFCDataNames.NFC_DATA_ADDR_FUNC_CAPABILITIES_OPTIONS_NAME);
        // An empty capability block ends the read at once, before any page list or flag has
        // changed.
        if (retDeviceCap.Count == 0)
        {
            optStatus.message = "Failed to read basic data.";
            optStatus.status = OptStatusEnum.OPT_FAILURE;
            return optStatus;
        }
        // Only function_bits is taken from the block here, and the rest is parsed in the rebuild
        // below. If the entry is missing, the value stays 0.
        long newFunctionBits = 0;
        retDeviceCap.ForEach(item =>
        {
            if (item.name == "function_bits") newFunctionBits = item.value;
        });

        // The full page and capability rebuild runs only for a different product, or for the same
        // product whose function_bits changed. Otherwise the user's current page selection is
        // kept.
        if ((!isEqualToCurrentProduct) || ((isEqualToCurrentProduct) && (newFunctionBits != BasicDeviceCapInfo.function_bits)))
        {
            // The page lists are bound to the UI. They are cleared and refilled through the UI
            // thread's dispatcher, which Read itself does not run on.
            Avalonia.Threading.Dispatcher.UIThread.Invoke(() =>
            {
                // Clearing both lists resets the select-all baseline, and mSupportFuncCount
                // restarts from zero for the count built below.
                mSupportFuncCount = 0;
                mSupportFunctionPages.Clear();
                mCheckedFunctionPages.Clear();
            });
            // -------------------读取正常初始化的主信息-------------------
            var retDCPropMap = nfcDataHandle.ReadDataByPropName(readTag, mProductMappings.NFCMappingInstancePtr, NFCDataNames.NFC_DATA_ADDR_COMMON_DC_PRODUCT_PROPERTIES_NAME);
            

            // The capability count was already checked above. Here the failure comes from the DC
            // properties read, and it returns before any capability flag is changed.
            if (retDCPropMap.Count == 0 || retDeviceCap.Count == 0)
            {
                optStatus.message = "Failed to read basic data.";
                optStatus.status = OptStatusEnum.OPT_FAILURE;
                return optStatus;
            }

            // The values are cast to int. Names other than the three listed here are ignored.
            retDCPropMap.ForEach(item =>
            {
                if (item.name == "dc_min_current") _DriverBasicProperty.MinCurrent = (int)item.value;
                if (item.name == "dc_max_current") _DriverBasicProperty.MaxCurrent = (int)item.value;
                if (item.name == "dc_max_voltage") _DriverBasicProperty.MaxVoltage = (int)item.value;
            });


            // This starts true, so a capability list without a support_dali_setting entry still
            // enables one of the three dim-mode pages.
            bool isSupport_Dail_Dim_010V_Setting = true;
            // The whole capability parse runs on the UI thread, because it sets IsSupport on bound
            // pages and fills the bound lists. Invoke waits until the parse has finished.
            Avalonia.Threading.Dispatcher.UIThread.Invoke(() =>
            {
                // NOTE:读取设备能力
                retDeviceCap.ForEach(it =>
                {
                    // Names not listed in this switch are skipped, so their BasicDeviceCapInfo
                    // fields keep the values from an earlier read.
                    switch (it.name)
                    {
                        case "support_aoc":
                            // A capability counts as present only when its value is exactly 1.
                            // Both 0 and any other value clear it.
                            BasicDeviceCapInfo.support_aoc = it.value == 1;
                            if (it.value == 1)
                            {
                                mSupportFuncCount += 1;
                                mSupportFunctionPages.Add(FuncPageNameEnums.AOC_PAGE);
                            }

                            // IsSupport is set in both outcomes, so a page hidden for an earlier
                            // device shows again when this one supports it, and the reverse also
                            // holds.
                            AOCSubpageViewModel.IsSupport = it.value == 1;
                            break;
                        // Some capabilities raise the count used for progress but have no page of
                        // their own. Others add 0 and only record the flag.
                        case "support_ztv":
                            BasicDeviceCapInfo.support_ztv = it.value == 1;
                            if (it.value == 1)
                                mSupportFuncCount += 1;
                            break;
                        case "support_clo":
                            BasicDeviceCapInfo.support_clo = it.value == 1;
                            if (it.value == 1)
                            {
                                mSupportFuncCount += 1;
                                mSupportFunctionPages.Add(FuncPageNameEnums.CLO_PAGE);
                            }
                            CLOSubpageViewModel.IsSupport = it.value == 1;
                            break;
                        case "support_intelligent_clo":
                            BasicDeviceCapInfo.support_intelligent_clo = it.value == 1;
                            if (it.value == 1)
                            {
                                mSupportFuncCount += 1;
                                mSupportFunctionPages.Add(FuncPageNameEnums.INTELLIGENT_CLO_PAGE);
                            }
                            IntelligentCLOSubpageViewModel.IsSupport = it.value == 1;
                            break;
                        case "support_dc_emergency":
                            BasicDeviceCapInfo.support_dc_emergency = it.value == 1;
                            if (it.value == 1)
                            {
                                mSupportFuncCount += 1;
                                mSupportFunctionPages.Add(FuncPageNameEnums.DC_EMERGENCY_PAGE);
                            }
                            DCEmergencySubpageViewModel.IsSupport = it.value == 1;
                            break;
                        case "support_lamp_on_time":
                            BasicDeviceCapInfo.support_lamp_on_time = it.value == 1;
                            if (it.value == 1)
                            {
                                mSupportFuncCount += 1;
                                mSupportFunctionPages.Add(FuncPageNameEnums.LAMP_ON_TIME_PAGE);
                            }
                            LampOnTimeSubpageViewModel.IsSupport = it.value == 1;
                            break;
                        case "support_diagnostics_read":
                            BasicDeviceCapInfo.support_diagnostics_read = it.value == 1;
                            if (it.value == 1)
                            {
                                mSupportFuncCount += 1;
                                mSupportFunctionPages.Add(FuncPageNameEnums.DIAGNOSTICS_PAGE);
                            }

                            DiagnosticsSubpageViewModel.IsSupport = it.value == 1;
                            break;
                        case "support_dali_min_dim_level":
                            BasicDeviceCapInfo.support_dali_min_dim_level = it.value == 1;
                            if (it.value == 1)
                            {
                                mSupportFuncCount += 1;
                                mSupportFunctionPages.Add(FuncPageNameEnums.DIMMING_LIMIT_PAGE);
                            }
                            DimmingLimitSubpageViewModel.IsSupport = it.value == 1;
                            break;
                        case "support_warm_and_cold_white":
                            BasicDeviceCapInfo.support_warm_and_cold_white = it.value == 1;
                            if (it.value == 1)
                            {
                                mSupportFuncCount += 1;
                                mSupportFunctionPages.Add(FuncPageNameEnums.TUNABLE_WHITE_PAGE);
                            }

                            TunableWhiteSubpageViewModel.IsSupport = it.value == 1;
                            break;
                        case "support_dali_setting":
                            // This entry does not set a page directly. The flag is resolved after
                            // the loop, together with dali_and_dim_setting_func_flag, because that
                            // value may appear later in the list.
                            isSupport_Dail_Dim_010V_Setting = it.value == 1;
                            break;
                        case "support_dali_addressing":
                            BasicDeviceCapInfo.support_dali_addressing = it.value == 1;
                            if (it.value == 1)
                            {
                                mSupportFuncCount += 1;
                                mSupportFunctionPages.Add(FuncPageNameEnums.DALI_ADDRESSING_PAGE);
                            }

                            DALIAddressingSubpageViewModel.IsSupport = it.value == 1;
                            break;
                        case "support_corridor":
                            BasicDeviceCapInfo.support_corridor = it.value == 1;
                            if (it.value == 1)
                            {
                                mSupportFuncCount += 1;
                                mSupportFunctionPages.Add(FuncPageNameEnums.CORRIDOR_PAGE);
                            }

                            CorridorSubpageViewModel.IsSupport = it.value == 1;
                            break;
                        case "support_aux_power":
                            BasicDeviceCapInfo.support_aux_power = it.value == 1;
                            if (it.value == 1)
                                mSupportFuncCount += 1;
                            break;
                        case "support_start_up_time":
                            BasicDeviceCapInfo.support_start_up_time = it.value == 1;
                            if (it.value == 1)
                            {
                                mSupportFuncCount += 1;
                                mSupportFunctionPages.Add(FuncPageNameEnums.START_UP_TIME_PAGE);
                            }

                            StartUpTimeViewModel.IsSupport = it.value == 1;
                            break;
                        case "support_gtin":
                            BasicDeviceCapInfo.support_gtin = it.value == 1;
                            if (it.value == 1)
                                mSupportFuncCount += 0;
                            break;
                        case "support_mb1":
                            BasicDeviceCapInfo.support_mb1 = it.value == 1;
                            if (it.value == 1)
                            {
                                mSupportFuncCount += 1;
                                mSupportFunctionPages.Add(FuncPageNameEnums.MEMORY_BANK_01_PAGE);
                            }

                            MemoryBank01SubpageViewModel.IsSupport = it.value == 1;
                            break;
                        // The format-4 flag adds one to the progress count. Read performs an extra
                        // Memory Bank 01 block read for it.
                        case "dali_mb1_support_format4":
                            BasicDeviceCapInfo.dali_mb1_support_format4 = it.value == 1;
                            if (it.value == 1)
                                mSupportFuncCount += 1;

                            MemoryBank01SubpageViewModel.IsSupportFormat4 = it.value == 1;
                            break;
                        case "support_mb207":
                            BasicDeviceCapInfo.support_mb207 = it.value == 1;
                            MemoryBank207SubpageViewModel.IsSupport = it.value == 1;
                            if (it.value == 1)
                            {
                                mSupportFuncCount += 1;
                                mSupportFunctionPages.Add(FuncPageNameEnums.MEMORY_BANK_207_PAGE);
                            }
                            break;
                        case "support_dtl":
                            BasicDeviceCapInfo.support_dtl = it.value == 1;
                            if (it.value == 1)
                                mSupportFuncCount += 0;
                            break;
                        case "support_serial_number":
                            BasicDeviceCapInfo.support_serial_number = it.value == 1;
                            if (it.value == 1)
                                mSupportFuncCount += 0;
                            break;
                        case "support_luminaire_temperature_protection":
                            BasicDeviceCapInfo.support_luminaire_temperature_protection = it.value == 1;
                            LuminaireTemperatureProtectionSubpageViewModel.IsSupport = it.value == 1;
                            if (it.value == 1)
                            {
                                mSupportFuncCount += 1;
                                mSupportFunctionPages.Add(FuncPageNameEnums.LUMINAIRE_TEMPERATURE_PROTECTION_PAGE);
                            }
                            break;
                        case "support_ac_amplitude_dimming":
                            BasicDeviceCapInfo.support_ac_amplitude_dimming = it.value == 1;
                            ACAmplitudeDimmingSubpageViewModel.IsSupport = it.value == 1;
                            if (it.value == 1)
                            {
                                mSupportFuncCount += 1;
                                mSupportFunctionPages.Add(FuncPageNameEnums.AC_AMPLITUDE_DIMMING_PAGE);
                            }
                            break;

                        case "support_end_of_life":
                            BasicDeviceCapInfo.support_end_of_life = it.value == 1;
                            EndOfLifeSubpageViewModel.IsSupport = it.value == 1;
                            if (it.value == 1)
                            {
                                mSupportFuncCount += 1;
                                mSupportFunctionPages.Add(FuncPageNameEnums.END_OF_LIFE_PAGE);
                            }
                            break;
                        case "support_night_energy_saving_mode":
                            BasicDeviceCapInfo.support_night_energy_saving_mode = it.value == 1;
                            NightEnergySavingModeSubpageViewModel.IsSupport = it.value == 1;
                            if (it.value == 1)
                            {
                                mSupportFuncCount += 1;
                                mSupportFunctionPages.Add(FuncPageNameEnums.NIGHT_ENERGY_SAVING_MODE_PAGE);
                            }
                            break;

                        case "support_integrated_dali_power_supply":
                            BasicDeviceCapInfo.support_integrated_dali_power_supply = it.value == 1;
                            IntegratedDALIPowerSupplySubpageViewModel.IsSupport = it.value == 1;
                            if (it.value == 1)
                            {
                                mSupportFuncCount += 1;
                                mSupportFunctionPages.Add(FuncPageNameEnums.INTEGRATED_DALI_POWER_SUPPLY_PAGE);
                            }
                            break;
                        case "support_owp":
                            BasicDeviceCapInfo.support_owp = it.value == 1;
                            PasswordProtectionViewModel.IsSupport = it.value == 1;
                            if (it.value == 1)
                                mSupportFuncCount += 0;
                            break;
                        case "function_bits":
                            // The value is stored here so the next Read can compare against it.
                            // This is the only place in this class that updates function_bits.
                            BasicDeviceCapInfo.function_bits = (int)it.value;
                            break;
                        case "is_dim_percentage_limit":
                            BasicDeviceCapInfo.is_dim_percentage_limit = it.value == 1;
                            DimmingLimitSubpageViewModel.Channel01VM.IsDimmingPercentageLimit = it.value == 1;
                            DimmingLimitSubpageViewModel.Channel02VM.IsDimmingPercentageLimit = it.value == 1;
                            // With percentage limits, both channels get a range of 1 to 100
                            // instead of the level range set later during Read.
                            if (BasicDeviceCapInfo.is_dim_percentage_limit)
                            {
                                DimmingLimitSubpageViewModel.UpdateEx(1, 100);
                                DimmingLimitSubpageViewModel.UpdateEx(1, 100, isChannel2: true);
                            }
                            break;
                        case "dali_and_dim_setting_func_flag":
                            // This flag is kept as its raw number. After the loop it picks the dim
                            // page, and in the DC emergency read it feeds the emergency
                            // colour-temperature test.
                            BasicDeviceCapInfo.dali_and_dim_setting_func_flag = (int)it.value;
                            break;
                        case "display_dc_light_level_and_param_locked":
                            // Display flags are pushed to both channel view models, whether or not
                            // the device has a second channel.
                            BasicDeviceCapInfo.display_dc_light_level_and_param_locked = it.value == 1;
                            DCEmergencySubpageViewModel.Channel01VM.DisplayDCLightLevelAndParamLocked = it.value == 1;
                            DCEmergencySubpageViewModel.Channel02VM.DisplayDCLightLevelAndParamLocked = it.value == 1;
                            break;
                        case "display_lock_into_corridor_mode":
                            BasicDeviceCapInfo.display_lock_into_corridor_mode = it.value == 1;
                            CorridorSubpageViewModel.DisplayLockOption = it.value == 1;
                            break;
                        case "display_max_dimming_level":
                            BasicDeviceCapInfo.display_max_dimming_level = it.value == 1;
                            DimmingLimitSubpageViewModel.Channel01VM.DisplayMaximiumDimmingLimit = it.value == 1;
                            DimmingLimitSubpageViewModel.Channel02VM.DisplayMaximiumDimmingLimit = it.value == 1;
                            break;
                        case "dt8_with_channel2":
                            BasicDeviceCapInfo.dt8_with_channel2 = it.value == 1;
                            break;
                    }
                });

                // Exactly one of DALI setting, dim setting or 0-10V setting is enabled. BLE
                // products always get dim setting. Otherwise flag 0 or 1 gives DALI, 2 gives dim
                // and 3 gives 0-10V. Any other value enables none of them but still adds to the
                // count.
                if (isSupport_Dail_Dim_010V_Setting)
                {
                    mSupportFuncCount += 1;
                    int dimModeFlags = BasicDeviceCapInfo.dali_and_dim_setting_func_flag;
                    // The BLE test uses NewProduct, which Update set, and not data from this tag.
                    if (BLEProductList.IsBLEProduct(NewProduct.IdentModel.DeviceType, NewProduct.IdentModel.DeviceSubType))
                    {
                        BasicDeviceCapInfo.support_010v_setting = false;
                        BasicDeviceCapInfo.support_dim_setting = true;
                        BasicDeviceCapInfo.support_dali_setting = false;
                        mSupportFunctionPages.Add(FuncPageNameEnums.DIM_SETTING_PAGE);

                        DimSettingFor010VSubpageViewModel.IsSupport = false;
                        DimSettingSubpageViewModel.IsSupport = true;
                        DALISettingSubpageViewModel.IsSupport = false;
                    }
                    else
                    {
                        // Example: flag 1 enables only DALI setting, and flag 3 enables only
                        // 0-10V. A flag of 4 leaves the three support flags and IsSupport values
                        // as they were, while the count still rises by one.
                        if (dimModeFlags == 0 || dimModeFlags == 1)
                        {
                            // DALI Setting
                            BasicDeviceCapInfo.support_010v_setting = false;
                            BasicDeviceCapInfo.support_dali_setting = true;
                            BasicDeviceCapInfo.support_dim_setting = false;
                            mSupportFunctionPages.Add(FuncPageNameEnums.DALI_SETTING_PAGE);

                            DimSettingFor010VSubpageViewModel.IsSupport = false;
                            DALISettingSubpageViewModel.IsSupport = true;
                            DimSettingSubpageViewModel.IsSupport = false;
                        }
                        else if (dimModeFlags == 2)
                        {
                            // DIM Setting
                            BasicDeviceCapInfo.support_010v_setting = false;
                            BasicDeviceCapInfo.support_dim_setting = true;
                            BasicDeviceCapInfo.support_dali_setting = false;
                            mSupportFunctionPages.Add(FuncPageNameEnums.DIM_SETTING_PAGE);

                            DimSettingFor010VSubpageViewModel.IsSupport = false;
                            DimSettingSubpageViewModel.IsSupport = true;
                            DALISettingSubpageViewModel.IsSupport = false;
                        }
                        else if (dimModeFlags == 3)
                        {
                            // 010V Setting
                            BasicDeviceCapInfo.support_010v_setting = true;
                            BasicDeviceCapInfo.support_dim_setting = false;
                            BasicDeviceCapInfo.support_dali_setting = false;
                            mSupportFunctionPages.Add(FuncPageNameEnums.DIM_FOR_010V_SETTING_PAGE);

                            DimSettingFor010VSubpageViewModel.IsSupport = true;
                            DimSettingSubpageViewModel.IsSupport = false;
                            DALISettingSubpageViewModel.IsSupport = false;
                        }
                    }
                }
                else
                {
                    // When support_dali_setting is not 1, all three flags and pages are turned off
                    // and the count is not raised.
                    BasicDeviceCapInfo.support_dali_setting = false;
                    BasicDeviceCapInfo.support_dim_setting = false;
                    BasicDeviceCapInfo.support_010v_setting = false;

                    DALISettingSubpageViewModel.IsSupport = false;
                    DimSettingSubpageViewModel.IsSupport = false;
                    DimSettingFor010VSubpageViewModel.IsSupport = false;
                }

                // The OEM page is listed only when password protection is supported. It adds no
                // progress step.
                if (PasswordProtectionViewModel.IsSupport)
                {
                    mSupportFunctionPages.Add(FuncPageNameEnums.OEM_PROTECTION);
                }

                // UpdateSelectedAll(true) runs its setters before the list is sorted. Each setter
                // re-sorts and de-duplicates the checked list through UpdateCheckedPages. The
                // explicit copy afterwards leaves both lists equal and sorted.
                UpdateSelectedAll(true);
                // This callback is invoked without a null check. It must be assigned before the
                // first full read.
                CallBackAutoUpdateAllDelegate.Invoke(true, mSupportFunctionPages.Count);
                // The captured local is written inside the UI-thread delegate. Invoke returns only
                // after the delegate has run, so the value is in place for the reads that follow.
                readSupportFuncCount = mSupportFuncCount;
                
                // Sorting makes the supported list comparable with the checked list, which
                // UpdateCheckedPages already keeps sorted.
                mSupportFunctionPages.Sort();
                mCheckedFunctionPages.Clear();
                mCheckedFunctionPages.AddRange(mSupportFunctionPages);
            });
        }
        else
        {
            // On an unchanged product, the progress total is the number of checked pages. One is
            // added for the extra format-4 Memory Bank 01 read.
            readSupportFuncCount = mCheckedFunctionPages.Count;
            // Example: checked {CLO, MEMORY_BANK_01} with format 4 supported gives a progress
            // total of 3.
            mCheckedFunctionPages.ForEach(page =>
            {
                if (page == FuncPageNameEnums.MEMORY_BANK_01_PAGE && BasicDeviceCapInfo.dali_mb1_support_format4)
                    readSupportFuncCount += 1;
            });
        }
        
        // The password block is read in both branches, and whether or not the OEM page is checked.
        var retPwdProps = nfcDataHandle.ReadDataByPropName(readTag, mProductMappings.NFCMappingInstancePtr, NFCDataNames.NFC_DATA_FUNC_PASSWORD_PROTECTION);
        // The password block is applied only if the device supports protection. The typed password
        // is cleared so it is never reused from a previous tag.
        if (retPwdProps != null && retPwdProps.Count > 0 && PasswordProtectionViewModel.IsSupport)
        {
            var propItem = Config.Parameters.MappingToParamItem(NFCDataNames.NFC_DATA_FUNC_PASSWORD_PROTECTION, "Password Protection", retPwdProps, new List<PropReportItemType>());
            if (propItem != null)
            {
                // The capability flags reach the password page before Reading applies the block,
                // so the page sees them when the block's values are applied.
                PasswordProtectionViewModel.SetFunctionsEnable(BasicDeviceCapInfo);
                PasswordProtectionViewModel.Reading(propItem);
                PasswordProtectionViewModel.ClearPassword();
                // checkedItemNum is still 0 at this point, so this call reports 0 percent.
                progress((int)(checkedItemNum / readSupportFuncCount * 100));
            }
        }

        // Two-channel reading is keyed on warm/cold white support. It decides both the block
        // labels and whether the second-channel blocks are read.
        bool WithChannel2 = BasicDeviceCapInfo.support_warm_and_cold_white;
        // NOTE:OEM页面
        if (isUpdateAll && BasicDeviceCapInfo.support_mb1 && isCheckMemoryBank01)
        {
            // Example: with a total of 4, a successful read here reports 25. A failed read also
            // reports 25 but stops every later section.
            var vs = nfcDataHandle.ReadDataByPropName(readTag, mProductMappings.NFCMappingInstancePtr,
                NFCDataNames.NFC_DATA_ADDR_FUNC_MEMORY_BANK_01_NAME);
            if (vs.Count > 0)
            {
                var _mb1Props = Config.Parameters.MappingToParamItem(
                    NFCDataNames.NFC_DATA_ADDR_FUNC_MEMORY_BANK_01_NAME, "Memory Bank 01", vs, new List<PropReportItemType>());
                Avalonia.Threading.Dispatcher.UIThread.Invoke(() =>
                {
                    MemoryBank01SubpageViewModel.Update(_mb1Props);
                });
                isUpdateAll = true;
            }
            else
            {
                isUpdateAll = false;
            }

            checkedItemNum += 1;
            progress((int)(checkedItemNum / readSupportFuncCount * 100));
        }
        
        // Needs the main Memory Bank 01 read to have succeeded, because isUpdateAll is tested
        // first. Its progress step is the extra one counted for format 4.
        if (isUpdateAll && BasicDeviceCapInfo.support_mb1 && BasicDeviceCapInfo.dali_mb1_support_format4 && isCheckMemoryBank01)
        {
            var vs = nfcDataHandle.ReadDataByPropName(readTag, mProductMappings.NFCMappingInstancePtr, NFCDataNames.NFC_DATA_ADDR_FUNC_MEMORY_BANK_01_LIGHT_DISTRIBUTION_NAME);
            if (vs.Count > 0)
            {
                var retProps = Config.Parameters.MappingToParamItem(
                    NFCDataNames.NFC_DATA_ADDR_FUNC_MEMORY_BANK_01_LIGHT_DISTRIBUTION_NAME, "Memory Bank 01 Light Distribution", vs, new List<PropReportItemType>());
                Avalonia.Threading.Dispatcher.UIThread.Invoke(() =>
                {
                    MemoryBank01SubpageViewModel.UpdateEx(retProps);
                });
                isUpdateAll = true;
            }
            else
            {
                isUpdateAll = false;
            }

            checkedItemNum += 1;
            progress((int)(checkedItemNum / readSupportFuncCount * 100));
        }

        // The Memory Bank 207 block is read under its own name, and the page's title does not
        // affect which block is read.
        if (isUpdateAll && BasicDeviceCapInfo.support_mb207 && isCheckMemoryBank207)
        {
            var vs = nfcDataHandle.ReadDataByPropName(readTag, mProductMappings.NFCMappingInstancePtr,
                NFCDataNames.NFC_DATA_ADDR_FUNC_MEMORY_BANK_207_NAME);
            if (vs.Count > 0)
            {
                var retProps = Config.Parameters.MappingToParamItem(
                    NFCDataNames.NFC_DATA_ADDR_FUNC_MEMORY_BANK_207_NAME, "Memory Bank 207", vs, new List<PropReportItemType>());
                Avalonia.Threading.Dispatcher.UIThread.Invoke(() =>
                {
                    MemoryBank207SubpageViewModel.Update(retProps);
                });
                isUpdateAll = true;
            }
            else
            {
                isUpdateAll = false;
            }

            checkedItemNum += 1;
            progress((int)(checkedItemNum / readSupportFuncCount * 100));
        }
        
        if (isUpdateAll && BasicDeviceCapInfo.support_aoc && isCheckAOC)
        {
            // This variant stores AOC data under a different block name. The same name must be
            // used for reading and for mapping.
            bool isVariantCM9D3A01 = CM9D3A01ProductList.IsCM9D3A01Product(NewProduct.IdentModel.DeviceType, NewProduct.IdentModel.DeviceSubType);
            // Example: a CM9D3A01 product reads and maps the variant block, and any other product
            // uses the normal AOC block name.
            string dataName = NFCDataNames.NFC_DATA_ADDR_FUNC_AOC_NAME;
            if (isVariantCM9D3A01)
            {
                dataName = NFCDataNames.NFC_DATA_ADDR_FUNC_AOC_VARIANT_01_NAME;
            }
            var retAOCData = nfcDataHandle.ReadDataByPropName(readTag, mProductMappings.NFCMappingInstancePtr,
                dataName);
            if (retAOCData.Count > 0)
            {
                // Unlike the other sections, this update is posted asynchronously. The AOC page
                // may update after Read has already returned.
                Avalonia.Threading.Dispatcher.UIThread.InvokeAsync(() =>
                {
                    // The product and the current range are set before Update, so the page has
                    // them when it applies the block.
                    AOCSubpageViewModel.SetProduct(NewProduct);
                    AOCSubpageViewModel.MinCurrent = _DriverBasicProperty.MinCurrent;
                    AOCSubpageViewModel.MaxCurrent = _DriverBasicProperty.MaxCurrent;
                    var _aocProps =
                        Config.Parameters.MappingToParamItem(dataName,
                            "AOC", retAOCData, new List<PropReportItemType>());
                    AOCSubpageViewModel.Update(_aocProps);
                });
                // Here isUpdateAll reflects only that data arrived. The posted page update may not
                // have run yet.
                isUpdateAll = true;
            }
            else
            {
                isUpdateAll = false;
            }
            
            checkedItemNum += 1;
            progress((int)(checkedItemNum / readSupportFuncCount * 100));
        }
        
        // Intelligent CLO has a single block and no channel label. It is read before plain CLO.
        if (isUpdateAll && BasicDeviceCapInfo.support_intelligent_clo && isCheckIntelligentCLO)
        {
            var itemObjects = nfcDataHandle.ReadDataByPropName(readTag, mProductMappings.NFCMappingInstancePtr,
                NFCDataNames.NFC_DATA_ADDR_FUNC_INTELLIGENT_CLO_NAME);
            if (itemObjects.Count > 0)
            {
                isUpdateAll = true;
                var _intelligentCLOProps =
                    Config.Parameters.MappingToParamItem(NFCDataNames.NFC_DATA_ADDR_FUNC_INTELLIGENT_CLO_NAME,"Intelligent CLO", itemObjects, new List<PropReportItemType>());
                Avalonia.Threading.Dispatcher.UIThread.Invoke(() =>
                {
                    IntelligentCLOSubpageViewModel.Update(_intelligentCLOProps);
                });
            }
            else
            {
                isUpdateAll = false;
            }
            
            checkedItemNum += 1;
            progress((int)(checkedItemNum / readSupportFuncCount * 100));
        }

        if (isUpdateAll && BasicDeviceCapInfo.support_clo && isCheckCLO)
        {
            var itemObjects = nfcDataHandle.ReadDataByPropName(readTag, mProductMappings.NFCMappingInstancePtr,
                NFCDataNames.NFC_DATA_ADDR_FUNC_CLO_NAME);
            if (itemObjects.Count > 0)
            {
                isUpdateAll = true;
                // With warm/cold white support, the first block is labelled as channel 1 even when
                // the second channel is not read.
                var _cloProps =
                    Config.Parameters.MappingToParamItem(NFCDataNames.NFC_DATA_ADDR_FUNC_CLO_NAME,
                        WithChannel2 ? "CLO (Channel 01)" : "CLO", itemObjects, new List<PropReportItemType>());
                Avalonia.Threading.Dispatcher.UIThread.Invoke(() =>
                {
                    CLOSubpageViewModel.Update(_cloProps); 
                });
            }
            else
            {
                isUpdateAll = false;
            }

            // The CLO second channel is read only when the tunable-white page is also checked. A
            // failed read here overrides the first channel's success.
            if (BasicDeviceCapInfo.support_warm_and_cold_white && isCheckTunableWhite)
            {
                var itemObjects2 = nfcDataHandle.ReadDataByPropName(readTag, mProductMappings.NFCMappingInstancePtr,
                    NFCDataNames.NFC_DATA_ADDR_FUNC_CLO2_NAME);
                if (itemObjects2.Count > 0)
                {
                    isUpdateAll = true;
                    var _cloProps =
                        Config.Parameters.MappingToParamItem(NFCDataNames.NFC_DATA_ADDR_FUNC_CLO2_NAME,
                            "CLO (Channel 02)", itemObjects2, new List<PropReportItemType>());
                    Avalonia.Threading.Dispatcher.UIThread.Invoke(() =>
                    {
                        CLOSubpageViewModel.Update(_cloProps, isChannel2: true);
                    });
                }
                else
                {
                    isUpdateAll = false;
                }
            }
            
            // The two CLO blocks together count as one progress step.
            checkedItemNum += 1;
            progress((int)(checkedItemNum / readSupportFuncCount * 100));
        }

        // Corridor has a single block, and its lock-option display was set earlier by the
        // capability parse.
        if (isUpdateAll && BasicDeviceCapInfo.support_corridor && isCheckCorridor)
        {
            var itemObjects = nfcDataHandle.ReadDataByPropName(readTag, mProductMappings.NFCMappingInstancePtr,
                NFCDataNames.NFC_DATA_ADDR_FUNC_CORRIDOR_NAME);
            if (itemObjects.Count > 0)
            {
                isUpdateAll = true;
                var _retProps =
                    Config.Parameters.MappingToParamItem(NFCDataNames.NFC_DATA_ADDR_FUNC_CORRIDOR_NAME, "Corridor", itemObjects, new List<PropReportItemType>());
                Avalonia.Threading.Dispatcher.UIThread.Invoke(() =>
                {
                    CorridorSubpageViewModel.Update(_retProps);
                });
            }
            else
            {
                isUpdateAll = false;
            }
            
            checkedItemNum += 1;
            progress((int)(checkedItemNum / readSupportFuncCount * 100));
        }

        // Start-up time has a single block, updated on the UI thread like most sections.
        if (isUpdateAll && BasicDeviceCapInfo.support_start_up_time && isCheckStartUpTime)
        {
            var itemObjects = nfcDataHandle.ReadDataByPropName(readTag, mProductMappings.NFCMappingInstancePtr,
                NFCDataNames.NFC_DATA_ADDR_FUNC_START_UP_TIME_NAME);
            if (itemObjects.Count > 0)
            {
                isUpdateAll = true;
                var _retProps =
                    Config.Parameters.MappingToParamItem(NFCDataNames.NFC_DATA_ADDR_FUNC_START_UP_TIME_NAME, "Start Up Time", itemObjects, new List<PropReportItemType>());
                Avalonia.Threading.Dispatcher.UIThread.Invoke(() =>
                {
                    StartUpTimeViewModel.Update(_retProps);
                });
            }
            else
            {
                isUpdateAll = false;
            }
            
            checkedItemNum += 1;
            progress((int)(checkedItemNum / readSupportFuncCount * 100));
        }

        if (isUpdateAll && BasicDeviceCapInfo.support_dc_emergency && isCheckDcEmergency)
        {
            // DC emergency reads the same diagnostics-set block as lamp-on time. Each page picks
            // its own fields from it.
            var itemObjects = nfcDataHandle.ReadDataByPropName(readTag, mProductMappings.NFCMappingInstancePtr,
                NFCDataNames.NFC_DATA_ADDR_FUNC_DIAGNOSTICS_SET_NAME);
            if (itemObjects.Count > 0)
            {
                isUpdateAll = true;
                var _retProps =
                    Config.Parameters.MappingToParamItem(
                        NFCDataNames.NFC_DATA_ADDR_FUNC_DIAGNOSTICS_SET_NAME,
                        WithChannel2 ? "DC Emergency (Channel 01)" : "DC Emergency", itemObjects,
                        new List<PropReportItemType>());
                Avalonia.Threading.Dispatcher.UIThread.Invoke(() =>
                {
                    DCEmergencySubpageViewModel.Update(_retProps);
                });
            }
            else
            {
                isUpdateAll = false;
            }

            // Unlike CLO, the second DC emergency channel is read whenever warm/cold white is
            // supported, without checking the tunable-white page.
            if (BasicDeviceCapInfo.support_warm_and_cold_white)
            {
                var retProps2 = nfcDataHandle.ReadDataByPropName(readTag, mProductMappings.NFCMappingInstancePtr,
                    NFCDataNames.NFC_DATA_ADDR_FUNC_DIAGNOSTICS_SET2_NAME);
                if (retProps2.Count > 0)
                {
                    var _retProps =
                        Config.Parameters.MappingToParamItem(
                            NFCDataNames.NFC_DATA_ADDR_FUNC_DIAGNOSTICS_SET2_NAME,
                            "DC Emergency (Channel 02)", retProps2,
                            new List<PropReportItemType>());
                    Avalonia.Threading.Dispatcher.UIThread.Invoke(() =>
                    {
                        DCEmergencySubpageViewModel.Update(_retProps, true);
                    });
                    isUpdateAll = true;
                }
                else
                {
                    isUpdateAll = false;
                }
            }

            // Emergency colour temperature needs warm/cold white and dim flag 0. It also needs
            // firmware version 10.30 or later.
            bool isSupportEmergencyColorTemperature = BasicDeviceCapInfo.support_warm_and_cold_white 
                && BasicDeviceCapInfo.dali_and_dim_setting_func_flag == 0 
                && (NewProduct.IdentModel.FirmwareVersionMajor > 10 || (NewProduct.IdentModel.FirmwareVersionMajor == 10 && NewProduct.IdentModel.FirmwareVersionMinor >= 30));
            // Example: firmware 10.29 gives false, while 10.30 and 11.0 give true, provided the
            // other two conditions hold. These two flags are set on the calling thread, not
            // through the dispatcher.
            DCEmergencySubpageViewModel.Channel01VM.IsSupportEmergencyColorTemperature = isSupportEmergencyColorTemperature;
            DCEmergencySubpageViewModel.Channel02VM.IsSupportEmergencyColorTemperature = isSupportEmergencyColorTemperature;
            
            checkedItemNum += 1;
            progress((int)(checkedItemNum / readSupportFuncCount * 100));
        }


        if (isUpdateAll && BasicDeviceCapInfo.support_diagnostics_read && isCheckDiagnostics)
        {
            var itemObjects = nfcDataHandle.ReadDataByPropName(readTag, mProductMappings.NFCMappingInstancePtr,
                NFCDataNames.NFC_DATA_ADDR_FUNC_DIAGNOSTICS_READ_NAME);
            if (itemObjects.Count > 0)
            {
                isUpdateAll = true;
                var _retProps =
                    Config.Parameters.MappingToParamItem(
                        NFCDataNames.NFC_DATA_ADDR_FUNC_DIAGNOSTICS_READ_NAME,
                        WithChannel2 ? "Diagnostics (Channel 01)" : "Diagnostics", itemObjects,
                        new List<PropReportItemType>());
                Avalonia.Threading.Dispatcher.UIThread.Invoke(() =>
                {
                    DiagnosticsSubpageViewModel.Update(_retProps);
                });
            }
            else
            {
                isUpdateAll = false;
            }

            // The second-channel result decides isUpdateAll, whatever the first block returned.
            if (BasicDeviceCapInfo.support_warm_and_cold_white)
            {
                var retProps2 = nfcDataHandle.ReadDataByPropName(readTag, mProductMappings.NFCMappingInstancePtr,
                    NFCDataNames.NFC_DATA_ADDR_FUNC_DIAGNOSTICS_READ2_NAME);
                if (retProps2.Count > 0)
                {
                    var _retProps =
                        Config.Parameters.MappingToParamItem(
                            NFCDataNames.NFC_DATA_ADDR_FUNC_DIAGNOSTICS_READ2_NAME,
                            "Diagnostics (Channel 02)", retProps2,
                            new List<PropReportItemType>());
                    Avalonia.Threading.Dispatcher.UIThread.Invoke(() =>
                    {
                        DiagnosticsSubpageViewModel.Update(_retProps, true);
                    });
                    isUpdateAll = true;
                }
                else
                {
                    isUpdateAll = false;
                }
            }
            
            checkedItemNum += 1;
            progress((int)(checkedItemNum / readSupportFuncCount * 100));
        }

        if (isUpdateAll && BasicDeviceCapInfo.support_lamp_on_time && isCheckLampOnTime)
        {
            // The same variant test as in the AOC section. It picks the block name here and,
            // further down, skips the second channel.
            bool isVariantCM9D3A01 = CM9D3A01ProductList.IsCM9D3A01Product(NewProduct.IdentModel.DeviceType, NewProduct.IdentModel.DeviceSubType);
            string dataName = NFCDataNames.NFC_DATA_ADDR_FUNC_DIAGNOSTICS_SET_NAME;
            // This variant stores lamp-on time under another block name and shows a single
            // channel. The second-channel read below is skipped for it.
            if (isVariantCM9D3A01)
            {
                dataName = NFCDataNames.NFC_DATA_ADDR_FUNC_DIAGNOSTICS_SET_VARIANT_01_NAME;
            }
            var resData = nfcDataHandle.ReadDataByPropName(readTag, mProductMappings.NFCMappingInstancePtr,
                dataName);
            if (resData.Count > 0)
            {
                // Mapping happens inside the UI delegate for this section, and resData and
                // dataName are captured for use there.
                Avalonia.Threading.Dispatcher.UIThread.Invoke(() =>
                {
                    var _retProps =
                        Config.Parameters.MappingToParamItem(
                            dataName,
                            WithChannel2 ? "Lamp On Time (Channel 01)" : "Lamp On Time", resData,
                            new List<PropReportItemType>());
                    // The variant is reset to normal before each update, so a tag read earlier
                    // does not leave its variant on the page.
                    LampOnTimeSubpageViewModel.SetVariantVersion(LampOnTimeChannelViewModel.VARIANT_VERSION_FOR_NORMAL);
                    if (isVariantCM9D3A01)
                    {
                        LampOnTimeSubpageViewModel.SetVariantVersion(LampOnTimeChannelViewModel.VARIANT_VERSION_FOR_CM9D3A01);
                        LampOnTimeSubpageViewModel.WithTwoChannel = false;
                    }
                    LampOnTimeSubpageViewModel.Update(_retProps);
                });
                isUpdateAll = true;
            }
            else
            {
                isUpdateAll = false;
            }

            if (!isVariantCM9D3A01)
            {
                if (BasicDeviceCapInfo.support_warm_and_cold_white)
                {
                    var retProps2 = nfcDataHandle.ReadDataByPropName(readTag, mProductMappings.NFCMappingInstancePtr,
                        NFCDataNames.NFC_DATA_ADDR_FUNC_DIAGNOSTICS_SET2_NAME);
                    if (retProps2.Count > 0)
                    {
                        var _retProps =
                            Config.Parameters.MappingToParamItem(
                                NFCDataNames.NFC_DATA_ADDR_FUNC_DIAGNOSTICS_SET2_NAME,
                                "Lamp On Time (Channel 02)", retProps2,
                                new List<PropReportItemType>());
                        Avalonia.Threading.Dispatcher.UIThread.Invoke(() =>
                        {
                            LampOnTimeSubpageViewModel.Update(_retProps, true);
                        });
                        isUpdateAll = true;
                    }
                    else
                    {
                        isUpdateAll = false;
                    }
                }
            }
            
            checkedItemNum += 1;
            progress((int)(checkedItemNum / readSupportFuncCount * 100));
        }

        // The DALI setting section runs before the dimming-limit section. The dimming limits below
        // read the curves that this section leaves on the DALI setting page.
        if (isUpdateAll && BasicDeviceCapInfo.support_dali_setting && isCheckDaliSetting)
        {
            var itemObjects = nfcDataHandle.ReadDataByPropName(readTag, mProductMappings.NFCMappingInstancePtr,
                NFCDataNames.NFC_DATA_ADDR_FUNC_DALI_SETTING_NAME);
            if (itemObjects.Count > 0)
            {
                isUpdateAll = true;
                var _daliProps = Config.Parameters.MappingToParamItem(
                    NFCDataNames.NFC_DATA_ADDR_FUNC_DALI_SETTING_NAME,
                    WithChannel2 ? "DALI Setting (Channel 01)" : "DALI Setting", itemObjects,
                    new List<PropReportItemType>());
                Avalonia.Threading.Dispatcher.UIThread.Invoke(() =>
                {
                    // The product is passed before the props, so the page can set its
                    // product-dependent state before values are applied.
                    DALISettingSubpageViewModel.Update(NewProduct);
                    DALISettingSubpageViewModel.Update(_daliProps);
                });
            }
            else
            {
                isUpdateAll = false;
            }

            // Without warm/cold white, the second block is not read and isUpdateAll keeps the
            // result of the first block.
            if (BasicDeviceCapInfo.support_warm_and_cold_white)
            {
                var itemObjects2 = nfcDataHandle.ReadDataByPropName(readTag, mProductMappings.NFCMappingInstancePtr,
                    NFCDataNames.NFC_DATA_ADDR_FUNC_DALI_SETTING2_NAME);
                if (itemObjects2.Count > 0)
                {
                    isUpdateAll = true;
                    var _daliProps = Config.Parameters.MappingToParamItem(
                        NFCDataNames.NFC_DATA_ADDR_FUNC_DALI_SETTING2_NAME,
                        "DALI Setting (Channel 02)", itemObjects2, new List<PropReportItemType>());
                    Avalonia.Threading.Dispatcher.UIThread.Invoke(() =>
                    {
                        DALISettingSubpageViewModel.Update(_daliProps, true);
                    });
                }
                else
                {
                    isUpdateAll = false;
                }
            }
            else
            {
                // Without warm/cold white, colour-temperature fields are hidden on both channels.
                Avalonia.Threading.Dispatcher.UIThread.Invoke(() =>
                {
                    DALISettingSubpageViewModel.Channel01VM.ShowCT = false;
                    DALISettingSubpageViewModel.Channel02VM.ShowCT = false;
                });
            }
            
            // Both DALI setting blocks share one progress step.
            checkedItemNum += 1;
            progress((int)(checkedItemNum / readSupportFuncCount * 100));
        }

        if (isUpdateAll && BasicDeviceCapInfo.support_dali_min_dim_level && isCheckDimmingLimit)
        {
            var itemObjects = nfcDataHandle.ReadDataByPropName(readTag, mProductMappings.NFCMappingInstancePtr,
                NFCDataNames.NFC_DATA_ADDR_FUNC_DIMMING_PERCENTAGE_LIMIT_NAME);
            if (itemObjects.Count > 0)
            {
                isUpdateAll = true;
                var _dimProps = Config.Parameters.MappingToParamItem(
                    NFCDataNames.NFC_DATA_ADDR_FUNC_DIMMING_PERCENTAGE_LIMIT_NAME,
                    WithChannel2 ? "Dimming Limit (Channel 01)" : "Dimming Limit", itemObjects,
                    new List<PropReportItemType>());
                Avalonia.Threading.Dispatcher.UIThread.Invoke(() =>
                {
                    DimmingLimitSubpageViewModel.Update(_dimProps);
                    // For level-based limits, the allowed minimum depends on the channel's dimming
                    // curve. Curve 0 uses the product's log minimum and other curves use its
                    // linear minimum. The fallbacks 85 and 3 apply when no feature entry is found.
                    // The upper bound is 254.
                    if (!BasicDeviceCapInfo.is_dim_percentage_limit)
                    {
                        // The feature lookup runs inside the UI delegate on every read.
                        var f = mProductFeatures.Find<DALIExtensionsDMO>(NewProduct.IdentModel.DeviceType, NewProduct.IdentModel.DeviceSubType);
                        // If driver type or subtype is 0, the ranges set by the page's own Update
                        // are left unchanged.
                        if (f?.driver_type == 0 || f?.driver_subtype == 0)
                        {
                        }else
                        {
                            // The curve comes from the DALI setting page. If this Read skipped its
                            // DALI setting section, the page's previous curve is used.
                            if (DALISettingSubpageViewModel.Channel01VM.AlogrithmCurve == 0)
                            {
                                // Example: curve 0 with a feature entry whose log_min_level is 120
                                // sets both Min values to 120 and both Max values to 254.
                                DimmingLimitSubpageViewModel.Channel01VM.MinLevelLimitVM.Min = f?.extensions.log_min_level ?? 85;
                                DimmingLimitSubpageViewModel.Channel01VM.MinLevelLimitVM.Max = 254;
                                DimmingLimitSubpageViewModel.Channel01VM.MaxLevelLimitVM.Min = f?.extensions.log_min_level ?? 85;
                                DimmingLimitSubpageViewModel.Channel01VM.MaxLevelLimitVM.Max = 254;
                            }
                            else
                            {
                                DimmingLimitSubpageViewModel.Channel01VM.MinLevelLimitVM.Min = f?.extensions.linear_min_level ?? 3;
                                DimmingLimitSubpageViewModel.Channel01VM.MinLevelLimitVM.Max = 254;
                                DimmingLimitSubpageViewModel.Channel01VM.MaxLevelLimitVM.Min = f?.extensions.linear_min_level ?? 3;
                                DimmingLimitSubpageViewModel.Channel01VM.MaxLevelLimitVM.Max = 254;
                            }
                        }
                        
                    }
                });
            }
            else
            {
                isUpdateAll = false;
            }

            // The second channel sets only the Min values. Max values are kept from the page's own
            // update.
            if (isUpdateAll && BasicDeviceCapInfo.support_warm_and_cold_white)
            {
                // This guard also tests isUpdateAll, so a failed first block skips the second
                // read.
                var retData = nfcDataHandle.ReadDataByPropName(readTag, mProductMappings.NFCMappingInstancePtr,
                    NFCDataNames.NFC_DATA_ADDR_FUNC_DIMMING_PERCENTAGE_LIMIT2_NAME);
                if (retData.Count > 0)
                {
                    Avalonia.Threading.Dispatcher.UIThread.Invoke(() =>
                    {
                        var _retProps =
                            Config.Parameters.MappingToParamItem(
                                NFCDataNames.NFC_DATA_ADDR_FUNC_DIMMING_PERCENTAGE_LIMIT2_NAME,
                                "Dimming Limit (Channel 02)", retData, new List<PropReportItemType>());
                        DimmingLimitSubpageViewModel.Update(_retProps, true);
                        if (!BasicDeviceCapInfo.is_dim_percentage_limit)
                        {
                            var f = mProductFeatures.Find<DALIExtensionsDMO>(NewProduct.IdentModel.DeviceType, NewProduct.IdentModel.DeviceSubType);
                            // Unlike the first channel, this branch applies the curve-based
                            // minimum without testing driver type or subtype.
                            if (DALISettingSubpageViewModel.Channel02VM.AlogrithmCurve == 0)
                            {
                                DimmingLimitSubpageViewModel.Channel02VM.MinLevelLimitVM.Min = f?.extensions.log_min_level ?? 85;
                                DimmingLimitSubpageViewModel.Channel02VM.MaxLevelLimitVM.Min = f?.extensions.log_min_level ?? 85;
                            }
                            else
                            {
                                DimmingLimitSubpageViewModel.Channel02VM.MinLevelLimitVM.Min = f?.extensions.linear_min_level ?? 3;
                                DimmingLimitSubpageViewModel.Channel02VM.MaxLevelLimitVM.Min = f?.extensions.linear_min_level ?? 3;
                            }
                        }
                    });
                    isUpdateAll = true;
                }
                else
                {
                    isUpdateAll = false;
                }
            }
            
            checkedItemNum += 1;
            progress((int)(checkedItemNum / readSupportFuncCount * 100));
        }

        if (isUpdateAll && BasicDeviceCapInfo.support_dali_addressing && isCheckDaliAddressing)
        {
            var resData = nfcDataHandle.ReadDataByPropName(readTag, mProductMappings.NFCMappingInstancePtr,
                NFCDataNames.NFC_DATA_ADDR_FUNC_DALI_ADDRESSING_NAME);
            if (resData.Count > 0)
            {
                Avalonia.Threading.Dispatcher.UIThread.Invoke(() =>
                {
                    var _retProps =
                        Config.Parameters.MappingToParamItem(NFCDataNames.NFC_DATA_ADDR_FUNC_DALI_ADDRESSING_NAME,
                            "DALI Addressing", resData, new List<PropReportItemType>());
                    // Addressing has a single block. With warm/cold white, the same props are
                    // applied to channel 2 as well.
                    DALIAddressingSubpageViewModel.Update(_retProps);
                    // Example: with warm/cold white, one addressing read updates channel 1 and
                    // channel 2 with the same props.
                    if (BasicDeviceCapInfo.support_warm_and_cold_white)
                    {
                        DALIAddressingSubpageViewModel.Update(_retProps, true);
                    }
                });
                isUpdateAll = true;
            }
            else
            {
                isUpdateAll = false;
            }
            
            checkedItemNum += 1;
            progress((int)(checkedItemNum / readSupportFuncCount * 100));
        }

        if (isUpdateAll && BasicDeviceCapInfo.support_dim_setting && isCheckDimSetting)
        {
            var retData = nfcDataHandle.ReadDataByPropName(readTag, mProductMappings.NFCMappingInstancePtr,
                NFCDataNames.NFC_DATA_ADDR_FUNC_DIM_SETTING_NAME);
            if (retData.Count > 0)
            {
                isUpdateAll = true;
                Avalonia.Threading.Dispatcher.UIThread.Invoke(() =>
                {
                    var _retProps =
                        Config.Parameters.MappingToParamItem(
                            NFCDataNames.NFC_DATA_ADDR_FUNC_DIM_SETTING_NAME,
                            "Dim Setting", retData, new List<PropReportItemType>());
                    DimSettingSubpageViewModel.Update(_retProps);
                    // NOTE: Support MESH异常
                    var meshPartnerItem = _retProps.props.FirstOrDefault(x => x.name == "mesh_partner");
                    // mesh_partner is optional in the block. When it is absent, the mesh partner
                    // display is left as it was.
                    if (meshPartnerItem != null)
                    {
                        ProductInfoSubpageViewModel.DisplayMeshPartner = true;
                        ProductInfoSubpageViewModel.MeshPartner = MeshPartners.GetMeshPartnerName(Convert.ToInt32(meshPartnerItem.value));
                    }
                });
            }
            else
            {
                isUpdateAll = false;
            }
            
            checkedItemNum += 1;
            progress((int)(checkedItemNum / readSupportFuncCount * 100));
        }
        else
        {
            // This branch runs whenever the dim section is skipped, including after an earlier
            // failure. It runs on the calling thread, not through the dispatcher.
            ProductInfoSubpageViewModel.DisplayMeshPartner = false;
            // Code 255 is passed, and the name it returns is shown while the display is off.
            ProductInfoSubpageViewModel.MeshPartner = MeshPartners.GetMeshPartnerName(255);
        }

        // 0-10V setting has a single block and runs only when the capability parse chose flag 3.
        if (isUpdateAll && BasicDeviceCapInfo.support_010v_setting && isCheckDimFor010VSetting)
        {
            var retData = nfcDataHandle.ReadDataByPropName(readTag, mProductMappings.NFCMappingInstancePtr,
                NFCDataNames.NFC_DATA_ADDR_FUNC_DIM_010V_SETTING_NAME);
            if (retData.Count > 0)
            {
                isUpdateAll = true;
                Avalonia.Threading.Dispatcher.UIThread.Invoke(() =>
                {
                    var _retProps =
                        Config.Parameters.MappingToParamItem(NFCDataNames.NFC_DATA_ADDR_FUNC_DIM_010V_SETTING_NAME,
                            "Dim 0-10V Setting", retData,
                            new List<PropReportItemType>());
                    DimSettingFor010VSubpageViewModel.Update(_retProps);
                });
                isUpdateAll = true;
            }
            else
            {
                isUpdateAll = false;
            }
            
            checkedItemNum += 1;
            progress((int)(checkedItemNum / readSupportFuncCount * 100));
        }
        
        // The remaining single-block sections share one pattern. Each reads its block, maps it and
        // updates its page through the dispatcher, sets isUpdateAll from whether data came back,
        // and adds one progress step.
        if (isUpdateAll && BasicDeviceCapInfo.support_luminaire_temperature_protection && isCheckLTP)
        {
            var retData = nfcDataHandle.ReadDataByPropName(readTag, mProductMappings.NFCMappingInstancePtr,
                NFCDataNames.NFC_DATA_ADDR_FUNC_LUMINAIRE_TEMPERATURE_PROTECTION_NAME);
            if (retData.Count > 0)
            {
                isUpdateAll = true;
                Avalonia.Threading.Dispatcher.UIThread.Invoke(() =>
                {
                    var _retProps =
                        Config.Parameters.MappingToParamItem(NFCDataNames.NFC_DATA_ADDR_FUNC_LUMINAIRE_TEMPERATURE_PROTECTION_NAME,
                            "Luminaire Temperature Protection", retData,
                            new List<PropReportItemType>());
                    LuminaireTemperatureProtectionSubpageViewModel.Update(_retProps);
                });
                isUpdateAll = true;
            }
            else
            {
                isUpdateAll = false;
            }
                
            checkedItemNum += 1;
            progress((int)(checkedItemNum / readSupportFuncCount * 100));
        }

        if (isUpdateAll && BasicDeviceCapInfo.support_ac_amplitude_dimming && isCheckACAmplitudeDimming)
        {
            var retData = nfcDataHandle.ReadDataByPropName(readTag, mProductMappings.NFCMappingInstancePtr,
                NFCDataNames.NFC_DATA_ADDR_FUNC_AC_AMPLITUDE_DIMMING_NAME);
            if (retData.Count > 0)
            {
                isUpdateAll = true;
                Avalonia.Threading.Dispatcher.UIThread.Invoke(() =>
                {
                    var _retProps =
                        Config.Parameters.MappingToParamItem(NFCDataNames.NFC_DATA_ADDR_FUNC_AC_AMPLITUDE_DIMMING_NAME,
                            "AC Amplitude Dimming", retData,
                            new List<PropReportItemType>());
                    ACAmplitudeDimmingSubpageViewModel.Update(_retProps);
                });
                isUpdateAll = true;
            }
            else
            {
                isUpdateAll = false;
            }
                
            checkedItemNum += 1;
            progress((int)(checkedItemNum / readSupportFuncCount * 100));
        }

        if (isUpdateAll && BasicDeviceCapInfo.support_end_of_life && isCheckEndOfLife)
        {
            var retData = nfcDataHandle.ReadDataByPropName(readTag, mProductMappings.NFCMappingInstancePtr,
                NFCDataNames.NFC_DATA_ADDR_FUNC_END_OF_LIFE_NAME);
            if (retData.Count > 0)
            {
                isUpdateAll = true;
                Avalonia.Threading.Dispatcher.UIThread.Invoke(() =>
                {
                    var _retProps =
                        Config.Parameters.MappingToParamItem(NFCDataNames.NFC_DATA_ADDR_FUNC_END_OF_LIFE_NAME,
                            "End Of Life", retData,
                            new List<PropReportItemType>());
                    EndOfLifeSubpageViewModel.Update(_retProps);
                });
                isUpdateAll = true;
            }
            else
            {
                isUpdateAll = false;
            }
                
            checkedItemNum += 1;
            progress((int)(checkedItemNum / readSupportFuncCount * 100));
        }

        if (isUpdateAll && BasicDeviceCapInfo.support_night_energy_saving_mode && isCheckNightEnergySavingMode)
        {
            var retData = nfcDataHandle.ReadDataByPropName(readTag, mProductMappings.NFCMappingInstancePtr,
                NFCDataNames.NFC_DATA_ADDR_FUNC_NIGHT_ENERGY_SAVING_MODE_NAME);
            if (retData.Count > 0)
            {
                isUpdateAll = true;
                Avalonia.Threading.Dispatcher.UIThread.Invoke(() =>
                {
                    var _retProps =
                        Config.Parameters.MappingToParamItem(NFCDataNames.NFC_DATA_ADDR_FUNC_NIGHT_ENERGY_SAVING_MODE_NAME,
                            "Nignt Energy Saving Mode", retData,
                            new List<PropReportItemType>());
                    NightEnergySavingModeSubpageViewModel.Update(_retProps);
                });
                isUpdateAll = true;
            }
            else
            {
                isUpdateAll = false;
            }
                
            checkedItemNum += 1;
            progress((int)(checkedItemNum / readSupportFuncCount * 100));
        }

        if (isUpdateAll && BasicDeviceCapInfo.support_integrated_dali_power_supply &&
            isCheckIntegratedDALIPowerSupply)
        {
            var retData = nfcDataHandle.ReadDataByPropName(readTag, mProductMappings.NFCMappingInstancePtr,
                NFCDataNames.NFC_DATA_ADDR_FUNC_INTEGRATED_DALI_POWER_SUPPLY_NAME);
            if (retData.Count > 0)
            {
                isUpdateAll = true;
                Avalonia.Threading.Dispatcher.UIThread.Invoke(() =>
                {
                    var _retProps =
                        Config.Parameters.MappingToParamItem(
                            NFCDataNames.NFC_DATA_ADDR_FUNC_INTEGRATED_DALI_POWER_SUPPLY_NAME,
                            "Integrated DALI Power Supply", retData,
                            new List<PropReportItemType>());
                    IntegratedDALIPowerSupplySubpageViewModel.Update(_retProps);
                });
                isUpdateAll = true;
            }
            else
            {
                isUpdateAll = false;
            }

            checkedItemNum += 1;
            progress((int)(checkedItemNum / readSupportFuncCount * 100));
        }
        
        // Tunable white is read whenever it is supported, without checking isCheckTunableWhite. It
        // is the last block read.
        if (isUpdateAll && BasicDeviceCapInfo.support_warm_and_cold_white)
        {
            var resData = nfcDataHandle.ReadDataByPropName(readTag, mProductMappings.NFCMappingInstancePtr,
                NFCDataNames.NFC_DATA_ADDR_FUNC_WW_CW_NAME);
            if (resData.Count > 0)
            {
                isUpdateAll = true;
                Avalonia.Threading.Dispatcher.UIThread.Invoke(() =>
                {
                    var _retProps =
                        Config.Parameters.MappingToParamItem(NFCDataNames.NFC_DATA_ADDR_FUNC_WW_CW_NAME,
                            "Tunable White", resData, new List<PropReportItemType>());
                    TunableWhiteSubpageViewModel.Update(_retProps);
                });
            }
            else
            {
                isUpdateAll = false;
            }
            
            checkedItemNum += 1;
            progress((int)(checkedItemNum / readSupportFuncCount * 100));
        }

        if (isUpdateAll)
        {
            // Progress is forced to 100, because checkedItemNum may be below the total when pages
            // count but were not read.
            progress((int)(readSupportFuncCount / readSupportFuncCount * 100));

            Avalonia.Threading.Dispatcher.UIThread.Invoke(() =>
            {
                // Product info is refreshed only after a fully successful read. After a failure it
                // keeps showing the previous product.
                ProductInfoSubpageViewModel.Update(NewProduct);

                // The first tab is selected only after a model change, so re-reading the same
                // product keeps the user's tab.
                if (!isEqualToCurrentProduct)
                {
                    SeletedIndex = 0;
                }
            });
        }

        // The result is success only when every attempted section returned data.
        return new OptStatus { message = null, status = isUpdateAll ? OptStatusEnum.OPT_SUCCESS : OptStatusEnum.OPT_FAILURE };
    }
    
    /// <summary>
    /// Writes the checked, supported and unlocked pages to the tag, with the same zero-pointer rule
    /// for local mode as Read.
    /// </summary>
    public OptStatus Write(IntPtr pInTag, OptAsyncProgressDelegate progress)
    {
        // The password checks that end Write early return this object. The other exits set its
        // status first.
        OptStatus optStatus = new OptStatus { status = OptStatusEnum.OPT_FAILURE };

        bool isLocalMode = mGlobalSetting.LocalMode;
        var nfcDataHandle = mReaderModule;
        IntPtr pTag = pInTag;

        if (isLocalMode)
        {
            pTag = IntPtr.Zero;
        }
        
        // The order of entries here is the order of the writes. A password block queued during the
        // checks above is written before any function data.
        List<WriteParamType> writeParams = new List<WriteParamType>();
        // Results from the previous write are cleared so the lock and beep checks below see only
        // this run.
        PasswordProtectionViewModel.WritingFunctions.Clear();
        
        // NOTE:FUNC_PASSWORD_PROTECTION
        var retOEMWriteProtectionKey = nfcDataHandle.ReadDataByPropName(pTag,
            mProductMappings.NFCMappingInstancePtr,
            NFCDataNames.NFC_DATA_ADDR_COMMON_OEM_WRITE_PROTECTION_NAME);
        
        // The password block is read from the tag on every Write, so the stored password is
        // compared against the tag being written, not the last tag read.
        var retPwdProps = nfcDataHandle.ReadDataByPropName(pTag, mProductMappings.NFCMappingInstancePtr,
            NFCDataNames.NFC_DATA_FUNC_PASSWORD_PROTECTION);
        // If this block is missing or empty, none of the password paths run. The lock checks below
        // then use whatever state PasswordProtectionViewModel already holds.
        if (retPwdProps != null && retPwdProps.Count > 0)
        {
            var pwdProp = Config.Parameters.MappingToParamItem(NFCDataNames.NFC_DATA_FUNC_PASSWORD_PROTECTION, "Password Protection", retPwdProps, new List<PropReportItemType>());
            if (pwdProp != null)
            {
                // The device passwords come from the tag's block, and the UI passwords come from
                // the password page's fields.
                var mcuPasswords = PasswordProtectionViewModel.ReadMcuPasswords(pwdProp);
                var currentUIPasswords = PasswordProtectionViewModel.ReadUIPassword();

                // Example: device parts 12, 34, 56 and 78 give the string "12345678" and the sum
                // 180.
                var mcuPasswordSumStr = $"{mcuPasswords.CurrentPassword1}{mcuPasswords.CurrentPassword2}{mcuPasswords.CurrentPassword3}{mcuPasswords.CurrentPassword4}";
                var mcuPassword0107Sum = mcuPasswords.CurrentPassword1 + mcuPasswords.CurrentPassword2;
                var mcuPassword0913Sum = mcuPasswords.CurrentPassword3 + mcuPasswords.CurrentPassword4;
                var mcuPasswordSum = mcuPassword0107Sum + mcuPassword0913Sum;
                
                // The UI parts can be null, so one empty part makes every sum that includes it
                // null. The checks below treat a null total as no password.
                var uiPasswordSumStr = $"{currentUIPasswords.OldPassword1}{currentUIPasswords.OldPassword2}{currentUIPasswords.OldPassword3}{currentUIPasswords.OldPassword4}";
                var uiPassword0107Sum = currentUIPasswords.OldPassword1 + currentUIPasswords.OldPassword2;
                var uiPassword0913Sum = currentUIPasswords.OldPassword3 + currentUIPasswords.OldPassword4;
                var uiPasswordSum = uiPassword0107Sum + uiPassword0913Sum;

                // Password handling applies only when the OEM page is checked. Otherwise the
                // device's stored lock state is loaded and locked functions are skipped.
                if (isCheckOEMProtection)
                {
                    // Example: the parts {5, null, null, null} fail as incomplete, while all four
                    // null or all four filled pass this check.
                    var uiPasswordValueArray = new List<long?>
                    {
                        currentUIPasswords.OldPassword1, currentUIPasswords.OldPassword2,
                        currentUIPasswords.OldPassword3, currentUIPasswords.OldPassword4
                    };
                    // A password counts as incomplete only when some parts are filled and others
                    // are empty. All four empty is allowed and falls through to the no-password
                    // paths.
                    bool isUIPasswordNotCompleted = uiPasswordValueArray.Any(x => !x.HasValue) && uiPasswordValueArray.Any(x => x.HasValue);
                    if (isUIPasswordNotCompleted)
                    {
                        optStatus.message = "Incomplete OEM password";
                        optStatus.status = OptStatusEnum.OPT_FAILURE;
                        return optStatus;
                    }

                    // The new password is checked for completeness only when the change-password
                    // section is shown.
                    if (PasswordProtectionViewModel.ShowChangePassword)
                    {
                        var newPasswordValueArray = new List<long?>
                        {
                            currentUIPasswords.CurrentPassword1, currentUIPasswords.CurrentPassword2,
                            currentUIPasswords.CurrentPassword3, currentUIPasswords.CurrentPassword4
                        };
                        
                        bool isNewPasswordNotCompleted = newPasswordValueArray.Any(x => !x.HasValue) && newPasswordValueArray.Any(x => x.HasValue);
                        if (isNewPasswordNotCompleted)
                        {
                            optStatus.message = "Incomplete new OEM password";
                            optStatus.status = OptStatusEnum.OPT_FAILURE;
                            return optStatus;
                        }
                    }
                    
                    // NOTE: processOEMPasswords
                    if (mcuPasswordSum == 0 || mcuPasswordSum == 1020)
                    {
                        // When the device sum is 0 or 1020, a UI old password whose sum has a
                        // value other than those two asks for confirmation before a password is
                        // set. Any other UI value unlocks all functions with no password written.
                        if (uiPasswordSum.HasValue && uiPasswordSum != 0 && uiPasswordSum != 1020)
                        {
                            // The dialog must run on the UI thread. Write runs off it and blocks
                            // on Wait() until the user answers. Only then is the password write
                            // queued into writeParams, ahead of all function data.
                            Avalonia.Threading.Dispatcher.UIThread.InvokeAsync(async () =>
                            {
                                // The dialog is modal to _window, which SetWindow must have set.
                                var box = MessageBoxManager.GetMessageBoxStandard("Setting", "Product has no password, do you really want to config the OEM?", ButtonEnum.OkCancel, MsBox.Avalonia.Enums.Icon.None);
                                var dia = await box.ShowWindowDialogAsync(_window);

                                // On Cancel, nothing is queued or unlocked, and Write continues
                                // with the lock state the password page already holds.
                                if (dia == ButtonResult.Ok)
                                {
                                    // Authentication and password setup on the tag must happen
                                    // before any protected block is written. The 300 ms sleeps
                                    // give the reader time between these native calls and the
                                    // writes that follow.
                                    NativeReader.SetAuth0(NFCDevice.Instance.CurrentReaderPtr, pTag);
                                    System.Threading.Thread.Sleep(300);
                                    NativeReader.SetPassword(NFCDevice.Instance.CurrentReaderPtr, pTag);
                                    System.Threading.Thread.Sleep(300);
                                    writeParams.Add(new WriteParamType
                                        { paramsTypes = PasswordProtectionViewModel.Writing() });
                                    // Unlocking every function lets each checked page pass its
                                    // lock check below.
                                    PasswordProtectionViewModel.UnlockAllFunction();
                                }

                                return Task.CompletedTask;
                            }).Wait();
                        }
                        else
                        {
                            // Neither side has a password, so every function is unlocked and no
                            // password block is written.
                            PasswordProtectionViewModel.UnlockAllFunction();
                        }
                    }
                    else
                    {
                        // When the device has a password and the UI old password is blank, zero or
                        // 1020, nothing is unlocked. Reading the stored props back into the view
                        // model keeps the device's lock state, so locked functions are skipped
                        // below.
                        if (uiPasswordSum == 0 || uiPasswordSum == 1020 || !uiPasswordSum.HasValue)
                        {
                            PasswordProtectionViewModel.Reading(pwdProp);
                        }
                        else
                        {
                            // The two passwords are compared as the concatenated string of all
                            // four parts, not as their sum. Equal sums with different parts, such
                            // as 1+2 against 2+1, still fail here.
                            if (mcuPasswordSumStr != uiPasswordSumStr)
                            {
                                optStatus.status = OptStatusEnum.OPT_FAILURE;
                                optStatus.message = "Incorrect OEM password";
                                return optStatus;
                            }
                            else
                            {
                                // Lock OEM
                                NativeReader.SetAuth0(NFCDevice.Instance.CurrentReaderPtr, pTag);
                                System.Threading.Thread.Sleep(300);
                                NativeReader.SetPassword(NFCDevice.Instance.CurrentReaderPtr, pTag);
                                System.Threading.Thread.Sleep(300);
                                // The password block is queued before any function data, the same
                                // as in the dialog path.
                                writeParams.Add(new WriteParamType { paramsTypes = PasswordProtectionViewModel.Writing() });
                                PasswordProtectionViewModel.UnlockAllFunction();
                            }
                        }
                        
                    }
                }
                else
                {
                    PasswordProtectionViewModel.Reading(pwdProp);
                }
            }
        }
        
        // Each function block needs support, its check flag and no lock. Its entry pairs the
        // page's params with the status prop that is recorded once those params are written.
        if (BasicDeviceCapInfo.support_aoc && isCheckAOC && 
            (!PasswordProtectionViewModel.IsFunctionLocked(PasswordProtectionFunction.AOC.ToString())))
        {
            var aocPropData = AOCSubpageViewModel.GetParams();
            // Each status prop carries value 0 and bitValue 1. It is held back until all of the
            // function's blocks are written.
            var dirtyBytesProp = new PropJsonType
                { propName = DirtyBytesBitsStatusPropNames.DIRTY_BYTE_STATUS_AOC_PROP_NAME, value = 0, bitValue = 1 };
            writeParams.Add(new WriteParamType
                { paramsTypes = aocPropData, statusBitsProp = dirtyBytesProp });
        }

        // CLO is queued with its own lock name. The page's GetParams supplies both channels'
        // blocks, if it has them.
        if (BasicDeviceCapInfo.support_clo && isCheckCLO && 
            (!PasswordProtectionViewModel.IsFunctionLocked(PasswordProtectionFunction.CLO.ToString())))
        {
            var cloPropData = CLOSubpageViewModel.GetParams();
            var dirtyBytesProp = new PropJsonType
                { propName = DirtyBytesBitsStatusPropNames.DIRTY_BYTE_STATUS_CLO_PROP_NAME, value = 0, bitValue = 1 };
            writeParams.Add(new WriteParamType { paramsTypes = cloPropData, statusBitsProp = dirtyBytesProp });
        }

        if (BasicDeviceCapInfo.support_intelligent_clo && isCheckIntelligentCLO && 
            (!PasswordProtectionViewModel.IsFunctionLocked(PasswordProtectionFunction.INTELLIGENT_CLO.ToString())))
        {
            var cloPropData = IntelligentCLOSubpageViewModel.GetParams();
            var dirtyBytesProp = new PropJsonType
                { propName = DirtyBytesBitsStatusPropNames.DIRTY_BYTE_STATUS_INTELLIGENT_CLO_PROP_NAME, value = 0, bitValue = 1 };
            writeParams.Add(new WriteParamType { paramsTypes = cloPropData, statusBitsProp = dirtyBytesProp });
        }

        // The tunable-white params can ride along inside this branch, so the DALI setting lock and
        // the tunable-white lock are both checked here.
        if (BasicDeviceCapInfo.support_dali_setting && isCheckDaliSetting && 
            (!PasswordProtectionViewModel.IsFunctionLocked(PasswordProtectionFunction.DALI_SETTING.ToString())))
        {
            var daliPropData = DALISettingSubpageViewModel.GetParams();
            var dirtyBytesProp = new PropJsonType
                { propName = DirtyBytesBitsStatusPropNames.DIRTY_BYTE_STATUS_DALI_SETTING_PROP_NAME, value = 0, bitValue = 1 };
            writeParams.Add(new WriteParamType { paramsTypes = daliPropData, statusBitsProp = dirtyBytesProp });

            // Tunable-white data rides along with DALI setting. The extra argument passes whether
            // the tunable-white page is unchecked into the lock check. The tunable-white block can
            // therefore be queued here and again below when both pages are checked.
            if (BasicDeviceCapInfo.support_warm_and_cold_white && (!PasswordProtectionViewModel.IsFunctionLocked(PasswordProtectionFunction.WARM_AND_COLD_WHITE.ToString(), !isCheckTunableWhite)))
            {
                var twPropData = TunableWhiteSubpageViewModel.GetParams();
                dirtyBytesProp = new PropJsonType
                    { propName = DirtyBytesBitsStatusPropNames.DIRTY_BYTE_STATUS_WARM_AND_COLD_WHITE_PROP_NAME, value = 0, bitValue = 1 };
                writeParams.Add(new WriteParamType { paramsTypes = twPropData, statusBitsProp = dirtyBytesProp });
            }
        }

        if (BasicDeviceCapInfo.support_dali_addressing && isCheckDaliAddressing && 
            (!PasswordProtectionViewModel.IsFunctionLocked(PasswordProtectionFunction.DALI_ADDRESSING.ToString())))
        {
            // NOTE: NFC DALI Addressing
            var daliAddressPropData = DALIAddressingSubpageViewModel.GetParams();
            
            var dirtyBytesProp = new PropJsonType { propName = DirtyBytesBitsStatusPropNames.DIRTY_BYTE_STATUS_DALI_ADDRESSING_PROP_NAME, value = 0, bitValue = 1 };
            writeParams.Add(new WriteParamType { paramsTypes = daliAddressPropData, statusBitsProp = dirtyBytesProp });
        }

        if (BasicDeviceCapInfo.support_warm_and_cold_white && isCheckTunableWhite && 
            (!PasswordProtectionViewModel.IsFunctionLocked(PasswordProtectionFunction.WARM_AND_COLD_WHITE.ToString())))
        {
            var twPropData = TunableWhiteSubpageViewModel.GetParams();
            var dirtyBytesProp = new PropJsonType
                { propName = DirtyBytesBitsStatusPropNames.DIRTY_BYTE_STATUS_WARM_AND_COLD_WHITE_PROP_NAME, value = 0, bitValue = 1 };
            writeParams.Add(new WriteParamType { paramsTypes = twPropData, statusBitsProp = dirtyBytesProp });
        }

        // Dimming limit uses the DALI_MIN_DIM_LEVEL lock name, matching the capability that gates
        // it.
        if (BasicDeviceCapInfo.support_dali_min_dim_level && isCheckDimmingLimit && 
            (!PasswordProtectionViewModel.IsFunctionLocked(PasswordProtectionFunction.DALI_MIN_DIM_LEVEL.ToString())))
        {
            var dmlPropData = DimmingLimitSubpageViewModel.GetParams();
            var dirtyBytesProp = new PropJsonType
                { propName = DirtyBytesBitsStatusPropNames.DIRTY_BYTE_STATUS_DALI_MIN_DIM_LEVEL_PROP_NAME, value = 0, bitValue = 1 };
            writeParams.Add(new WriteParamType { paramsTypes = dmlPropData, statusBitsProp = dirtyBytesProp });
        }

        if (BasicDeviceCapInfo.support_dc_emergency && isCheckDcEmergency && 
            (!PasswordProtectionViewModel.IsFunctionLocked(PasswordProtectionFunction.DC_EMERGENCY.ToString())))
        {
            var dcePropData = DCEmergencySubpageViewModel.GetParams();
            var dirtyBytesProp = new PropJsonType
                { propName = DirtyBytesBitsStatusPropNames.DIRTY_BYTE_STATUS_DC_EMERGENCY_PROP_NAME, value = 0, bitValue = 1 };
            writeParams.Add(new WriteParamType { paramsTypes = dcePropData, statusBitsProp = dirtyBytesProp });
        }

        if (BasicDeviceCapInfo.support_lamp_on_time && isCheckLampOnTime && 
            (!PasswordProtectionViewModel.IsFunctionLocked(PasswordProtectionFunction.LAMP_ON_TIME.ToString())))
        {
            var lampTimePropData = LampOnTimeSubpageViewModel.GetParams();
            var dirtyBytesProp = new PropJsonType
                { propName = DirtyBytesBitsStatusPropNames.DIRTY_BYTE_STATUS_LAMP_ON_TIME_PROP_NAME, value = 0, bitValue = 1 };
            
            writeParams.Add(new WriteParamType { paramsTypes = lampTimePropData, statusBitsProp = dirtyBytesProp });
        }

        if (BasicDeviceCapInfo.support_corridor && isCheckCorridor && 
            (!PasswordProtectionViewModel.IsFunctionLocked(PasswordProtectionFunction.CORRIDOR.ToString())))
        {
            var cPropData = CorridorSubpageViewModel.GetParams();
            var dirtyBytesProp = new PropJsonType
                { propName = DirtyBytesBitsStatusPropNames.DIRTY_BYTE_STATUS_CORRIDOR_PROP_NAME, value = 0, bitValue = 1 };
            writeParams.Add(new WriteParamType { paramsTypes = cPropData, statusBitsProp = dirtyBytesProp });
        }

        if (BasicDeviceCapInfo.support_start_up_time && isCheckStartUpTime && 
            (!PasswordProtectionViewModel.IsFunctionLocked(PasswordProtectionFunction.START_UP_TIME.ToString())))
        {
            var startUpTimeData = StartUpTimeViewModel.GetParams();
            var dirtyBytesProp = new PropJsonType { propName = DirtyBytesBitsStatusPropNames.DIRTY_BYTE_STATUS_START_UP_TIME_PROP_NAME, value = 0, bitValue = 1 };
            writeParams.Add(new WriteParamType { paramsTypes = startUpTimeData, statusBitsProp = dirtyBytesProp });
        }

        // NOTE:OEM页面
        if (BasicDeviceCapInfo.support_mb1 && isCheckMemoryBank01 && 
            (!PasswordProtectionViewModel.IsFunctionLocked(PasswordProtectionFunction.MB1.ToString())))
        {
            // A single MB1 lock guards both Memory Bank 01 entries, the main block here and the
            // format-4 block after it.
            var mpData = MemoryBank01SubpageViewModel.GetParams();
            var dirtyBytesProp = new PropJsonType
                { propName = DirtyBytesBitsStatusPropNames.DIRTY_BYTE_STATUS_MEMORY_BANK_01_PROP_NAME, value = 0, bitValue = 1 };
            writeParams.Add(new WriteParamType { paramsTypes = mpData, statusBitsProp = dirtyBytesProp });
        }
        
        // Format-4 devices get a second Memory Bank 01 block from GetParamsEx, guarded by the same
        // MB1 lock. Both blocks set the same dirty bit.
        if (BasicDeviceCapInfo.support_mb1 && BasicDeviceCapInfo.dali_mb1_support_format4 && isCheckMemoryBank01 && 
            (!PasswordProtectionViewModel.IsFunctionLocked(PasswordProtectionFunction.MB1.ToString())))
        {
            var mpDataVariant = MemoryBank01SubpageViewModel.GetParamsEx();
            var dirtyBytesProp = new PropJsonType
                { propName = DirtyBytesBitsStatusPropNames.DIRTY_BYTE_STATUS_MEMORY_BANK_01_PROP_NAME, value = 0, bitValue = 1 };
            writeParams.Add(new WriteParamType { paramsTypes = mpDataVariant, statusBitsProp = dirtyBytesProp });
        }

        if (BasicDeviceCapInfo.support_mb207 && isCheckMemoryBank207 &&
                (!PasswordProtectionViewModel.IsFunctionLocked(PasswordProtectionFunction.MB207.ToString())))
        {
            var mb207PropData = MemoryBank207SubpageViewModel.GetParams();
            var dirtyBytesProp = new PropJsonType
                { propName = DirtyBytesBitsStatusPropNames.DIRTY_BYTE_STATUS_MEMORY_BANK_207_PROP_NAME, value = 0, bitValue = 1 };
            writeParams.Add(new WriteParamType { paramsTypes = mb207PropData, statusBitsProp = dirtyBytesProp });
        }

        // Dim setting and 0-10V setting are queued without a status bit. They never add to the
        // dirty-bytes status.
        if (BasicDeviceCapInfo.support_dim_setting && isCheckDimSetting && 
            (!PasswordProtectionViewModel.IsFunctionLocked(PasswordProtectionFunction.DIM_SETTING.ToString())))
        {
            var csPropData = DimSettingSubpageViewModel.GetParams();

            writeParams.Add(new WriteParamType { paramsTypes = csPropData });
        }
        
        // The 0-10V lock is named _010V_SETTING, and the block is queued without a status bit.
        if (BasicDeviceCapInfo.support_010v_setting && isCheckDimFor010VSetting &&
            (!PasswordProtectionViewModel.IsFunctionLocked(PasswordProtectionFunction._010V_SETTING.ToString())))
        {
            var dm010VPropData = DimSettingFor010VSubpageViewModel.GetParams();

            writeParams.Add(new WriteParamType { paramsTypes = dm010VPropData });
        }
        
        if (BasicDeviceCapInfo.support_luminaire_temperature_protection && isCheckLTP && 
            (!PasswordProtectionViewModel.IsFunctionLocked(PasswordProtectionFunction.LUMINAIRE_TEMPERATURE_PROTECTION.ToString())))
        {
            var ltpPropData = LuminaireTemperatureProtectionSubpageViewModel.GetParams();
            var dirtyBytesProp = new PropJsonType
                { propName = DirtyBytesBitsStatusPropNames.DIRTY_BYTE_STATUS_LUMINAIRE_TEMPERATURE_PROTECTION_PROP_NAME, value = 0, bitValue = 1 };
            
            writeParams.Add(new WriteParamType { paramsTypes = ltpPropData, statusBitsProp = dirtyBytesProp });
        }
        
        if (BasicDeviceCapInfo.support_ac_amplitude_dimming && isCheckACAmplitudeDimming && 
            (!PasswordProtectionViewModel.IsFunctionLocked(PasswordProtectionFunction.AC_AMPLITUDE_DIMMING.ToString())))
        {
            var acPropData = ACAmplitudeDimmingSubpageViewModel.GetParams();
            var dirtyBytesProp = new PropJsonType
                { propName = DirtyBytesBitsStatusPropNames.DIRTY_BYTE_STATUS_AC_AMPLITUDE_DIMMING_PROP_NAME, value = 0, bitValue = 1 };
            
            writeParams.Add(new WriteParamType { paramsTypes = acPropData, statusBitsProp = dirtyBytesProp });
        }

        if (BasicDeviceCapInfo.support_end_of_life && isCheckEndOfLife && 
            (!PasswordProtectionViewModel.IsFunctionLocked(PasswordProtectionFunction.END_OF_LIFE.ToString())))
        {
            var endOfLifePropData = EndOfLifeSubpageViewModel.GetParams();
            var dirtyBytesProp = new PropJsonType
                { propName = DirtyBytesBitsStatusPropNames.DIRTY_BYTE_STATUS_END_OF_LIFE_PROP_NAME, value = 0, bitValue = 1 };
            
            writeParams.Add(new WriteParamType { paramsTypes = endOfLifePropData, statusBitsProp = dirtyBytesProp });
        }

        if (BasicDeviceCapInfo.support_night_energy_saving_mode && isCheckNightEnergySavingMode && 
            (!PasswordProtectionViewModel.IsFunctionLocked(PasswordProtectionFunction.NIGHT_ENERGY_SAVING_MODE.ToString())))
        {
            var nesmPropData = NightEnergySavingModeSubpageViewModel.GetParams();
            var dirtyBytesProp = new PropJsonType
                { propName = DirtyBytesBitsStatusPropNames.DIRTY_BYTE_STATUS_NIGHT_ENERGY_SAVING_MODE_PROP_NAME, value = 0, bitValue = 1 };
            
            writeParams.Add(new WriteParamType { paramsTypes = nesmPropData, statusBitsProp = dirtyBytesProp });
        }
        
        // This is the last function entry, so the queue holds function data in this file's order:
        // password first, then pages from AOC to integrated DALI power supply.
        if (BasicDeviceCapInfo.support_integrated_dali_power_supply && isCheckIntegratedDALIPowerSupply && 
            (!PasswordProtectionViewModel.IsFunctionLocked(PasswordProtectionFunction.INTEGRATED_DALI_POWER_SUPPLY.ToString())))
        {
            var idpsPropData = IntegratedDALIPowerSupplySubpageViewModel.GetParams();
            var dirtyBytesProp = new PropJsonType 
                { propName = DirtyBytesBitsStatusPropNames.DIRTY_BYTE_STATUS_INTEGRATED_DALI_POWER_SUPPLY_PROP_NAME, value = 0, bitValue = 1 };
            
            writeParams.Add(new WriteParamType { paramsTypes = idpsPropData, statusBitsProp = dirtyBytesProp });
        }
        
        // Write Property
        bool noError = true;
        double successCount = 0;
        // This starts at 2 because the dirty-bytes status write and the dirty-bytes check write
        // each count as one step. Example: 3 function blocks with 4 params in total give a
        // denominator of 6. The two trailing writes then bring progress to 100.
        double supportFuncCountIncludeFlags = 2; // NOTE: Dirty Bytes bits / Dirty Bytes Check
        // The denominator counts parameter items, not functions, because each item in a block is
        // one write.
        writeParams.ForEach(item =>
        {
            supportFuncCountIncludeFlags += item.paramsTypes.Count;
        });
        // Collects the status props of fully written functions, in queue order.
        List<PropJsonType> dirtyBytesValues = new List<PropJsonType>();
        writeParams.ForEach(item =>
        {
            item.paramsTypes.ForEach(propObject =>
            {
                // Once one block write fails, every later block is skipped. successCount stops, so
                // progress never reaches 100 on failure.
                if (noError)
                {
                    // Each item is converted to write props and written under its own name, and
                    // the result of that write becomes noError.
                    var itemProps = Config.Parameters.ParamItemToWriteProps(propObject);
                    noError = nfcDataHandle.WriteDataByPropName(pTag, mProductMappings.NFCMappingInstancePtr, propObject.name, itemProps);
                
                    successCount += 1;
                    progress((int)(successCount / supportFuncCountIncludeFlags * 100));
                }
            });
            
            // A function's dirty bit is queued only if all of its blocks, and all earlier ones,
            // were written. The status write then reports only functions that really landed on the
            // device.
            if (noError && item.statusBitsProp != null)
            {
                dirtyBytesValues.Add(item.statusBitsProp);
            }
        });
        
        // NOTE: Dirty Bytes bit Write
        if (noError)
        {
            // The dirty-bytes status is written after all function data. It is written once, with
            // the collected bits, so it never flags a function whose data is missing.
            noError = nfcDataHandle.WriteDataByPropName(pTag, mProductMappings.NFCMappingInstancePtr,
                NFCDataNames.NFC_DATA_ADDR_COMMON_DIRTY_BYTES_NAME, dirtyBytesValues);

            // Example: with a denominator of 6 and four items written, this step reports 83, and
            // the check-byte write below reports 100.
            successCount += 1;
            progress((int)(successCount / supportFuncCountIncludeFlags * 100));
        }
        
        // NOTE: Dirty Bytes Check Write
        if (noError)
        {
            // The check bytes are written last, after the status. Their presence marks the whole
            // write sequence as complete.
            var propObject = _WriteDirtyBytesCheck();
            var itemProps = Config.Parameters.ParamItemToWriteProps(propObject);
            noError = nfcDataHandle.WriteDataByPropName(pTag, mProductMappings.NFCMappingInstancePtr,
                NFCDataNames.NFC_DATA_ADDR_COMMON_DIRTY_BYTES_CHECK_NAME, itemProps);
            
            successCount += 1;
            progress((int)(successCount / supportFuncCountIncludeFlags * 100));
        }
        
        // Every Write resets isAllFunctionPass to false, whatever the outcome.
        PasswordProtectionViewModel.isAllFunctionPass = false;
        
        // NOTE: BEE
        if (PasswordProtectionViewModel.WritingFunctions?.Any(x => x.IsWritingSucceded == false) == false && noError)
        {
            // The reader beeps only when no password function failed and every write succeeded. A
            // null WritingFunctions list makes the comparison false, so that case gives neither a
            // beep nor a locked status.
            NativeReader.Bee(NFCDevice.Instance.CurrentReaderPtr);
        }
        
        // Data was written, but at least one protected function was refused. The result is a
        // distinct locked status rather than success or failure.
        if (PasswordProtectionViewModel.WritingFunctions?.Any(x => x.IsWritingSucceded == false) == true && noError)
        {
            optStatus.status = OptStatusEnum.OPT_FUNCTIONLOCKED;
            return optStatus;
        }
        
        // A failed write, or a chain stopped by one, gives OPT_FAILURE. Otherwise the result is
        // OPT_SUCCESS.
        optStatus.status = noError ? OptStatusEnum.OPT_SUCCESS : OptStatusEnum.OPT_FAILURE;
        return optStatus;
    }

    
    #region [DT Operations]

    /// <summary>
    /// DT6 independent outputs switch the multi-channel pages to two channels, except on BLE
    /// products. Colour temperature is shown only for DT8 tunable white.
    /// </summary>
    void _UpdateSubpage(DT8OperationEnum opCode)
    {
        bool isIncludeBLE = BLEProductList.IsBLEProduct(NewProduct.IdentModel.DeviceType, NewProduct.IdentModel.DeviceSubType);
        // Example: DT6 independent outputs on a non-BLE product gives two channels. A BLE product,
        // or any other opCode, gives one channel.
        bool withDimSolution = (opCode == DT8OperationEnum.DT6_INDEPENDENT_OUTPUTS);
        if (isIncludeBLE)
        {
            withDimSolution = false;
        }
        
        // The same eight pages that Update resets to one channel are switched here.
        CLOSubpageViewModel.WithTwoChannel = withDimSolution;
        DALISettingSubpageViewModel.WithTwoChannel = withDimSolution;
        DALIAddressingSubpageViewModel.WithTwoChannel = withDimSolution;
        DimmingLimitSubpageViewModel.WithTwoChannel = withDimSolution;
        DCEmergencySubpageViewModel.WithTwoChannel = withDimSolution;
        DiagnosticsSubpageViewModel.WithTwoChannel = withDimSolution;
        LampOnTimeSubpageViewModel.WithTwoChannel = withDimSolution;
        MemoryBank207SubpageViewModel.WithTwoChannel = withDimSolution;

        // ShowCT depends on opCode alone, so DT6 hides colour temperature even while it shows two
        // channels.
        DALISettingSubpageViewModel.Channel01VM.ShowCT = (opCode == DT8OperationEnum.DT8_TUNABLE_WHITE);
        DALISettingSubpageViewModel.Channel02VM.ShowCT = (opCode == DT8OperationEnum.DT8_TUNABLE_WHITE);
    }
    
    /// <summary>
    /// The warm and cold limits are applied to both DALI setting channels and to the emergency
    /// colour-temperature range on both channels.
    /// </summary>
    void _UpdateCT(int warmCT, int coldCT)
    {
        // Example: warmCT 2700 and coldCT 6500 give both DALI setting channels a
        // colour-temperature range of 2700 to 6500.
        DALISettingSubpageViewModel.Channel01VM.MinimumCT = warmCT;
        DALISettingSubpageViewModel.Channel01VM.MaximumCT = coldCT;

        DALISettingSubpageViewModel.Channel02VM.MinimumCT = warmCT;
        DALISettingSubpageViewModel.Channel02VM.MaximumCT = coldCT;


        // The emergency colour-temperature input on both channels gets the same limits as the DALI
        // setting channels.
        DCEmergencySubpageViewModel.Channel01VM.EmergencyColorTemperatureVM.Min = warmCT;
        DCEmergencySubpageViewModel.Channel01VM.EmergencyColorTemperatureVM.Max = coldCT;

        DCEmergencySubpageViewModel.Channel02VM.EmergencyColorTemperatureVM.Min = warmCT;
        DCEmergencySubpageViewModel.Channel02VM.EmergencyColorTemperatureVM.Max = coldCT;
    }
    
    #endregion
}
