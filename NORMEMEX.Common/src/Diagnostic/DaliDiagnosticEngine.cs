/*
 * Runs a DALI bus diagnostic as a fixed sequence. First comes a bus fault check, then a query
 * sweep of short addresses 0–63 and a GTIN and version read for each responding device. A chain of
 * checkers follows; each gets the same DiagnosticContext and appends its results to one
 * DiagnosticReport. The context is the shared state: the scan fills its device list and scan
 * metadata before the later checkers run, so they can see what the earlier steps found. A critical
 * bus result ends the run early. Static helpers turn Part 253 memory bank 205 and 206 bytes into
 * fault labels and recommendation text.
 */
using NORMEMEX.Common.Devices.DALI;
using NORMEMEX.Common.Diagnostic.Checkers;
using NORMEMEX.Common.Diagnostic.Models;

namespace NORMEMEX.Common.Diagnostic
{
    public class DaliDiagnosticEngine
    {
        /// <summary>
        /// Context outlives a single run. RunAsync replaces its progress sink, device list contents
        /// and scan metadata, but Logger and EnableBitErrorRateTest keep whatever was set, so
        /// report.Logs copies every entry the logger holds at the end.
        /// </summary>
        public DiagnosticContext Context { get; private set; } = new();

        /// <summary>
        /// Each step awaits the previous one, so bus traffic from different steps never overlaps. A
        /// cancel seen in the scan or the info read throws out of RunAsync, and no partial report
        /// is returned.
        /// </summary>
        public async Task<DiagnosticReport> RunAsync(string projectName, string engineerName, IProgress<(string, double)>? progress, CancellationToken cancellationToken)
        {
            Context.Progress = progress;
            // Cleared first because the scan only adds addresses not already listed, so entries
            // from an earlier run would otherwise stay.
            Context.DiscoveredDevices.Clear();
            Context.AddressScanMetadata = new ScanMetadata();
            var report = new DiagnosticReport
            {
                ProjectName = projectName,
                EngineerName = engineerName,
                DiagnosticDate = DateTime.Now
            };

            // Step 1: Bus Fault Check
            progress?.Report(("Starting diagnostic...", 0.0));
            var busChecker = new BusFaultChecker();
            var busResult = await busChecker.RunAsync(Context, cancellationToken);
            report.Results.AddRange(busResult);
            Context.Logger.LogStep("BUS FAULT CHECK completed");

            // Only a Critical result stops the run. The early report then holds just the bus
            // results; device counts, group count, device list and logs are not filled in.
            if (busResult.Any(r => r.Severity == Severity.Critical))
            {
                progress?.Report(("Bus fault detected. Stopping diagnostic.", 1.0));
                return report;
            }

            // Step 2: Address Scan
            progress?.Report(("Scanning addresses...", 0.10));
            // Must come before the info read and the checkers, since it fills
            // Context.DiscoveredDevices and Context.AddressScanMetadata; the info read then visits
            // only devices that answered here.
            await ScanAddressesAsync(Context, cancellationToken);
            Context.Logger.LogStep("ADDRESS SCAN completed");

            // Step 2b: Read Device Info (GTIN, FW Version) for discovered devices
            progress?.Report(("Reading device information...", 0.15));
            await ReadDeviceInfoAsync(Context, cancellationToken);
            Context.Logger.LogStep("DEVICE INFO READ completed");

            // Step 3: Address Validity Check
            var addrChecker = new AddressChecker();
            var addrResult = await addrChecker.RunAsync(Context, cancellationToken);
            report.Results.AddRange(addrResult);
            Context.Logger.LogStep("ADDRESS VALIDITY CHECK completed");

            // Step 4: Status Analysis
            var statusChecker = new StatusChecker();
            var statusResults = await statusChecker.RunAsync(Context, cancellationToken);
            report.Results.AddRange(statusResults);
            Context.Logger.LogStep("STATUS ANALYSIS completed");

            // Step 5: Parameter Consistency Check
            var paramChecker = new ParamConsistencyChecker();
            var paramResults = await paramChecker.RunAsync(Context, cancellationToken);
            report.Results.AddRange(paramResults);
            Context.Logger.LogStep("PARAMETER CONSISTENCY CHECK completed");

            // Step 5.1: Parameter Validity Check (Part 102 common parameters)
            var paramValidityChecker = new ParamValidityChecker();
            var paramValidityResults = await paramValidityChecker.RunAsync(Context, cancellationToken);
            report.Results.AddRange(paramValidityResults);
            Context.Logger.LogStep("PARAMETER VALIDITY CHECK (Part 102) completed");

            // Step 5.3: DT8 Colour Status Check
            var colourStatusChecker = new ColourStatusChecker();
            var colourStatusResults = await colourStatusChecker.RunAsync(Context, cancellationToken);
            report.Results.AddRange(colourStatusResults);
            Context.Logger.LogStep("DT8 COLOUR STATUS CHECK completed");

            // Step 5.2: 24-bit Command Interference Check
            var bit24Checker = new Bit24InterferenceChecker();
            var bit24Results = await bit24Checker.RunAsync(Context, cancellationToken);
            report.Results.AddRange(bit24Results);
            Context.Logger.LogStep("24-BIT COMMAND INTERFERENCE TEST completed");

            // Step 6: Bit Error Rate Test (FR-006) - optional
            if (Context.EnableBitErrorRateTest)
            {
                progress?.Report(("FR-006: Starting bit error rate test...", 0.6));
                var berChecker = new BitErrorRateChecker();
                var berResults = await berChecker.RunAsync(Context, cancellationToken);
                report.Results.AddRange(berResults);
                Context.Logger.LogStep("BIT ERROR RATE TEST completed");
            }

            report.TotalDevices = Context.DiscoveredDevices.Count;
            // Counts distinct group numbers, not memberships: devices in groups {0, 1} and {1, 3}
            // give GroupCount 3.
            report.GroupCount = Context.DiscoveredDevices.SelectMany(d => d.GroupAddresses).Distinct().Count();
            // Copied into new lists so the next RunAsync, which clears Context.DiscoveredDevices,
            // leaves this report's list intact.
            report.DiscoveredDevices = new List<DaliDeviceSnapshot>(Context.DiscoveredDevices);
            report.Logs = new List<DaliLogEntry>(Context.Logger.Logs);
            progress?.Report(("Diagnostic complete.", 1.0));

            return report;
        }

