/*
 * Holds the editable settings of one DALI channel and keeps a display text for each level in step
 * with the dimming curve: curve 0 shows the logarithmic percentage 10^((n−1)·3/253−1), curve 1 the
 * linear n/254·100. Update routes named props through the property setters, so each runs the same
 * null fallback, clamping and reformatting as a UI edit, and most level setters end with
 * CheckLevelError. GetParams packs the values back into props and report rows, and Validate reads
 * the error flags left by the last check. In NFC mode, setting the curve replaces MinimumLevel
 * with a product default, so a curve applied after a minimum overwrites it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Collections.ObjectModel;
using System.Reactive.Linq;
using Avalonia.Controls;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using Avalonia.Data.Converters;
using System.Text.Json.Nodes;
using System.Numerics;
using System.Transactions;
using Avalonia.Collections;
using Avalonia;
using Avalonia.Threading;
using System.Timers;
using DynamicData;
using Avalonia.Media;
using Microsoft.Extensions.DependencyInjection;
using Avalonia.Interactivity;
using Avalonia.Input;
using Avalonia.Controls.Primitives;
using Avalonia.Xaml.Interactivity;
using Avalonia.Controls.Documents;
using Avalonia.Animation;
using Avalonia.Styling;
using System.Text.Json;
using LiveChartsCore;
using LiveChartsCore.SkiaSharpView;
using LiveChartsCore.Defaults;
using System.Collections.Immutable;
using System.Text.Json.Serialization;
using System.ComponentModel.DataAnnotations;
using System.Reflection.Metadata.Ecma335;
using System.ComponentModel.Design;
using NORMEMEX.Common.Constants;
using NORMEMEX.Common.Config;
using NORMEMEX.Common.Programs;
using NORMEMEX.ViewModels.Controls.Models;
using NORMEMEX.Common.Mapping;
using NORMEMEX.Common.Utils;
using NORMEMEX.Settings;
using NORMEMEX.ViewModels.Interfaces;
using System.Runtime.InteropServices;
using System.Text.Json.Serialization.Metadata;
using System.ComponentModel.DataAnnotations.Schema;
using NORMEMEX.Common.Products;
using NORMEMEX.Common.DMOs;
using NORMEMEX.ViewModels.INFC;
using DeviceId = NORMEMEX.Common.Products.ProductTypes.ProductDriverType;

namespace NORMEMEX.ViewModels.Controls.Configs
{
    public class DALIChannelViewModel : ViewModelBase, ViewModels.Controls.Models.IChannelViewModel, ViewModels.Interfaces.IValidation
    {
        /// <summary>
        /// Its IdentModel is read by the AlogrithmCurve setter in NFC mode, so it has to be set
        /// before the curve is assigned in that mode.
        /// </summary>
        public Product NewProduct;

        /// <summary>
        /// When true, GetParams leaves minimum_level and maximum_level out of both the props and
        /// the report.
        /// </summary>
        [Reactive] public bool HideMinAndMaxLevel { get; set; }
        /// <summary>
        /// When true, GetParams leaves dimming_curve out of both the props and the report.
        /// </summary>
        [Reactive] public bool HideCurve { get; set; }
        /// <summary>Whether DALI reads and writes of this channel block 24-bit (DA24) frames; the bus routines default to blocking.</summary>
        [Reactive] public bool BlockDA24Enable { get; set; } = true;

        [Reactive]
        public ushort Channel { get; set; }
        [Reactive]
        public int Trgt { get; set; }

        int _PhysicalMinimumLevel;
        /// <summary>
        /// Physical Minimum Level
        /// </summary>
        public int PhysicalMinimumLevel
        {
            get => _PhysicalMinimumLevel;
            // Stores the level and rebuilds the "<percent>% [<level>]" text for the current curve;
            // a curve other than 0 or 1 keeps the old text. Example: level 1 on curve 0 gives
            // 10^(0−1), "0.10% [1]"; level 127 on curve 1 gives "50.00% [127]".
            set
            {
                this.RaiseAndSetIfChanged(ref _PhysicalMinimumLevel, value);
                if (AlogrithmCurve == 0)
                {
                    PhysicalMinimumLevelProxi =
                        $"{Math.Pow(10, (_PhysicalMinimumLevel - 1) * 3.0 / 253.0 - 1).ToString("0.00")}% [{_PhysicalMinimumLevel}]";
                }

                if (AlogrithmCurve == 1)
                {
                    PhysicalMinimumLevelProxi =
                        $"{((_PhysicalMinimumLevel / 254.0) * 100).ToString("0.00")}% [{_PhysicalMinimumLevel}]";
                }
            }
        }

        /// <summary>
        /// Display text for PhysicalMinimumLevel, written by its setter and by the AlogrithmCurve
        /// setter in DALI mode.
        /// </summary>
        [Reactive] public string PhysicalMinimumLevelProxi { get; set; }

        /// <summary>
        /// 0 selects the logarithmic curve and 1 the linear one; the level setters format text only
        /// for these two values.
        /// </summary>
        int _AlogrithmCurve;
        /// <summary>
        /// Alogrithm Curve
        /// </summary>
        public int AlogrithmCurve
        {
            get
            {
                return _AlogrithmCurve;
            }
            set
            {
                // In NFC mode the new curve resets MinimumLevel to the product's default for that
                // curve. In DALI mode the minimum falls back to the physical minimum. The curve is
                // stored first, so the level setters called below format for the new curve.
                this.RaiseAndSetIfChanged(ref _AlogrithmCurve, value);
                // The interface mode decides where the new minimum comes from; a mode other than
                // NFC or DALI only reformats MaximumLevel and rechecks errors.
                var mode = App.ServiceProvider.GetService<GlobalSetting>().InterfaceType;
                if (mode == GlobalSetting.ProgramInterfaceType.NFC)
                {
                    var nfcvm = App.ServiceProvider.GetService<NFCInterfaceViewModel>();
                    var vm = nfcvm.ConfigControlViewModel;
                    var ip = App.ServiceProvider.GetService<ProgramInitializer>();
                    // Fallback minimums, used when the device type is neither NFC_DALI nor NFC_A
                    // or when no extension record exists for its type and subtype.
                    int linear_min_level = 0x03;
                    int log_min_level = 0x55;
                    if (NewProduct.IdentModel.DeviceType == (int)DeviceId.NFC_DALI)
                    {
                        // Looks up the product's extension record by device type and subtype; the
                        // null checks below pick the defaults when none is found.
                        var dali_r = ip.ProductFeatures.Find<DALIExtensionsDMO>((int)NewProduct.IdentModel.DeviceType, NewProduct.IdentModel.DeviceSubType);
                        log_min_level = dali_r is not null ? dali_r.Value.extensions.log_min_level : (ushort)0x55;
                        linear_min_level = dali_r is not null ? dali_r.Value.extensions.linear_min_level : (ushort)0x03;
                    }
                    else if (NewProduct.IdentModel.DeviceType == (int)DeviceId.NFC_A)
                    {
                        var nfc_r = ip.ProductFeatures.Find<NFCAExtensionsDMO>((int)NewProduct.IdentModel.DeviceType, NewProduct.IdentModel.DeviceSubType);
                        log_min_level = nfc_r is not null ? nfc_r.Value.extensions.log_min_level : (ushort)0x55;
                        linear_min_level = nfc_r is not null ? nfc_r.Value.extensions.linear_min_level : (ushort)0x03;
                    }

                    // Logarithmic
                    if (value == 0)
                    {
                        // The dimming-limit subpage gets the new minimum and 0xFE as its maximum
                        // only when the device does not limit dimming by percentage.
                        if (!vm.BasicDeviceCapInfo.is_dim_percentage_limit)
                        {
                            vm.DimmingLimitSubpageViewModel.UpdateEx(log_min_level, 0xFE, isChannel2);
                        }

                        // Goes through the MinimumLevel setter, which formats its text for the new
                        // curve, raises MaximumLevel if that is now lower, and rechecks errors.
                        MinimumLevel = log_min_level;
                        // Power-on and system-failure texts are computed here directly, not
                        // through their setters, using MinimumLevel when no level is set. Example:
                        // an unset power-on level with log_min_level 0x55 (85) gives
                        // 10^(84·3/253−1) ≈ "0.99".
                        PowerOnLevelProxmi =
                            Math.Pow(10, ((PowerOnLevelValue ?? MinimumLevel) - 1).Value * 3.0 / 253.0 - 1).ToString("0.00");
                        SystemFailureLevelProxmi =
                            Math.Pow(10, ((SystemFailureLevelValue ?? MinimumLevel) - 1).Value * 3.0 / 253.0 - 1).ToString(
                                "0.00");
                    }
                    else
                    {
                        if (!vm.BasicDeviceCapInfo.is_dim_percentage_limit)
                        {
                            vm.DimmingLimitSubpageViewModel.UpdateEx(linear_min_level, 0xFE, isChannel2);
                        }

                        MinimumLevel = linear_min_level;
                        // A null level compares unequal to 0, so it falls back to MinimumLevel;
                        // only an explicit 0 gives "0". Example: level 127 gives "50.00".
                        PowerOnLevelProxmi = PowerOnLevelValue != 0
                            ? (((PowerOnLevelValue ?? MinimumLevel).Value / 254.0) * 100).ToString("0.00")
                            : "0";

                        SystemFailureLevelProxmi = SystemFailureLevelValue != 0
                            ? (((SystemFailureLevelValue ?? MinimumLevel).Value / 254.0) * 100).ToString("0.00")
                            : "0";
                    }
                }
                else if (mode == GlobalSetting.ProgramInterfaceType.DALI)
                {
                    // Logarithmic
                    if (value == 0)
                    {
                        // In DALI mode the minimum returns to the physical minimum on either
                        // curve.
                        MinimumLevel = PhysicalMinimumLevel;
                        // Self-assignment reruns the setter so PhysicalMinimumLevelProxi is
                        // rebuilt for the new curve; the lines below then set both texts once
                        // more.
                        PhysicalMinimumLevel = PhysicalMinimumLevel;
                        MinimumLevelProxmi =
                            Math.Pow(10, ((MinimumLevel ?? 1) - 1) * 3.0 / 253.0 - 1).ToString("0.00");
                        PhysicalMinimumLevelProxi =
                            $"{Math.Pow(10, (PhysicalMinimumLevel - 1) * 3.0 / 253.0 - 1).ToString("0.00")}%[{PhysicalMinimumLevel}]";
                    }
                    else
                    {
                        MinimumLevel = PhysicalMinimumLevel;
                        PhysicalMinimumLevel = PhysicalMinimumLevel;
                        MinimumLevelProxmi = ((MinimumLevel ?? 1) / 254.0 * 100).ToString("0.00");
                        PhysicalMinimumLevelProxi =
                            $"{((PhysicalMinimumLevel / 254.0) * 100).ToString("0.00")}%[{PhysicalMinimumLevel}]";
                    }
                    // Assigning a set level to itself re-runs its setter, which rebuilds its text.
                    if (PowerOnLevelValue.HasValue) PowerOnLevelValue = PowerOnLevelValue;
                    if (SystemFailureLevelValue.HasValue) SystemFailureLevelValue = SystemFailureLevelValue;
                }

                // Self-assignment reruns the MaximumLevel setter so its text follows the new
                // curve; an unset maximum stays unset, because assigning null would replace it
                // with MinimumLevel.
                if (MaximumLevel.HasValue) MaximumLevel = MaximumLevel;
                // Runs last so the error flags reflect every level after the curve change.
                CheckLevelError();
            }
        }



        /// <summary>
        /// Selected fade rate; its Value is the low nibble of fade_time_rate.
        /// </summary>
        [Reactive] public FadeRateItem FadeTimeOnlyFadeRate { get; set; }
        /// <summary>
        /// Filled from FadeRateItem.GetList() in the constructor; Update matches incoming rates
        /// against it by Value.
        /// </summary>
        public ObservableCollection<FadeRateItem> FadeRateList { get; set; }

        /// <summary>
        /// High nibble of fade_time_rate. GetParams masks it to four bits and looks it up by gear
        /// in DALIFadeTimeSteps with First(), which throws when no step has that gear.
        /// </summary>
        [Reactive] public int FadeTimeOnlyFadeTime { get; set; }

        [Reactive] public bool ShowCT { get; set; } = false;

        /// <summary>
        /// Minimum Level
        /// </summary>
        int? _MinimumLevel;
        public int? MinimumLevel
        {
            get => _MinimumLevel;
            set
            {
                int? formatedValue;

                // Null restores the physical minimum. When the minimum already equals it, the
                // recursive call first moves it to PhysicalMinimumLevel + 1 so the final store
                // still raises a change notification; that call also formats, raises the maximum
                // and checks errors once. Example: physical 1, current 1 → 2, then 1.
                if (value is null)
                {
                    if (_MinimumLevel == PhysicalMinimumLevel)
                    {
                        MinimumLevel = PhysicalMinimumLevel + 1;
                    }
                    this.RaiseAndSetIfChanged(ref _MinimumLevel, PhysicalMinimumLevel);
                    formatedValue = PhysicalMinimumLevel;
                }
                else
                {
                    this.RaiseAndSetIfChanged(ref _MinimumLevel, value);
                    formatedValue = value;
                }

                // Level 0 shows "0" on either curve. Example: 254 gives "100.00" on both curves,
                // since 10^(253·3/253−1) = 100.
                if (AlogrithmCurve == 0)
                {
                    MinimumLevelProxmi = formatedValue != 0
                        ? Math.Pow(10, (formatedValue.Value - 1) * 3.0 / 253.0 - 1).ToString("0.00")
                        : "0";
                }

                if (AlogrithmCurve == 1)
                {
                    MinimumLevelProxmi = (formatedValue == 0)
                        ? "0"
                        : ((formatedValue.Value / 254.0) * 100).ToString("0.00");
                }

                // Keeps the maximum at or above the minimum; with either level null the lifted
                // comparison is false and nothing changes. Raising the maximum reruns its setter,
                // so its text is reformatted too.
                if (MinimumLevel > MaximumLevel)
                {
                    MaximumLevel = MinimumLevel;
                }

                CheckLevelError();
            }
        }
        /// <summary>
        /// Minimum Level
        /// </summary>
        [Reactive] public string MinimumLevelProxmi { get; set; }

        /// <summary>
        /// Maximum Level
        /// </summary>
        int? _MaximumLevel;
        public int? MaximumLevel
        {
            get => _MaximumLevel;
            set
            {
                int? formatedValue;

                // Null sets the maximum to the current minimum; when it already equals that,
                // storing MinimumLevel + 1 first makes the second store raise a notification. A
                // non-null value is stored without being checked against the minimum.
                if (value is null)
                {
                    if (_MaximumLevel== MinimumLevel)
                    {
                        this.RaiseAndSetIfChanged(ref _MaximumLevel, MinimumLevel + 1);
                    }
                    this.RaiseAndSetIfChanged(ref _MaximumLevel, MinimumLevel);
                    formatedValue = MinimumLevel;
                }
                else
                {
                    this.RaiseAndSetIfChanged(ref _MaximumLevel, value);
                    formatedValue = value;
                }

                // Same formatting as MinimumLevel: logarithmic on curve 0, linear on curve 1, and
                // 0 shown as "0".
                if (AlogrithmCurve == 0)
                {
                    MaximumLevelProxmi = formatedValue != 0
                        ? Math.Pow(10, (formatedValue.Value - 1) * 3.0 / 253.0 - 1).ToString("0.00")
                        : "0";
                }

                if (AlogrithmCurve == 1)
                {
                    MaximumLevelProxmi = formatedValue == 0
                        ? "0"
                        : ((formatedValue.Value / 254.0) * 100).ToString("0.00");
                }
                CheckLevelError();
            }
        }
        /// <summary>
        /// Maximum Level
        /// </summary>
        [Reactive] public string MaximumLevelProxmi { get; set; }

        /// <summary>
        /// Minimum Colour Temperature
        /// </summary>
        int _MinimumCT;
        public int MinimumCT
        {
            get => _MinimumCT;
            set
            {
                // Round-trips the value through mirek and back, so only kelvin values produced by
                // MirekToColorTemperature are stored.
                int colorTemperature = ColorUtil.MirekToColorTemperature(ColorUtil.ColorTemperatureToMirek(value));
                // Pushes the power-on and system-failure temperatures up to the new minimum before
                // storing it; a null temperature compares false and stays null.
                if (PowerOnCT < colorTemperature)
                {
                    PowerOnCT = colorTemperature;
                }
                if (SystemFailureCT < colorTemperature)
                {
                    SystemFailureCT = colorTemperature;
                }

                this.RaiseAndSetIfChanged(ref _MinimumCT, colorTemperature);
            }
        }
        /// <summary>
        /// Maximum  Colour Temperature
        /// </summary>
        int _MaximumCT;
        public int MaximumCT
        {
            get => _MaximumCT;
            set
            {
                int colorTemperature = ColorUtil.MirekToColorTemperature(ColorUtil.ColorTemperatureToMirek(value));
                // Pulls the power-on and system-failure temperatures down to the new maximum; null
                // ones stay as they are.
                if (PowerOnCT > colorTemperature)
                {
                    PowerOnCT = colorTemperature;
                }
                if (SystemFailureCT > colorTemperature)
                {
                    SystemFailureCT = colorTemperature;
                }
                this.RaiseAndSetIfChanged(ref _MaximumCT, colorTemperature);
            }
        }
        /// <summary>
        /// PowerOn Colour Temperature
        /// </summary>
        int? _PowerOnCT;
        public int? PowerOnCT
        {
            get => _PowerOnCT;
            set
            {
                // Null resets to the minimum temperature; the detour through MaximumCT, taken when
                // it already equals MinimumCT, makes the view see a change.
                if (value is null)
                {
                    // hack to fire ProgramConfigControlView.DataCT_ValueChanged method
                    if (_PowerOnCT == MinimumCT)
                        this.RaiseAndSetIfChanged(ref _PowerOnCT, ColorUtil.MirekToColorTemperature(ColorUtil.ColorTemperatureToMirek(MaximumCT)));
                    this.RaiseAndSetIfChanged(ref _PowerOnCT, ColorUtil.MirekToColorTemperature(ColorUtil.ColorTemperatureToMirek(MinimumCT)));
                }
                else
                {
                    int colorTemperature = ColorUtil.MirekToColorTemperature(ColorUtil.ColorTemperatureToMirek(value ?? MinimumCT));
                    // Storing MinimumCT before the snapped value makes a notification fire even
                    // when the new value equals the stored one, unless both equal MinimumCT.
                    this.RaiseAndSetIfChanged(ref _PowerOnCT, MinimumCT);
                    this.RaiseAndSetIfChanged(ref _PowerOnCT, colorTemperature);
                }
            }
        }
        /// <summary>
        /// PowerOn Level
        /// </summary>
        [Reactive] public string PowerOnLevelProxmi { get; set; }

        /// <summary>
        /// PowerOn Level
        /// </summary>
        int? _PowerOnLevelValue;
        public int? PowerOnLevelValue
        {
            get => _PowerOnLevelValue;
            set
            {
                int? formatedValue;
                // Null resets the level to MinimumLevel, with a detour through MinimumLevel + 1
                // when it already equals that, so a notification fires; the text is then formatted
                // from MinimumLevel.
                if (value is null)
                {
                    // hack to fire ProgramConfigControlView.DataLevel_ValueChanged method
                    if (_PowerOnLevelValue == MinimumLevel)
                        this.RaiseAndSetIfChanged(ref _PowerOnLevelValue, MinimumLevel + 1);
                    this.RaiseAndSetIfChanged(ref _PowerOnLevelValue, MinimumLevel);
                    formatedValue = MinimumLevel;
                }
                else
                {
                    formatedValue = value;
                    this.RaiseAndSetIfChanged(ref _PowerOnLevelValue, value);
                }

                if (AlogrithmCurve == 0)
                {
                    PowerOnLevelProxmi = formatedValue != 0
                        ? Math.Pow(10, (formatedValue.Value - 1) * 3.0 / 253.0 - 1).ToString("0.00")
                        : "0";
                }

                if (AlogrithmCurve == 1)
                {
                    PowerOnLevelProxmi = formatedValue == 0 ? "0" : ((formatedValue.Value / 254.0) * 100).ToString("0.00");
                }
                CheckLevelError();
            }
        }

        /// <summary>
        /// Set by CheckLevelError and read by Validate.
        /// </summary>
        [Reactive] public bool PowerOnLevelHasError { get; set; }

        bool _ResetPowerOnCTMask = false;
        public bool ResetPowerOnCTMask
        {
            get => _ResetPowerOnCTMask;
            set
            {
                // Switching the mask on gives an empty temperature the snapped MinimumCT, leaving
                // a value in place for when the mask is switched off; while the mask is on,
                // GetParams writes 0xFFFF.
                if (value)
                {
                    if (!PowerOnCT.HasValue)
                        PowerOnCT = ColorUtil.MirekToColorTemperature(ColorUtil.ColorTemperatureToMirek(MinimumCT));
                }
                this.RaiseAndSetIfChanged(ref _ResetPowerOnCTMask, value);
            }
        }

        bool _ResetPowerOnLevelMask = false;
        public bool ResetPowerOnLevelMask
        {
            get => _ResetPowerOnLevelMask;
            set
            {
                // Switching the mask on fills an empty level with MinimumLevel; while it is on,
                // GetParams writes 0xFF and CheckLevelError clears the power-on error.
                if (value)
                {
                    if (!PowerOnLevelValue.HasValue)
                        PowerOnLevelValue = MinimumLevel;
                }
                this.RaiseAndSetIfChanged(ref _ResetPowerOnLevelMask, value);
                CheckLevelError();
            }
        }

        /// <summary>
        /// System Failure Colour Temperature
        /// </summary>
        int? _SystemFailureCT;
        public int? SystemFailureCT
        {
            get => _SystemFailureCT;
            set
            {
                if (value is null)
                {
                    // hack to fire ProgramConfigControlView.DataCT_ValueChanged method
                    if (_SystemFailureCT == MinimumCT)
                        this.RaiseAndSetIfChanged(ref _SystemFailureCT, ColorUtil.MirekToColorTemperature(ColorUtil.ColorTemperatureToMirek(MaximumCT)));
                    this.RaiseAndSetIfChanged(ref _SystemFailureCT, ColorUtil.MirekToColorTemperature(ColorUtil.ColorTemperatureToMirek(MinimumCT)));
                }
                else
                {
                    int colorTemperature = ColorUtil.MirekToColorTemperature(ColorUtil.ColorTemperatureToMirek(value ?? MinimumCT));
                    this.RaiseAndSetIfChanged(ref _SystemFailureCT, MinimumCT);
                    this.RaiseAndSetIfChanged(ref _SystemFailureCT, colorTemperature);
                }
            }
        }
        /// <summary>
        /// System Failure Level
        /// </summary>
        [Reactive] public string SystemFailureLevelProxmi { get; set; }

        /// <summary>
        /// System Failure Level
        /// </summary>
        int? _SystemFailureLevelValue;
        public int? SystemFailureLevelValue
        {
            get => _SystemFailureLevelValue;
            set
            {
                int? formatedValue;
                if (value is null)
                {
                    // hack to fire ProgramConfigControlView.DataLevel_ValueChanged method
                    if (_SystemFailureLevelValue == MinimumLevel)
                        this.RaiseAndSetIfChanged(ref _SystemFailureLevelValue, MinimumLevel + 1);
                    this.RaiseAndSetIfChanged(ref _SystemFailureLevelValue, MinimumLevel);
                    formatedValue = MinimumLevel;
                }
                else
                {
                    formatedValue = value;
                    this.RaiseAndSetIfChanged(ref _SystemFailureLevelValue, value);
                }

                if (AlogrithmCurve == 0)
                {
                    SystemFailureLevelProxmi = formatedValue != 0 ? Math.Pow(10, (formatedValue.Value - 1) * 3.0 / 253.0 - 1).ToString("0.00")
                        : "0";
                }

                if (AlogrithmCurve == 1)
                {
                    SystemFailureLevelProxmi = formatedValue == 0 ? "0" : ((formatedValue.Value / 254.0) * 100).ToString("0.00");
                }
                CheckLevelError();
            }
        }

        [Reactive] public bool SystemFailureLevelHasError { get; set; }

        /// <summary>
        /// 控制最低亮度中的复位蒙版按钮是否可见
        /// </summary>
        [Reactive]
        public bool ResetMinimumLevelMask { get; set; } = false;

        /// <summary>
        /// 控制最低色温中的复位蒙版按钮是否可见
        /// </summary>
        [Reactive]
        public bool ResetMinimumCTMask { get; set; } = false;

        /// <summary>
        /// 色温值是否能够使用
        /// </summary>
        [Reactive]
        public bool PowerOnCTHasError { get; set; } = false;

        /// <summary>
        /// 色温值是否能够使用
        /// </summary>
        [Reactive]
        public bool SystemFailureCTHasError { get; set; } = false;

        bool _ResetSystemFailureLevelMask = false;
        public bool ResetSystemFailureLevelMask
        {
            get => _ResetSystemFailureLevelMask;
            set
            {
                // Same as ResetPowerOnLevelMask, for the system-failure level.
                if (value)
                {
                    if (!SystemFailureLevelValue.HasValue)
                        SystemFailureLevelValue = MinimumLevel;
                }
                this.RaiseAndSetIfChanged(ref _ResetSystemFailureLevelMask, value);
                CheckLevelError();
            }
        }

        bool _ResetSystemFailureCTMask = false;
        public bool ResetSystemFailureCTMask
        {
            get => _ResetSystemFailureCTMask;
            set
            {
                // Same as ResetPowerOnCTMask, for the system-failure temperature.
                if (value)
                {
                    if (!SystemFailureCT.HasValue)
                        SystemFailureCT = ColorUtil.MirekToColorTemperature(ColorUtil.ColorTemperatureToMirek(MinimumCT));
                }
                this.RaiseAndSetIfChanged(ref _ResetSystemFailureCTMask, value);
            }
        }

        /// <summary>
        /// Picks the channel 2 section and data name in GetParams and is passed on to the
        /// dimming-limit subpage update.
        /// </summary>
        bool isChannel2;

        /// <summary>
        /// FadeRateItem.GetList() must return at least one item, because First() picks the initial
        /// fade rate.
        /// </summary>
        public DALIChannelViewModel(bool isChannel2)
        {
            this.isChannel2 = isChannel2;
            FadeRateList = new ObservableCollection<FadeRateItem>(FadeRateItem.GetList());
            FadeTimeOnlyFadeRate = FadeRateList.First();
        }

        /// <summary>
        /// Flags a level that is above 0 but below MinimumLevel, or above MaximumLevel; since
        /// &amp;&amp; binds tighter than ||, a level of 0 is checked only against the maximum. Null
        /// levels or limits make the lifted comparisons false and never flag. Example: minimum 85,
        /// maximum 254: 50 is an error, 0 and 200 are not. A set mask clears the flag.
        /// </summary>
        void CheckLevelError()
        {
            if (!ResetPowerOnLevelMask)
            {

                if ((PowerOnLevelValue > 0) && (PowerOnLevelValue < MinimumLevel) || PowerOnLevelValue > MaximumLevel)
                {
                    PowerOnLevelHasError = true;
                }
                else
                {
                    PowerOnLevelHasError = false;
                }
            }
            else
            {
                PowerOnLevelHasError = false;
            }


            if (!ResetSystemFailureLevelMask)
            {
                if ((SystemFailureLevelValue > 0) && (SystemFailureLevelValue < MinimumLevel) || SystemFailureLevelValue > MaximumLevel)
                {
                    SystemFailureLevelHasError = true;
                }
                else
                {
                    SystemFailureLevelHasError = false;
                }
            }
            else
            {
                SystemFailureLevelHasError = false;
            }

        }

        /// <summary>
        /// Update Channel Data By Params
        /// </summary>
        /// <param name="item"></param>
        public void Update(ParamItemType item)
            {
                // Applies props in the order they arrive, each through its property setter. Level
                // texts are formatted with the curve current at that moment, and in NFC mode a
                // dimming_curve prop arriving after minimum_level replaces that minimum with the
                // product default.
                item.props.ForEach(x =>
                {
                    if (x.name == "dimming_curve")
                    {
                        AlogrithmCurve = (int)x.value;
                    }
                    else if (x.name == "minimum_level")
                    {
                        MinimumLevel = (int)x.value;
                    }
                    else if (x.name == "maximum_level")
                    {
                        MaximumLevel = (int)x.value;
                    }
                    else if (x.name == "physical_minimun_level")
                    {
                        PhysicalMinimumLevel = (int)x.value;
                    }
                    else if (x.name == "fade_time_rate")
                    {
                        // Low nibble is the fade rate, high nibble the fade time. Example: 0x37
                        // gives rate 7 and time 3; a rate missing from FadeRateList falls back to
                        // the first item.
                        int rate = ((int)x.value & 0x0f);
                        int time = ((int)x.value >> 4) & 0x0f;
                        var fadeRate = FadeRateList.Where(a => a.Value == rate).FirstOrDefault();
                        FadeTimeOnlyFadeRate = fadeRate == null ? FadeRateList.First() : fadeRate;
                        FadeTimeOnlyFadeTime = time;
                    }
                    else if (x.name == "power_on_level")
                    {
                        // 0xFF marks the level as masked; the mask is cleared before the value is
                        // set, so the setter's error check applies to the new level.
                        if (x.value == 0xFF)
                        {
                            ResetPowerOnLevelMask = true;
                        }
                        else
                        {
                            ResetPowerOnLevelMask = false;
                            PowerOnLevelValue = (int)x.value;
                        }
                    }
                    else if (x.name == "power_on_color_temperature")
                    {
                        // 0xFFFF marks the temperature as masked; any other value is in mirek and
                        // is converted to kelvin, which the setter snaps again.
                        if (x.value == 0xFFFF)
                        {
                            ResetPowerOnCTMask = true;
                        }
                        else
                        {
                            ResetPowerOnCTMask = false;
                            PowerOnCT = ColorUtil.MirekToColorTemperature((int)x.value);
                        }
                    }
                    else if (x.name == "system_failure_level")
                    {
                        if (x.value == 0xFF)
                        {
                            ResetSystemFailureLevelMask = true;
                        }
                        else
                        {
                            ResetSystemFailureLevelMask = false;
                            SystemFailureLevelValue = (int)x.value;
                        }
                    }
                    else if (x.name == "system_failure_color_temperature")
                    {
                        if (x.value == 0xFFFF)
                        {
                            ResetSystemFailureCTMask = true;
                        }
                        else
                        {
                            ResetSystemFailureCTMask = false;
                            SystemFailureCT = ColorUtil.MirekToColorTemperature((int)x.value);
                        }
                    }
                });
            }

        public ParamItemType GetParams()
        {
            ParamItemType item = new ParamItemType();
            List<PropJsonType> props = new List<PropJsonType>();
            List<PropReportItemType> reports = new List<PropReportItemType>();
            // Channel 2 rows go into SECTION_CHANNEL_02, channel 1 rows into SECTION_CHANNEL_01.
            var tblSytle = (isChannel2) ? SectionNames.SECTION_CHANNEL_02 : SectionNames.SECTION_CHANNEL_01;

            if (!HideCurve)
            {
                props.Add(new PropJsonType() { propName = "dimming_curve", value = AlogrithmCurve });
                reports.Add(new PropReportItemType()
                {
                    name = "Dimming Curve",
                    value = ((AlogrithmCurve == 0) ? "Logarithmic" : "Linear"),
                    section = tblSytle,
                });
            }

            // Packs time into the high nibble and rate into the low one, the reverse of Update.
            // Example: time 3, rate 7 → (3 << 4) | 7 = 0x37.
            int fadeTimeRate = ((FadeTimeOnlyFadeTime & 0x0f) << 4 | FadeTimeOnlyFadeRate.Value & 0x0f);
            props.Add(new PropJsonType() { propName = "fade_time_rate", value = fadeTimeRate });
            reports.Add(new PropReportItemType()
            {
                name = "Fade Time",
                value = DALIFadeTimeSteps.GetList().Where(x => x.gear == FadeTimeOnlyFadeTime).First().ToString(),
            });
            reports.Add(new PropReportItemType()
            {
                name = "Fade Rate",
                value = DALIFadeRateSteps.GetList().Where(x => x.gear == FadeTimeOnlyFadeRate.Value).First().ToString(),
                section = tblSytle,
            });

            // A masked level is written as 0xFF; an unset one is boxed as null, which
            // Convert.ToInt64 turns into 0.
            props.Add(new PropJsonType() { propName = "power_on_level", value = ResetPowerOnLevelMask ? 0xFF : Convert.ToInt64(PowerOnLevelValue) });
            reports.Add(new PropReportItemType()
            {
                name = "Power On Level",
                value = $"{(!ResetPowerOnLevelMask ? $"{Convert.ToInt64(PowerOnLevelValue)} (≈{PowerOnLevelProxmi}%)" : "MASK")}",
                section = tblSytle,
            });

            // Temperatures are written in mirek, or 0xFFFF when masked; an unset one falls back to
            // MinimumCT.
            props.Add(new PropJsonType()
            {
                propName = "power_on_color_temperature",
                value = ResetPowerOnCTMask ? 0xFFFF : ColorUtil.ColorTemperatureToMirek(PowerOnCT ?? MinimumCT)
            });
            reports.Add(new PropReportItemType()
            {
                name = "Power On Color Temperature",
                value = $"{(!ResetPowerOnCTMask ? $"{ColorUtil.ColorTemperatureToMirek(PowerOnCT ?? MinimumCT)} ({PowerOnCT}K)" : "MASK")}",
                section = tblSytle,
            });


            // An unset system-failure level falls back to MinimumLevel, then to
            // PhysicalMinimumLevel.
            props.Add(new PropJsonType() { propName = "system_failure_level", value = ResetSystemFailureLevelMask ? 0xFF : SystemFailureLevelValue ?? MinimumLevel ?? PhysicalMinimumLevel });
            reports.Add(new PropReportItemType()
            {
                name = "System Failure Level",
                value = $"{(!ResetSystemFailureLevelMask ? $"{Convert.ToInt64(SystemFailureLevelValue)} (≈{SystemFailureLevelProxmi}%)" : "MASK")}",
                section = tblSytle,
            });

            props.Add(new PropJsonType()
            {
                propName = "system_failure_color_temperature",
                value = ResetSystemFailureCTMask ? 0xFFFF : ColorUtil.ColorTemperatureToMirek(SystemFailureCT ?? MinimumCT)
            });
            reports.Add(new PropReportItemType()
            {
                name = "System Failure Color Temperature",
                value = $"{(!ResetSystemFailureCTMask ? $"{ColorUtil.ColorTemperatureToMirek(SystemFailureCT ?? MinimumCT)} ({SystemFailureCT}K)" : "MASK")}",
                section = tblSytle,
            });

            if (!HideMinAndMaxLevel)
            {
                // Unset limits are written as 0x55 for the minimum and 0xFE for the maximum.
                props.Add(new PropJsonType() { propName = "minimum_level", value = MinimumLevel ?? 0x55 });
                reports.Add(new PropReportItemType()
                {
                    name = "Minimum Level",
                    value = $"{MinimumLevel ?? 0x55} (≈{MinimumLevelProxmi}%)",
                    section = tblSytle,
                });

                props.Add(new PropJsonType() { propName = "maximum_level", value = MaximumLevel ?? 0xFE });
                reports.Add(new PropReportItemType()
                {
                    name = "Maximum Level",
                    value = $"{MaximumLevel ?? 0xFE} (≈{MaximumLevelProxmi}%)",
                    section = tblSytle,
                });
            }

            // Channel 2 writes under the SETTING2 data name, channel 1 under SETTING; both carry
            // the "DALI Setting" title.
            if (isChannel2)
            {
                item = Parameters.WritePropsToParamItem(NFCDataNames.NFC_DATA_ADDR_FUNC_DALI_SETTING2_NAME, "DALI Setting", tblSytle, props, reports);
            }
            else
            {
                item = Parameters.WritePropsToParamItem(NFCDataNames.NFC_DATA_ADDR_FUNC_DALI_SETTING_NAME, "DALI Setting", tblSytle, props, reports);
            }


            return item;
        }

        public Interfaces.ValidationMessage Validate()
        {
            Interfaces.ValidationMessage valid = new Interfaces.ValidationMessage();
            valid.Messages = new List<string>();
            // Reads the flags left by the last CheckLevelError call rather than checking again; on
            // failure the single message names the current minimum and maximum.
            if (PowerOnLevelHasError || SystemFailureLevelHasError)
            {
                valid.IsValid = false;
                valid.Messages = new List<string>(1) { $"[DALI Setting] Minimum/Maximum dimming level is {MinimumLevel}/{MaximumLevel}" };
            }
            else
            {
                valid.IsValid = true;
            }

            return valid;
        }
    }
}
