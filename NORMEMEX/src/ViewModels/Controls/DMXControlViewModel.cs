/*
 * Backs an Avalonia page that edits a DMX driver's settings held in tag memory through a reader
 * module. Read fetches eleven named memory sections in a fixed order, wraps each one in a
 * parameter item, then parses its props into bindable properties on the UI thread. Write builds
 * prop lists from those properties, writes eight sections, then writes one status bit per written
 * section and a fixed check pattern. Setters turn a cleared input into a fallback value, and
 * several of them rerun Validate, which sets the per-field error flags the view shows.
 * ExportConfig serialises the same prop lists, with readable reports, to JSON, and ImportConfig
 * turns such a config into bins kept on the reader module.
 */
using Avalonia.Controls;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using Avalonia.Threading;
using NORMEMEX.Common.Config;
using NORMEMEX.Common.Constants;
using NORMEMEX.Common.Mapping;
using NORMEMEX.Common.Products;
using NORMEMEX.Common.Product;
using NORMEMEX.Common.Programs;
using static NORMEMEX.Common.Products.BaseProductModel;
using NORMEMEX.Common.DMOs;
using NORMEMEX.Common.Reader;
using NORMEMEX.Common.Utils;
using NORMEMEX.ViewModels.Controls.Configs;
using NORMEMEX.ViewModels.Controls.Models;
using NORMEMEX.ViewModels.Interfaces;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using NORMEMEX.Common.Helpers;
using DynamicData.Binding;

namespace NORMEMEX.ViewModels.Controls;

/// <summary>
/// Holds every editable DMX setting as a bindable property, while the raw prop names and scale
/// factors live in the _Parse* and _Write* helpers. Adding a setting therefore takes a property, a
/// branch in the matching parser, and entries in both the write list and the report list, or a
/// read-then-export round trip silently drops it.
/// </summary>
public class DMXControlViewModel : ViewModelBase, IFuncControl, IIOControl, IValidation
{

    private Avalonia.Controls.Window? _window;

    /// <summary>
    /// Created in the constructor from the program initializer. Read hands it NewProduct as its
    /// last step, and GetBasicInfo simply forwards to it, so the basic info only reflects a product
    /// once a Read has finished.
    /// </summary>
    [Reactive] public ProductInfoSubpageViewModel ProductInfoSubpageViewModel { get; set; }

    /// <summary>
    /// Replaced wholesale through Update. Its IdentModel.DeviceSubType drives three things: the
    /// empty-product check in Validate, the GTIN fallback lookup in _ParseGTINProps and the feature
    /// lookup in ExportConfig.
    /// </summary>
    public Product NewProduct;

    /// <summary>
    /// Rebuilt by each Read with one parameter item per section that was read successfully. A Read
    /// that fails part way leaves it holding only the sections read before the failure.
    /// </summary>
    private ParametersType? _parametersType;

    private ReaderModule _ReaderModule;
    private NORMEMEX.Settings.GlobalSetting _GlobalSetting;
    private MemoryLayoutMapping _ProductMappings;
    private ProductFeatures _ProductFeatures;

    /// <summary>
    /// Sentinel 0xFFFF (65535) for the power-on level, power-on CT, failure level, failure CT and
    /// failure delay props. Reading it sets the matching Enable…Mask flag, and writing with that
    /// flag set emits the sentinel instead of the scaled value.
    /// </summary>
    private readonly int LEVEL_CT_MASK = 0xFFFF;

    /// <summary>
    /// These error flags are assigned only by Validate and raise change notifications so the view
    /// can mark the offending inputs; setting them elsewhere would be overwritten on the next
    /// validation.
    /// </summary>
    private bool _PhysicalCCTHasError = false;
    public bool PhysicalCCTHasError
    {
        get => _PhysicalCCTHasError;
        set
        {
            this.RaiseAndSetIfChanged(ref _PhysicalCCTHasError, value);
        }
    }
    private bool _LogicalCCTHasError = false;
    public bool LogicalCCTHasError
    {
        get => _LogicalCCTHasError;
        set
        {
            this.RaiseAndSetIfChanged(ref _LogicalCCTHasError, value);
        }
    }
    private bool _powerOnCTHasError = false;
    public bool PowerOnCTHasError
    {
        get => _powerOnCTHasError;
        set
        {
            this.RaiseAndSetIfChanged(ref _powerOnCTHasError, value);
        }
    }

    private bool _failureCTHasError = false;
    public bool FailureCTHasError
    {
        get => _failureCTHasError;
        set
        {
            this.RaiseAndSetIfChanged(ref _failureCTHasError, value);
        }
    }
    private bool _thermalTempHasError = false;
    public bool ThermalTempHasError
    {
        get => _thermalTempHasError;
        set
        {
            this.RaiseAndSetIfChanged(ref _thermalTempHasError, value);
        }
    }

    public void UpdateSelectedAll(bool isSelectedAll)
    {
        
    }

    public BasicInfo GetBasicInfo()
    {
        return ProductInfoSubpageViewModel.GetBasicInfo();
    }

    /// <summary>
    /// Recomputes every error flag from the current property values and collects one message per
    /// failing rule. It is called from many setters with the result discarded, so its main effect
    /// there is refreshing the flags. CLO errors are not recomputed here; they are read from flags
    /// that ValidateCLODelgate sets.
    /// </summary>
    public ValidationMessage Validate()
    {
        var vm = new ValidationMessage();

        vm.Messages = new List<string>();
        vm.IsValid = true;

        var hasError = false;

        // A DeviceSubType of 0 is treated as no product loaded, which is the state of the empty
        // Product the constructor creates.
        var validProduct = NewProduct.IdentModel.DeviceSubType == 0 || NewProduct.IdentModel.DeviceSubType == 0;

        if (validProduct)
        {
            vm.IsValid = !validProduct;
            vm.Messages.Add(string.Format("[DMX] Error: The Product is empty!"));
        }

        // Warmest and coolest are compared as Kelvin values, so warmest must not exceed coolest. A
        // lifted comparison with a null operand is already false, so a cleared field never raises
        // this error. Example: warmest 6500 and coolest 3000 gives an error.
        PhysicalCCTHasError = PhysicalCCTWarmest > PhysicalCCTCoolest
                        && PhysicalCCTWarmest != null
                        && PhysicalCCTCoolest != null;

        if (PhysicalCCTHasError) {
            vm.Messages.Add("[DMX] Error: Physical CCT Warmest was greater than Phyical CCT Coolest.");
        }

        // The logical range must be ordered and must sit inside the physical range. Example:
        // physical 2700–6500 and logical 2500–6000 fails because 2500 < 2700. Any comparison with
        // a null side is false, so null fields pass.
        LogicalCCTHasError = LogicalCCTWarmest > LogicalCCTCoolest
                             || LogicalCCTWarmest < PhysicalCCTWarmest || LogicalCCTCoolest > PhysicalCCTCoolest;
        if (LogicalCCTHasError)
        {
            vm.Messages.Add("[DMX] Error: Logical CCT has errors.");
        }

        // A masked power-on CT is never checked. Otherwise it must lie within the logical range;
        // with logical 3000–5000, a power-on CT of 5500 is an error.
        PowerOnCTHasError = (EnablePowerOnCTMask) 
                                ? false 
                                : PowerOnCT > LogicalCCTCoolest || PowerOnCT < LogicalCCTWarmest;
        if (PowerOnCTHasError)
        {
            vm.Messages.Add("[DMX] Error: Power On CT has errors.");
        }

        // Same rule as power-on CT: skipped when masked, otherwise the value must fall inside the
        // logical warmest–coolest range.
        FailureCTHasError = (EnableFailureCTMask) 
                                ? false 
                                : FailureCT > LogicalCCTCoolest || FailureCT < LogicalCCTWarmest;
        if (FailureCTHasError)
        {
            vm.Messages.Add("[DMX] Error: Failure CT has errors.");
        }

        // The shutdown temperature must not be below the derating temperature. The defaults, 85
        // and 100, pass; derating 90 with shutdown 80 fails.
        ThermalTempHasError = ThermalShutdown < ThermalDerating;
        if (ThermalTempHasError) {
            vm.Messages.Add("[DMX] Error: Thermal Temperature has errors");
        }

        var hasCLOError = false;

        // Each flagged CLO item adds its own message with its Time, so several bad entries produce
        // several messages.
        foreach (var s in CLOItems)
        {
            if (s.HasError) {
                hasCLOError = true;
                vm.Messages.Add(string.Format("[DMX] Error: CLO [Group Time: {0}] has error.", s.Time));
            }
        }

        // IsValid is decided only here, from the union of all checks. This overrides the earlier
        // assignment made for the empty-product case.
        hasError = validProduct
                    || PhysicalCCTHasError
                    || LogicalCCTHasError
                    || PowerOnCTHasError
                    || FailureCTHasError 
                    || ThermalTempHasError
                    || hasCLOError;
        
        vm.IsValid = !hasError;
        return vm;

    }
    /// <summary>
    /// When the bound input is cleared to null, the setter falls back to 50. RaiseAndSetIfChanged
    /// only notifies on a change, so if the field already holds 50 it is first moved to 51 and then
    /// back to 50. That forces two notifications and makes the view redisplay 50 instead of leaving
    /// the box empty. Validate reruns because the thermal rule depends on this value.
    /// </summary>
    private int? _thermalDerating = 85;
    public int? ThermalDerating
    {
        get => _thermalDerating;
        set
        {
            if (value == null)
            {
                if (_thermalDerating == 50)
                {
                    this.RaiseAndSetIfChanged(ref _thermalDerating, 51);
                }
                
                this.RaiseAndSetIfChanged(ref _thermalDerating, 50);
            }
            else
            {
                this.RaiseAndSetIfChanged(ref _thermalDerating, value);
            }
            Validate();
        }
    }

    /// <summary>
    /// Same null fallback as ThermalDerating: 50, nudged through 51 first when already 50, then
    /// Validate reruns for the derating/shutdown rule.
    /// </summary>
    private int? _thermalShutDown = 100;
    public int? ThermalShutdown
    {
        get => _thermalShutDown;
        set
        {
            if (value == null)
            {
                if (_thermalShutDown == 50)
                {
                    this.RaiseAndSetIfChanged(ref _thermalShutDown, 51);
                }

                this.RaiseAndSetIfChanged(ref _thermalShutDown, 50);
            }
            else
            {
                this.RaiseAndSetIfChanged(ref _thermalShutDown, value);
            }
            Validate();
        }

    }

    private bool _thermalEnable = false;
    public bool ThermalEnable
    {
        get => _thermalEnable;
        set
        {
            this.RaiseAndSetIfChanged(ref _thermalEnable, value);
        }
    }

    /// <summary>
    /// Percent with one decimal; the tag holds tenths, so a stored 55 reads as 5.5. A cleared input
    /// falls back to 0.1, passing through 0.2 first when already 0.1 so the view refreshes. No
    /// validation depends on it.
    /// </summary>
    private double? _thermalShutdownExecBrightness;
    public double? ThermalShutdownExecBrightness
    {
        get => _thermalShutdownExecBrightness;
        set
        {
            if (value == null)
            {
                if (_thermalShutdownExecBrightness == 0.1)
                {
                    this.RaiseAndSetIfChanged(ref _thermalShutdownExecBrightness, 0.2);
                }
                this.RaiseAndSetIfChanged(ref _thermalShutdownExecBrightness, 0.1);
            }
            else
            {
                this.RaiseAndSetIfChanged(ref _thermalShutdownExecBrightness, value);
            }
        }
    }

