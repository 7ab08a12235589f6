/*
 * Reads a fixed set of lighting-gear parameters from every discovered device on the bus and
 * reports where the devices disagree. RunAsync first queries the level, fade and scene settings
 * and compares them for exact equality. It then runs device-type-8 colour queries: a features byte
 * from each device decides which colour values are read for it. The helpers QueryColourValue and
 * QueryRGBWAFControl store each value in the device's Variables under a fixed name.
 * CheckIntConsistency later rebuilds per-address maps from those names and compares them within a
 * tolerance. Each disagreement adds a Warning result for every device that answered; if there are
 * no warnings, a single Info result is returned.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using NORMEMEX.Common.Devices.DALI;
using NORMEMEX.Common.Diagnostic.Models;

namespace NORMEMEX.Common.Diagnostic.Checkers
{
    /// <summary>
    /// Implements IDiagnosticChecker; it keeps no state between runs, and all data passes through
    /// the DiagnosticContext and the device snapshots.
    /// </summary>
    public class ParamConsistencyChecker : IDiagnosticChecker
    {
        /// <summary>
        /// Copied into CheckerName on every result, so all results from this checker carry this
        /// exact text.
        /// </summary>
        public string Name => "FR-004 Parameter Consistency Check (Part 102)";

        /// <summary>
        /// Results never come back empty: either one or more Warnings, or a single Info entry added
        /// at the end.
        /// </summary>
        public async Task<List<DiagnosticResult>> RunAsync(DiagnosticContext context, CancellationToken cancellationToken)
        {
            var devices = context.DiscoveredDevices;
            // Filled by all sections in order: plain parameters, colourTypeFeatures,
            // automaticActivation, then the colour-value tolerance checks.
            var results = new List<DiagnosticResult>();

            // Build query parameter list
            var paramList = new List<(string Name, byte Cmd, Func<byte, byte>? ParseHigh)>
            {
                ("minLevel", 0xA2, null),
                ("maxLevel", 0xA1, null),
                ("PHM", 154, null),
                ("powerOnLevel", 0xA3, null),
                ("systemFailureLevel", 0xA4, null),
                ("extendedFadeTime", 0xA8, null),
                ("fadeTime", 0xA5, v => (byte)((v >> 4) & 0x0F)),
                ("fadeRate", 0xA5, v => (byte)(v & 0x0F)),
            };

            // Scene0~15: query commands 176-191
            for (int i = 0; i < 16; i++)
                paramList.Add(($"scene{i}", (byte)(0xB0 + i), null));

            // Query all parameters for each device
            int totalParams = paramList.Count;
            // Counts the parameters processed so far; only the progress calculation at the bottom
            // of the loop uses it.
            int currentParam = 0;

            foreach (var param in paramList)
            {
                // Cancellation is checked once per parameter, not per device, so a cancel takes
                // effect only after the current parameter's device loop finishes.
                cancellationToken.ThrowIfCancellationRequested();
                currentParam++;
                // Holds only devices that answered, keyed by short address. A device that gives no
                // reply is left out of both the log and the comparison.
                var values = new Dictionary<int, byte>();

                foreach (var device in devices)
                {
                    var response = await context.SendWithRetryAsync(
                        (byte)device.ShortAddress, param.Cmd, DaliAddressType.SHORT_ADDRESS);
                    if (response.HasValue)
                    {
                        // When ParseHigh is set, only one nibble of the 0xA5 reply is kept, so
                        // fadeTime and fadeRate share one query. A reply of 0x73 gives fadeTime 7
                        // and fadeRate 3.
                        var value = param.ParseHigh == null ? response.Value : param.ParseHigh(response.Value);
                        values[device.ShortAddress] = value;
                        // Writing into the snapshot's Variables makes the value available to
                        // whoever holds the same device objects after this checker returns.
                        device.Variables[param.Name] = value;
                    }
                }

                // Background results: output all devices as one group per query parameter
                if (values.Count > 0)
                {
                    // Only the number of distinct values is used. Any two different byte values
                    // count as inconsistent; these parameters have no tolerance.
                    var valueGroups = values
                        .GroupBy(v => v.Value)
                        .OrderBy(g => g.Key)
                        .ToList();

                    context.Logger.LogStep($"{param.Name} results (grouped by value):");
                    foreach (var (addr, value) in values.OrderBy(v => v.Value).ThenBy(v => v.Key))
                    {
                        // Looked up again to get the group list for the log line; addr always
                        // comes from devices, so First finds a match.
                        var device = devices.First(d => d.ShortAddress == addr);
                        var groupStr = device.GroupAddresses.Any()
                            ? $" (G{string.Join(",", device.GroupAddresses)})" : "";
                        var desc = $"A{addr:D2}{groupStr}: {param.Name}=0x{value:X2}";
                        context.Logger.LogResult(desc);
                    }

                    // Abnormal results: output all devices when values are inconsistent (more than 1 group)
                    if (valueGroups.Count > 1)
                    {
                        // Every device is reported when the values differ, not just the odd one
                        // out. With replies 254, 254 and 200, all three get a Warning.
                        foreach (var (addr, value) in values.OrderBy(v => v.Value).ThenBy(v => v.Key))
                        {
                            results.Add(new DiagnosticResult
                            {
                                CheckerName = Name,
                                Description = param.Name,
                                Severity = Severity.Warning,
                                DeviceAddress = $"A{addr}",
                                VariableName = param.Name,
                                ActualValue = $"0x{value:X2}",
                                Recommendation = "Verify if this is expected.",
                                ErrorCode = DaliErrorCode.ParameterError
                            });
                        }
                    }
                }

                // Progress runs from 0.4 to 0.8 across the 24 parameters. After the first it is
                // 0.4 + 0.4 × 1/24 ≈ 0.417; after the last it is exactly 0.8.
                context.Progress?.Report(($"FR-004: Checking {param.Name}...", 0.4 + 0.4 * currentParam / totalParams));
            }

            // === DT8 color device query (colourTypeFeatures + xy + Tc + primaries) ===
            #region DT8 Color Values Query

            await DALIManager.SendEnableDeviceType(0x08);

            // First query cmd 249 for all devices to get colourTypeFeatures
            var dt8Values = new Dictionary<int, byte>();
            // Uses the retrying send with enableDeviceType 0x08. A reply of 0xFF is treated like
            // no reply, so such devices get no colourTypeFeatures and are skipped by every later
            // colour query.
            foreach (var device in devices)
            {
                var response = await context.SendWithRetryAsync(
                    (byte)device.ShortAddress, 249, DaliAddressType.SHORT_ADDRESS, enableDeviceType: 0x08);
                if (response.HasValue && response.Value != 0xFF)
                {
                    // Only devices stored here get per-device colour queries later. The
                    // TryGetValue at the start of the next loop depends on this write.
                    dt8Values[device.ShortAddress] = response.Value;
                    device.Variables["colourTypeFeatures"] = response.Value;
                }
            }

            // Background results: output all devices as one group
            if (dt8Values.Count > 0)
            {
                // Compared exactly, like the plain parameters. Devices with different colour
                // capabilities therefore always produce warnings.
                var valueGroups = dt8Values.GroupBy(v => v.Value).OrderBy(g => g.Key).ToList();
                context.Logger.LogStep("colourTypeFeatures results (grouped by value):");
                foreach (var (addr, value) in dt8Values.OrderBy(v => v.Value).ThenBy(v => v.Key))
                {
                    var device = devices.First(d => d.ShortAddress == addr);
                    var groupStr = device.GroupAddresses.Any()
                        ? $" (G{string.Join(",", device.GroupAddresses)})" : "";
                    var typeDesc = ParseColourTypeFeatures(value);
                    var desc = $"A{addr:D2}{groupStr}: colourTypeFeatures=0x{value:X2} ({typeDesc})";
                    context.Logger.LogResult(desc);
                }

                // Abnormal results: output all devices when values are inconsistent
                if (valueGroups.Count > 1)
                {
                    foreach (var (addr, value) in dt8Values.OrderBy(v => v.Value).ThenBy(v => v.Key))
                    {
                        results.Add(new DiagnosticResult
                        {
                            CheckerName = Name,
                            Description = "colourTypeFeatures",
                            Severity = Severity.Warning,
                            DeviceAddress = $"A{addr}",
                            VariableName = "colourTypeFeatures",
                            ActualValue = $"0x{value:X2}",
                            Recommendation = "Verify device DT8 colour type configuration.",
                            ErrorCode = DaliErrorCode.ParameterError
                        });
                    }
                }
            }

            // Then query per-device color values based on colourTypeFeatures
            foreach (var device in devices)
            {
                // A device without a stored features byte did not answer query 249, or answered
                // 0xFF. It is skipped, so none of its colour variables are set.
                if (!device.Variables.TryGetValue("colourTypeFeatures", out var features))
                    continue;

                // Built once per device and passed into each query helper so every log line shows
                // the same group suffix.
                var groupStr = device.GroupAddresses.Any()
                    ? $" (G{string.Join(",", device.GroupAddresses)})" : "";

                // xy-coordinate (2 bytes): DTR0 x=0x00, y=0x01, temporary x=0xC0, temporary y=0xC1
                if ((features & 0x01) != 0)
                {
                    // Each call stores its value only if both the high and low bytes arrive. A
                    // partial reply leaves the variable unset, and that device drops out of the
                    // later comparison for it.
                    await QueryColourValue(context, device, groupStr, 0x00, "x-COORDINATE", cancellationToken);
                    await QueryColourValue(context, device, groupStr, 0x01, "y-COORDINATE", cancellationToken);
                    await QueryColourValue(context, device, groupStr, 0xC0, "TEMPORARY x-COORDINATE", cancellationToken);
                    await QueryColourValue(context, device, groupStr, 0xC1, "TEMPORARY y-COORDINATE", cancellationToken);
                }

                // Tc (2 bytes): DTR0 coolest=0x80, warmest=0x82, temporary=0xC2
                if ((features & 0x02) != 0)
                {
                    // The coolest and warmest values are read through DTR0 selectors 0x80 and
                    // 0x82; 0x81 is not read.
                    await QueryColourValue(context, device, groupStr, 0x80, "Tc Coolest", cancellationToken);
                    await QueryColourValue(context, device, groupStr, 0x82, "Tc Warmest", cancellationToken);
                    await QueryColourValue(context, device, groupStr, 0xC2, "TEMPORARY COLOUR TEMPERATURE TC", cancellationToken);
                }

                // Primaries (dimlevel only): count from bits 4-2
                int primaries = (features >> 2) & 0x07;
                for (int i = 0; i < primaries; i++)
                {
                    // Selectors start at 0x03 and count upward. A primary count of 3 reads DTR0
                    // 0x03, 0x04 and 0x05, stored as PRIMARY 0, 1 and 2 DIMLEVEL.
                    await QueryColourValue(context, device, groupStr, (byte)(0x03 + i), 
                        $"PRIMARY {i} DIMLEVEL", cancellationToken);
                }

                // RGBWAF control (1 byte): bits 7-5 > 0
                var rgbwaf = (features >> 5) & 0x07;
                // Any non-zero count in bits 7-5 triggers the query. Features byte 0x2D gives
                // (0x2D >> 5) & 7 = 1, so RGBWAF control is read.
                if (rgbwaf > 0)
                {
                    await QueryRGBWAFControl(context, device, groupStr, cancellationToken);
                }
            }

            #endregion

            // === DT8 Gear Features Query ===
            #region DT8 Gear Features Query

            // Query automaticActivation (bit 0 of the gear features byte)
            await DALIManager.SendEnableDeviceType(0x08);

            // First query cmd 247 for all devices
            var gearFeaturesValues = new Dictionary<int, byte>();
            // Same retry and 0xFF filtering as the features query. Only the raw byte is kept here,
            // and it is not stored in the device's Variables.
            foreach (var device in devices)
            {
                var response = await context.SendWithRetryAsync(
                    (byte)device.ShortAddress, 247, DaliAddressType.SHORT_ADDRESS, enableDeviceType: 0x08);
                if (response.HasValue && response.Value != 0xFF)
                {
                    // The full byte is kept for now; only bit 0 is compared below.
                    gearFeaturesValues[device.ShortAddress] = response.Value;
                }
            }

            // Background results: output all devices as one group
            if (gearFeaturesValues.Count > 0)
            {
                // Reduces each byte to bit 0, so values are 0 or 1. A 0x03 and a 0x01 are treated
                // as equal.
                var autoActivationValues = gearFeaturesValues.ToDictionary(
                    kvp => kvp.Key,
                    kvp => (byte)(kvp.Value & 0x01));

                // There can be at most two groups, so a warning means some devices report 0 and
                // others 1.
                var valueGroups = autoActivationValues.GroupBy(v => v.Value).OrderBy(g => g.Key).ToList();
                context.Logger.LogStep("automaticActivation results (grouped by value):");
                foreach (var (addr, value) in autoActivationValues.OrderBy(v => v.Value).ThenBy(v => v.Key))
                {
                    var device = devices.First(d => d.ShortAddress == addr);
                    var groupStr = device.GroupAddresses.Any()
                        ? $" (G{string.Join(",", device.GroupAddresses)})" : "";
                    // Printed as decimal 0 or 1 rather than hex, unlike the other parameters.
                    var desc = $"A{addr:D2}{groupStr}: automaticActivation={value}";
                    context.Logger.LogResult(desc);
                }

                // Abnormal results: output all devices when values are inconsistent
                if (valueGroups.Count > 1)
                {
                    foreach (var (addr, value) in autoActivationValues.OrderBy(v => v.Value).ThenBy(v => v.Key))
                    {
                        results.Add(new DiagnosticResult
                        {
                            CheckerName = Name,
                            Description = "automaticActivation",
                            Severity = Severity.Warning,
                            DeviceAddress = $"A{addr}",
                            VariableName = "automaticActivation",
                            ActualValue = $"{value}",
                            Recommendation = "Verify device DT8 automatic activation configuration.",
                            ErrorCode = DaliErrorCode.ParameterError
                        });
                    }
                }
            }

            #endregion

            // Check consistency for each parameter
            CheckIntConsistency(devices, results, context, 
                devices.Where(d => d.Variables.ContainsKey("x-COORDINATE"))
                    .ToDictionary(
                        d => d.ShortAddress,
                        d => d.Variables["x-COORDINATE"]),
                "x-COORDINATE", 655, "Verify device xy-coordinate configuration.", "X4");

            // Coordinates allow a spread of 655. Values 0x5000 and 0x5200 differ by 512 and pass;
            // 0x5000 and 0x5300 differ by 768 and warn.
            CheckIntConsistency(devices, results, context, 
                devices.Where(d => d.Variables.ContainsKey("y-COORDINATE"))
                    .ToDictionary(
                        d => d.ShortAddress,
                        d => d.Variables["y-COORDINATE"]),
                "y-COORDINATE", 655, "Verify device xy-coordinate configuration.", "X4");

            CheckIntConsistency(devices, results, context, 
                devices.Where(d => d.Variables.ContainsKey("TEMPORARY x-COORDINATE"))
                    .ToDictionary(
                        d => d.ShortAddress,
                        d => d.Variables["TEMPORARY x-COORDINATE"]),
                "TEMPORARY x-COORDINATE", 655, "Verify device temporary xy-coordinate configuration.", "X4");

            CheckIntConsistency(devices, results, context, 
                devices.Where(d => d.Variables.ContainsKey("TEMPORARY y-COORDINATE"))
                    .ToDictionary(
                        d => d.ShortAddress,
                        d => d.Variables["TEMPORARY y-COORDINATE"]),
                "TEMPORARY y-COORDINATE", 655, "Verify device temporary xy-coordinate configuration.", "X4");

            // The temporary Tc and the coolest and warmest limits share a tolerance of 10 in raw
            // combined units.
            CheckIntConsistency(devices, results, context, 
                devices.Where(d => d.Variables.ContainsKey("TEMPORARY COLOUR TEMPERATURE TC"))
                    .ToDictionary(
                        d => d.ShortAddress,
                        d => d.Variables["TEMPORARY COLOUR TEMPERATURE TC"]),
                "TEMPORARY COLOUR TEMPERATURE TC", 10, "Verify device colour temperature configuration.", "X4");

            CheckIntConsistency(devices, results, context, 
                devices.Where(d => d.Variables.ContainsKey("Tc Coolest"))
                    .ToDictionary(
                        d => d.ShortAddress,
                        d => d.Variables["Tc Coolest"]),
                "Tc Coolest", 10, "Verify device colour temperature configuration.", "X4");

            CheckIntConsistency(devices, results, context, 
                devices.Where(d => d.Variables.ContainsKey("Tc Warmest"))
                    .ToDictionary(
                        d => d.ShortAddress,
                        d => d.Variables["Tc Warmest"]),
                "Tc Warmest", 10, "Verify device colour temperature configuration.", "X4");

            // RGBWAF control has threshold 0, so any difference warns. It is logged as two hex
            // digits because it holds a single byte.
            CheckIntConsistency(devices, results, context,
                devices.Where(d => d.Variables.ContainsKey("RGBWAF_CONTROL"))
                    .ToDictionary(
                        d => d.ShortAddress,
                        d => d.Variables["RGBWAF_CONTROL"]),
                "RGBWAF_CONTROL", 0, "Verify device RGBWAF control configuration.", "X2");

            // Dynamically check all PRIMARY DIMLEVEL variables
            int maxPrimaries = 0;
            // Finds the largest primary count across all devices so every PRIMARY n DIMLEVEL name
            // that any device could have is checked.
            foreach (var device in devices)
            {
                if (device.Variables.TryGetValue("colourTypeFeatures", out var features))
                {
                    // Same bit extraction as the query loop, so the name range here matches the
                    // names written there.
                    int primaries = (features >> 2) & 0x07;
                    if (primaries > maxPrimaries) maxPrimaries = primaries;
                }
            }
            
            // Names use a zero-based index to match the keys written by the query loop.
            for (int i = 0; i < maxPrimaries; i++)
            {
                string varName = $"PRIMARY {i} DIMLEVEL";
                var primaryValues = devices.Where(d => d.Variables.ContainsKey(varName))
                    .ToDictionary(d => d.ShortAddress, d => d.Variables[varName]);
                // Unlike the other checks, a primary level held by fewer than two devices is
                // neither logged nor compared.
                if (primaryValues.Count < 2) continue;
                // Primary levels tolerate a spread of only 1; a difference of 2 or more warns
                // every device that has that level.
                CheckIntConsistency(devices, results, context, primaryValues, varName, 1, 
                    "Verify device primary dimlevel configuration.", "X4");
            }
            // If nothing abnormal found: output a single info message

            if (results.Count == 0)
            {
                // Reached only when no section added a warning.
                results.Add(new DiagnosticResult
                {
                    CheckerName = Name,
                    Description = "All parameters are consistent across devices.",
                    Severity = Severity.Info,
                    ErrorCode = DaliErrorCode.None
                });
            }

            return results;
        }

        /// <summary>
        /// Query a single colour value selected via DTR0: query high byte then low byte, log the entire sequence
        /// </summary>
        private static async Task QueryColourValue(DiagnosticContext context, DaliDeviceSnapshot device, 
            string groupStr, byte dtr0, string paramName, CancellationToken cancellationToken)
        {
            // Checked once per value, before any bus traffic, so a cancel never interrupts between
            // the high and low queries.
            cancellationToken.ThrowIfCancellationRequested();

            // The same short address is used for logging and sending, so the logged frames match
            // the transmitted ones.
            byte addr = (byte)device.ShortAddress;

            // Set DTR0 colour value index
            context.Logger.LogTx(new byte[] { 0xA3, dtr0 });
            // The selector must be written before the queries, because it decides which colour
            // value the device reports.
            await DALIManager.Send102DTR0Cmd(dtr0, DaliCommand.CommandRepeatOptions.ONE_TIME);

            // Enable device type 8
            context.Logger.LogTx(new byte[] { 0xC1, 0x08 });
            // The device-type enable is sent just before the high-byte query, after the DTR0
            // write, so command 250 follows it directly.
            await DALIManager.SendEnableDeviceType(0x08);

            // Query high byte (cmd 250)
            context.Logger.LogTx(new byte[] { (byte)DaliAddress.GetDaliAddressByType(addr, DaliAddressType.SHORT_ADDRESS, false), 250 });
            // Sent once with no retry, unlike the SendWithRetryAsync calls in RunAsync. A missed
            // reply leaves this value unset.
            var high = await DALIManager.SendDataWithAnswer(addr, 250, DaliAddressType.SHORT_ADDRESS);
            if (high.HasValue) context.Logger.LogRx(new byte[] { high.Value });

            // Query low byte (cmd 152)
            context.Logger.LogTx(new byte[] { (byte)DaliAddress.GetDaliAddressByType(addr, DaliAddressType.SHORT_ADDRESS, false), 152 });
            // The low byte is read straight after the high byte, with no new DTR0 write or enable
            // in between.
            var low = await DALIManager.SendDataWithAnswer(addr, 152, DaliAddressType.SHORT_ADDRESS);
            if (low.HasValue) context.Logger.LogRx(new byte[] { low.Value });

            if (high.HasValue && low.HasValue)
            {
                // High byte in bits 15-8, low in 7-0. High 0x4E and low 0x20 give 0x4E20, which is
                // 20000.
                var combined = (high.Value << 8) | low.Value;
                // Stored as int under the display name. RunAsync later reads these exact names
                // back when it builds the consistency maps.
                device.Variables[paramName] = (int)combined;
                var desc = $"A{device.ShortAddress:D2}{groupStr}: {paramName}: high=0x{high.Value:X2}, low=0x{low.Value:X2}, combined=0x{combined:X4} ({combined})";
                context.Logger.LogResult(desc);
            }
        }

        /// <summary>
        /// Query RGBWAF control byte for a device
        /// </summary>
        private static async Task QueryRGBWAFControl(DiagnosticContext context, DaliDeviceSnapshot device, 
            string groupStr, CancellationToken cancellationToken)
        {
            // Checked before any traffic, the same way as in QueryColourValue.
            cancellationToken.ThrowIfCancellationRequested();

            byte addr = (byte)device.ShortAddress;

            // Enable device type 8 for RGBWAF control query
            context.Logger.LogTx(new byte[] { 0xC1, 0x08 });
            // The enable is re-sent for each device so command 251 always directly follows it.
            await DALIManager.SendEnableDeviceType(0x08);

            context.Logger.LogTx(new byte[] { (byte)DaliAddress.GetDaliAddressByType(addr, DaliAddressType.SHORT_ADDRESS, false), 251 });
            // A single attempt. When there is no reply, nothing is logged as received and
            // RGBWAF_CONTROL stays unset for this device.
            var value = await DALIManager.SendDataWithAnswer(addr, 251, DaliAddressType.SHORT_ADDRESS);

            if (value.HasValue)
            {
                context.Logger.LogRx(new byte[] { value.Value });
                device.Variables["RGBWAF_CONTROL"] = (int)value.Value;
                var desc = $"A{device.ShortAddress:D2}{groupStr}: RGBWAF CONTROL: 0x{value.Value:X2}";
                context.Logger.LogResult(desc);
            }
        }

        /// <summary>
        /// Compares int values against a tolerance rather than exact equality. The format string
        /// sets only how the values are printed.
        /// </summary>
        private void CheckIntConsistency(List<DaliDeviceSnapshot> devices, List<DiagnosticResult> results, 
            DiagnosticContext context, Dictionary<int, int> values, string variableName, int threshold, 
            string recommendation, string format = "X4")
        {
            // A missing variable on every device produces neither a log heading nor results.
            if (values.Count == 0) return;

            // Background results: output all devices
            context.Logger.LogStep($"{variableName} results (grouped by value):");
            // Sorted by value, then by address, so devices with equal values appear together in
            // the log.
            foreach (var (addr, value) in values.OrderBy(v => v.Value).ThenBy(v => v.Key))
            {
                // The addresses come from the devices list, so the lookup always succeeds.
                var device = devices.First(d => d.ShortAddress == addr);
                var groupStr = device.GroupAddresses.Any()
                    ? $" (G{string.Join(",", device.GroupAddresses)})" : "";
                var desc = $"A{addr:D2}{groupStr}: {variableName}=0x{value.ToString(format)}";
                context.Logger.LogResult(desc);
            }

            // Abnormal results: output all devices when values differ by more than the threshold
            if (values.Values.Max() - values.Values.Min() > threshold)
            {
                // As in the other sections, every device gets a warning once the spread is too
                // wide.
                foreach (var (addr, value) in values.OrderBy(v => v.Value).ThenBy(v => v.Key))
                {
                    results.Add(new DiagnosticResult
                    {
                        CheckerName = Name,
                        Description = variableName,
                        Severity = Severity.Warning,
                        DeviceAddress = $"A{addr}",
                        VariableName = variableName,
                        ActualValue = "0x" + value.ToString(format),
                        Recommendation = recommendation,
                        ErrorCode = DaliErrorCode.ParameterError
                    });
                }
            }
        }

        /// <summary>
        /// Converts the features byte to readable text for the log only; the checks use their own
        /// bit extraction.
        /// </summary>
        private static string ParseColourTypeFeatures(byte value)
        {
            var parts = new List<string>();
            if ((value & 0x01) != 0) parts.Add("XY-coordinate");
            if ((value & 0x02) != 0) parts.Add("Colour temperature Tc");
            // Bits 4-2 give a count from 0 to 7. For 0x2D, (0x2D >> 2) & 7 = 3.
            var primaries = (value >> 2) & 0x07;
            if (primaries > 0) parts.Add($"Primary N: {primaries}");
            var rgbwaf = (value >> 5) & 0x07;
            if (rgbwaf > 0) parts.Add($"RGBWAF: {rgbwaf}");
            // 0x2D gives "XY-coordinate, Primary N: 3, RGBWAF: 1". A byte with none of these bits
            // set gives "None".
            return parts.Count > 0 ? string.Join(", ", parts) : "None";
        }

    }
}
