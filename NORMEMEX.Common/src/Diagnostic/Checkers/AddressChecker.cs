/*
 * Checks short-address health on the DALI bus. It flags addresses whose scan replies disagree as
 * collisions, sends one broadcast query to unaddressed gear, and refreshes each discovered
 * device's group list from the bus. It then logs a one-line Valid/Collision/Unassigned summary.
 * Collisions are appended to the shared context.AddressScanMetadata, so the summary and any later
 * reader of that metadata see them. Problem results are returned alone when there are any;
 * otherwise a single Info result is returned.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using NORMEMEX.Common.Devices.DALI;
using NORMEMEX.Common.Diagnostic.Models;

namespace NORMEMEX.Common.Diagnostic.Checkers;

public class AddressChecker : IDiagnosticChecker
{
    public string Name => "FR-002 Address Validity Analysis";

    public async Task<List<DiagnosticResult>> RunAsync(DiagnosticContext context, CancellationToken cancellationToken)
    {
        cancellationToken.ThrowIfCancellationRequested();
        var results = new List<DiagnosticResult>();
        var metadata = context.AddressScanMetadata;

        context.Progress?.Report(("FR-002: Analyzing address validity...", 0.3));

        // 1. Analyze collisions from the scan metadata
        foreach (var kvp in metadata.ResponseValuesPerAddress)
        {
            var responses = kvp.Value;
            // An address needs at least two replies to be judged. A single reply, or repeats of
            // one value such as [0x10, 0x10], is not a collision, while [0x10, 0x22] is.
            if (responses.Count > 1)
            {
                // Check if all values are the same
                bool allSame = true;
                byte firstValue = responses[0];
                for (int i = 1; i < responses.Count; i++)
                {
                    if (responses[i] != firstValue)
                    {
                        allSame = false;
                        break;
                    }
                }

                // Differing responses from the same address indicate an address collision
                if (!allSame)
                {
                    // This writes into the shared scan metadata rather than a local list, so the
                    // summary below prints these addresses.
                    metadata.CollisionAddresses.Add(kvp.Key);
                    results.Add(new DiagnosticResult
                    {
                        CheckerName = Name,
                        Description = $"Address collision detected at short address {kvp.Key}.",
                        Severity = Severity.Critical,
                        DeviceAddress = $"A{kvp.Key}",
                        Recommendation = "Run DALI addressing to resolve duplicate addresses.",
                        ErrorCode = DaliErrorCode.AddressCollision
                    });
                }
            }
        }

        // 2. Check for unaddressed devices
        var unaddressed = await DALIManager.SendDataWithAnswer(0, 0x91,
            DaliAddressType.UNADDRESSED, DaliCommand.CommandRepeatOptions.ONE_TIME);

        // Only a reply of exactly 255 raises the warning; no answer (null) or any other value adds
        // nothing.
        if (unaddressed.HasValue && unaddressed.Value == 255)
        {
            results.Add(new DiagnosticResult
            {
                CheckerName = Name,
                Description = "Unaddressed control gear detected on the bus.",
                Severity = Severity.Warning,
                Recommendation = "Run DALI addressing to assign short addresses.",
                ErrorCode = DaliErrorCode.AddressLost
            });
        }

        // 3. Read actual group memberships for every discovered device
        foreach (var device in context.DiscoveredDevices)
        {
            cancellationToken.ThrowIfCancellationRequested();
            // A null reply leaves the device's existing GroupAddresses as they were instead of
            // clearing them. Bit24InterferenceChecker prints this list in its log labels.
            var groups = await DALIManager.QueryGroupsByShortAddress(device.ShortAddress);
            if (groups != null)
                device.GroupAddresses = groups;
        }

        // 4. 生成格式化的地址汇总表格
        var validAddrs = context.DiscoveredDevices.Select(d => d.ShortAddress).ToList();
        var collisionAddrs = metadata.CollisionAddresses;
        // Unassigned is every address from 0 to 63 not held by a discovered device. A discovered
        // address that also collided therefore appears under both Valid and Collision.
        var unassignedAddrs = Enumerable.Range(0, 64)
            .Where(a => !validAddrs.Contains(a))
            .ToList();

        var summary =
            $"Valid: {CompressAddressRanges(validAddrs)} | " +
            $"Collision: {CompressAddressRanges(collisionAddrs)} | " +
            $"Unassigned: {CompressAddressRanges(unassignedAddrs)}";

        context.Logger.LogStep(summary);

        // Any collision or unaddressed finding suppresses the Info result, so the "no address
        // collisions" message only appears when neither check found anything.
        if (results.Count > 0) return results;

        return new List<DiagnosticResult>
        {
            new()
            {
                CheckerName = Name,
                Description = $"Scan complete. {context.DiscoveredDevices.Count} devices found with no address collisions.",
                Severity = Severity.Info,
                ErrorCode = DaliErrorCode.None
            }
        };
    }

    /// <summary>
    /// 将 [7, 8, 9, 12, 13] 压缩为 "07-09 12-13" 格式。
    /// </summary>
    private static string CompressAddressRanges(List<int> addresses)
    {
        if (addresses.Count == 0) return "none";
        // This sorts the caller's list in place, which also reorders metadata.CollisionAddresses
        // when that list is passed in.
        addresses.Sort();

        var groups = new List<string>();
        int start = addresses[0];
        int end = addresses[0];

        // The loop runs one past the end so the last run is emitted at i == Count. For example,
        // [3, 1, 2, 40] sorts to [1, 2, 3, 40], extends 1 to 3, emits "01-03" on reaching 40, then
        // emits "40" on the extra pass.
        for (int i = 1; i <= addresses.Count; i++)
        {
            if (i < addresses.Count && addresses[i] == end + 1)
            {
                end = addresses[i];
            }
            else
            {
                if (start == end)
                    groups.Add($"{start:D2}");
                else
                    groups.Add($"{start:D2}-{end:D2}");

                if (i < addresses.Count)
                {
                    start = end = addresses[i];
                }
            }
        }

        return string.Join(" ", groups);
    }
}
