/*
 * Checks the enabled parameters of a programming template against a device's capability snapshot
 * and collects messages. Validate first drops disabled and excluded parameters. It then adds a
 * warning for each WarningFeatures row whose name is present but whose predicate on the
 * capabilities is false. Finally it gathers the exclusive dim modes the template holds and raises
 * errors for more than one mode, or for modes that do not match the device's ActiveDimMode.
 * Parameter aliases are appended in parentheses so messages also show the template's own name for
 * the entry.
 */
using NORMEMEX.Common.Constants;

namespace NORMEMEX.Common.Config;

/// <summary>
/// Outcome of validating an NFC Programming Template XML against the connected
/// device's <see cref="NfcDeviceCapabilities"/>.
/// </summary>
public sealed class NfcXmlCapabilityCheckResult
{
    /// <summary>
    /// Derived from Errors alone, so a result with only warnings still reports no errors.
    /// </summary>
    public bool HasErrors => Errors.Count > 0;
    public List<string> Warnings { get; } = [];
    public List<string> Errors { get; } = [];
}

/// <summary>
/// Compare an XML template against <see cref="NfcDeviceCapabilities"/> and emit
/// per-feature warnings + exclusive-dim-mode conflict errors.
/// </summary>
public static class NfcXmlCapabilityChecker
{
    /// <summary>
    /// Params that are never reported as "unsupported".
    /// </summary>
    private static readonly HashSet<string> ExcludedParamNames = new HashSet<string>
    {
        NFCDataNames.NFC_DATA_ADDR_COMMON_VALIDATION_BYTES_NAME,
        NFCDataNames.NFC_DATA_ADDR_FUNC_CAPABILITIES_OPTIONS_NAME,
        NFCDataNames.NFC_DATA_ADDR_COMMON_DIRTY_BYTES_NAME,
        NFCDataNames.NFC_DATA_FUNC_PASSWORD_PROTECTION,
        NFCDataNames.NFC_DATA_ADDR_FUNC_DIAGNOSTICS_READ_NAME,
        NFCDataNames.NFC_DATA_ADDR_COMMON_DIRTY_BYTES_CHECK_NAME,
    };

