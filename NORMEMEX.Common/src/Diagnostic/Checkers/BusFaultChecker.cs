/*
 * Always returns exactly one result, Info when a reply frame of any of the three response kinds
 * came back and Critical with BusFault otherwise. It does not look at the discovered devices, so
 * it can run before any were found; it uses only the context's progress reporter and logger.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using NORMEMEX.Common.Devices;
using NORMEMEX.Common.Devices.DALI;
using NORMEMEX.Common.Diagnostic.Models;

namespace NORMEMEX.Common.Diagnostic.Checkers;

/// <summary>
/// Sends one broadcast QUERY STATUS; any reply frame, even a frame error or no-answer marker,
/// counts as a live bus.
/// </summary>
public class BusFaultChecker : IDiagnosticChecker
{
    public string Name => "FR-001 Bus Fault Check";

    public async Task<List<DiagnosticResult>> RunAsync(DiagnosticContext context, CancellationToken cancellationToken)
    {
        context.Progress?.Report(("FR-001: Checking bus fault...", 0.05));

        // Uses the ALL address type with isDACP set to false, so the byte addresses every device
        // with a command rather than a direct light level, and 0x90 is sent as that command.
        var addr = DaliAddress.GetDaliAddressByType(255, DaliAddressType.ALL, isDACP: false);
        var cmdData = new byte[]
        {
            (byte)addr, 0x90
        };

        context.Logger.LogTx(cmdData);
        // ONE_TIME sends the frame once without repetition, and the returned frames are then
        // searched for replies.
        var ret = await DALIDevice.Instance.SendData(cmdData,
            DaliCommand.CommandRepeatOptions.ONE_TIME);

        // Check response frames for valid DALI responses
        bool hasResponse = ret.frames.Any(f =>
            f.PayloadType == DaliFrame.FramePayloadType.RESPONSE_BITS_ANSWER ||
            f.PayloadType == DaliFrame.FramePayloadType.RESPONSE_BITS_NO_ANSWER ||
            f.PayloadType == DaliFrame.FramePayloadType.RESPONSE_BITS_FRAME_ERROR);

        if (hasResponse)
        {
            // Uses the same predicate as the Any check above, so First always finds a frame here
            // and cannot throw.
            var firstResponse = ret.frames.First(f =>
                f.PayloadType == DaliFrame.FramePayloadType.RESPONSE_BITS_ANSWER ||
                f.PayloadType == DaliFrame.FramePayloadType.RESPONSE_BITS_NO_ANSWER ||
                f.PayloadType == DaliFrame.FramePayloadType.RESPONSE_BITS_FRAME_ERROR);

            // DataBytes is checked for null before its count is read.
            if (firstResponse.DataBytes != null && firstResponse.DataBytes.Count > 0)
            {
                context.Logger.LogRx(firstResponse.DataBytes.ToArray());
            }
            else
            {
                // When the reply frame has no data bytes, 0xFF is logged in its place.
                context.Logger.LogRx(new byte[] { 0xFF });
            }

            return new List<DiagnosticResult>
            {
                new DiagnosticResult
                {
                    CheckerName = Name,
                    Description = "Bus is healthy. Broadcast QUERY STATUS received response.",
                    Severity = Severity.Info,
                    ErrorCode = DaliErrorCode.None
                }
            };
        }

        // Reached when no frame matches the three reply kinds, including when no frames were
        // returned at all.
        return new List<DiagnosticResult>
        {
            new DiagnosticResult
            {
                CheckerName = Name,
                Description = "No response to broadcast QUERY STATUS. Bus may be faulty or no devices present.",
                Severity = Severity.Critical,
                Recommendation = "Check DALI bus wiring and power supply.",
                ErrorCode = DaliErrorCode.BusFault
            }
        };
    }
}