        /// <summary>
        /// Builds metadata in a local object and assigns it only after the full sweep, so a
        /// cancelled scan leaves the empty ScanMetadata that RunAsync installed.
        /// </summary>
        private async Task ScanAddressesAsync(DiagnosticContext context, CancellationToken cancellationToken)
        {
            var metadata = new ScanMetadata();

            for (int addr = 0; addr <= 63; addr++)
            {
                cancellationToken.ThrowIfCancellationRequested();

                // The probe loop runs once, so a responding address gets a count of 1 and a single
                // stored response byte.
                for (int probe = 0; probe < 1; probe++)
                {
                    // With retries set to 1 this is a single send; the 100 ms delay never applies,
                    // since SendWithRetryAsync waits only between attempts.
                    var response = await context.SendWithRetryAsync(
                        (byte)addr, 144, DaliAddressType.SHORT_ADDRESS, 1, 100);

                    if (response.HasValue)
                    {
                        metadata.ResponseCountPerAddress[addr] = metadata.ResponseCountPerAddress.GetValueOrDefault(addr) + 1;
                        if (!metadata.ResponseValuesPerAddress.ContainsKey(addr))
                            metadata.ResponseValuesPerAddress[addr] = new List<byte>();
                        metadata.ResponseValuesPerAddress[addr].Add(response.Value);
                    }
                }

                if (metadata.ResponseCountPerAddress.GetValueOrDefault(addr) > 0)
                {
                    if (!context.DiscoveredDevices.Any(d => d.ShortAddress == addr))
                    {
                        context.DiscoveredDevices.Add(new DaliDeviceSnapshot { ShortAddress = addr });
                    }
                }
            }

            context.AddressScanMetadata = metadata;
        }

