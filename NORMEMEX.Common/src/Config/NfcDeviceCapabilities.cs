/*
 * Turns a flat list of named property values read from a device into a fixed set of capability
 * flags and one exclusive dim mode. FromCapabilityProps makes one pass over the props, keeping
 * only the names it knows, then hands the DALI-setting bit, the dim flag and the driver type and
 * subtype to ResolveActiveDimMode. All properties are init-only, so a built instance does not
 * change afterwards. NfcXmlCapabilityChecker reads these flags and ActiveDimMode when it validates
 * a template.
 */
using NORMEMEX.Common.Constants;
using NORMEMEX.Common.Product.Items;

namespace NORMEMEX.Common.Config;

/// <summary>
/// Capability-related property values read from a connected NFC lighting
/// device. Each boolean maps to one capability bit.
///
/// Build instances via <see cref="FromCapabilityProps"/>.
/// </summary>
public sealed class NfcDeviceCapabilities
{
    public bool SupportAoc { get; init; }
    public bool SupportClo { get; init; }
    public bool SupportIntelligentClo { get; init; }
    public bool SupportDcEmergency { get; init; }
    public bool SupportDaliMinDimLevel { get; init; }
    public bool SupportDaliAddressing { get; init; }
    public bool SupportCorridor { get; init; }
    public bool SupportMb1 { get; init; }
    public bool SupportMb207 { get; init; }
    public bool SupportWarmAndColdWhite { get; init; }
    public bool SupportStartUpTime { get; init; }
    public bool SupportLuminaireTemperatureProtection { get; init; }
    public bool SupportAcAmplitudeDimming { get; init; }
    public bool SupportEndOfLife { get; init; }
    public bool SupportNightEnergySavingMode { get; init; }
    public bool SupportIntegratedDaliPowerSupply { get; init; }

    /// <summary>
    /// Exclusive dim mode resolved from <c>support_dali_setting</c> +
    /// <c>dali_and_dim_setting_func_flag</c>.
    /// </summary>
    public NfcExclusiveDimMode ActiveDimMode { get; init; } = NfcExclusiveDimMode.None;

    /// <summary>
    /// Find the Capability props in <paramref name="props"/> and project them
    /// onto a strongly-typed value object. Props that are absent default to
    /// <c>false</c>.
    /// </summary>
    public static NfcDeviceCapabilities FromCapabilityProps(
        IEnumerable<PropItemType> props, int driverType, int driverSubtype)
    {
        var support_aoc = false;
        var support_clo = false;
        var support_intelligent_clo = false;
        var support_dc_emergency = false;
        var support_dali_min_dim = false;
        var support_dali_addressing = false;
        var support_corridor = false;
        var support_mb1 = false;
        var support_mb207 = false;
        var support_ww_cw = false;
        var support_start_up_time = false;
        var support_temp_protection = false;
        var support_ac_amp = false;
        var support_end_of_life = false;
        var support_night_saving = false;
        var support_integrated_dali = false;
        var support_dali_setting = false;
        // Stays 0 when no flag prop is present. With the DALI-setting bit set on a non-BLE
        // product, 0 resolves to DaliSetting.
        var dim_setting_flag = 0;

        // A name that appears twice is overwritten by its later entry, and unknown names are
        // skipped. A null props sequence throws when the loop starts.
        foreach (var p in props)
        {
            switch (p.name)
            {
                // Only a value of exactly 1 counts as supported, so values such as 0, 2 or 0xFF
                // all give false.
                case "support_aoc": support_aoc = p.value == 1L; break;
                case "support_clo": support_clo = p.value == 1L; break;
                case "support_intelligent_clo": support_intelligent_clo = p.value == 1L; break;
                case "support_dc_emergency": support_dc_emergency = p.value == 1L; break;
                case "support_dali_min_dim_level": support_dali_min_dim = p.value == 1L; break;
                case "support_dali_addressing": support_dali_addressing = p.value == 1L; break;
                case "support_corridor": support_corridor = p.value == 1L; break;
                case "support_mb1": support_mb1 = p.value == 1L; break;
                case "support_mb207": support_mb207 = p.value == 1L; break;
                case "support_warm_and_cold_white": support_ww_cw = p.value == 1L; break;
                case "support_start_up_time": support_start_up_time = p.value == 1L; break;
                case "support_luminaire_temperature_protection": support_temp_protection = p.value == 1L; break;
                case "support_ac_amplitude_dimming": support_ac_amp = p.value == 1L; break;
                case "support_end_of_life": support_end_of_life = p.value == 1L; break;
                case "support_night_energy_saving_mode": support_night_saving = p.value == 1L; break;
                case "support_integrated_dali_power_supply": support_integrated_dali = p.value == 1L; break;
                case "support_dali_setting": support_dali_setting = p.value == 1L; break;
                // Keeps the raw number instead of a 0/1 test, because this flag selects among
                // several dim modes in ResolveActiveDimMode.
                case "dali_and_dim_setting_func_flag": dim_setting_flag = (int)p.value; break;
                default: break;
            }
        }

        // Each flag is copied as-is. ActiveDimMode is the only derived value and needs the driver
        // type and subtype passed by the caller.
        return new NfcDeviceCapabilities
        {
            SupportAoc = support_aoc,
            SupportClo = support_clo,
            SupportIntelligentClo = support_intelligent_clo,
            SupportDcEmergency = support_dc_emergency,
            SupportDaliMinDimLevel = support_dali_min_dim,
            SupportDaliAddressing = support_dali_addressing,
            SupportCorridor = support_corridor,
            SupportMb1 = support_mb1,
            SupportMb207 = support_mb207,
            SupportWarmAndColdWhite = support_ww_cw,
            SupportStartUpTime = support_start_up_time,
            SupportLuminaireTemperatureProtection = support_temp_protection,
            SupportAcAmplitudeDimming = support_ac_amp,
            SupportEndOfLife = support_end_of_life,
            SupportNightEnergySavingMode = support_night_saving,
            SupportIntegratedDaliPowerSupply = support_integrated_dali,
            ActiveDimMode = ResolveActiveDimMode(
                support_dali_setting, dim_setting_flag, driverType, driverSubtype),
        };
    }

    /// <summary>
    /// Public, so a caller can resolve a dim mode from raw values without building a whole
    /// capabilities object.
    /// </summary>
    public static NfcExclusiveDimMode ResolveActiveDimMode(
        bool supportDaliSettingBit, int daliAndDimFlag, int driverType, int driverSubtype)
    {
        // Without the DALI-setting bit the flag and driver type are ignored entirely, so the
        // device reports no dim mode.
        if (!supportDaliSettingBit) return NfcExclusiveDimMode.None;

        // When BLEProductList.IsBLEProduct reports true, the result is DimSetting whatever the
        // flag holds.
        if (BLEProductList.IsBLEProduct(driverType, driverSubtype))
            return NfcExclusiveDimMode.DimSetting;

        // Example: flag 0 or 1 gives DaliSetting, 2 gives DimSetting and 3 gives ZeroToTenV. Any
        // other value, such as 4 or -1, gives None.
        return daliAndDimFlag switch
        {
            0 or 1 => NfcExclusiveDimMode.DaliSetting,
            2 => NfcExclusiveDimMode.DimSetting,
            3 => NfcExclusiveDimMode.ZeroToTenV,
            _ => NfcExclusiveDimMode.None,
        };
    }
}
