/*
 * Validates each discovered DALI device's stored parameters, plus some values read live from the
 * bus, and turns each rule violation into a DiagnosticResult. RunAsync walks
 * context.DiscoveredDevices once and runs six per-device checks that read the shared
 * device.Variables dictionary. It then runs three cross-device DT8 passes that choose devices by
 * the keys present in that same dictionary. Several steps write back into Variables (actualLevel,
 * the physical colour temperature limits, the temporary colour type), so later steps and other
 * checkers see those values. Progress moves from 0.35 to 0.40 during the per-device loop, and a
 * single Info result is returned when nothing was flagged.
 */
using NORMEMEX.Common.Diagnostic.Models;
using NORMEMEX.Common.Devices.DALI;

namespace NORMEMEX.Common.Diagnostic.Checkers;

/// <summary>
/// Holds no state apart from Name; every helper is static and works only through the context, the
/// device snapshots and the results list passed in.
/// </summary>
public class ParamValidityChecker : IDiagnosticChecker
{
    /// <summary>
    /// Used as CheckerName only for the all-clear Info result; the static helpers repeat the same
    /// text as a literal, so a rename must change both.
    /// </summary>
    public string Name => "FR-007 Parameter Validity Check (NFR-006)";

    /// <summary>
    /// The per-device checks run in a fixed order for each device, and the DT8 passes start only
    /// after every device has been through them; the token is checked between steps and is never
    /// passed to the bus calls themselves.
    /// </summary>
    public async Task<List<DiagnosticResult>> RunAsync(DiagnosticContext context, CancellationToken cancellationToken)
    {
        var results = new List<DiagnosticResult>();

        var devices = context.DiscoveredDevices;
        // Exits before any logging or progress report, so with zero devices the caller gets an
        // empty list rather than the all-clear Info result.
        if (devices.Count == 0) return results;

        context.Progress?.Report(("FR-007: Checking parameter validity...", 0.35));
        context.Logger.LogStep("PARAMETER VALIDITY CHECK started");

        int idx = 0;
        int total = devices.Count;

        foreach (var device in devices)
        {
            // Checked once per device, before any of its checks run; a query already in progress
            // does not observe the token.
            cancellationToken.ThrowIfCancellationRequested();
            idx++;
            int addr = device.ShortAddress;
            // Group suffix used only in log lines: groups 1 and 3 give " (G1,3)", and no groups
            // give an empty string.
            string groupStr = device.GroupAddresses.Any() ? $" (G{string.Join(",", device.GroupAddresses)})" : "";

            // NFR-006-001: minLevel <= PHM <= maxLevel
            CheckMinMaxLevel(device, addr, groupStr, results, context);

            // NFR-006-002: actualLevel = 0 or within [minLevel, maxLevel]
            await CheckActualLevelAsync(device, addr, groupStr, results, context);

            // NFR-006-003: powerOnLevel in valid range [0x00, 0xFE] or MASK (0xFF)
            CheckPowerOnLevel(device, addr, groupStr, results, context);

            // NFR-006-004: sceneLevels in valid range [0x00, 0xFE] or MASK (0xFF)
            CheckSceneLevels(device, addr, groupStr, results, context);

            // NFR-006-005: fadeTime encoding 0-15
            CheckFadeTime(device, addr, groupStr, results, context);

            // NFR-006-006: fadeRate encoding 1-15
            CheckFadeRate(device, addr, groupStr, results, context);

            // 0.05*idx is evaluated as a double before the division, so nothing is truncated: with
            // total 4 and idx 2 the value is 0.35 + 0.1/4 = 0.375, and it reaches 0.40 after the
            // last device.
            double progress = 0.35 + (0.05 * idx / total);
            context.Progress?.Report(("FR-007: Checking parameter validity...", progress));
        }

        // Additional checks across devices
        await CheckDT8ColourTemperatureRangesAsync(context, results, cancellationToken);
        // Synchronous because it only reads RGBWAF_CONTROL from Variables and sends nothing on the
        // bus.
        CheckRGBWAFControlValidity(context, results);
        // Runs last and relies on COLOUR_STATUS already being present in Variables; devices
        // without it are skipped, not flagged.
        await CheckTemporaryColourTypeAsync(context, results, cancellationToken);

        context.Logger.LogStep("PARAMETER VALIDITY CHECK completed");

        // Failed or missing reads are only logged and never added to results, so this all-clear
        // entry can appear even when some devices did not answer.
        if (results.Count == 0)
        {
            results.Add(new DiagnosticResult
            {
                CheckerName = Name,
                Description = "All parameters are within valid ranges.",
                Severity = Severity.Info,
                ErrorCode = DaliErrorCode.None
            });
        }
        return results;
    }