    /// <summary>
    /// A cleared input falls back to 1000, passing through 1001 when the field already holds 1000
    /// so a notification still fires. It is written to and read from the tag unscaled.
    /// </summary>
    private int? _ntcTempCoefficientBeta = 4200;
    public int? NTCTempCoefficientBeta
    {
        get => _ntcTempCoefficientBeta;
        set
        {
            if (value == null)
            {
                if (_ntcTempCoefficientBeta == 1000)
                {
                    this.RaiseAndSetIfChanged(ref _ntcTempCoefficientBeta, 1001);
                }
                this.RaiseAndSetIfChanged(ref _ntcTempCoefficientBeta, 1000);
            }
            else
            {
                this.RaiseAndSetIfChanged(ref _ntcTempCoefficientBeta, value);
            }
        }
    }

    /// <summary>
    /// Same pattern as the beta coefficient: fallback 1000 via 1001. The value is written and
    /// reported as a whole number with an Ω suffix.
    /// </summary>
    private int? _ntcResistanceUnder25 = 100000;
    public int? NTCResistanceUnder25
    {
        get => _ntcResistanceUnder25;
        set
        {
            if (value == null)
            {
                if (_ntcResistanceUnder25 == 1000)
                {
                    this.RaiseAndSetIfChanged(ref _ntcResistanceUnder25, 1001);
                }
                this.RaiseAndSetIfChanged(ref _ntcResistanceUnder25, 1000);
            }
            else
            {
                this.RaiseAndSetIfChanged(ref _ntcResistanceUnder25, value);
            }
        }
    }
    /// <summary>
    /// Hours parsed from the read-only on-time prop. It is shown only; no write list includes it.
    /// </summary>
    [Reactive] public UInt32 LightSourceTimeReadOnly { get; set; }
    /// <summary>
    /// Editable on-time in whole hours. The tag stores seconds, so Read divides by 3600 and
    /// _WriteLSOT multiplies by 3600. A cleared input falls back to 0, via 1 when already 0.
    /// </summary>
    private UInt32? _LightSourceTime = 0;
    public UInt32? LightSourceTime
    {
        get => _LightSourceTime;
        set
        {
            if (value == null)
            {
                if (_LightSourceTime == 0)
                {
                    this.RaiseAndSetIfChanged(ref _LightSourceTime, (UInt32?)1);
                }
                this.RaiseAndSetIfChanged(ref _LightSourceTime, (UInt32?)0);
            }
            else
            {
                this.RaiseAndSetIfChanged(ref _LightSourceTime, value);
            }
        }
    }
    /// <summary>
    /// Rechecks the whole list whichever item triggered it. Each item after the first is flagged
    /// when its Time is not strictly greater than the previous one's or its Percentage is lower.
    /// Example: times 0,1,1 flag index 2; percentages 100,90 flag index 1. Index 0 is never flagged
    /// here.
    /// </summary>
    private void ValidateCLODelgate(CLOItem item)
    {
        for (var i = 0; i < CLOItems.Count - 1; i++)
        {
            if (CLOItems[i + 1].Time <= CLOItems[i].Time || CLOItems[i + 1].Percentage < CLOItems[i].Percentage)
            {
                CLOItems[i + 1].HasError = true;
            } else
            {
                CLOItems[i + 1].HasError = false;
            }
        }
    }

    /// <summary>
    /// Backing field for DMXStartAddress, declared ahead of the constructor; its initial value is
    /// 1.
    /// </summary>
    private int? _dmxStartAddress = 1;

    /// <summary>
    /// Sets defaults that stay in effect until Read overwrites them from the tag. These are current
    /// limits of 150–1400 and CCT bounds of 2000–7000 passed through the mirek round trip, plus
    /// sixteen CLO items wired to the CLO check.
    /// </summary>
    public DMXControlViewModel(ProgramInitializer initializer, ReaderModule module, NORMEMEX.Settings.GlobalSetting setting)
    {
        this.ProductInfoSubpageViewModel = new Configs.ProductInfoSubpageViewModel(initializer);
        _ReaderModule = module;
        _GlobalSetting = setting;
        _ProductMappings = initializer.MemLayoutMappingInstance;
        _ProductFeatures = initializer.ProductFeatures;

        this.NewProduct = new Product();
        // These limits also serve as the fallback for a cleared channel current, so they must be
        // assigned before any current value can be cleared.
        this.MinCurrent = 150;
        this.MaxCurrent = 1400;
        // The bounds go through the same Kelvin→mirek→Kelvin round trip as the CCT setters, so
        // bound and value comparisons use the same conversion results.
        this.MinumumLogicallCCT = ColorUtil.MirekToColorTemperature(ColorUtil.ColorTemperatureToMirek(2000));
        this.MaximumLogicalCCT = ColorUtil.MirekToColorTemperature(ColorUtil.ColorTemperatureToMirek(7000));
        this.MinumumPhysicalCCT = ColorUtil.MirekToColorTemperature(ColorUtil.ColorTemperatureToMirek(2000));
        this.MaximumPhysicalCCT = ColorUtil.MirekToColorTemperature(ColorUtil.ColorTemperatureToMirek(7000));

        var items = new List<CLOItem>() ;

        // Sixteen items match the time_00…time_15 and percentage_00…percentage_15 props used by
        // the CLO parse and write. The first item is disabled in the view.
        for (var i = 0; i < 16;  i++)
        {
            var item = new CLOItem(i, i, 100);
            if (i == 0)
            {
                item.IsDisabled = true;
            }
            // Every item gets the CLO check as its callback, so an edit to any item revalidates
            // the ordering of the whole list.
            item.CheckDelagate = ValidateCLODelgate;
            items.Add(item);
        }

        // The list is built first and wrapped once, so the observable collection raises no
        // per-item add notifications during setup.
        CLOItems = new ObservableCollection<CLOItem>(items);  

    }

    /// <summary>
    /// Only swaps the reference. The product info subpage is not refreshed until Read finishes, and
    /// Validate and ExportConfig use the new product on their next call.
    /// </summary>
    public void Update(Product product)
    {
        NewProduct = product;
    }
    /// <summary>
    /// Overwritten by the DC section during Read; the constructor's 150 and 1400 apply only before
    /// that.
    /// </summary>
    [Reactive] public int MaxCurrent { get; set; }
    [Reactive] public int MinCurrent { get; set; }
    /// <summary>
    /// Filled from the DC section and echoed back only through the DC props and reports that
    /// ExportConfig uses; Write does not send it.
    /// </summary>
    private int MaxVoltage { get; set; }

    /// <summary>
    /// A cleared input falls back to the current MinCurrent, read at the moment of clearing. If the
    /// field already equals MinCurrent it passes through MinCurrent + 1 so the view is notified.
    /// Example: with MinCurrent 150, clearing a value of 150 goes 151 then 150.
    /// </summary>
    private int? _channel01CurrentValue;
    public int? Channel01CurrentValue
    {
        get => _channel01CurrentValue;
        set
        {
            if (value == null)
            {
                if (_channel01CurrentValue == MinCurrent)
                {
                    this.RaiseAndSetIfChanged(ref _channel01CurrentValue, MinCurrent + 1);
                }
                this.RaiseAndSetIfChanged(ref _channel01CurrentValue, MinCurrent);
            }
            else
            {
                this.RaiseAndSetIfChanged(ref _channel01CurrentValue, value);
            }
        }
    }
    /// <summary>
    /// Same MinCurrent fallback as channel 01.
    /// </summary>
    private int? _channel02CurrentValue;
    public int? Channel02CurrentValue
    {
        get => _channel02CurrentValue;
        set
        {
            if (value == null)
            {   
                if ( _channel02CurrentValue == MinCurrent)
                {
                    this.RaiseAndSetIfChanged(ref _channel02CurrentValue, MinCurrent + 1);
                }
                this.RaiseAndSetIfChanged(ref _channel02CurrentValue, MinCurrent);
            }
            else
            {
                this.RaiseAndSetIfChanged(ref _channel02CurrentValue, value);
            }
        }
    }
    /// <summary>
    /// Raw mode index from the tag. The report looks it up by Strategy in
    /// DMXDimmingStrategies.GetList(), so an index with no entry there makes the report throw.
    /// </summary>
    private int _dimmingStrategy;
    public int DimmingStrategy
    {
        get => _dimmingStrategy;
        set
        {
            this.RaiseAndSetIfChanged(ref _dimmingStrategy, value);
        }
    }
    
    /// <summary>
    /// Raw curve index, looked up by CurveIndex in DMXDimmingCurves.GetList() when reporting.
    /// </summary>
    private int _dimmingCurve;
    public int DimmingCurve
    {
        get => _dimmingCurve;
        set
        {
            this.RaiseAndSetIfChanged(ref _dimmingCurve, value);
        }
    }

    /// <summary>
    /// Percent with one decimal; the tag stores tenths, so 55 reads as 5.5 and writes back as 55. A
    /// cleared input falls back to 0.0, via 0.1 when already 0.0.
    /// </summary>
    private double? _minDimmingLevel;
    public double? MinDimmingLevel
    {
        get => _minDimmingLevel;
        set
        {
            if (value == null)
            {
                if (_minDimmingLevel == 0.0)
                {
                    this.RaiseAndSetIfChanged(ref _minDimmingLevel, 0.1);
                }

                this.RaiseAndSetIfChanged(ref _minDimmingLevel, 0.0);
            }
            else
            {
                this.RaiseAndSetIfChanged(ref _minDimmingLevel, value);
            }
        }
    }

    private  int _ntc;

    public int NTC
    {
        get => _ntc;
        set
        {
            this.RaiseAndSetIfChanged(ref _ntc, value);
        }
    }
    
    /// <summary>
    /// Raw selector written as is. The report prints 0 as Iset and any other value as NTC.
    /// </summary>
    private  int _ExternalInterface;
    public int ExternalInterface
    {
        get => _ExternalInterface;
        set
        {
            this.RaiseAndSetIfChanged(ref _ExternalInterface, value);
        }
    }
    
    /// <summary>
    /// Raw flag written as is. The report prints 1 as Enabled and anything else as Disabled.
    /// </summary>
    private  int _auxPower;
    public int AuxPower
    {
        get => _auxPower;
        set
        {
            this.RaiseAndSetIfChanged(ref _auxPower, value);
        }
    }

    /// <summary>
    /// A cleared input falls back to 1, passing through 2 when already 1 so the view gets a
    /// notification and redisplays 1.
    /// </summary>
    public int? DMXStartAddress
    {
        get => _dmxStartAddress;
        set
        {
            if (value == null)
            {
                if (_dmxStartAddress == 1)
                {
                    this.RaiseAndSetIfChanged(ref _dmxStartAddress, 2);
                }

                this.RaiseAndSetIfChanged(ref _dmxStartAddress, 1);
            }
            else
            {
                this.RaiseAndSetIfChanged(ref _dmxStartAddress, value);
            }
        }
    }