        /// <summary>
        /// Fills GTIN, firmware and hardware version on each snapshot in place; a failed read
        /// leaves that field unchanged and is only logged.
        /// </summary>
        private async Task ReadDeviceInfoAsync(DiagnosticContext context, CancellationToken cancellationToken)
        {
            foreach (var device in context.DiscoveredDevices)
            {
                cancellationToken.ThrowIfCancellationRequested();

                // The try is per device, so an exception on one address is logged and the loop
                // continues. The cancellation check sits outside it, so a cancel still ends the
                // loop.
                try
                {
                    var mb0Data = await DALIManager.Get102MemoryBankData((byte)device.ShortAddress, 0, 3, 6u, true);
                    // The read counts as failed on null, fewer than six entries, or any negative
                    // entry.
                    if (mb0Data == null || mb0Data.Count < 6 || mb0Data.Any(v => v < 0))
                    {
                        context.Logger.LogStep($"A{device.ShortAddress:D2}: Failed to read Memory Bank 0 (GTIN)");
                    }
                    else
                    {
                        ulong gtin = 0;
                        for (int i = 0; i < 6; i++)
                        {
                            // Builds a 48-bit value with entry 0 as the most significant byte:
                            // entries 01 02 03 04 05 06 (hex) give 0x010203040506.
                            gtin |= (ulong)mb0Data[5 - i] << (i * 8);
                        }
                        device.GTIN = gtin;
                    }

                    var mb123Data = await DALIManager.Get102MemoryBankData((byte)device.ShortAddress, 123, 4, 4u, true);
                    if (mb123Data == null || mb123Data.Count < 4)
                    {
                        context.Logger.LogStep($"A{device.ShortAddress:D2}: Failed to read Memory Bank 123 (version)");
                    }
                    else
                    {
                        // Entries 2, 5, 1, 0 give FW "2.5" and HW "1.0".
                        device.FirmwareVersion = $"{mb123Data[0]}.{mb123Data[1]}";
                        device.HardwareVersion = $"{mb123Data[2]}.{mb123Data[3]}";
                    }

                    // Logged even after failed reads, showing whatever values the snapshot holds.
                    context.Logger.LogStep($"A{device.ShortAddress:D2}: GTIN={device.GTIN}, FW={device.FirmwareVersion}, HW={device.HardwareVersion}");
                }
                catch (Exception ex)
                {
                    context.Logger.LogStep($"A{device.ShortAddress:D2}: Error reading device info - {ex.Message}");
                }
            }
        }
    }

    /// <summary>
    /// Parses MB205/MB206 bytes read from a DALI Part 253 driver-type device.
    /// </summary>
    public static class DaliPart253DriverDiagnostics
    {
        /// <summary>
        /// A valid bank's byte 0 must equal its expected length minus one: 28 for MB205, 32 for
        /// MB206.
        /// </summary>
        public const int ExpectedMb205Length = 29;
        public const int ExpectedMb206Length = 33;

        /// <summary>
        /// Byte offsets into MB205, each holding one fault flag. A flag counts as active only when
        /// its byte is exactly 1. This order sets the order of labels and of joined
        /// recommendations.
        /// </summary>
        private static readonly (byte Offset, string Label, string Recommendation)[] FaultFlags =
        {
            (17, "Supply under voltage", "Check mains input voltage and wiring."),
            (19, "Supply over voltage", "Check mains input voltage; ensure supply is within rated range."),
            (21, "Output power limitation", "Check load power and output current; reduce load if necessary."),
            (23, "Thermal derating", "Improve ventilation or reduce ambient temperature."),
            (25, "Thermal shutdown", "Allow the driver to cool; check thermal management and load.")
        };

        /// <summary>
        /// Same scheme for MB206. Two labels also appear in FaultFlags, and recommendations are
        /// matched by label text.
        /// </summary>
        private static readonly (byte Offset, string Label, string Recommendation)[] LampFaultFlags =
        {
            (24, "Short circuit", "Check output wiring and load for short circuit."),
            (26, "Open circuit", "Check lamp connection and wiring for open circuit."),
            (28, "Thermal derating", "Improve ventilation or reduce ambient temperature."),
            (30, "Thermal shutdown", "Allow the driver to cool; check thermal management and load.")
        };

        /// <summary>
        /// Returns false with an empty list when the bank fails IsValidMb205; otherwise it returns
        /// true with the labels of the set flags, which may be none. With bytes 17 and 23 set to 1
        /// the labels are Supply under voltage and Thermal derating.
        /// </summary>
        public static bool TryGetActiveFaults(byte[] mb205, out IReadOnlyList<string> activeFaults)
        {
            activeFaults = Array.Empty<string>();
            if (!IsValidMb205(mb205))
                return false;

            var list = new List<string>();
            foreach (var (offset, label, _) in FaultFlags)
            {
                if (mb205[offset] == 1)
                    list.Add(label);
            }

            activeFaults = list;
            return true;
        }