    // NFR-006-001: minLevel <= PHM <= maxLevel, maxLevel <= 0xFE
    private static void CheckMinMaxLevel(DaliDeviceSnapshot device, int addr, string groupStr,
        List<DiagnosticResult> results, DiagnosticContext context)
    {
        // TryGetValue leaves 0 in the out variable when a key is absent; the guard below keeps
        // those zeros out of the comparisons.
        bool hasMin = device.Variables.TryGetValue("minLevel", out int minLevel);
        bool hasMax = device.Variables.TryGetValue("maxLevel", out int maxLevel);
        bool hasPhm = device.Variables.TryGetValue("PHM", out int phm);

        // All three values are required; if any is missing, the device is neither logged nor
        // flagged for this rule.
        if (!hasMin || !hasMax || !hasPhm) return;

        bool isValid = true;
        List<string> violations = new();

        // The three conditions are independent and collected together, e.g. minLevel 0x05, PHM
        // 0x10 and maxLevel 0xFF yield both the PHM violation and the 0xFE violation in
        // ActualValue.
        if (minLevel < phm) { isValid = false; violations.Add($"minLevel(0x{minLevel:X2}) < PHM(0x{phm:X2})"); }
        if (minLevel > maxLevel) { isValid = false; violations.Add($"minLevel(0x{minLevel:X2}) > maxLevel(0x{maxLevel:X2})"); }
        if (maxLevel > 0xFE) { isValid = false; violations.Add($"maxLevel(0x{maxLevel:X2}) > 0xFE"); }

        string desc = $"A{addr:D2}{groupStr}: minLevel=0x{minLevel:X2}, maxLevel=0x{maxLevel:X2}, PHM=0x{phm:X2}";
        // The second argument marks the log line as a failure; every device holding all three
        // values gets a log line, whether valid or not.
        context.Logger.LogResult(desc, !isValid);

        if (!isValid)
        {
            results.Add(new DiagnosticResult
            {
                CheckerName = "FR-007 Parameter Validity Check (NFR-006)",
                Description = "NFR-006-001: minLevel/maxLevel range logic error",
                Severity = Severity.Critical,
                DeviceAddress = $"A{addr}",
                VariableName = "minLevel/maxLevel/PHM",
                ExpectedValue = "PHM ≤ minLevel ≤ maxLevel ≤ 0xFE",
                ActualValue = string.Join(", ", violations),
                Recommendation = "Check device configuration for minLevel, maxLevel, and PHM.",
                ErrorCode = DaliErrorCode.ParameterError
            });
        }
    }