    /// <summary>
    /// Plain text in the view. On the tag it travels as character codes: the parse accepts
    /// comma-separated hex codes, and the write pads to a fixed 64 entries through DataHelper.
    /// </summary>
    private string? _deviceLabel;

    public string? DeviceLabel
    {
        get => _deviceLabel;
        set
        {
            this.RaiseAndSetIfChanged(ref _deviceLabel, value);
        }
    }
    
    /// <summary>
    /// Whole number, reported with an ms suffix. A cleared input falls back to 0, via 1 when
    /// already 0.
    /// </summary>
    private int? _fadeTime;

    public int? FadeTime
    {
        get => _fadeTime;
        set
        {
            if (value == null)
            {
                if (_fadeTime == 0)
                {
                    this.RaiseAndSetIfChanged(ref _fadeTime, 1);
                }

                this.RaiseAndSetIfChanged(ref _fadeTime, 0);
            }
            else
            {
                this.RaiseAndSetIfChanged(ref _fadeTime, value);
            }
        }
    }

    /// <summary>
    /// Raw index, looked up by BitIndex in DMXBitControls.GetList() when reporting.
    /// </summary>
    private int _bitControl;

    public int BitControl
    {
        get => _bitControl;
        set
        {
            this.RaiseAndSetIfChanged(ref _bitControl, value);
        }
    }
    /// <summary>
    /// Lower and upper Kelvin bounds for the view. The minimum is also the base of every CCT
    /// fallback below.
    /// </summary>
    [Reactive] public int MinumumPhysicalCCT { get; set; }
    [Reactive] public int MaximumPhysicalCCT { get; set; }

    
    private int? _physicalCCTWarmest;

    /// <summary>
    /// Every assigned value is normalised through a Kelvin→mirek→Kelvin round trip, so what is
    /// stored is what the mirek-based write would reproduce. A cleared input falls back to the
    /// physical minimum, passing through minimum + 5 (also round-tripped) when already there.
    /// Validate then reruns the CCT rules.
    /// </summary>
    public int? PhysicalCCTWarmest
    {
        get => _physicalCCTWarmest;
        set
        {
            if (value == null)
            {
                if (_physicalCCTWarmest == ColorUtil.MirekToColorTemperature(ColorUtil.ColorTemperatureToMirek(MinumumPhysicalCCT)))
                {
                    this.RaiseAndSetIfChanged(ref _physicalCCTWarmest, ColorUtil.MirekToColorTemperature(ColorUtil.ColorTemperatureToMirek(MinumumPhysicalCCT + 5)));
                }
                this.RaiseAndSetIfChanged(ref _physicalCCTWarmest, ColorUtil.MirekToColorTemperature(ColorUtil.ColorTemperatureToMirek(MinumumPhysicalCCT)));
            } else
            {
                this.RaiseAndSetIfChanged(ref _physicalCCTWarmest, ColorUtil.MirekToColorTemperature(ColorUtil.ColorTemperatureToMirek(value.Value)));
            }
            Validate();
        }    
    }
    private int? _physicalCCTCoolest;

    /// <summary>
    /// Same normalisation and physical-minimum fallback as PhysicalCCTWarmest, followed by
    /// validation.
    /// </summary>
    public int? PhysicalCCTCoolest
    {
        get => _physicalCCTCoolest;
        set
        {
            if (value == null)
            {
                if (_physicalCCTCoolest == ColorUtil.MirekToColorTemperature(ColorUtil.ColorTemperatureToMirek(MinumumPhysicalCCT)))
                {
                    this.RaiseAndSetIfChanged(ref _physicalCCTCoolest, ColorUtil.MirekToColorTemperature(ColorUtil.ColorTemperatureToMirek(MinumumPhysicalCCT + 5)));
                }
                this.RaiseAndSetIfChanged(ref _physicalCCTCoolest, ColorUtil.MirekToColorTemperature(ColorUtil.ColorTemperatureToMirek(MinumumPhysicalCCT)));
            }
            else
            {
                this.RaiseAndSetIfChanged(ref _physicalCCTCoolest, ColorUtil.MirekToColorTemperature(ColorUtil.ColorTemperatureToMirek(value.Value)));
            }
            Validate();
        }
    }

    /// <summary>
    /// Set in the constructor as view bounds for the logical range; the logical setters below take
    /// their fallback from the physical minimum, not from these.
    /// </summary>
    [Reactive] public int MinumumLogicallCCT { get; set; }
    [Reactive] public int MaximumLogicalCCT { get; set; }

    private int? _logicalCCTWarmest;

    /// <summary>
    /// Round-trips through mirek like the physical fields. A cleared input falls back to
    /// MinumumPhysicalCCT, via MinumumPhysicalCCT + 5, and then the CCT rules are revalidated.
    /// </summary>
    public int? LogicalCCTWarmest
    {
        get => _logicalCCTWarmest;
        set
        {
            if (value == null)
            {
                if (_logicalCCTWarmest == ColorUtil.MirekToColorTemperature(ColorUtil.ColorTemperatureToMirek(MinumumPhysicalCCT)))
                {
                    this.RaiseAndSetIfChanged(ref _logicalCCTWarmest, ColorUtil.MirekToColorTemperature(ColorUtil.ColorTemperatureToMirek(MinumumPhysicalCCT + 5)));
                }
                this.RaiseAndSetIfChanged(ref _logicalCCTWarmest, ColorUtil.MirekToColorTemperature(ColorUtil.ColorTemperatureToMirek(MinumumPhysicalCCT)));
            }
            else
            {
                this.RaiseAndSetIfChanged(ref _logicalCCTWarmest, ColorUtil.MirekToColorTemperature(ColorUtil.ColorTemperatureToMirek(value.Value)));
            }
            Validate();
        }
    }

    private int? _logicalCCTCoolest;

    /// <summary>
    /// Same pattern as LogicalCCTWarmest, with revalidation because the logical and
    /// power-on/failure CT checks all use this bound.
    /// </summary>
    public int? LogicalCCTCoolest
    {
        get => _logicalCCTCoolest;
        set
        {
            if (value == null)
            {
                if (_logicalCCTCoolest == ColorUtil.MirekToColorTemperature(ColorUtil.ColorTemperatureToMirek(MinumumPhysicalCCT)))
                {
                    this.RaiseAndSetIfChanged(ref _logicalCCTCoolest, ColorUtil.MirekToColorTemperature(ColorUtil.ColorTemperatureToMirek(MinumumPhysicalCCT + 5)));
                }
                this.RaiseAndSetIfChanged(ref _logicalCCTCoolest, ColorUtil.MirekToColorTemperature(ColorUtil.ColorTemperatureToMirek(MinumumPhysicalCCT)));
            }
            else
            {
                this.RaiseAndSetIfChanged(ref _logicalCCTCoolest, ColorUtil.MirekToColorTemperature(ColorUtil.ColorTemperatureToMirek(value.Value)));
            }
            Validate();
        }
    }

    /// <summary>
    /// When set, the write emits LEVEL_CT_MASK for power_on_level and the report shows MASK. No
    /// validation rule depends on it.
    /// </summary>
    [Reactive] public bool EnablePowerOnLevelMask { get; set; }

    private double? _powerOnLevel;

    /// <summary>
    /// Percent in tenths on the tag, so 1000 reads as 100.0. A cleared input falls back to 0.0, via
    /// 0.1 when already 0.0.
    /// </summary>
    public double? PowerOnLevel
    {
        get => _powerOnLevel;
        set
        {
            if (value == null)
            {
                if (_powerOnLevel == 0.0)
                {
                    this.RaiseAndSetIfChanged(ref _powerOnLevel, 0.1);
                }
                this.RaiseAndSetIfChanged(ref _powerOnLevel, 0.0);
            }
            else
            {
                this.RaiseAndSetIfChanged(ref _powerOnLevel, value);
            }
        }
    }

    private bool _powerOnCTMaskEnabled;

    /// <summary>
    /// Revalidates on toggle, because the power-on CT rule is skipped while the mask is on; turning
    /// it off can expose an out-of-range CT at once.
    /// </summary>
    public bool EnablePowerOnCTMask
    {
        get => _powerOnCTMaskEnabled;
        set
        {
            this.RaiseAndSetIfChanged(ref _powerOnCTMaskEnabled, value);
            Validate();
        }
    }

    private int? _powerOnCT;

    /// <summary>
    /// Round-trips through mirek, falls back to the physical minimum when cleared, and revalidates
    /// against the logical range.
    /// </summary>
    public int? PowerOnCT
    {
        get => _powerOnCT;
        set
        {
            if (value == null)
            {
                if (_powerOnCT == ColorUtil.MirekToColorTemperature(ColorUtil.ColorTemperatureToMirek(MinumumPhysicalCCT)))
                {
                    this.RaiseAndSetIfChanged(ref _powerOnCT, ColorUtil.MirekToColorTemperature(ColorUtil.ColorTemperatureToMirek(MinumumPhysicalCCT + 5)));
                }
                this.RaiseAndSetIfChanged(ref _powerOnCT, ColorUtil.MirekToColorTemperature(ColorUtil.ColorTemperatureToMirek(MinumumPhysicalCCT)));
            } else
            {
                this.RaiseAndSetIfChanged(ref _powerOnCT, ColorUtil.MirekToColorTemperature(ColorUtil.ColorTemperatureToMirek(value.Value)));
            }
            Validate();
        }
    }

    /// <summary>
    /// When set, failure_level is written as LEVEL_CT_MASK and reported as MASK.
    /// </summary>
    [Reactive] public bool EnableFailureLevelMask { get; set; }

    private double? _failureLevel;

    /// <summary>
    /// Tenths on the tag. A cleared input falls back to 0.0, passing through 0.2 when the field is
    /// already 0.0.
    /// </summary>
    public double? FailureLevel
    {
        get => _failureLevel;
        set
        {
            if (value == null)
            {
                if (_failureLevel == 0.0)
                {
                    this.RaiseAndSetIfChanged(ref _failureLevel, 0.2);
                }
                this.RaiseAndSetIfChanged(ref _failureLevel, 0.0);
            }
            else
            {
                this.RaiseAndSetIfChanged(ref _failureLevel, value);
            }
        }
    }

    private bool _falureCTMaskEnabled;

    /// <summary>
    /// Revalidates on toggle, because the failure CT rule only applies while this mask is off.
    /// </summary>
    public bool EnableFailureCTMask
    {
        get => _falureCTMaskEnabled;
        set
        {
            this.RaiseAndSetIfChanged(ref _falureCTMaskEnabled, value);
            Validate();
        }
    }

    private int? _failureCT;