        /// <summary>
        /// A null array fails the pattern match instead of throwing. Valid means at least 29 bytes,
        /// byte 0 equal to 28 and byte 3 equal to 1.
        /// </summary>
        public static bool IsValidMb205(byte[] mb205) =>
            mb205 is { Length: >= ExpectedMb205Length } && mb205[0] == ExpectedMb205Length - 1 && mb205[3] == 1;

        private const string GenericRecommendation = "Check device hardware and DALI wiring.";

        public static string BuildControlGearFailureDescription(IReadOnlyList<string> activeFaults, bool mb205Valid) =>
            "Control gear failure detected.";

        /// <summary>
        /// Joins the recommendations of the labels present with "; " and adds the detail suffix. A
        /// valid bank with only Thermal derating gives "Improve ventilation or reduce ambient
        /// temperature. (Thermal derating)". A valid bank with no flags gives the generic text plus
        /// the no-flags note, and an invalid bank gives the generic text alone.
        /// </summary>
        public static string BuildControlGearFailureRecommendation(IReadOnlyList<string> activeFaults, bool mb205Valid)
        {
            string baseRec;
            if (!mb205Valid || activeFaults.Count == 0)
            {
                baseRec = GenericRecommendation;
            }
            else
            {
                var parts = new List<string>();
                foreach (var (_, label, rec) in FaultFlags)
                {
                    if (activeFaults.Contains(label))
                        parts.Add(rec);
                }

                baseRec = parts.Count > 0 ? string.Join("; ", parts) : GenericRecommendation;
            }

            return AppendFaultDetailSuffix(baseRec, activeFaults, mb205Valid, "no specific flags in driver diagnostics");
        }

        private const string GenericLampRecommendation = "Inspect the driver and light source.";

        /// <summary>
        /// Same as TryGetActiveFaults but for MB206: at least 33 bytes, byte 0 equal to 32, byte 3
        /// equal to 1, and flags at offsets 24, 26, 28 and 30.
        /// </summary>
        public static bool TryGetActiveLampFaults(byte[] mb206, out IReadOnlyList<string> activeFaults)
        {
            activeFaults = Array.Empty<string>();
            if (!IsValidMb206(mb206))
                return false;

            var list = new List<string>();
            foreach (var (offset, label, _) in LampFaultFlags)
            {
                if (mb206[offset] == 1)
                    list.Add(label);
            }

            activeFaults = list;
            return true;
        }

        public static bool IsValidMb206(byte[] mb206) =>
            mb206 is { Length: >= ExpectedMb206Length } && mb206[0] == ExpectedMb206Length - 1 && mb206[3] == 1;

        public static string BuildLampFailureDescription(IReadOnlyList<string> activeFaults, bool mb206Valid) =>
            "Lamp failure detected.";

        /// <summary>
        /// Mirrors the control gear version using LampFaultFlags; if no label matches, the generic
        /// lamp text is used.
        /// </summary>
        public static string BuildLampFailureRecommendation(IReadOnlyList<string> activeFaults, bool mb206Valid)
        {
            string baseRec;
            if (!mb206Valid || activeFaults.Count == 0)
            {
                baseRec = GenericLampRecommendation;
            }
            else
            {
                var parts = new List<string>();
                foreach (var (_, label, rec) in LampFaultFlags)
                {
                    if (activeFaults.Contains(label))
                        parts.Add(rec);
                }

                baseRec = parts.Count > 0 ? string.Join("; ", parts) : GenericLampRecommendation;
            }

            return AppendFaultDetailSuffix(baseRec, activeFaults, mb206Valid, "no specific flags in light source diagnostics");
        }

        /// <summary>
        /// Adds detail only for a valid bank: the comma-joined active labels in parentheses, or
        /// noFlagsMessage when none are set.
        /// </summary>
        private static string AppendFaultDetailSuffix(
            string recommendation,
            IReadOnlyList<string> activeFaults,
            bool bankValid,
            string noFlagsMessage)
        {
            if (!bankValid)
                return recommendation;

            var detail = activeFaults.Count > 0
                ? string.Join(", ", activeFaults)
                : noFlagsMessage;

            return recommendation + " (" + detail + ")";
        }
    }
}