    // NFR-006-002: actualLevel = 0 or within [minLevel, maxLevel]
    private static async Task CheckActualLevelAsync(DaliDeviceSnapshot device, int addr, string groupStr,
        List<DiagnosticResult> results, DiagnosticContext context)
    {
        // Unlike CheckMinMaxLevel, missing bounds do not stop this check: the lamp is still
        // queried, and hasMin/hasMax later decide whether a nonzero level can pass at all.
        device.Variables.TryGetValue("minLevel", out int minLevel);
        device.Variables.TryGetValue("maxLevel", out int maxLevel);
        bool hasMin = device.Variables.ContainsKey("minLevel");
        bool hasMax = device.Variables.ContainsKey("maxLevel");

        // Read actual level from lamp (QUERY ACTUAL LEVEL)
        byte? actualLevel = await context.SendWithRetryAsync(
            (byte)addr, 160,
            DaliAddressType.SHORT_ADDRESS, 3, 100);

        // No reply is logged as a failure but adds no result, and actualLevel is not written to
        // Variables in that case.
        if (actualLevel == null)
        {
            string desc = $"A{addr:D2}{groupStr}: No response to QUERY ACTUAL LEVEL";
            context.Logger.LogResult(desc, true);
            return;
        }

        int actual = actualLevel.Value;
        // The reply is stored in the shared snapshot, replacing any earlier actualLevel, so later
        // checkers can read it.
        device.Variables["actualLevel"] = actual;

        string logDesc = $"A{addr:D2}{groupStr}: actualLevel=0x{actual:X2}";
        context.Logger.LogResult(logDesc, false);

        // Check: actualLevel = 0 or actualLevel >= minLevel and actualLevel <= maxLevel
        bool isValid = actual == 0 || (hasMin && hasMax && actual >= minLevel && actual <= maxLevel);

        // Zero always passes, and any other value needs both bounds; with minLevel 0x10 and
        // maxLevel 0xFE, 0x80 passes, 0x05 fails as Critical, and 0xFF fails but is reported as a
        // Warning through isMask. Without both bounds, every nonzero reading fails.
        if (!isValid)
        {
            // Shows the concrete bounds only when both are known; otherwise minLevel and maxLevel
            // hold the TryGetValue default of 0, so placeholder text is used instead.
            string expected = hasMin && hasMax
                ? $"0 or [0x{minLevel:X2}, 0x{maxLevel:X2}]"
                : "0 or [minLevel, maxLevel]";

            // 255 gets its own wording and the lower Warning severity; every other out-of-range
            // value is Critical.
            bool isMask = actual == 255;

            results.Add(new DiagnosticResult
            {
                CheckerName = "FR-007 Parameter Validity Check (NFR-006)",
                Description = isMask
                    ? "NFR-006-002: actualLevel is MASK (0xFF), not a valid dimming level"
                    : "NFR-006-002: actualLevel out of valid range",
                Severity = isMask ? Severity.Warning : Severity.Critical,
                DeviceAddress = $"A{addr}",
                VariableName = "actualLevel",
                ExpectedValue = expected,
                ActualValue = $"0x{actual:X2}",
                Recommendation = isMask
                    ? "Device reported MASK; verify lamp state and whether dimming level is available."
                    : "Check current brightness setting or device configuration.",
                ErrorCode = DaliErrorCode.ParameterError
            });
        }
    }

    // NFR-006-003: powerOnLevel in [0x00, 0xFE] or MASK (0xFF)
    private static void CheckPowerOnLevel(DaliDeviceSnapshot device, int addr, string groupStr,
        List<DiagnosticResult> results, DiagnosticContext context)
    {
        // A missing powerOnLevel produces no log line and no result.
        if (!device.Variables.TryGetValue("powerOnLevel", out int level)) return;

        // Accepts 0x00 through 0xFF inclusive; only values outside that span, such as negatives or
        // anything above 0xFF, produce a result.
        bool isValid = level >= 0x00 && level <= 0xFF;
        string desc = $"A{addr:D2}{groupStr}: powerOnLevel=0x{level:X2}";
        context.Logger.LogResult(desc, !isValid);

        if (!isValid)
        {
            results.Add(new DiagnosticResult
            {
                CheckerName = "FR-007 Parameter Validity Check (NFR-006)",
                Description = $"powerOnLevel out of valid range",
                Severity = Severity.Critical,
                DeviceAddress = $"A{addr}",
                VariableName = "powerOnLevel",
                ExpectedValue = "0x00-0xFE or MASK(0xFF)",
                ActualValue = $"0x{level:X2}",
                Recommendation = "Check power-on level configuration.",
                ErrorCode = DaliErrorCode.ParameterError
            });
        }
    }

    // NFR-006-004: sceneLevels in [0x00, 0xFE] or MASK (0xFF)
    private static void CheckSceneLevels(DaliDeviceSnapshot device, int addr, string groupStr,
        List<DiagnosticResult> results, DiagnosticContext context)
    {
        // Looks up keys scene0 through scene15; each key present is logged and tested on its own,
        // and missing scenes are skipped silently.
        for (int scene = 0; scene < 16; scene++)
        {
            string key = $"scene{scene}";
            if (!device.Variables.TryGetValue(key, out int level)) continue;

            // Uses the same 0 to 255 span as the power-on check and adds one result per
            // out-of-range scene, each naming its own key.
            bool isValid = level >= 0 && level <= 255;
            string desc = $"A{addr:D2}{groupStr}: {key}=0x{level:X2}";
            context.Logger.LogResult(desc, !isValid);

            if (!isValid)
            {
                results.Add(new DiagnosticResult
                {
                    CheckerName = "FR-007 Parameter Validity Check (NFR-006)",
                    Description = $"{key} out of valid range",
                    Severity = Severity.Critical,
                    DeviceAddress = $"A{addr}",
                    VariableName = key,
                    ExpectedValue = "0x00-0xFE or MASK(0xFF)",
                    ActualValue = $"0x{level:X2}",
                    Recommendation = $"Check {key} configuration.",
                    ErrorCode = DaliErrorCode.ParameterError
                });
            }
        }
    }