    /// <summary>
    /// Same normalisation and fallback as PowerOnCT, checked against the logical range unless
    /// masked.
    /// </summary>
    public int? FailureCT
    {
        get => _failureCT;
        set
        {
            if (value == null)
            {
                if (_failureCT == ColorUtil.MirekToColorTemperature(ColorUtil.ColorTemperatureToMirek(MinumumPhysicalCCT)))
                {
                    this.RaiseAndSetIfChanged(ref _failureCT, ColorUtil.MirekToColorTemperature(ColorUtil.ColorTemperatureToMirek(MinumumPhysicalCCT + 5)));
                }
                this.RaiseAndSetIfChanged(ref _failureCT, ColorUtil.MirekToColorTemperature(ColorUtil.ColorTemperatureToMirek(MinumumPhysicalCCT)));
            }
            else
            {
                this.RaiseAndSetIfChanged(ref _failureCT, ColorUtil.MirekToColorTemperature(ColorUtil.ColorTemperatureToMirek(value.Value)));
            }
            Validate();

        }
    }

    /// <summary>
    /// When set, failure_delay_time is written as LEVEL_CT_MASK and reported as MASK.
    /// </summary>
    [Reactive] public bool EnableFailureDelayTimeMask { get; set; }

    private double? _failureDelayTime;

    /// <summary>
    /// Seconds with one decimal, held in tenths on the tag: 25 reads as 2.5 s. A cleared input
    /// falls back to 0.0, via 0.1.
    /// </summary>
    public double? FailureDelayTime
    {
        get => _failureDelayTime;
        set
        {
            if (value == null)
            {
                if (_failureDelayTime == 0.0)
                {
                    this.RaiseAndSetIfChanged(ref _failureDelayTime, 0.1);
                }
                this.RaiseAndSetIfChanged(ref _failureDelayTime, 0.0);
            }
            else
            {
                this.RaiseAndSetIfChanged(ref _failureDelayTime, value);
            }
        }
    }

    public void SetWindow(Window window)
    {
        _window = window;
    }

    /// <summary>
    /// Filled by the identity parse and exported as the gtin prop of the identity item; Write does
    /// not send it.
    /// </summary>
    private string GTIN { get; set; }

    /// <summary>
    /// Decides how much of the CLO section is written: when false only the enable prop goes out and
    /// the sixteen time/percentage pairs are left untouched.
    /// </summary>
    [Reactive] public bool CLOEnabled { get; set; }

    /// <summary>
    /// Filled from the CLO section's version prop; _WriteCLO does not include it.
    /// </summary>
    [Reactive] public int CLOVersion { get; set; }

    [Reactive] public ObservableCollection<CLOItem> CLOItems { get; set; }

    /// <summary>
    /// Copies the DC limits by prop name; any other props in the section are ignored. Changing
    /// MinCurrent here moves the fallback used by the channel-current setters.
    /// </summary>
    private void _ParseDCProps(ParamItemType props)
    {
        props.props.ForEach(x => {
            if (x.name == "min_current")
            {
                MinCurrent = (int)x.value;
            } else if (x.name == "max_current")
            {
                MaxCurrent = (int)x.value;
            } else if (x.name == "max_voltage") {
                MaxVoltage = (int)x.value;
            }
        });
    }

    /// <summary>
    /// Takes the gtin prop's array value. When that is null, it looks up the DMX feature entry
    /// whose driver_subtype matches NewProduct's DeviceSubType. First throws when no entry matches,
    /// and that exception leaves Read through the dispatcher call.
    /// </summary>
    private void _ParseGTINProps(ParamItemType props)
    {
        props.props.ForEach(x => {
            if (x.name == "gtin")
            {
                GTIN = x.arrayValue ?? _ProductFeatures.DMXFeatures.data.First(a => a.driver_subtype == NewProduct.IdentModel.DeviceSubType).gtin;
            }
        });
    }

    private void _ParseFormatIDProps(ParamItemType props)
    {
        
    }

    /// <summary>
    /// Assigns through the channel setters, so a null there would trigger the MinCurrent fallback,
    /// though the cast produces a value for every matched prop.
    /// </summary>
    private void _ParseAOCProps(ParamItemType props)
    {
        props.props.ForEach(x => {
            if (x.name == "channel_01_current")
            {
                Channel01CurrentValue = (int)x.value;
            } else if (x.name == "channel_02_current")
            {
                Channel02CurrentValue = (int)x.value;
            }
        });
    }

    /// <summary>
    /// Maps four props onto start address, dimming mode, bit control and curve; the assignment to
    /// DMXStartAddress goes through its null-fallback setter.
    /// </summary>
    private void _ParseDMXSettingProps(ParamItemType props)
    {
        props.props.ForEach(x => {
            if (x.name == "dmx_start_addr")
            {
                DMXStartAddress = (int)x.value;
            }
            else if (x.name == "dmx_dimming_mode")
            {
                DimmingStrategy = (int)x.value;
            } else if (x.name == "bit_control")
            {
                BitControl = (int)x.value;
            } else if (x.name == "dimming_curve")
            {
                DimmingCurve = (int)x.value;
            }
        });
    }

    /// <summary>
    /// Ignores a null label array. A value containing a comma is treated as hex character codes,
    /// otherwise it is used as plain text.
    /// </summary>
    private void _ParseDeviceLabelProps(ParamItemType props)
    {
        props.props.ForEach(x => {
            if (x.name == "device_label" && x.arrayValue != null)
            {
                // Example: "41,42,0,0" becomes "AB". Each part is parsed as hex and turned into a
                // character, and zero codes, which fill the rest of the fixed-size field, are
                // dropped. A part that is not valid hex throws from Convert.ToInt32.
                if ((x.arrayValue!.IndexOf(",") != -1))
                {
                    var charList = new List<char>();

                    var t = x.arrayValue.Split(",");
                    foreach (var item in t)
                    {
                        if (Convert.ToInt32(item, 16) != 0)
                        {
                            charList.Add(Convert.ToChar(Convert.ToInt32(item, 16)));
                        }
                    }
                    DeviceLabel = new string(charList.ToArray());
                } else
                {
                    DeviceLabel = x.arrayValue;
                }


            }
        });
    }

    /// <summary>
    /// Converts stored mirek values to Kelvin and stored tenths to decimals. Each CCT assignment
    /// runs Validate, so error flags may flicker while the fields arrive one by one; only the state
    /// after the last prop counts.
    /// </summary>
    private void _ParseLimitSettingProps(ParamItemType props)
    {
        props.props.ForEach(x => {
            if (x.name == "physical_warmest")
            {
                PhysicalCCTWarmest = ColorUtil.MirekToColorTemperature((int)x.value);
            }
            else if (x.name == "physical_coolest")
            {
                PhysicalCCTCoolest = ColorUtil.MirekToColorTemperature((int)x.value);
            }
            else if (x.name == "logical_warmest")
            {
                LogicalCCTWarmest = ColorUtil.MirekToColorTemperature((int)x.value);
            }
            else if (x.name == "logical_coolest")
            {
                LogicalCCTCoolest = ColorUtil.MirekToColorTemperature((int)x.value);
            }
            else if (x.name == "minimum_dimming")
            {
                // Tenths to percent: a stored 55 becomes 5.5.
                MinDimmingLevel = x.value * 0.1;
            }
            else if (x.name == "power_on_level")
            {
                // The sentinel sets the mask and stores 0 as the level, since x.value * 0.0 is 0.
                // Any other value is tenths, so 800 becomes 80.0.
                if (x.value == LEVEL_CT_MASK)
                {
                    EnablePowerOnLevelMask = true;
                    PowerOnLevel = x.value * 0.0;
                } else
                {
                    EnablePowerOnLevelMask = false;
                    PowerOnLevel = x.value * 0.1;
                }
            }
            else if (x.name == "power_on_ct")
            {
                if (x.value == LEVEL_CT_MASK)
                {

                    // The mask flag is assigned before PowerOnCT, so the Validate that PowerOnCT's
                    // setter triggers already sees the mask and skips the CT rule. The level shown
                    // while masked comes from a fixed mirek value rather than from the tag.
                    EnablePowerOnCTMask = true;
                    PowerOnCT = ColorUtil.MirekToColorTemperature(3800);
                } else
                {
                    EnablePowerOnCTMask = false;
                    PowerOnCT = ColorUtil.MirekToColorTemperature((int)x.value);
                }
            }
            else if (x.name == "failure_level")
            {
                // Same mask handling as power_on_level: the sentinel sets the mask and a 0 level,
                // otherwise tenths.
                if ( x.value == LEVEL_CT_MASK)
                {
                    EnableFailureLevelMask = true;
                    FailureLevel =  x.value * 0.0;

                } else
                {
                    EnableFailureLevelMask = false;
                    FailureLevel =  x.value * 0.1;
                }

            }
            else if (x.name == "failure_ct")
            {
                if (x.value == LEVEL_CT_MASK)
                {
                    
                    // As with power_on_ct, the mask is set before the CT so validation skips the
                    // rule for the masked value.
                    EnableFailureCTMask = true;
                    FailureCT = ColorUtil.MirekToColorTemperature(3800);
                }
                else {
                    EnableFailureCTMask = false;
                    FailureCT = ColorUtil.MirekToColorTemperature((int)x.value);
                }
            }
            else if (x.name == "fade_time")
            {
                FadeTime = (int)x.value;
            }
            else if (x.name == "failure_delay_time")
            {
                // The sentinel masks the delay and shows 0.0; otherwise tenths of a second, so 30
                // becomes 3.0.
                if (x.value == LEVEL_CT_MASK)
                {
                    EnableFailureDelayTimeMask = true;
                    FailureDelayTime = 0.0;
                }
                else
                {
                    EnableFailureDelayTimeMask = false;
                    FailureDelayTime = (int)x.value * 0.1;
                }
            }
        });
    }

    /// <summary>
    /// Each prop name is tested on its own rather than with else-if, which gives the same result
    /// because every prop carries a single name. The thermal setters each rerun Validate.
    /// </summary>
    private void _ParseNTCIsetProps(ParamItemType props)
    {
        props.props.ForEach(x => {
            if (x.name == "external_interface")
            {
                ExternalInterface = (int)x.value;
            }
            if (x.name == "ntc_enable")
            {
                // Only an exact 1 counts as enabled; any other stored value reads as disabled.
                ThermalEnable = (x.value == 1);
            }
            if (x.name == "temperature_thermal_derating")
            {
                ThermalDerating = (int)x.value;
            }
            if (x.name == "temperature_thermal_shutdown")
            {
                ThermalShutdown = (int)x.value;
            }
            if (x.name == "brightness_thermal_shutdown")
            {
                // Stored in tenths of a percent: 50 becomes 5.0.
                ThermalShutdownExecBrightness = (x.value) * 0.1;
            }
            if (x.name == "temperature_coefficient")
            {
                NTCTempCoefficientBeta = (int)x.value;
            }
            if (x.name == "ntc_resistance_25_degree")
            {
                NTCResistanceUnder25 = (int)x.value;
            }
        });
    }

    private void _ParseAUXProps(ParamItemType props)
    {
        props.props.ForEach(x => {
            if (x.name == "aux_power")
            {
                AuxPower = (int)x.value;
            }
        });
    }

