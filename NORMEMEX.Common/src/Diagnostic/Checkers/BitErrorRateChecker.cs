/*
 * Measures a bit error rate using DTR0 round-trips. For each of four broadcast brightness stages,
 * it sets every DTR0 value from 1 to 251 by broadcast and queries DTR0 back from each discovered
 * device, counting missing or wrong replies. A failed brightness broadcast skips that stage's
 * round-trips and adds its own Critical result. At the end a single summary result carries the
 * rate, with a severity chosen from that rate and, on errors, the sorted list of failing devices.
 * Progress moves from 0.60 to 1.00, 0.1 per stage.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using NORMEMEX.Common.Devices;
using NORMEMEX.Common.Devices.DALI;
using NORMEMEX.Common.Diagnostic.Models;
namespace NORMEMEX.Common.Diagnostic.Checkers;

public class BitErrorRateChecker : IDiagnosticChecker
{
    public string Name => "FR-006 Bit Error Rate Test";

    private static readonly byte[] BrightnessLevels = { 0x00, 0x01, 0x7F, 0xFE };
    private const string FailureRecommendation =
        "Please check the drivers listed or their related area wiring.";
    private const int Dtr0Start = 1;
    private const int Dtr0End = 251;
    private const byte QueryDtr0Cmd = 0x98;
    private const byte BroadcastAddr = 0xFF;

    /// <summary>
    /// Every value in BrightnessLevels has a named case; the DAPC fallback only covers other
    /// values.
    /// </summary>
    private static string GetStageName(byte brightness) => brightness switch
    {
        0x00 => "OFF",
        0x01 => "Minimum Brightness",
        0x7F => "50% Brightness",
        0xFE => "100% Brightness",
        _ => $"DAPC={brightness}"
    };

    /// <summary>
    /// Sorts ascending and pads to two digits, so {12, 7} gives "A07, A12". It is used for both the
    /// per-stage and the summary DeviceAddress.
    /// </summary>
    internal static string FormatAddressesToLetter(IEnumerable<int> addresses) =>
        string.Join(", ", addresses.OrderBy(a => a).Select(a => $"A{a:D2}"));

    public async Task<List<DiagnosticResult>> RunAsync(DiagnosticContext context, CancellationToken cancellationToken)
    {
        var results = new List<DiagnosticResult>();
        var devices = context.DiscoveredDevices;

        if (devices.Count == 0)
        {
            return results;
        }

        context.Progress?.Report(("FR-006: Starting bit error rate test...", 0.60));
        context.Logger.LogStep("BIT ERROR RATE TEST started");

        long totalTests = 0;
        long errorCount = 0;
        // Track addresses that had errors for recommendation
        var erroredAddresses = new HashSet<int>();

        int stageIndex = 0;
        foreach (var brightness in BrightnessLevels)
        {
            cancellationToken.ThrowIfCancellationRequested();
            stageIndex++;

            var stageName = GetStageName(brightness);
            // Stage 1 starts at 0.60 and stage 4 at 0.90; each stage then adds up to 0.1 as DTR0
            // advances.
            var stageBaseProgress = 0.60 + (stageIndex - 1) * 0.1;
            context.Progress?.Report(($"FR-006: Setting {stageName}...", stageBaseProgress));
            context.Logger.LogStep($"BIT ERROR RATE TEST - Stage {stageIndex}/4: {stageName}");

            // Set all devices to this brightness level via broadcast
            context.Logger.LogTx(new byte[] { 0xFF, brightness });
            var dapcOk = await DALIManager.SendDirectArcPowerCmd(BroadcastAddr, brightness);
            if (!dapcOk)
            {
                context.Logger.LogResult($"Failed to broadcast DAPC={brightness}", true);
                foreach (var device in devices)
                    erroredAddresses.Add(device.ShortAddress);
                results.Add(new DiagnosticResult
                {
                    CheckerName = Name,
                    Description = $"Failed to broadcast DAPC={brightness} for {stageName}",
                    Severity = Severity.Critical,
                    ErrorCode = DaliErrorCode.CommunicationError,
                    TestPhase = stageName,
                    DeviceAddress = FormatAddressesToLetter(devices.Select(d => d.ShortAddress)),
                    Recommendation = FailureRecommendation
                });
                // Skipping here adds nothing to totalTests or errorCount, so a failed stage
                // broadcast appears only in its own Critical result and does not move the rate. If
                // all four fail, the summary has zero tests and reports Info.
                continue;
            }

            // Wait for drivers to settle after broadcast
            await Task.Delay(100, cancellationToken);

            // Test DTR0 round-trip for values 1-251
            for (int dtr0Value = Dtr0Start; dtr0Value <= Dtr0End; dtr0Value++)
            {
                cancellationToken.ThrowIfCancellationRequested();

                // Set DTR0 via broadcast
                context.Logger.LogTx(new byte[] { 0xA3, (byte)dtr0Value });
                var dtr0SetResp = await DALIManager.Send102DTR0Cmd(
                    (byte)dtr0Value, DaliCommand.CommandRepeatOptions.ONE_TIME);

                // A failed SET DTR0 counts one failed test per device, the same weight as if each
                // device had been queried and given no answer.
                if (!dtr0SetResp.success)
                {
                    context.Logger.LogResult($"Failed to broadcast SET DTR0={dtr0Value}", true);
                    totalTests += devices.Count;
                    errorCount += devices.Count;
                    foreach (var device in devices)
                        erroredAddresses.Add(device.ShortAddress);
                    continue;
                }

                // Query DTR0 from each device to verify round-trip
                foreach (var device in devices)
                {
                    totalTests++;

                    // Each query gets one retry 50 ms later. With 4 stages and 251 values, a full
                    // run makes 1004 queries per device before retries.
                    var response = await context.SendWithRetryAsync(
                        (byte)device.ShortAddress, QueryDtr0Cmd,
                        DaliAddressType.SHORT_ADDRESS, retries: 1, delayMs: 50);

                    if (!response.HasValue)
                    {
                        errorCount++;
                        erroredAddresses.Add(device.ShortAddress);
                        context.Logger.LogResult($"A{device.ShortAddress:D2}: No response to QUERY DTR0 (expected {dtr0Value})", true);
                        continue;
                    }

                    if (response.Value != (byte)dtr0Value)
                    {
                        errorCount++;
                        erroredAddresses.Add(device.ShortAddress);
                        context.Logger.LogResult(
                            $"A{device.ShortAddress:D2}: DTR0 mismatch (expected={dtr0Value}, actual={response.Value})", true);
                    }
                }

                // Update progress after each DTR0 value
                double intraStageProgress = (double)(dtr0Value - Dtr0Start + 1) / Dtr0End;
                var currentProgress = stageBaseProgress + intraStageProgress * 0.1;
                context.Progress?.Report(
                    ($"FR-006: {stageName} - DTR0={dtr0Value} ({dtr0Value - Dtr0Start + 1}/{Dtr0End})",
                     currentProgress));
            }
        }

        var errorRate = totalTests > 0 ? (double)errorCount / totalTests : 0;
        // Any error at all rules out Info, and a rate below 1% is a Warning. With 10 devices a
        // full run is 10040 tests, so 100 errors (0.996%) is a Warning and 101 errors (1.006%) is
        // Critical.
        var severity = errorRate == 0 ? Severity.Info : errorRate < 0.01 ? Severity.Warning : Severity.Critical;

        var summary = $"Bit Error Rate: {errorCount}/{totalTests} ({errorRate:P2})";
        context.Logger.LogStep("BIT ERROR RATE TEST completed - " + summary);

        var summaryResult = new DiagnosticResult
        {
            CheckerName = Name,
            Description = summary,
            Severity = severity,
            ExpectedValue = "0%",
            ActualValue = $"{errorRate:P2}",
            ErrorCode = severity == Severity.Info ? DaliErrorCode.None : DaliErrorCode.DataCorrupted
        };

        // Attach recommendation and device addresses if there were errors
        if (severity != Severity.Info)
        {
            var deviceList = erroredAddresses.Count > 0
                ? FormatAddressesToLetter(erroredAddresses)
                : FormatAddressesToLetter(devices.Select(d => d.ShortAddress));
            summaryResult.DeviceAddress = deviceList;
            summaryResult.Recommendation = FailureRecommendation;
        }

        results.Add(summaryResult);

        return results;
    }
}