    // NFR-006-005: fadeTime encoding in [0, 15]
    private static void CheckFadeTime(DaliDeviceSnapshot device, int addr, string groupStr,
        List<DiagnosticResult> results, DiagnosticContext context)
    {
        // fadeTime is compared as the stored encoded number, with 0 allowed; a missing key ends
        // the check silently.
        if (!device.Variables.TryGetValue("fadeTime", out int fadeTime)) return;

        bool isValid = fadeTime >= 0 && fadeTime <= 15;
        string desc = $"A{addr:D2}{groupStr}: fadeTime={fadeTime}";
        context.Logger.LogResult(desc, !isValid);

        if (!isValid)
        {
            results.Add(new DiagnosticResult
            {
                CheckerName = "FR-007 Parameter Validity Check (NFR-006)",
                Description = "fadeTime encoding invalid",
                Severity = Severity.Critical,
                DeviceAddress = $"A{addr}",
                VariableName = "fadeTime",
                ExpectedValue = "0-15",
                ActualValue = fadeTime.ToString(),
                Recommendation = "Check fade time configuration.",
                ErrorCode = DaliErrorCode.ParameterError
            });
        }
    }

    // NFR-006-006: fadeRate encoding in [1, 15]
    private static void CheckFadeRate(DaliDeviceSnapshot device, int addr, string groupStr,
        List<DiagnosticResult> results, DiagnosticContext context)
    {
        if (!device.Variables.TryGetValue("fadeRate", out int fadeRate)) return;

        // Unlike fadeTime, 0 is rejected here: fadeRate 0 or 16 each give a Critical result, and 1
        // through 15 pass.
        bool isValid = fadeRate >= 1 && fadeRate <= 15;
        string desc = $"A{addr:D2}{groupStr}: fadeRate={fadeRate}";
        context.Logger.LogResult(desc, !isValid);

        if (!isValid)
        {
            results.Add(new DiagnosticResult
            {
                CheckerName = "FR-007 Parameter Validity Check (NFR-006)",
                Description = "fadeRate encoding invalid",
                Severity = Severity.Critical,
                DeviceAddress = $"A{addr}",
                VariableName = "fadeRate",
                ExpectedValue = "1-15",
                ActualValue = fadeRate.ToString(),
                Recommendation = "Check fade rate configuration.",
                ErrorCode = DaliErrorCode.ParameterError
            });
        }
    }