    /// <summary>
    /// Fills the sixteen CLO items from props named time_NN and percentage_NN, plus the version and
    /// enable flag.
    /// </summary>
    private void _ParseCLOProps(ParamItemType props)
    {
        props.props.ForEach(x => {

            if (x.name == "version")
            {
                CLOVersion = (int)x.value;

            } else if (x.name == "enable")
            {
                CLOEnabled = x.value == 1;
            } else if (x.name.StartsWith("time"))
            {
                // The index comes from the text after the first underscore: "time_03" gives 3. An
                // index of 16 or more, or a name with no underscore, throws.
                var idx = Convert.ToInt32(x.name.Split("_")[1]);

                CLOItems[idx].Time = Convert.ToInt32(x.value);

            } else if (x.name.StartsWith("percentage"))
            {
                var idx = Convert.ToInt32(x.name.Split("_")[1]);

                CLOItems[idx].Percentage = Convert.ToInt32(x.value);
            }
        });
    }

    /// <summary>
    /// On-times are stored in seconds and shown in whole hours. Unsigned integer division
    /// truncates, so 5400 s shows as 1 h and the extra 1800 s are lost if that value is written
    /// back.
    /// </summary>
    private void _ParseLightSourceTime(ParamItemType props)
    {
        props.props.ForEach(item => {
            if (item.name == "light_on_time")
            {
                LightSourceTime = (uint)item.value / 3600;
            }
            if (item.name == "light_on_time_readonly")
            {
                LightSourceTimeReadOnly = ((uint)item.value) / 3600;
            }
        });
    }

    /// <summary>
    /// Reads eleven sections in order and stops at the first empty result, returning failure.
    /// Sections parsed before that point stay applied to the properties. Progress is reported after
    /// each section as a whole percentage of eleven steps: after the first, 1/11 × 100 = 9.09
    /// truncates to 9, and the last step reaches exactly 100.
    /// </summary>
    public OptStatus Read(IntPtr pInTag, OptAsyncProgressDelegate progress)
    {
        var reader = _ReaderModule;
        var isLocalMode = _GlobalSetting.LocalMode;

        // Starts a fresh parameter collection tagged as DMX, so a previous read's sections never
        // mix into this one.
        _parametersType = new ParametersType() {
            version = "--nfc--memory--data",
            type = Parameters.ConfigTypeName.DMX_NAME,
            parameters = new ()
        };

        var processBarMax = 11d;
        var processBarCurrent = 0d;

        var ptrTag = pInTag;

        // In local mode every read is given IntPtr.Zero as its tag pointer instead of the caller's
        // tag.
        if (isLocalMode)
        {
            ptrTag = IntPtr.Zero;
        }

        var identity = reader.ReadDataByPropName(ptrTag, _ProductMappings.NFCMappingInstancePtr, NFCDataNames.NFC_DATA_ADDR_COMMON_PRODUCT_IDENTIFICATION_NAME);

        // A section that comes back with no entries aborts the whole read; nothing later is read
        // or parsed.
        if (identity.Count == 0)
        {
            return new OptStatus(){status = OptStatusEnum.OPT_FAILURE};
        }
        processBarCurrent++;
        progress((int)(processBarCurrent / processBarMax * 100));

        var mpIdentprops = Parameters.MappingToParamItem(NFCDataNames.NFC_DATA_ADDR_COMMON_PRODUCT_IDENTIFICATION_NAME, "", identity, new List<PropReportItemType>());
        
        _parametersType.parameters.Add(mpIdentprops);

        // Invoke runs the parse on the UI thread and waits for it, so bound properties change on
        // that thread and each section is applied before the next one is read. The GTIN fallback
        // here depends on NewProduct already having been set through Update.
        Dispatcher.UIThread.Invoke(() => {
            _ParseGTINProps(mpIdentprops);
        });

        var dcProps = reader.ReadDataByPropName(ptrTag, _ProductMappings.NFCMappingInstancePtr, NFCDataNames.NFC_DATA_ADDR_COMMON_DC_PRODUCT_PROPERTIES_NAME);

        if (dcProps.Count == 0)
        {
            return new OptStatus(){status = OptStatusEnum.OPT_FAILURE};
        }
        processBarCurrent++;
        progress((int)(processBarCurrent / processBarMax * 100));

        var mpDCprops = Parameters.MappingToParamItem(NFCDataNames.NFC_DATA_ADDR_COMMON_DC_PRODUCT_PROPERTIES_NAME, "", dcProps, new List<PropReportItemType>());
        
        _parametersType.parameters.Add(mpDCprops);

        Dispatcher.UIThread.Invoke(() => {
            _ParseDCProps(mpDCprops);
        });

        var formatID = reader.ReadDataByPropName(ptrTag, _ProductMappings.NFCMappingInstancePtr, NFCDataNames.NFC_DATA_ADDR_COMMON_MCU_NFC_FORMAT_ID_NAME);
        
        if (formatID.Count == 0)
        {
            return new OptStatus(){status = OptStatusEnum.OPT_FAILURE};
        }
        processBarCurrent++;
        progress((int)(processBarCurrent / processBarMax * 100));

        var mpFormatIDprops = Parameters.MappingToParamItem(NFCDataNames.NFC_DATA_ADDR_COMMON_MCU_NFC_FORMAT_ID_NAME, "", formatID, new ());
        
        _parametersType.parameters.Add(mpFormatIDprops);

        // The format ID section is read and kept in the parameter collection, but its parse
        // assigns nothing.
        Dispatcher.UIThread.Invoke(() => {
            _ParseFormatIDProps(mpFormatIDprops);
        });

        var aoc = reader.ReadDataByPropName(ptrTag, _ProductMappings.NFCMappingInstancePtr , NFCDataNames.NFC_DATA_ADDR_FUNC_AOC_NAME);

        if (aoc.Count == 0)
        {
            return new OptStatus(){status = OptStatusEnum.OPT_FAILURE};
        }
        processBarCurrent++;
        progress((int)(processBarCurrent / processBarMax * 100));
        
        var mpAOCProps = Parameters.MappingToParamItem(NFCDataNames.NFC_DATA_ADDR_FUNC_AOC_NAME, "", aoc ,new ());

        _parametersType.parameters.Add(mpAOCProps);

        Dispatcher.UIThread.Invoke(() => {
            _ParseAOCProps(mpAOCProps);
        });

        var clo = reader.ReadDataByPropName(ptrTag, _ProductMappings.NFCMappingInstancePtr , NFCDataNames.NFC_DATA_ADDR_FUNC_CLO_NAME);

        if (clo.Count == 0)
        {
            return new OptStatus(){status = OptStatusEnum.OPT_FAILURE};
        }
        processBarCurrent++;
        progress((int)(processBarCurrent / processBarMax * 100));
        
        var mpCLOProps = Parameters.MappingToParamItem(NFCDataNames.NFC_DATA_ADDR_FUNC_CLO_NAME, "", clo ,new ());

        _parametersType.parameters.Add(mpCLOProps);

        // CLO times and percentages go straight into the existing items, so the collection
        // instance bound to the view stays the same.
        Dispatcher.UIThread.Invoke(() => {
            _ParseCLOProps(mpCLOProps);
        });

        var lightSourceTime = reader.ReadDataByPropName(ptrTag, _ProductMappings.NFCMappingInstancePtr , NFCDataNames.NFC_DATA_ADDR_FUNC_LIGHT_SOURCE_ON_TIME_NAME);

        if (lightSourceTime.Count == 0)
        {
            return new OptStatus(){status = OptStatusEnum.OPT_FAILURE};
        }
        processBarCurrent++;
        progress((int)(processBarCurrent / processBarMax * 100));
        
        var mpLsotProps = Parameters.MappingToParamItem(NFCDataNames.NFC_DATA_ADDR_FUNC_LIGHT_SOURCE_ON_TIME_NAME, "", lightSourceTime ,new ());

        _parametersType.parameters.Add(mpLsotProps);

        Dispatcher.UIThread.Invoke(() => {
            _ParseLightSourceTime(mpLsotProps);
        });

        var dmxSettings = reader.ReadDataByPropName(ptrTag, _ProductMappings.NFCMappingInstancePtr , NFCDataNames.NFC_DATA_ADDR_FUNC_DMX_SETTING_NAME);

        if (dmxSettings.Count == 0)
        {
            return new OptStatus(){status = OptStatusEnum.OPT_FAILURE};
        }
        processBarCurrent++;
        progress((int)(processBarCurrent / processBarMax * 100));
        
        var mpDMXSettingProps = Parameters.MappingToParamItem(NFCDataNames.NFC_DATA_ADDR_FUNC_DMX_SETTING_NAME, "", dmxSettings ,new ());

        _parametersType.parameters.Add(mpDMXSettingProps);

        Dispatcher.UIThread.Invoke(() => {
            _ParseDMXSettingProps(mpDMXSettingProps);
        });

        var deviceLabelSetting = reader.ReadDataByPropName(ptrTag, _ProductMappings.NFCMappingInstancePtr , NFCDataNames.NFC_DATA_ADDR_FUNC_DEVICE_LABEL_SETTING_NAME);

        if (deviceLabelSetting.Count == 0)
        {
            return new OptStatus(){status = OptStatusEnum.OPT_FAILURE};
        }
        processBarCurrent++;
        progress((int)(processBarCurrent / processBarMax * 100));
        
        var mpDevLabelProps = Parameters.MappingToParamItem(NFCDataNames.NFC_DATA_ADDR_FUNC_DEVICE_LABEL_SETTING_NAME, "", deviceLabelSetting ,new ());

        _parametersType.parameters.Add(mpDevLabelProps);

        Dispatcher.UIThread.Invoke(() => {
            _ParseDeviceLabelProps(mpDevLabelProps);
        });

        var limitSetting = reader.ReadDataByPropName(ptrTag, _ProductMappings.NFCMappingInstancePtr , NFCDataNames.NFC_DATA_ADDR_FUNC_LIMIT_SETTING_NAME);

        if (limitSetting.Count == 0)
        {
            return new OptStatus(){status = OptStatusEnum.OPT_FAILURE};
        }
        processBarCurrent++;
        progress((int)(processBarCurrent / processBarMax * 100));
        
        var mpLimitSettingProps = Parameters.MappingToParamItem(NFCDataNames.NFC_DATA_ADDR_FUNC_LIMIT_SETTING_NAME, "", limitSetting ,new ());

        _parametersType.parameters.Add(mpLimitSettingProps);

        // Limits arrive after the DC, DMX and label sections, so the CCT validation here runs with
        // the thermal values still at their previous state until the NTC section that follows.
        Dispatcher.UIThread.Invoke(() => {
            _ParseLimitSettingProps(mpLimitSettingProps);
        });

        var ntcIsetSetting = reader.ReadDataByPropName(ptrTag, _ProductMappings.NFCMappingInstancePtr , NFCDataNames.NFC_DATA_ADDR_FUNC_NTC_ISET_SETTING_NAME);

        if (ntcIsetSetting.Count == 0)
        {
            return new OptStatus(){status = OptStatusEnum.OPT_FAILURE};
        }
        processBarCurrent++;
        progress((int)(processBarCurrent / processBarMax * 100));
        
        var mpNTCIsetProps = Parameters.MappingToParamItem(NFCDataNames.NFC_DATA_ADDR_FUNC_NTC_ISET_SETTING_NAME, "", ntcIsetSetting ,new ());

        _parametersType.parameters.Add(mpNTCIsetProps);

        Dispatcher.UIThread.Invoke(() => {
            _ParseNTCIsetProps(mpNTCIsetProps);
        });

        var auxPower = reader.ReadDataByPropName(ptrTag, _ProductMappings.NFCMappingInstancePtr , NFCDataNames.NFC_DATA_ADDR_FUNC_AUX_POWER_NANE);

        if (auxPower.Count == 0)
        {
            return new OptStatus(){status = OptStatusEnum.OPT_FAILURE};
        }
        processBarCurrent++;
        progress((int)(processBarCurrent / processBarMax * 100));
        
        var mpAUXProps = Parameters.MappingToParamItem(NFCDataNames.NFC_DATA_ADDR_FUNC_AUX_POWER_NANE, "", auxPower ,new ());

        _parametersType.parameters.Add(mpAUXProps);

        Dispatcher.UIThread.Invoke(() => {
            _ParseAUXProps(mpAUXProps);
        });
        
        // The product info subpage is refreshed only after every section succeeded; an early
        // failure skips it.
        Dispatcher.UIThread.Invoke(() => {
            ProductInfoSubpageViewModel.Update(NewProduct);
        });

        return new OptStatus(){status = OptStatusEnum.OPT_SUCCESS};
    }

