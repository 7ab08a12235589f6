/*
 * Reads the colour status byte from each discovered device that has colour type features and turns
 * its flags into diagnostic results. RunAsync keeps only devices carrying a "colourTypeFeatures"
 * variable and queries each one through the context's retrying send. It stores the raw byte on the
 * device under "COLOUR_STATUS", logs every outcome and reports progress from 0.40 up to 0.45. It
 * checks the byte for more than one active colour type, for out-of-range xy and Tc flags, and for
 * calibration state on devices whose features value has bit 0 set.
 */
using NORMEMEX.Common.Devices.DALI;
using NORMEMEX.Common.Diagnostic.Models;

namespace NORMEMEX.Common.Diagnostic.Checkers
{
    public class ColourStatusChecker : IDiagnosticChecker
    {
        public string Name => "FR-007 DT8 Colour Status Check (NFR-006)";

        public async Task<List<DiagnosticResult>> RunAsync(DiagnosticContext context, CancellationToken cancellationToken)
        {
            var results = new List<DiagnosticResult>();
            var devices = context.DiscoveredDevices;

            // If no device has the variable, the method returns an empty list before logging
            // anything or reporting progress.
            var dt8Devices = devices.Where(d => d.Variables.ContainsKey("colourTypeFeatures")).ToList();
            if (dt8Devices.Count == 0)
                return results;

            context.Progress?.Report(("FR-007: Checking DT8 colour status...", 0.4));
            context.Logger.LogStep("DT8 COLOUR STATUS CHECK started");

            int idx = 0;
            int total = dt8Devices.Count;
            foreach (var device in dt8Devices)
            {
                cancellationToken.ThrowIfCancellationRequested();
                idx++;
                int addr = device.ShortAddress;
                // For example, groups 1 and 3 give the suffix " (G1,3)", and a device with no
                // groups gets an empty string.
                string groupStr = device.GroupAddresses.Any() ? " (G" + string.Join(",", device.GroupAddresses) + ")" : "";

                // Command 0xF8 is sent by short address with up to 3 attempts, 100 ms apart, each
                // after enabling device type 8, since the query is an extended command.
                byte? response = await context.SendWithRetryAsync(
                    (byte)addr, 0xF8, DaliAddressType.SHORT_ADDRESS, 3, 100, enableDeviceType: 8);

                // A missing reply or 0xFF is only logged as a fault and adds no DiagnosticResult.
                // COLOUR_STATUS keeps whatever value it had, and the continue also skips this
                // device's progress report.
                if (!response.HasValue || response.Value == 0xFF)
                {
                    string desc = $"A{addr:D2}{groupStr}: No response to QUERY COLOUR STATUS";
                    context.Logger.LogResult(desc, isFault: true);
                    continue;
                }

                byte status = response.Value;
                // The raw byte is stored before the flag checks, so the device keeps its status
                // even when faults are reported below.
                device.Variables["COLOUR_STATUS"] = status;

                string statusDesc = $"A{addr:D2}{groupStr}: COLOUR STATUS=0x{status:X2}";
                context.Logger.LogResult(statusDesc, false);

                // The upper nibble holds one flag per colour type. For example, status 0x30 gives
                // activeBits 0x3, CountBits returns 2, and a Critical result is added.
                int activeBits = (status >> 4) & 0x0F;
                int activeCount = CountBits(activeBits);
                if (activeCount > 1)
                {
                    string desc = $"A{addr:D2}{groupStr}: Multiple colour types active simultaneously (bits=0x{activeBits:X1})";
                    context.Logger.LogResult(desc, isFault: true);
                    results.Add(new DiagnosticResult
                    {
                        CheckerName = Name,
                        Description = "NFR-006-008: Multiple colour types simultaneously active",
                        Severity = Severity.Critical,
                        DeviceAddress = $"A{addr}",
                        VariableName = "COLOUR STATUS",
                        ExpectedValue = "Only one of bit4-7 should be 1",
                        ActualValue = $"0x{activeBits:X1} ({activeCount} bits set)",
                        Recommendation = "Check COLOUR STATUS configuration. Only one colour type should be active at a time.",
                        ErrorCode = DaliErrorCode.ParameterError
                    });
                }

                // Each flag is tested on its own, so one status byte can add several results for
                // the same device.
                if ((status & 0x01) != 0)
                {
                    string desc = $"A{addr:D2}{groupStr}: xy-coordinate colour point out of range";
                    context.Logger.LogResult(desc, isFault: true);
                    results.Add(new DiagnosticResult
                    {
                        CheckerName = Name,
                        Description = "NFR-006-011: xy-coordinate colour point out of range",
                        Severity = Severity.Critical,
                        DeviceAddress = $"A{addr}",
                        VariableName = "COLOUR STATUS",
                        ExpectedValue = "Bit0 = 0 (in range)",
                        ActualValue = "Bit0 = 1 (out of range)",
                        Recommendation = "Check xy-coordinate configuration. Colour point is outside device capability.",
                        ErrorCode = DaliErrorCode.ParameterError
                    });
                }

                if ((status & 0x02) != 0)
                {
                    string desc = $"A{addr:D2}{groupStr}: Colour temperature TC out of range";
                    context.Logger.LogResult(desc, isFault: true);
                    results.Add(new DiagnosticResult
                    {
                        CheckerName = Name,
                        Description = "NFR-006-012: Colour temperature TC out of range",
                        Severity = Severity.Critical,
                        DeviceAddress = $"A{addr}",
                        VariableName = "COLOUR STATUS",
                        ExpectedValue = "Bit1 = 0 (in range)",
                        ActualValue = "Bit1 = 1 (out of range)",
                        Recommendation = "Check colour temperature configuration. Tc is outside device capability.",
                        ErrorCode = DaliErrorCode.ParameterError
                    });
                }

                int features;
                // hasXY is true only when the features value exists and has bit 0 set; otherwise
                // the calibration bits are ignored.
                bool hasXY = device.Variables.TryGetValue("colourTypeFeatures", out features) && ((features & 0x01) != 0);
                if (hasXY)
                {
                    bool calibrationSuccessful = (status & 0x04) != 0;
                    bool calibrationRunning = (status & 0x08) != 0;

                    // A Warning is added only when both calibration bits are clear. Status 0x00
                    // triggers it, while 0x04 (successful) or 0x08 (running) does not.
                    if (!calibrationRunning && !calibrationSuccessful)
                    {
                        string desc = $"A{addr:D2}{groupStr}: Auto calibration never successful (successful=0, running=0)";
                        context.Logger.LogResult(desc, isFault: true);
                        results.Add(new DiagnosticResult
                        {
                            CheckerName = Name,
                            Description = "NFR-006-013: Auto calibration never successful",
                            Severity = Severity.Warning,
                            DeviceAddress = $"A{addr}",
                            VariableName = "COLOUR STATUS",
                            ExpectedValue = "Calibration successful=1 or running=1",
                            ActualValue = "successful=0, running=0",
                            Recommendation = "Device may need auto calibration. Consider running START AUTO CALIBRATION command.",
                            ErrorCode = DaliErrorCode.ParameterError
                        });
                    }
                }

                // 0.05 * idx is computed as a double first, so there is no integer division. For
                // example, idx 2 of 4 gives 0.40 + 0.10 / 4 = 0.425, and the last device reaches
                // 0.45.
                double progress = 0.40 + 0.05 * idx / total;
                context.Progress?.Report(("FR-007: Checking DT8 colour status...", progress));
            }

            context.Logger.LogStep("DT8 COLOUR STATUS CHECK completed");
            return results;
        }

        /// <summary>
        /// Counts set bits by adding the lowest bit and shifting right until nothing is left, so
        /// 0xA gives 2. The only caller passes a masked value from 0 to 15.
        /// </summary>
        private static int CountBits(int value)
        {
            int count = 0;
            while (value != 0)
            {
                count += value & 1;
                value >>= 1;
            }
            return count;
        }
    }
}