    // NFR-006-009: DT8 colour temperature range validity
    // Tc Coolest must be < Tc Warmest; user range must be within physical limits
    private static async Task CheckDT8ColourTemperatureRangesAsync(DiagnosticContext context,
        List<DiagnosticResult> results, CancellationToken cancellationToken)
    {
        // A device counts as DT8 here only because it has a colourTypeFeatures entry in Variables;
        // CheckTemporaryColourTypeAsync uses the same filter.
        var dt8Devices = context.DiscoveredDevices
            .Where(d => d.Variables.ContainsKey("colourTypeFeatures"))
            .ToList();

        if (dt8Devices.Count == 0) return;

        context.Logger.LogStep("DT8 colour temperature range check started");

        foreach (var device in dt8Devices)
        {
            cancellationToken.ThrowIfCancellationRequested();

            int addr = device.ShortAddress;
            string groupStr = device.GroupAddresses.Any() ? $" (G{string.Join(",", device.GroupAddresses)})" : "";

            // Read physical colour temperature limits (requires DT8 commands to this address)
            int? physicalCoolest = await QueryDT8ColourValueAsync(addr, 129, cancellationToken);
            // Both limits are queried even if the first query returned null; the null test that
            // follows catches a failure of either.
            int? physicalWarmest = await QueryDT8ColourValueAsync(addr, 131, cancellationToken);

            // Missing limits are logged as a failure, and the device is skipped without a result.
            if (physicalCoolest == null || physicalWarmest == null)
            {
                string desc = $"A{addr:D2}{groupStr}: Failed to read physical colour temperature limits";
                context.Logger.LogResult(desc, true);
                continue;
            }

            // Store physical limits in device variables
            device.Variables["PHYSICAL COOLEST"] = physicalCoolest.Value;
            // The limits are written to the snapshot before the Tc values are looked up, so they
            // are stored even when Tc Coolest or Tc Warmest is missing.
            device.Variables["PHYSICAL WARMEST"] = physicalWarmest.Value;

            string logDesc = $"A{addr:D2}{groupStr}: PHYSICAL COOLEST=0x{physicalCoolest.Value:X4}, PHYSICAL WARMEST=0x{physicalWarmest.Value:X4}";
            context.Logger.LogResult(logDesc, false);

            // Get user-configured Tc Coolest/Warmest
            bool hasTcCoolest = device.Variables.TryGetValue("Tc Coolest", out int tcCoolest);
            // Tc Coolest and Tc Warmest must already be in Variables; they are not queried here.
            bool hasTcWarmest = device.Variables.TryGetValue("Tc Warmest", out int tcWarmest);

            // Both comparisons need both values, so a missing one logs a failure and moves to the
            // next device without a result.
            if (!hasTcCoolest || !hasTcWarmest)
            {
                string desc = $"A{addr:D2}{groupStr}: Missing Tc Coolest/Warmest values";
                context.Logger.LogResult(desc, true);
                continue;
            }

            // Check 1: Tc Coolest < Tc Warmest
            if (tcCoolest >= tcWarmest)
            {
                // Equal values also land here, because the direction rule is strict.
                string desc = $"A{addr:D2}{groupStr}: TC COOLEST(0x{tcCoolest:X4}) >= TC WARMEST(0x{tcWarmest:X4})";
                context.Logger.LogResult(desc, true);
                results.Add(new DiagnosticResult
                {
                    CheckerName = "FR-007 Parameter Validity Check (NFR-006)",
                    Description = "NFR-006-009: Colour temperature range direction error",
                    Severity = Severity.Critical,
                    DeviceAddress = $"A{addr}",
                    VariableName = "Tc Coolest / Tc Warmest",
                    ExpectedValue = "TC COOLEST < TC WARMEST",
                    ActualValue = $"COOLEST=0x{tcCoolest:X4}, WARMEST=0x{tcWarmest:X4}",
                    Recommendation = "Check colour temperature configuration. Coolest value must be less than Warmest value.",
                    ErrorCode = DaliErrorCode.ParameterError
                });
            }

            // Check 2: User range within physical limits
            if (tcCoolest < physicalCoolest.Value || tcWarmest > physicalWarmest.Value)
            {
                // This test runs even after a direction error, so one device can yield two
                // results; e.g. physical limits 0x00A0 to 0x0200 with Tc Coolest 0x0099 and Tc
                // Warmest 0x0210 list both violations in ActualValue.
                string desc = $"A{addr:D2}{groupStr}: User colour temperature range outside physical limits";
                context.Logger.LogResult(desc, true);
                List<string> violations = new();
                if (tcCoolest < physicalCoolest.Value) violations.Add($"TC COOLEST(0x{tcCoolest:X4}) < PHYSICAL COOLEST(0x{physicalCoolest.Value:X4})");
                if (tcWarmest > physicalWarmest.Value) violations.Add($"TC WARMEST(0x{tcWarmest:X4}) > PHYSICAL WARMEST(0x{physicalWarmest.Value:X4})");

                results.Add(new DiagnosticResult
                {
                    CheckerName = "FR-007 Parameter Validity Check (NFR-006)",
                    Description = "NFR-006-010: User colour temperature range exceeds physical limits",
                    Severity = Severity.Critical,
                    DeviceAddress = $"A{addr}",
                    VariableName = "Tc Coolest / Tc Warmest / Physical Limits",
                    ExpectedValue = $"PHYSICAL COOLEST(0x{physicalCoolest.Value:X4}) <= TC <= PHYSICAL WARMEST(0x{physicalWarmest.Value:X4})",
                    ActualValue = string.Join(", ", violations),
                    Recommendation = "Check colour temperature configuration. User range must be within physical device limits.",
                    ErrorCode = DaliErrorCode.ParameterError
                });
            }
        }
    }