    /// <summary>
    /// One row per "named feature on the wire" → "human label" + "device-side
    /// flag predicate".
    /// </summary>
    private static readonly (string NfcName, string Label, Func<NfcDeviceCapabilities, bool> IsSupported)[] WarningFeatures =
    {
        (NFCDataNames.NFC_DATA_ADDR_FUNC_AOC_NAME,
            "AOC",
            caps => caps.SupportAoc),
        (NFCDataNames.NFC_DATA_ADDR_FUNC_CLO_NAME,
            "CLO",
            caps => caps.SupportClo),
        (NFCDataNames.NFC_DATA_ADDR_FUNC_CLO2_NAME,
            "CLO (Ch2)",
            caps => caps.SupportClo),
        (NFCDataNames.NFC_DATA_ADDR_FUNC_INTELLIGENT_CLO_NAME,
            "Intelligent CLO",
            caps => caps.SupportIntelligentClo),
        (NFCDataNames.NFC_DATA_ADDR_FUNC_DIAGNOSTICS_SET_NAME,
            "Diagnostics Set",
            caps => caps.SupportDcEmergency),
        (NFCDataNames.NFC_DATA_ADDR_FUNC_DIAGNOSTICS_SET2_NAME,
            "Diagnostics Set (Ch2)",
            caps => caps.SupportDcEmergency),
        (NFCDataNames.NFC_DATA_ADDR_FUNC_DIMMING_PERCENTAGE_LIMIT_NAME,
            "Dimming Limit",
            caps => caps.SupportDaliMinDimLevel),
        (NFCDataNames.NFC_DATA_ADDR_FUNC_DIMMING_PERCENTAGE_LIMIT2_NAME,
            "Dimming Limit (Ch2)",
            caps => caps.SupportDaliMinDimLevel),
        (NFCDataNames.NFC_DATA_ADDR_FUNC_DALI_ADDRESSING_NAME,
            "DALI Addressing",
            caps => caps.SupportDaliAddressing),
        (NFCDataNames.NFC_DATA_ADDR_FUNC_CORRIDOR_NAME,
            "Corridor",
            caps => caps.SupportCorridor),
        (NFCDataNames.NFC_DATA_ADDR_FUNC_MEMORY_BANK_01_NAME,
            "Memory Bank 01",
            caps => caps.SupportMb1),
        (NFCDataNames.NFC_DATA_ADDR_FUNC_MEMORY_BANK_207_NAME,
            "Memory Bank 207",
            caps => caps.SupportMb207),
        (NFCDataNames.NFC_DATA_ADDR_FUNC_WW_CW_NAME,
            "Tunable White",
            caps => caps.SupportWarmAndColdWhite),
        (NFCDataNames.NFC_DATA_ADDR_FUNC_START_UP_TIME_NAME,
            "Start Up Time",
            caps => caps.SupportStartUpTime),
        (NFCDataNames.NFC_DATA_ADDR_FUNC_LUMINAIRE_TEMPERATURE_PROTECTION_NAME,
            "Luminaire Temperature Protection",
            caps => caps.SupportLuminaireTemperatureProtection),
        (NFCDataNames.NFC_DATA_ADDR_FUNC_AC_AMPLITUDE_DIMMING_NAME,
            "AC Amplitude Dimming",
            caps => caps.SupportAcAmplitudeDimming),
        (NFCDataNames.NFC_DATA_ADDR_FUNC_END_OF_LIFE_NAME,
            "End Of Life",
            caps => caps.SupportEndOfLife),
        (NFCDataNames.NFC_DATA_ADDR_FUNC_NIGHT_ENERGY_SAVING_MODE_NAME,
            "Night Energy Saving Mode",
            caps => caps.SupportNightEnergySavingMode),
        (NFCDataNames.NFC_DATA_ADDR_FUNC_INTEGRATED_DALI_POWER_SUPPLY_NAME,
            "Integrated DALI Power Supply",
            caps => caps.SupportIntegratedDaliPowerSupply),
    };

    public static NfcXmlCapabilityCheckResult Validate(
        IEnumerable<ParamItemType> parameters, NfcDeviceCapabilities caps)
    {
        var result = new NfcXmlCapabilityCheckResult();
        // Disabled parameters are removed here, so they never cause a warning or a dim-mode error.
        var applicable = parameters
            .Where(p => p.enabled && !ExcludedParamNames.Contains(p.name))
            .ToList();
        // Ordinal comparison makes name matching case-sensitive. Duplicate parameter names
        // collapse into one entry.
        var nameSet = applicable.Select(p => p.name).ToHashSet(StringComparer.Ordinal);

        // Warnings follow the order of WarningFeatures, not the template order. Rows that share a
        // predicate, such as the two CLO channels, each warn separately.
        foreach (var (nfcName, label, isSupported) in WarningFeatures)
        {
            if (nameSet.Contains(nfcName) && !isSupported(caps))
            {
                // The alias comes from the first applicable parameter with this name. Example:
                // label "CLO" with alias "Old CLO" gives "CLO (Old CLO) is present in XML but not
                // supported by this device."
                var hint = LegacyHintForParam(applicable.FirstOrDefault(p => p.name == nfcName));
                result.Warnings.Add($"{label}{hint} is present in XML but not supported by this device.");
            }
        }

        var presentModes = new HashSet<NfcExclusiveDimMode>();
        // Either DALI-setting channel counts as the same mode, so having both channels is not
        // reported as a conflict.
        if (nameSet.Contains(NFCDataNames.NFC_DATA_ADDR_FUNC_DALI_SETTING_NAME) ||
            nameSet.Contains(NFCDataNames.NFC_DATA_ADDR_FUNC_DALI_SETTING2_NAME))
            presentModes.Add(NfcExclusiveDimMode.DaliSetting);
        if (nameSet.Contains(NFCDataNames.NFC_DATA_ADDR_FUNC_DIM_SETTING_NAME))
            presentModes.Add(NfcExclusiveDimMode.DimSetting);
        if (nameSet.Contains(NFCDataNames.NFC_DATA_ADDR_FUNC_DIM_010V_SETTING_NAME))
            presentModes.Add(NfcExclusiveDimMode.ZeroToTenV);

        // Example: a template with both the dim setting and the 0-10V setting gives two modes, and
        // one error lists both labels.
        if (presentModes.Count > 1)
        {
            result.Errors.Add(
                "XML contains multiple mutually exclusive dim modes (" +
                string.Join(", ", presentModes.Select(ModeLabel)) +
                "). Only one can be programmed.");
        }

        // When the device supports no dim mode, only one error is added and it names just one of
        // the present modes, even if the template holds several.
        if (presentModes.Count > 0 && caps.ActiveDimMode == NfcExclusiveDimMode.None)
        {
            var first = presentModes.First();
            result.Errors.Add(
                $"XML contains {ModeLabel(first)}" +
                $"{LegacyHintForMode(first, applicable)} " +
                "but this device does not support any dim mode (DALI Setting / Dim Setting / 0-10V).");
        }
        else
        {
            foreach (var mode in presentModes)
            {
                if (caps.ActiveDimMode == NfcExclusiveDimMode.None) continue;
                // Each present mode that differs from the device's mode adds its own error.
                // Example: a device on ZeroToTenV with a template holding DaliSetting and
                // ZeroToTenV gets one mismatch error, plus the multiple-modes error above.
                if (mode != caps.ActiveDimMode)
                {
                    result.Errors.Add(
                        $"Device supports {ModeLabel(caps.ActiveDimMode)} " +
                        $"but XML contains {ModeLabel(mode)}" +
                        $"{LegacyHintForMode(mode, applicable)}.");
                }
            }
        }

        return result;
    }