    /// <summary>
    /// Used only by ExportConfig; Write does not send the DC section back to the tag.
    /// </summary>
    private List<PropJsonType> _GetWriteDCProp()
    {
        var products = new List<PropJsonType>();

        products.Add(new (){propName = "min_current", value = MinCurrent });
        products.Add(new (){propName = "max_current", value = MaxCurrent });
        products.Add(new (){propName = "max_voltage", value = MaxVoltage });

        return products;
    }

    private List<PropReportItemType> _GetWriteDCPropReports()
    {
        var products = new List<PropReportItemType>();
        products.Add(new () {name = "Minimum Current", value =  $"{MinCurrent}mA"});
        products.Add(new () {name = "Maximum Current", value =  $"{MaxCurrent}mA"});
        products.Add(new () {name = "Maximum Voltage", value =  $"{MaxVoltage}V"});

        return products;
    }

    /// <summary>
    /// Convert.ToInt32 on a null nullable returns 0, so a channel that was never read or set is
    /// written as 0 mA.
    /// </summary>
    private List<PropJsonType> _WriteAOC()
    {
        var aocProps = new List<PropJsonType>();

        aocProps.Add(new PropJsonType(){
            propName = "channel_01_current",
            value = Convert.ToInt32(Channel01CurrentValue)
        });

        aocProps.Add(new PropJsonType(){
            propName = "channel_02_current",
            value = Convert.ToInt32(Channel02CurrentValue)
        });

        return aocProps;
    }

    private List<PropReportItemType> _WriteAOCReports()
    {
        var aocReports = new List<PropReportItemType>();
        aocReports.Add(new PropReportItemType(){
            name = "Channel 01 Current",
            value = $"{Convert.ToInt32(Channel01CurrentValue)}mA",
        });

        aocReports.Add(new PropReportItemType(){
            name = "Channel 02 Current",
            value = $"{Convert.ToInt32(Channel02CurrentValue)}mA",
        });
        return aocReports;
    }

    /// <summary>
    /// Always writes the enable flag; the pairs are added only when CLO is enabled. The names use
    /// two-digit indexes, "time_00" to "time_15", matching what _ParseCLOProps splits on.
    /// </summary>
    private List<PropJsonType> _WriteCLO()
    {

        var cloProps = new List<PropJsonType>();

        cloProps.Add(new PropJsonType(){
            propName = "enable",
            value = CLOEnabled ? 1 : 0
        });

        if (CLOEnabled)
        {
            for (var i = 0; i < 16; i++)
            {
                cloProps.Add(new PropJsonType(){
                    propName = string.Format("time_{0:d2}", i),
                    value = Convert.ToInt32(CLOItems[i].Time)
                });

                cloProps.Add(new PropJsonType(){
                    propName = string.Format("percentage_{0:d2}", i),
                    value = Convert.ToInt32(CLOItems[i].Percentage)
                });
            }
        }

        return cloProps;
    }

    /// <summary>
    /// Each enabled entry is reported as "&lt;time&gt;Khrs, &lt;percentage&gt;%", e.g. "5Khrs,
    /// 90%".
    /// </summary>
    private List<PropReportItemType> _WriteCLOReports()
    {

        var cloReports = new List<PropReportItemType>();

        cloReports.Add(new PropReportItemType(){
            name = "Enabled",
            value = CLOEnabled.ToString()
        });

        if (CLOEnabled)
        {
            for (var i = 0; i < 16; i++)
            {
                cloReports.Add(new PropReportItemType(){
                    name = $"CLO Data ({i})",
                    value = $"{Convert.ToInt32(CLOItems[i].Time)}Khrs, {Convert.ToInt32(CLOItems[i].Percentage)}%"
                });
            }
        }

        return cloReports;
    }

    /// <summary>
    /// Hours back to seconds: 2 h becomes 7200. The product is computed as uint, so hour counts
    /// above 1,193,046 do not fit. A null on-time yields null, which Convert.ToInt64 turns into 0.
    /// </summary>
    private List<PropJsonType> _WriteLSOT()
    {
        var lsotProps = new List<PropJsonType>();

        lsotProps.Add(new PropJsonType(){
            propName = "light_on_time",
            value = Convert.ToInt64(LightSourceTime * 3600u)
        });

        return lsotProps;
    }

    private List<PropReportItemType> _WriteLSOTReports()
    {
        var lsotReports = new List<PropReportItemType>();

        lsotReports.Add(new PropReportItemType(){
            name = "Light On Time",
            value = $"{LightSourceTime}hrs"
        });

        return lsotReports;
    }

    /// <summary>
    /// The start address is sent as a 64-bit integer, while the three indexes go out as ints.
    /// </summary>
    private List<PropJsonType> _WriteDMXSetting()
    {
        var dmxSettingProps = new List<PropJsonType>();

        dmxSettingProps.Add(new PropJsonType(){
            propName = "dmx_start_addr",
            value = Convert.ToInt64(DMXStartAddress)
        });
        dmxSettingProps.Add(new PropJsonType() {
            propName = "dmx_dimming_mode",
            value = DimmingStrategy
        });
        dmxSettingProps.Add(new PropJsonType(){
            propName = "bit_control",
            value = BitControl
        });

        dmxSettingProps.Add(new PropJsonType(){
            propName = "dimming_curve",
            value = DimmingCurve
        });

        return dmxSettingProps;
    }

    /// <summary>
    /// Each lookup uses First, which throws if the stored index has no entry in its list, so an
    /// unknown mode, bit control or curve makes ExportConfig fail.
    /// </summary>
    private List<PropReportItemType> _WriteDMXSettingReports()
    {
        var dmxSettingReports = new List<PropReportItemType>();

        dmxSettingReports.Add(new PropReportItemType(){
            name = "DMX Start Address",
            value = $"{Convert.ToInt64(DMXStartAddress)}"
        });
        dmxSettingReports.Add(new PropReportItemType() {
            name = "DMX Dimming Mode",
            value = DMXDimmingStrategies.GetList().First(x => x.Strategy == DimmingStrategy).ToString()
        });
        dmxSettingReports.Add(new PropReportItemType(){
            name = "Bit Control",
            value = DMXBitControls.GetList().First(x => x.BitIndex == BitControl).ToString()
        });

        dmxSettingReports.Add(new PropReportItemType(){
            name = "Dimming Curve",
            value = DMXDimmingCurves.GetList().First(x => x.CurveIndex == DimmingCurve).ToString()
        });

        return dmxSettingReports;
    }

    /// <summary>
    /// The label goes out as an array of character codes with a fixed size of 64; the numeric value
    /// is 0 because the array carries the data.
    /// </summary>
    private List<PropJsonType> _WriteDeviceLabel()
    {
        var deviceLabelProps = new List<PropJsonType>();

        deviceLabelProps.Add(new PropJsonType(){
            propName = "device_label",
            value = 0,
            arrayValue = DataHelper.ConvertStringToCharCodesWithFixedSize(DeviceLabel, 64)
        });

        return deviceLabelProps;
    }

    private List<PropReportItemType> _WriteDeviceLabelReports()
    {
        var deviceLabelReports = new List<PropReportItemType>();

        deviceLabelReports.Add(new PropReportItemType(){
            name = "Device Label",
            value = DeviceLabel
        });

        return deviceLabelReports;
    }

    /// <summary>
    /// Brightness goes back to tenths: 5.5 becomes 55. Convert.ToInt64 on a double rounds to the
    /// nearest integer, and on a null gives 0.
    /// </summary>
    private List<PropJsonType> _WriteNTCIset()
    {
        var ntcIsetProps = new List<PropJsonType>();

        ntcIsetProps.Add(new PropJsonType(){
            propName = "external_interface",
            value = ExternalInterface
        });
        ntcIsetProps.Add(new PropJsonType(){
            propName = "ntc_enable",
            value = ThermalEnable ? 1 : 0
        });
        ntcIsetProps.Add(new PropJsonType(){
            propName = "temperature_thermal_derating",
            value = Convert.ToInt64(ThermalDerating)
        });
        ntcIsetProps.Add(new PropJsonType(){
            propName = "temperature_thermal_shutdown",
            value = Convert.ToInt64(ThermalShutdown)
        });
        ntcIsetProps.Add(new PropJsonType(){
            propName = "brightness_thermal_shutdown",
            value = Convert.ToInt64(ThermalShutdownExecBrightness * 10)
        });
        ntcIsetProps.Add(new PropJsonType(){
            propName = "temperature_coefficient",
            value = Convert.ToInt64(NTCTempCoefficientBeta)
        });
        ntcIsetProps.Add(new PropJsonType(){
            propName = "ntc_resistance_25_degree",
            value = Convert.ToInt64(NTCResistanceUnder25)
        });

        return ntcIsetProps;
    }

    /// <summary>
    /// Brightness is formatted with at most one decimal, so 5.0 shows as "5%" and 5.5 as "5.5%".
    /// </summary>
    private List<PropReportItemType> _WriteNTCIsetReports()
    {
        var ntcIsetReports = new List<PropReportItemType>();

        ntcIsetReports.Add(new PropReportItemType(){
            name = "External Interface",
            value = ExternalInterface == 0 ? "Iset" : "NTC"
        });
        ntcIsetReports.Add(new PropReportItemType(){
            name = "NTC Enabled",
            value = ThermalEnable.ToString()
        });
        ntcIsetReports.Add(new PropReportItemType(){
            name = "Temperature Of Thermal Derating",
            value = $"{Convert.ToInt64(ThermalDerating)}℃"
        });
        ntcIsetReports.Add(new PropReportItemType(){
            name = "Temperature Of Thermal Shutdown",
            value = $"{Convert.ToInt64(ThermalShutdown)}℃"
        });
        ntcIsetReports.Add(new PropReportItemType(){
            name = "Brightness Of Thermal Shutdown",
            value = $"{ThermalShutdownExecBrightness:0.#}%"
        });
        ntcIsetReports.Add(new PropReportItemType(){
            name = "Temperature Coefficient",
            value = $"{Convert.ToInt64(NTCTempCoefficientBeta)}"
        });
        ntcIsetReports.Add(new PropReportItemType(){
            name = "NTC Resistance At 25℃",
            value = $"{Convert.ToInt64(NTCResistanceUnder25)}Ω"
        });

        return ntcIsetReports;
    }

