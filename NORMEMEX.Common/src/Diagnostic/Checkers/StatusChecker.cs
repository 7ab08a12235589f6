/*
 * Queries the status of each discovered DALI device and turns the fault bits in each answer into
 * diagnostic results. For each device it reports progress, logs the sent frame, sends QUERY_STATUS
 * once, logs the answer, stores it on the snapshot, and then tests bits 0x01, 0x02 and 0x08.
 * Control gear and lamp failures also read memory bank 205 or 206 to refine the text, while a
 * limit error uses the fixed recommendation. A device that does not answer gives a timeout
 * Warning. If no result was produced at all, a single Info result is returned.
 */
using NORMEMEX.Common.Devices.DALI;
using NORMEMEX.Common.Diagnostic.Models;

namespace NORMEMEX.Common.Diagnostic.Checkers;

public class StatusChecker : IDiagnosticChecker
{
    /// <summary>
    /// This text is used as CheckerName on every result the checker returns.
    /// </summary>
    public string Name => "FR-003 Control Gear Status Analysis";

    public async Task<List<DiagnosticResult>> RunAsync(DiagnosticContext context, CancellationToken cancellationToken)
    {
        List<DiagnosticResult> results = new();
        // The snapshots in this list are changed in place, since StatusByte is written on each
        // device that answers.
        List<DaliDeviceSnapshot> devices = context.DiscoveredDevices;
        int total = devices.Count;
        int idx = 0;

        foreach (DaliDeviceSnapshot device in devices)
        {
            cancellationToken.ThrowIfCancellationRequested();
            idx++;
            // Progress runs from just above 0.1 up to 0.3 across the devices. For example, device
            // 2 of 4 gives 0.1 + 0.2 * 2 / 4 = 0.2. Because 0.2 * idx is a double, the division is
            // not integer division. An empty list never enters the loop, so total is never zero
            // here.
            double progress = 0.1 + 0.2 * idx / total;
            context.Progress?.Report(($"FR-003: Querying device {device.ShortAddress}", progress));

            byte encodedAddr = (byte)DaliAddress.GetDaliAddressByType(device.ShortAddress, DaliAddressType.SHORT_ADDRESS, false);
            // The logged frame is built here from the encoded short address and is separate from
            // the actual send below, which takes the raw short address and the address type.
            context.Logger.LogTx(new byte[] { encodedAddr, 0x90 });

            byte? status = await DALIManager.SendDataWithAnswer(
                (byte)device.ShortAddress,
                (byte)DaliGearCommands.QUERY_STATUS,
                DaliAddressType.SHORT_ADDRESS,
                DaliCommand.CommandRepeatOptions.ONE_TIME);

            // A null answer counts as no response. A single 0xFF byte is logged as the received
            // frame and the device gets a Warning with the CommunicationTimeout code.
            if (status == null)
            {
                context.Logger.LogRx(new byte[] { 0xFF });
                results.Add(new DiagnosticResult
                {
                    CheckerName = Name,
                    Description = $"Device at short address {device.ShortAddress} did not respond to QUERY STATUS.",
                    Severity = Severity.Warning,
                    DeviceAddress = $"A{device.ShortAddress}",
                    Recommendation = "Check device power and wiring.",
                    ErrorCode = DaliErrorCode.CommunicationTimeout
                });
                // Skipping the rest of the loop leaves StatusByte unchanged on a device that did
                // not answer.
                continue;
            }

            // Status bits other than 0x01, 0x02 and 0x08 give an empty description, so the answer
            // is logged without text.
            string faultDesc = GetFaultDescription(status.Value);
            if (!string.IsNullOrEmpty(faultDesc))
                context.Logger.LogRx(new byte[] { status.Value }, faultDesc);
            else
                context.Logger.LogRx(new byte[] { status.Value });

            // StatusByte is set only here, so only devices that answered get the new value.
            device.StatusByte = status.Value;

            // One status byte can add up to three results, in this order. For example, 0x0B sets
            // bits 0x01, 0x02 and 0x08, so it adds a control gear result, then a lamp result, then
            // a limit error result.
            if ((status.Value & 0x01) != 0)
                results.Add(await MakeControlGearFailureResultAsync(device, status.Value, context, cancellationToken));
            if ((status.Value & 0x02) != 0)
                results.Add(await MakeLampFailureResultAsync(device, status.Value, context, cancellationToken));
            if ((status.Value & 0x08) != 0)
                results.Add(MakeResult(device, nameof(StatusFlags.limitError),
                    "Limit error detected.", status.Value));
        }

        // Any result counts, including no-response warnings. An empty device list also ends with
        // this Info result.
        if (results.Count == 0)
        {
            results.Add(new DiagnosticResult
            {
                CheckerName = Name,
                Description = "All devices responded normally with no fault flags.",
                Severity = Severity.Info,
                ErrorCode = DaliErrorCode.None
            });
        }

        return results;
    }


    /// <summary>
    /// Flag names are joined in the same bit order as the checks in RunAsync. For example, 0x03
    /// gives "controlGearFailure, lampFailure".
    /// </summary>
    private static string GetFaultDescription(byte status)
    {
        List<string> faults = new();
        if ((status & 0x01) != 0) faults.Add(nameof(StatusFlags.controlGearFailure));
        if ((status & 0x02) != 0) faults.Add(nameof(StatusFlags.lampFailure));
        if ((status & 0x08) != 0) faults.Add(nameof(StatusFlags.limitError));
        return faults.Count > 0 ? string.Join(", ", faults) : string.Empty;
    }