    // NFR-006-015: RGBWAF control bit6-7 = 11 is reserved and invalid
    private static void CheckRGBWAFControlValidity(DiagnosticContext context,
        List<DiagnosticResult> results)
    {
        // Only devices that already hold an RGBWAF_CONTROL entry are selected, so the indexer read
        // below always finds its key.
        var rgbwafDevices = context.DiscoveredDevices
            .Where(d => d.Variables.ContainsKey("RGBWAF_CONTROL"))
            .ToList();

        if (rgbwafDevices.Count == 0) return;

        context.Logger.LogStep("DT8 RGBWAF control validity check started");

        foreach (var device in rgbwafDevices)
        {
            int addr = device.ShortAddress;
            string groupStr = device.GroupAddresses.Any()
                ? $" (G{string.Join(",", device.GroupAddresses)})"
                : "";
            int controlByte = device.Variables["RGBWAF_CONTROL"];
            // Keeps the top two bits of the byte: 0xC5 shifts down to 3 and is flagged, 0x85 gives
            // 2 and passes; the lower six bits appear only in the log.
            int controlType = (controlByte >> 6) & 0x03;

            string desc = $"A{addr:D2}{groupStr}: RGBWAF CONTROL=0x{controlByte:X2}, controlType={controlType}";
            // The log line is marked as a failure exactly when a result is added below.
            context.Logger.LogResult(desc, controlType == 3);

            if (controlType == 3)
            {
                results.Add(new DiagnosticResult
                {
                    CheckerName = "FR-007 Parameter Validity Check (NFR-006)",
                    Description = "NFR-006-015: RGBWAF control type invalid (reserved value)",
                    Severity = Severity.Critical,
                    DeviceAddress = $"A{addr}",
                    VariableName = "RGBWAF_CONTROL",
                    ExpectedValue = "Bit6-7 = 00/01/10",
                    ActualValue = $"Bit6-7 = 11 (0x{controlByte:X2})",
                    Recommendation = "Check RGBWAF control configuration. Control type 11 is reserved and invalid.",
                    ErrorCode = DaliErrorCode.ParameterError
                });
            }
        }
    }