    /// <summary>
    /// Kelvin fields are converted back to mirek, and percentages and seconds are multiplied by 10
    /// into tenths. Each maskable field emits LEVEL_CT_MASK instead when its mask flag is set.
    /// Example: power-on level 80.0 with no mask writes 800, and with the mask writes 65535.
    /// </summary>
    private List<PropJsonType> _WriteLimitSetting()
    {
        var limitSettingProps = new List<PropJsonType>();

        limitSettingProps.Add(new PropJsonType(){
            propName = "physical_warmest",
            value = ColorUtil.ColorTemperatureToMirek(Convert.ToInt32(PhysicalCCTWarmest))
        });
        limitSettingProps.Add(new PropJsonType(){
            propName = "physical_coolest",
            value = ColorUtil.ColorTemperatureToMirek(Convert.ToInt32(PhysicalCCTCoolest))
        });
        limitSettingProps.Add(new PropJsonType(){
            propName = "logical_warmest",
            value = ColorUtil.ColorTemperatureToMirek(Convert.ToInt32(LogicalCCTWarmest))
        });
        limitSettingProps.Add(new PropJsonType(){
            propName = "logical_coolest",
            value = ColorUtil.ColorTemperatureToMirek(Convert.ToInt32(LogicalCCTCoolest))
        });
        limitSettingProps.Add(new PropJsonType(){
            propName = "minimum_dimming",
            value = Convert.ToInt32(MinDimmingLevel * 10)
        });
        limitSettingProps.Add(new PropJsonType(){
            propName = "power_on_level",
            value = (EnablePowerOnLevelMask) ? LEVEL_CT_MASK : Convert.ToInt32(PowerOnLevel * 10)
        });
        limitSettingProps.Add(new PropJsonType(){
            propName = "power_on_ct",
            value = (EnablePowerOnCTMask) ? LEVEL_CT_MASK : ColorUtil.ColorTemperatureToMirek(Convert.ToInt32(PowerOnCT))
        });
        limitSettingProps.Add(new PropJsonType(){
            propName = "failure_level",
            value = (EnableFailureLevelMask) ? LEVEL_CT_MASK : Convert.ToInt32(FailureLevel * 10)
        });
        limitSettingProps.Add(new PropJsonType(){
            propName = "failure_ct",
            value = (EnableFailureCTMask) ? LEVEL_CT_MASK : ColorUtil.ColorTemperatureToMirek(Convert.ToInt32(FailureCT))
        });
        limitSettingProps.Add(new PropJsonType(){
            propName = "fade_time",
            value = Convert.ToInt64(FadeTime)
        });
        limitSettingProps.Add(new PropJsonType(){
            propName = "failure_delay_time",
            value = (EnableFailureDelayTimeMask) ? LEVEL_CT_MASK :  Convert.ToInt32(FailureDelayTime * 10)
        });

        return limitSettingProps;
    }

    /// <summary>
    /// CCT reports show the mirek value followed by the Kelvin value, e.g. "250 (4000K)", so they
    /// display what is actually written.
    /// </summary>
    private List<PropReportItemType> _WriteLimitSettingReports()
    {
        var limitSettingReports = new List<PropReportItemType>();

        limitSettingReports.Add(new PropReportItemType(){
            name = "Physical Warmest",
            value = $"{ColorUtil.ColorTemperatureToMirek(Convert.ToInt32(PhysicalCCTWarmest))} ({PhysicalCCTWarmest}K)"
        });
        limitSettingReports.Add(new PropReportItemType(){
            name = "Physical Coolest",
            value = $"{ColorUtil.ColorTemperatureToMirek(Convert.ToInt32(PhysicalCCTCoolest))} ({PhysicalCCTCoolest}K)"
        });
        limitSettingReports.Add(new PropReportItemType(){
            name = "Logical Warmest",
            value = $"{ColorUtil.ColorTemperatureToMirek(Convert.ToInt32(LogicalCCTWarmest))} ({LogicalCCTWarmest}K)"
        });
        limitSettingReports.Add(new PropReportItemType(){
            name = "Logical Coolest",
            value = $"{ColorUtil.ColorTemperatureToMirek(Convert.ToInt32(LogicalCCTCoolest))} ({LogicalCCTCoolest}K)"
        });
        limitSettingReports.Add(new PropReportItemType(){
            name = "Minimum Dimming",
            value = $"{MinDimmingLevel:0.#}%"
        });
        limitSettingReports.Add(new PropReportItemType(){
            name = "Power On Level",
            value = (string.Format("{0}",(EnablePowerOnLevelMask) ? "MASK" : $"{PowerOnLevel:0.#}%"))
        });
        limitSettingReports.Add(new PropReportItemType(){
            name = "Power On Color Temperature",
            value = (string.Format("{0}",(EnablePowerOnCTMask) ? "MASK" : $"{ColorUtil.ColorTemperatureToMirek(Convert.ToInt32(PowerOnCT))} ({PowerOnCT}K)"))

        });
        limitSettingReports.Add(new PropReportItemType(){
            name = "Failure Level",
            value = (string.Format("{0}",(EnableFailureLevelMask) ? "MASK" : $"{FailureLevel:0.#}%"))
        });
        limitSettingReports.Add(new PropReportItemType(){
            name = "Failure Color Temperature",
            value = (string.Format("{0}",(EnableFailureCTMask) ? "MASK" : $"{ColorUtil.ColorTemperatureToMirek(Convert.ToInt32(FailureCT))} ({FailureCT}K)"))
        });
        limitSettingReports.Add(new PropReportItemType(){
            name= "Fade Time",
            value = $"{Convert.ToInt64(FadeTime)}ms"
        });

        limitSettingReports.Add(new PropReportItemType(){
            name = "Failure Delay Time",
            value = (string.Format("{0}",(EnableFailureDelayTimeMask) ? "MASK" : $"{FailureDelayTime:0.#}s"))
        });

        return limitSettingReports;
    }

    private List<PropJsonType> _WriteAUXPower()
    {
        var auxPowerProps = new List<PropJsonType>();

        auxPowerProps.Add(new PropJsonType(){
            propName = "aux_power",
            value = AuxPower
        });

        return auxPowerProps;
    }

    private List<PropReportItemType> _WriteAUXPowerReports()
    {
        var auxPowerReports = new List<PropReportItemType>();

        auxPowerReports.Add(new PropReportItemType(){
            name = "Aux Power",
            value = (AuxPower == 1) ? "Enabled" : "Disabled"
        });

        return auxPowerReports;
    }

    /// <summary>
    /// Returns four fixed byte values. Write sends them last, after the status bits, and
    /// ExportConfig includes them as a non-selectable item.
    /// </summary>
    private List<PropJsonType> _WriteDirtyBytesCheck()
    {
        var dirtyBytesCheck = new List<PropJsonType>();

        dirtyBytesCheck.Add(new PropJsonType(){
            propName = "dirty_bytes_check_byte_01",
            value = 0xAA
        });
        dirtyBytesCheck.Add(new PropJsonType(){
            propName = "dirty_bytes_check_byte_02",
            value = 0x55
        });
        dirtyBytesCheck.Add(new PropJsonType(){
            propName = "dirty_bytes_check_byte_03",
            value = 0x5A
        });
        dirtyBytesCheck.Add(new PropJsonType(){
            propName = "dirty_bytes_check_byte_04",
            value = 0xA5
        });

        return dirtyBytesCheck;
    }