    /// <summary>
    /// Any value not listed, including None, is labelled "None".
    /// </summary>
    private static string ModeLabel(NfcExclusiveDimMode mode) => mode switch
    {
        NfcExclusiveDimMode.DaliSetting => "DALI Setting",
        NfcExclusiveDimMode.DimSetting => "Dim Setting",
        NfcExclusiveDimMode.ZeroToTenV => "0-10V Setting",
        _ => "None",
    };

    private static string LegacyHintForParam(ParamItemType? param)
    {
        // A missing parameter or an empty alias gives no hint, so the message carries no
        // parentheses.
        if (param == null || string.IsNullOrEmpty(param.alias)) return string.Empty;
        return $" ({param.alias})";
    }

    /// <summary>
    /// Receives the applicable list, which is both enabled and not excluded. For DaliSetting, the
    /// first parameter on either DALI channel supplies the alias.
    /// </summary>
    private static string LegacyHintForMode(NfcExclusiveDimMode mode, List<ParamItemType> enabled)
    {
        string? alias = null;
        if (mode == NfcExclusiveDimMode.DaliSetting)
        {
            alias = enabled
                .FirstOrDefault(p => p.name == NFCDataNames.NFC_DATA_ADDR_FUNC_DALI_SETTING_NAME ||
                                     p.name == NFCDataNames.NFC_DATA_ADDR_FUNC_DALI_SETTING2_NAME)
                ?.alias;
        }
        else if (mode == NfcExclusiveDimMode.DimSetting)
        {
            alias = enabled
                .FirstOrDefault(p => p.name == NFCDataNames.NFC_DATA_ADDR_FUNC_DIM_SETTING_NAME)
                ?.alias;
        }
        else if (mode == NfcExclusiveDimMode.ZeroToTenV)
        {
            alias = enabled
                .FirstOrDefault(p => p.name == NFCDataNames.NFC_DATA_ADDR_FUNC_DIM_010V_SETTING_NAME)
                ?.alias;
        }
        // The result is either empty or the alias in parentheses with a leading space, ready to be
        // placed straight after a mode label.
        return string.IsNullOrEmpty(alias) ? string.Empty : $" ({alias})";
    }
}
