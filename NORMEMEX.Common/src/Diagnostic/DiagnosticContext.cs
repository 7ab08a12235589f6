/*
 * Shared state handed to every diagnostic step. It holds the logger, progress sink, discovered
 * devices, scan metadata and the bit error rate switch, plus a helper that sends one query with
 * retries and logs each frame.
 */
using NORMEMEX.Common.Devices.DALI;
using NORMEMEX.Common.Diagnostic.Models;

namespace NORMEMEX.Common.Diagnostic
{
    public class DiagnosticContext
    {
        public DiagnosticDaliLogger Logger { get; set; } = new DiagnosticDaliLogger();
        public IProgress<(string, double)>? Progress { get; set; }
        public List<DaliDeviceSnapshot> DiscoveredDevices { get; set; } = new List<DaliDeviceSnapshot>();
        public ScanMetadata AddressScanMetadata { get; set; } = new ScanMetadata();
        public bool EnableBitErrorRateTest { get; set; } = false;

        /// <summary>
        /// Makes up to retries attempts and returns the first answer; with the defaults that is
        /// three sends and at most two 100 ms waits. A value of zero or less sends nothing and
        /// returns null.
        /// </summary>
        public async Task<byte?> SendWithRetryAsync(byte shortAddr, byte cmd, DaliAddressType addressType = DaliAddressType.SHORT_ADDRESS, int retries = 3, int delayMs = 100, byte? enableDeviceType = null)
        {
            for (int i = 0; i < retries; i++)
            {
                // An application extended command needs its ENABLE DEVICE TYPE right before every
                // attempt, since the enable covers only the next command.
                if (enableDeviceType.HasValue) await DALIManager.SendEnableDeviceType(enableDeviceType.Value);
                // Encode the address byte so the TX log shows the frame as sent on the bus.
                byte encodedAddr = (byte)DaliAddress.GetDaliAddressByType(shortAddr, addressType);
                // The TX log shows the encoded address byte, while SendDataWithAnswer is given the
                // raw short address and the address type.
                byte[] txFrame = new byte[] { encodedAddr, cmd };
                Logger.LogTx(txFrame);

                var response = await DALIManager.SendDataWithAnswer(shortAddr, cmd, addressType, DaliCommand.CommandRepeatOptions.ONE_TIME);
                if (response.HasValue)
                {
                    // Log the RX frame with the response byte in the answer position.
                    Logger.LogRx(new byte[] { response.Value });
                    return response;
                }

                if (i < retries - 1) await Task.Delay(delayMs);
            }
            return null;
        }
    }
}