    /// <summary>
    /// Writes eight function sections in order and then the status bits and the check bytes, ten
    /// progress steps in all (each step 10%). The first failed write returns immediately with a
    /// message naming the section. Sections already written stay on the tag, and neither the status
    /// bits nor the check bytes are written for that attempt.
    /// </summary>
    public OptStatus Write(nint pInTag, OptAsyncProgressDelegate progress)
    {
        var reader = _ReaderModule;
        var isLocalMode = _GlobalSetting.LocalMode;

        var processBarMax = 10d;
        var processBarCurrent = 0d;

        var ptrTag = pInTag;

        if (isLocalMode)
        {
            ptrTag = IntPtr.Zero;
        }

        // Collects one status bit per section written successfully. They go into the dirty-bytes
        // section in a single write after all eight sections succeed.
        var expIndexs = new List<PropJsonType>();

        var writeAOC = reader.WriteDataByPropName(ptrTag, _ProductMappings.NFCMappingInstancePtr, NFCDataNames.NFC_DATA_ADDR_FUNC_AOC_NAME, _WriteAOC());

        if (writeAOC)
        {
            processBarCurrent++;
            progress((int)(processBarCurrent / processBarMax * 100));
            expIndexs.Add(new PropJsonType(){propName = $"{NFCDataNames.NFC_DATA_ADDR_FUNC_AOC_NAME}.status_aoc", bitValue = 1});
        } else
        {
            return new OptStatus(){status = OptStatusEnum.OPT_FAILURE, message = "Write AOC Data Failure!"};
        }

        var writeCLO = reader.WriteDataByPropName(ptrTag, _ProductMappings.NFCMappingInstancePtr, NFCDataNames.NFC_DATA_ADDR_FUNC_CLO_NAME, _WriteCLO());

        if (writeCLO)
        {
            processBarCurrent++;
            progress((int)(processBarCurrent / processBarMax * 100));
            expIndexs.Add(new PropJsonType(){propName = $"{NFCDataNames.NFC_DATA_ADDR_FUNC_CLO_NAME}.status_clo", bitValue = 1});
        } else
        {
            return new OptStatus(){status = OptStatusEnum.OPT_FAILURE, message = "Write CLO Data Failure!"};
        }

        var writeLSOT = reader.WriteDataByPropName(ptrTag, _ProductMappings.NFCMappingInstancePtr, NFCDataNames.NFC_DATA_ADDR_FUNC_LIGHT_SOURCE_ON_TIME_NAME, _WriteLSOT());

        if (writeLSOT)
        {
            processBarCurrent++;
            progress((int)(processBarCurrent / processBarMax * 100));
            expIndexs.Add(new PropJsonType(){propName = $"{NFCDataNames.NFC_DATA_ADDR_FUNC_LIGHT_SOURCE_ON_TIME_NAME}.status_light_source_time", bitValue = 1});
        } else
        {
            return new OptStatus(){status = OptStatusEnum.OPT_FAILURE, message = "Write Light Source On Time Data Failure!"};
        }

        var writeDMXSetting = reader.WriteDataByPropName(ptrTag, _ProductMappings.NFCMappingInstancePtr, NFCDataNames.NFC_DATA_ADDR_FUNC_DMX_SETTING_NAME, _WriteDMXSetting());

        if (writeDMXSetting)
        {
            processBarCurrent++;
            progress((int)(processBarCurrent / processBarMax * 100));
            expIndexs.Add(new PropJsonType(){propName = $"{NFCDataNames.NFC_DATA_ADDR_FUNC_DMX_SETTING_NAME}.status_dmx_setting", bitValue = 1});
        } else
        {
            return new OptStatus(){status = OptStatusEnum.OPT_FAILURE, message = "Write DMX Setting Data Failure!"};
        }


        var writeDeviceLabel = reader.WriteDataByPropName(ptrTag, _ProductMappings.NFCMappingInstancePtr, NFCDataNames.NFC_DATA_ADDR_FUNC_DEVICE_LABEL_SETTING_NAME, _WriteDeviceLabel());
        if (writeDeviceLabel)
        {
            processBarCurrent++;
            progress((int)(processBarCurrent / processBarMax * 100));
            expIndexs.Add(new PropJsonType(){propName = $"{NFCDataNames.NFC_DATA_ADDR_FUNC_DEVICE_LABEL_SETTING_NAME}.status_device_label_setting", bitValue = 1});
        } else
        {
            return new OptStatus(){status = OptStatusEnum.OPT_FAILURE, message = "Write Device Label Setting Data Failure!"};
        }

        var writeLimitSetting = reader.WriteDataByPropName(ptrTag, _ProductMappings.NFCMappingInstancePtr, NFCDataNames.NFC_DATA_ADDR_FUNC_LIMIT_SETTING_NAME, _WriteLimitSetting());

        if (writeLimitSetting)
        {
            processBarCurrent++;
            progress((int)(processBarCurrent / processBarMax * 100));
            expIndexs.Add(new PropJsonType(){propName = $"{NFCDataNames.NFC_DATA_ADDR_FUNC_LIMIT_SETTING_NAME}.status_limit_setting", bitValue = 1});
        } else
        {
            return new OptStatus(){status = OptStatusEnum.OPT_FAILURE, message = "Write Limit Setting Data Failure!"};
        }

        var writeNTCIset = reader.WriteDataByPropName(ptrTag, _ProductMappings.NFCMappingInstancePtr, NFCDataNames.NFC_DATA_ADDR_FUNC_NTC_ISET_SETTING_NAME, _WriteNTCIset());

        if (writeNTCIset)
        {
            processBarCurrent++;
            progress((int)(processBarCurrent / processBarMax * 100));
            expIndexs.Add(new PropJsonType(){propName = $"{NFCDataNames.NFC_DATA_ADDR_FUNC_NTC_ISET_SETTING_NAME}.status_nfc_iset_setting", bitValue = 1});
        } else
        {
            return new OptStatus(){status = OptStatusEnum.OPT_FAILURE, message = "Write NTC/Iset Setting Data Failure!"};
        }

        var writeAUX = reader.WriteDataByPropName(ptrTag, _ProductMappings.NFCMappingInstancePtr, NFCDataNames.NFC_DATA_ADDR_FUNC_AUX_POWER_NAME, _WriteAUXPower());

        if (writeAUX)
        {
            processBarCurrent++;
            progress((int)(processBarCurrent / processBarMax * 100));
            expIndexs.Add(new PropJsonType(){propName = $"{NFCDataNames.NFC_DATA_ADDR_FUNC_AUX_POWER_NAME}.status_aux", bitValue = 1});
        } else
        {
            return new OptStatus(){status = OptStatusEnum.OPT_FAILURE, message = "Write AUX Power Data Failure!"};
        }

        // The status bits are written only after every function section succeeded, so they are
        // never set for a partial write.
        var writeDirty = reader.WriteDataByPropName(ptrTag, _ProductMappings.NFCMappingInstancePtr, NFCDataNames.NFC_DATA_ADDR_COMMON_DIRTY_BYTES_NAME, expIndexs);

        if (writeDirty )
        {
            processBarCurrent++;
            progress((int)(processBarCurrent / processBarMax * 100));
        } else
        {
            return new OptStatus(){status = OptStatusEnum.OPT_FAILURE, message = "Write Dirty Bytes Check Data Failure!"};
        }

        // The check pattern is written after the status bits, as the final step.
        var writeDirtyCheck = reader.WriteDataByPropName(ptrTag, _ProductMappings.NFCMappingInstancePtr, NFCDataNames.NFC_DATA_ADDR_COMMON_DIRTY_BYTES_CHECK_NAME, _WriteDirtyBytesCheck());

        if (writeDirtyCheck)
        {
            processBarCurrent++;
            progress((int)(processBarCurrent / processBarMax * 100));
        } else
        {
            return new OptStatus(){status = OptStatusEnum.OPT_FAILURE, message = "Write Dirty Bytes Check Data Failure!"};
        }

        return new OptStatus(){status = OptStatusEnum.OPT_SUCCESS};
    }

    public void Summary()
    {
        
    }
    /// <summary>
    /// Builds bins for the DMX memory layout from the imported parameters and replaces the reader
    /// module's local bins with them. It returns true whenever GenBinFromConfig returns without
    /// throwing.
    /// </summary>
    public bool ImportConfig(Parameters config)
    {

        var addressOfMappings = _ProductMappings.DMXMapping;
        var bins = GenBinHelper.GenBinFromConfig(_ProductMappings.NFCMappingInstancePtr, addressOfMappings, config.ParametersObj);

        _ReaderModule.LocalBins.Clear();
        _ReaderModule.LocalBins.AddRange(bins);

        return true;

    }

    /// <summary>
    /// Serialises the current properties into a DMX parameter document: a read-only identity item
    /// with the GTIN, a read-only DC item, eight editable sections with their reports, and a
    /// non-selectable check-bytes item. The sections use the same prop lists that Write sends.
    /// </summary>
    public string ExportConfig()
    {
        var paramsJson = new NORMEMEX.Common.Config.ParametersType();

        paramsJson.type = Parameters.ConfigTypeName.DMX_NAME;
        // The feature lookup may return null; productModel is then null, which leaves the
        // version's first bracket empty and reports the model name as "/".
        var feature = _ProductFeatures.Find<NORMEMEX.Common.DMOs.DMXExtensionsDMO>(NewProduct.IdentModel.DeviceType,
            NewProduct.IdentModel.DeviceSubType);
        var productModel = feature?.product_model;
        // The version combines the model, the upper-cased type name and the local time formatted
        // MM/dd/yyyy HH:mm, so two exports within the same minute get the same version text.
        paramsJson.version = $"[{productModel}]-[{NORMEMEX.Common.Config.Parameters.ConfigTypeName.DMX_NAME.ToUpper()}]-[{DateTime.Now:MM/dd/yyyy HH:mm}]";
        paramsJson.capacity = _ProductMappings.DMXMapping.capacity;

        paramsJson.parameters = new List<ParamItemType>();

        // The identity item comes from NewProduct rather than from the tag, with the GTIN from the
        // last Read appended. It is marked neither selectable nor enabled.
        var identity = NewProduct.IdentModel.ConvertToPropItems();
        identity.selectable = false;

        identity.props.Add(new PropItemType(){name = "gtin", value = 0, arrayValue = GTIN});
        identity.@alias = "Product Identification";
        identity.section = SectionNames.SECTION_DEFAULT;
        identity.selectable = false;
        identity.enabled = false;

        identity.reports.Add(new PropReportItemType(){
            name = "Product Model Name",
            value = productModel ?? "/"
        });

        paramsJson.parameters.Add(identity);

        // DC limits are exported for reference only: the item is neither selectable nor enabled,
        // matching Write, which never sends them.
        var dcProps = Parameters.WritePropsToParamItem(NFCDataNames.NFC_DATA_ADDR_COMMON_DC_PRODUCT_PROPERTIES_NAME, "Product DC Properties", SectionNames.SECTION_DEFAULT, _GetWriteDCProp(), _GetWriteDCPropReports());
            dcProps.selectable = false;
            dcProps.enabled = false;

        paramsJson.parameters.Add(dcProps);

        // Section order here differs from Write's order. Each item pairs the raw prop list with
        // its report list, so the props and reports must stay in step when either changes.
        paramsJson.parameters.Add(Parameters.WritePropsToParamItem(NFCDataNames.NFC_DATA_ADDR_FUNC_AOC_NAME, "AOC", SectionNames.SECTION_DEFAULT, _WriteAOC(), _WriteAOCReports()));
        paramsJson.parameters.Add(Parameters.WritePropsToParamItem(NFCDataNames.NFC_DATA_ADDR_FUNC_CLO_NAME, "CLO", SectionNames.SECTION_DEFAULT, _WriteCLO(), _WriteCLOReports()));
        paramsJson.parameters.Add(Parameters.WritePropsToParamItem(NFCDataNames.NFC_DATA_ADDR_FUNC_LIGHT_SOURCE_ON_TIME_NAME, "Light Source On Time", SectionNames.SECTION_DEFAULT, _WriteLSOT(), _WriteLSOTReports()));

        paramsJson.parameters.Add(Parameters.WritePropsToParamItem(NFCDataNames.NFC_DATA_ADDR_FUNC_AUX_POWER_NAME, "Aux Power", SectionNames.SECTION_DEFAULT, _WriteAUXPower(), _WriteAUXPowerReports()));
        paramsJson.parameters.Add(Parameters.WritePropsToParamItem(NFCDataNames.NFC_DATA_ADDR_FUNC_NTC_ISET_SETTING_NAME, "NTC/ISET Setting", SectionNames.SECTION_DEFAULT, _WriteNTCIset(), _WriteNTCIsetReports()));
        paramsJson.parameters.Add(Parameters.WritePropsToParamItem(NFCDataNames.NFC_DATA_ADDR_FUNC_LIMIT_SETTING_NAME, "Limit Setting", SectionNames.SECTION_DEFAULT, _WriteLimitSetting(), _WriteLimitSettingReports()));
        paramsJson.parameters.Add(Parameters.WritePropsToParamItem(NFCDataNames.NFC_DATA_ADDR_FUNC_DEVICE_LABEL_SETTING_NAME, "Device Label", SectionNames.SECTION_DEFAULT, _WriteDeviceLabel(), _WriteDeviceLabelReports()));
        paramsJson.parameters.Add(Parameters.WritePropsToParamItem(NFCDataNames.NFC_DATA_ADDR_FUNC_DMX_SETTING_NAME, "DMX Setting", SectionNames.SECTION_DEFAULT, _WriteDMXSetting(), _WriteDMXSettingReports()));

        // The check bytes have no report entries and cannot be deselected, so an imported config
        // always carries them.
        var dirtyBytesCheck = Parameters.WritePropsToParamItem(NFCDataNames.NFC_DATA_ADDR_COMMON_DIRTY_BYTES_CHECK_NAME, "Check Dirty Bytes", SectionNames.SECTION_DEFAULT, _WriteDirtyBytesCheck(), new ());
            dirtyBytesCheck.selectable = false;

        paramsJson.parameters.Add(dirtyBytesCheck);

        return ParametersTypeJsonHelper.ToJsonString(paramsJson);

    }

    
}