    // NFR-006-014: Temporary colour type validity (0-4)
    private static async Task CheckTemporaryColourTypeAsync(DiagnosticContext context,
        List<DiagnosticResult> results, CancellationToken cancellationToken)
    {
        // Same DT8 filter as the colour temperature pass, so those devices receive one more bus
        // query here.
        var dt8Devices = context.DiscoveredDevices
            .Where(d => d.Variables.ContainsKey("colourTypeFeatures"))
            .ToList();

        if (dt8Devices.Count == 0) return;

        context.Logger.LogStep("DT8 temporary colour type check started");

        foreach (var device in dt8Devices)
        {
            cancellationToken.ThrowIfCancellationRequested();

            int addr = device.ShortAddress;
            string groupStr = device.GroupAddresses.Any() ? $" (G{string.Join(",", device.GroupAddresses)})" : "";

            // Query temporary colour type (DTR0=0xD0)
            int? tempColourType = await QueryDT8ColourValueAsync(addr, 208, cancellationToken);

            if (tempColourType == null)
            {
                string noResponseDesc = $"A{addr:D2}{groupStr}: No response to QUERY TEMPORARY COLOUR TYPE";
                context.Logger.LogResult(noResponseDesc, true);
                continue;
            }

            // Only the low byte of the two-byte reply is kept; for example, a reply of 0x0102
            // gives type 2.
            int colourType = tempColourType.Value & 0xFF;
            // Stored in the snapshot before any validation, even when the value turns out to be
            // invalid below.
            device.Variables["TEMPORARY COLOUR TYPE"] = colourType;

            string desc = $"A{addr:D2}{groupStr}: TEMPORARY COLOUR TYPE={colourType}";
            context.Logger.LogResult(desc, false);

            // Skip check when colour type is 0 (MASK)
            if (colourType == 0)
            {
                // Type 0 ends the check for this device with no result.
                continue;
            }

            // Get colour status from basic frame check (already stored in Variables)
            if (!device.Variables.TryGetValue("COLOUR_STATUS", out int colourStatus))
            {
                // If colour status not available, we can't verify consistency
                string noStatusDesc = $"A{addr:D2}{groupStr}: COLOUR STATUS not available, skipping temporary colour type check";
                // Logged as a normal line rather than a failure, and no result is added.
                context.Logger.LogResult(noStatusDesc, false);
                continue;
            }

            // Check consistency: TYPE=1(xy) -> STATUS[4]=1, TYPE=2(Tc) -> STATUS[5]=1,
            //                    TYPE=3(Primary N) -> STATUS[6]=1, TYPE=4(RGBWAF) -> STATUS[7]=1
            int expectedBit = colourType switch
            {
                1 => 4,   // xy
                2 => 5,   // Tc
                3 => 6,   // Primary N
                4 => 7,   // RGBWAF
                _ => -1   // TYPE > 4 is invalid
            };

            // Values of 5 and above fall through to -1 and are reported as invalid without looking
            // at COLOUR STATUS.
            if (expectedBit < 0)
            {
                string invalidDesc = $"A{addr:D2}{groupStr}: TEMPORARY COLOUR TYPE={colourType} is invalid (valid: 0-4)";
                context.Logger.LogResult(invalidDesc, true);
                results.Add(new DiagnosticResult
                {
                    CheckerName = "FR-007 Parameter Validity Check (NFR-006)",
                    Description = "NFR-006-014: TEMPORARY COLOUR TYPE value invalid",
                    Severity = Severity.Critical,
                    DeviceAddress = $"A{addr}",
                    VariableName = "TEMPORARY COLOUR TYPE",
                    ExpectedValue = "0-4",
                    ActualValue = colourType.ToString(),
                    Recommendation = "Check temporary colour type configuration. Valid values are 0(MASK), 1(xy), 2(Tc), 3(Primary N), 4(RGBWAF).",
                    ErrorCode = DaliErrorCode.ParameterError
                });
                continue;
            }

            // Example: type 2 needs bit 5, so a COLOUR_STATUS of 0x20 passes while 0x10 produces a
            // mismatch result.
            bool isBitSet = (colourStatus & (1 << expectedBit)) != 0;
            if (!isBitSet)
            {
                string mismatchDesc = $"A{addr:D2}{groupStr}: TEMPORARY COLOUR TYPE={colourType} but COLOUR STATUS bit{expectedBit}=0";
                context.Logger.LogResult(mismatchDesc, true);
                results.Add(new DiagnosticResult
                {
                    CheckerName = "FR-007 Parameter Validity Check (NFR-006)",
                    Description = "NFR-006-014: TEMPORARY COLOUR TYPE does not match COLOUR STATUS active bit",
                    Severity = Severity.Critical,
                    DeviceAddress = $"A{addr}",
                    VariableName = "TEMPORARY COLOUR TYPE / COLOUR STATUS",
                    ExpectedValue = $"COLOUR STATUS bit{expectedBit}=1 (for TYPE={colourType})",
                    ActualValue = $"COLOUR STATUS=0x{colourStatus:X2}, bit{expectedBit}=0",
                    Recommendation = "Check temporary colour type and colour status configuration. They must be consistent.",
                    ErrorCode = DaliErrorCode.ParameterError
                });
            }
        }
    }

    // Helper: Query 2-byte DT8 value (HighByte + LowByte combined)
    private static async Task<int?> QueryDT8ColourValueAsync(int addr, byte dtr0, CancellationToken cancellationToken)
    {
        // Checked once before anything is sent; the DALIManager calls below do not receive the
        // token.
        cancellationToken.ThrowIfCancellationRequested();

        // The caller's selector (129, 131 or 208) reaches the device only through this DTR0 write,
        // so it and the device-type enable are sent before the two answer-bearing commands.
        await DALIManager.Send102DTR0Cmd(dtr0, DaliCommand.CommandRepeatOptions.ONE_TIME);
        await DALIManager.SendEnableDeviceType(8);

        // The first answer becomes the high byte; if it is null, the method returns null without
        // sending the second command.
        byte? high = await DALIManager.SendDataWithAnswer((byte)addr,
            250, DaliAddressType.SHORT_ADDRESS, DaliCommand.CommandRepeatOptions.ONE_TIME);
        if (high == null) return null;

        byte? low = await DALIManager.SendDataWithAnswer((byte)addr,
            152, DaliAddressType.SHORT_ADDRESS, DaliCommand.CommandRepeatOptions.ONE_TIME);
        // A missing byte from either command yields null rather than a partial value.
        if (low == null) return null;

        // Example: high 0x01 and low 0x72 combine to 0x0172, which is 370.
        return (high.Value << 8) | low.Value;
    }
}