    /// <summary>
    /// The default arm gives the same text as limitError. In this file it is reached only when
    /// MakeResult is called without an override.
    /// </summary>
    private static string GetRecommendationForFlag(string flag) => flag switch
    {
        nameof(StatusFlags.lampFailure) => "Inspect the driver and light source.",
        nameof(StatusFlags.limitError) => "Inspect the device's MaxLevel and MinLevel settings.",
        nameof(StatusFlags.controlGearFailure) => "Check device hardware and DALI wiring.",
        _ => "Inspect the device's MaxLevel and MinLevel settings."
    };

    /// <summary>
    /// Reads Memory Bank 205 to refine the description. A failed or invalid read still returns a
    /// Critical result, built with mb205Valid false and an empty fault list.
    /// </summary>
    private async Task<DiagnosticResult> MakeControlGearFailureResultAsync(
        DaliDeviceSnapshot device, byte status,
        DiagnosticContext context,
        CancellationToken cancellationToken)
    {
        cancellationToken.ThrowIfCancellationRequested();
        context.Logger.LogStep($"A{device.ShortAddress:D2}: Reading Memory Bank 205 (driver diagnostics)");

        // These defaults are what the description builders receive if the read throws before they
        // are reassigned.
        IReadOnlyList<string> activeFaults = Array.Empty<string>();
        bool mb205Valid = false;
        // Any exception from reading or parsing the bank is logged and swallowed, so the device
        // still gets its Critical result and the loop moves on to the next device.
        try
        {
            byte[] mb205 = await DALIManager.Get102EntireMemoryBankData((byte)device.ShortAddress, 205);
            mb205Valid = DaliPart253DriverDiagnostics.TryGetActiveFaults(mb205, out activeFaults);
            if (mb205Valid)
            {
                string summary = activeFaults.Count > 0
                    ? string.Join(", ", activeFaults)
                    : "no active fault flags";
                context.Logger.LogStep($"A{device.ShortAddress:D2}: MB205 faults — {summary}");
            }
            else
            {
                context.Logger.LogStep($"A{device.ShortAddress:D2}: MB205 read invalid or unsupported");
            }
        }
        catch (Exception ex)
        {
            context.Logger.LogStep($"A{device.ShortAddress:D2}: MB205 read error — {ex.Message}");
        }

        string description = DaliPart253DriverDiagnostics.BuildControlGearFailureDescription(activeFaults, mb205Valid);
        string recommendation = DaliPart253DriverDiagnostics.BuildControlGearFailureRecommendation(activeFaults, mb205Valid);
        return MakeResult(device, nameof(StatusFlags.controlGearFailure), description, status, recommendation);
    }

    /// <summary>
    /// Mirrors the control gear path, but reads memory bank 206 and parses it with the lamp fault
    /// rules. A failed or invalid read still returns a Critical result, built with the valid flag
    /// false and an empty fault list.
    /// </summary>
    private async Task<DiagnosticResult> MakeLampFailureResultAsync(
        DaliDeviceSnapshot device, byte status,
        DiagnosticContext context,
        CancellationToken cancellationToken)
    {
        cancellationToken.ThrowIfCancellationRequested();
        context.Logger.LogStep($"A{device.ShortAddress:D2}: Reading Memory Bank 206 (light source diagnostics)");

        IReadOnlyList<string> activeFaults = Array.Empty<string>();
        bool mb206Valid = false;
        try
        {
            byte[] mb206 = await DALIManager.Get102EntireMemoryBankData((byte)device.ShortAddress, 206);
            mb206Valid = DaliPart253DriverDiagnostics.TryGetActiveLampFaults(mb206, out activeFaults);
            if (mb206Valid)
            {
                string summary = activeFaults.Count > 0
                    ? string.Join(", ", activeFaults)
                    : "no active fault flags";
                context.Logger.LogStep($"A{device.ShortAddress:D2}: MB206 faults — {summary}");
            }
            else
            {
                context.Logger.LogStep($"A{device.ShortAddress:D2}: MB206 read invalid or unsupported");
            }
        }
        catch (Exception ex)
        {
            context.Logger.LogStep($"A{device.ShortAddress:D2}: MB206 read error — {ex.Message}");
        }

        string description = DaliPart253DriverDiagnostics.BuildLampFailureDescription(activeFaults, mb206Valid);
        string recommendation = DaliPart253DriverDiagnostics.BuildLampFailureRecommendation(activeFaults, mb206Valid);
        return MakeResult(device, nameof(StatusFlags.lampFailure), description, status, recommendation);
    }

    /// <summary>
    /// Control gear and lamp failures are Critical and everything else is a Warning. All results from
    /// here share the DeviceInternalFault code, and the status is shown as two hex digits, e.g.
    /// 0x0B.
    /// </summary>
    private DiagnosticResult MakeResult(DaliDeviceSnapshot device, string flag, string description, byte status,
        string? recommendationOverride = null)
    {
        // Only the two failure flag names map to Critical. limitError, and any other name, maps to
        // Warning.
        Severity severity = flag switch
        {
            nameof(StatusFlags.controlGearFailure) or nameof(StatusFlags.lampFailure) => Severity.Critical,
            _ => Severity.Warning
        };
        return new DiagnosticResult
        {
            CheckerName = Name,
            Description = description,
            Severity = severity,
            DeviceAddress = $"A{device.ShortAddress}",
            VariableName = flag,
            ActualValue = $"0x{status:X2}",
            Recommendation = recommendationOverride ?? GetRecommendationForFlag(flag),
            ErrorCode = DaliErrorCode.DeviceInternalFault
        };
    }
}
