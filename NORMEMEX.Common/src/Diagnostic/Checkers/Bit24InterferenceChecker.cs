/*
 * Checks, device by device, that a 24-bit frame on the bus leaves control gear unchanged. For each
 * discovered device it reads the actual level, sends the fixed InterferenceFrame, and reads the
 * level again. A Critical result is reported when either read fails or the two levels differ. Each
 * read goes through context.SendWithRetryAsync with three retries 100 ms apart, and 100 ms pauses
 * surround the frame. Devices that keep their level are only logged, so a fully passing run
 * returns an empty list, as does a run with no discovered devices.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using NORMEMEX.Common.Devices;
using NORMEMEX.Common.Devices.DALI;
using NORMEMEX.Common.Diagnostic.Models;
namespace NORMEMEX.Common.Diagnostic.Checkers;

public class Bit24InterferenceChecker : IDiagnosticChecker
{
    public string Name => "FR-005 24-bit Command Interference Test";

    private const byte QueryActualLevelCmd = 0xA0;
    // 24-bit interference frame
    private static readonly byte[] InterferenceFrame = { 0x01, 0xC0, 0x97 };

    public async Task<List<DiagnosticResult>> RunAsync(DiagnosticContext context, CancellationToken cancellationToken)
    {
        var results = new List<DiagnosticResult>();
        var devices = context.DiscoveredDevices;

        // No devices means no result at all, not even an Info entry.
        if (devices.Count == 0)
        {
            return results;
        }

        context.Progress?.Report(("FR-005: Testing 24-bit command interference...", 0.65));
        context.Logger.LogStep("24-BIT COMMAND INTERFERENCE TEST started");

        foreach (var device in devices)
        {
            cancellationToken.ThrowIfCancellationRequested();

            var addr = device.ShortAddress;

            // Build group info string for logging
            var groupStr = device.GroupAddresses.Any()
                ? " (G" + string.Join(",", device.GroupAddresses) + ")"
                : "";

            // Step 1: Get current actual level
            var levelBefore = await context.SendWithRetryAsync(
                (byte)addr, QueryActualLevelCmd, DaliAddressType.SHORT_ADDRESS,
                retries: 3, delayMs: 100);

            if (!levelBefore.HasValue)
            {
                var desc = $"A{addr:D2}{groupStr}: No response to initial QUERY ACTUAL LEVEL";
                context.Logger.LogResult(desc, true);
                // DeviceAddress here holds the bare decimal address, e.g. "5", while the
                // description uses the padded A-prefixed form.
                results.Add(new DiagnosticResult
                {
                    CheckerName = Name,
                    DeviceAddress = addr.ToString(),
                    Description = desc,
                    Severity = Severity.Critical,
                    ErrorCode = DaliErrorCode.CommunicationError
                });
                // Without a baseline level there is nothing to compare, so the frame is not sent
                // for this device.
                continue;
            }

            context.Logger.LogResult($"A{addr:D2}{groupStr}: actualLevel(before)={levelBefore.Value}", false);

            // Step 2: Wait 100ms
            await Task.Delay(100, cancellationToken);

            // Step 3: Send 24-bit interference frame
            context.Logger.LogTx(InterferenceFrame, "24-bit interference frame");
            await DALIDevice.Instance.SendData(InterferenceFrame, DaliCommand.CommandRepeatOptions.ONE_TIME);

            // Step 4: Wait 100ms
            await Task.Delay(100, cancellationToken);

            // Step 5: Query actual level again
            var levelAfter = await context.SendWithRetryAsync(
                (byte)addr, QueryActualLevelCmd, DaliAddressType.SHORT_ADDRESS,
                retries: 3, delayMs: 100);

            if (!levelAfter.HasValue)
            {
                var desc = $"A{addr:D2}{groupStr}: No response after 24-bit command (before={levelBefore.Value})";
                context.Logger.LogResult(desc, true);
                results.Add(new DiagnosticResult
                {
                    CheckerName = Name,
                    DeviceAddress = addr.ToString(),
                    Description = desc,
                    Severity = Severity.Critical,
                    Recommendation = "Driver may be faulty, please contact manufacturer technical staff",
                    ErrorCode = DaliErrorCode.CommunicationError
                });
                continue;
            }

            context.Logger.LogResult($"A{addr:D2}{groupStr}: actualLevel(after)={levelAfter.Value}", false);

            // The baseline is read just before this device's own frame. A change that an earlier
            // device's frame caused on this device is therefore absorbed into this baseline and
            // not reported.
            if (levelBefore.Value != levelAfter.Value)
            {
                var desc = $"A{addr:D2}{groupStr}: Interference detected! actualLevel changed from {levelBefore.Value} to {levelAfter.Value}";
                context.Logger.LogResult(desc, true);
                results.Add(new DiagnosticResult
                {
                    CheckerName = Name,
                    DeviceAddress = addr.ToString(),
                    Description = desc,
                    Severity = Severity.Critical,
                    Recommendation = "Driver may be faulty, please contact manufacturer technical staff",
                    ErrorCode = DaliErrorCode.CommunicationError
                });
            }
            else
            {
                var desc = $"A{addr:D2}{groupStr}: OK (actualLevel={levelBefore.Value})";
                context.Logger.LogResult(desc, false);
            }
        }

        return results;
    }
}
