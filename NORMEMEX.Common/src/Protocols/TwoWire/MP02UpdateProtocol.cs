/*
 * Builds and sends the framed commands of a two-wire firmware-update protocol over
 * HIDDeviceHandler.Instance. Every outgoing packet goes through BuildPacket, which wraps flags, op
 * code, parameters and data in an AA 55 01 header with a trailing CRC16. The vendor commands add
 * an 8-bit check of their own to the parameters, computed with GetCrc32Low8 over a pseudo-header
 * of length, flags and op code followed by those same parameter bytes. Replies come back through
 * SendData callbacks, or through the awaited SendFragmentsData for fragments. Failures are
 * reported through LogEvent, and results through return values or bool callbacks.
 */
using NORMEMEX.Common.Utils;
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace NORMEMEX.Common.Protocols.TwoWire
{
    public class MP02UpdateProtocol : IProtocol
    {
        /// <summary>
        /// Request op codes; replies use op + 1 (PING 0x12, INIT 0x14) or the signal 0x1A.
        /// </summary>
        public enum OpCode : byte
        {
            PING = 0x11,
            INIT = 0x13,
            VENDOR_FW_INIT = ProtocolNFCConst.VendorFwUpdateInit,
            VENDOR_FW_CONFIRM = ProtocolNFCConst.VendorFwUpdateCommit,
            VENDOR_FW_BLOCK_START_FLAG = ProtocolNFCConst.VendorFwBlockStart,
            VENDOR_FW_BLOCK_UPLOAD = ProtocolNFCConst.VendorFwBlockPush,
            VENDOR_FW_FRAGMENT_UPLOAD = ProtocolNFCConst.VendorFwFragment,
        }

        /// <summary>
        /// Receives human-readable failure and status text; every raise is null-conditional, so no
        /// subscriber is required.
        /// </summary>
        public event Action<string> LogEvent;

        private static MP02UpdateProtocol _instance;
        /// <summary>
        /// Created lazily on first access; with the private constructor below, this is the only way
        /// to obtain an instance.
        /// </summary>
        public static MP02UpdateProtocol Instance => _instance ?? (_instance = new MP02UpdateProtocol());

        private MP02UpdateProtocol() { }

        public void Ping()
        {
            // Frame
            Frame frame = new Frame { Flags = 0x00, OpCode = (byte)OpCode.PING };
            // Gives AA 55 01 02 00 11 followed by the CRC16 of {00, 11}, low byte first, because
            // the length byte counts only flags and op code.
            byte[] packet = BuildPacket(frame);

            HIDDeviceHandler.Instance.SendData(packet, (response) =>
            {

                if (response.Length < 7)
                {
                    LogEvent?.Invoke("Ping failed: Response too short");
                    return;
                }

                // Expects length 2, flags 0 and reply op code 0x12, which is PING + 1.
                byte[] expectedPrefix = { 0xAA, 0x55, 0x01, 0x02, 0x00, 0x12 };
                if (!response.Take(6).SequenceEqual(expectedPrefix))
                {
                    LogEvent?.Invoke("Ping failed: Incorrect prefix");
                    return;
                }


                // The reply CRC is little-endian: low byte at index 6, high byte at 7.
                ushort receivedCRC = (ushort)((response[7] << 8) | response[6]);
                // The CRC is recomputed from the fixed expected bytes rather than the received
                // ones; the prefix check above has already made them equal.
                byte[] crcCalcInput = { 0x00, 0x12 }; // Flags | OpCode
                ushort calculatedCRC = CRCUtil.ChecksumCalcCRC16(crcCalcInput);

                if (calculatedCRC != receivedCRC)
                {
                    LogEvent?.Invoke("Ping failed: CRC mismatch");
                    return;
                }

                // Successful Ping !
                // AA 55   01 02   00   12   B3 02  <-- length = 2, every packet length = (Flags + OpCode + Parameter + Data).length

            }, 100, false);
        }

        public (byte major, byte minor) Init()
        {
            // The lambda writes into this tuple, so the method returns whatever the callback has
            // stored by the time SendData returns, and (0, 0) if it stored nothing.
            var result = (major: (byte)0, minor: (byte)0);

            Frame frame = new Frame { Flags = 0x00, OpCode = (byte)OpCode.INIT };
            byte[] packet = BuildPacket(frame);

            HIDDeviceHandler.Instance.SendData(packet, (response) =>
            {

                if (response.Length < 10){
                    LogEvent?.Invoke("Init failed: Response too short");
                    return;
                }

                // Index 5 is the reply op code; 0x14 is INIT + 1, and the version bytes follow at
                // 6 and 7.
                if(response[5] == 0x14)
                {

                    byte major   = response[6];
                    byte minor   = response[7];

                    // Print
                    result = (major, minor);
                    LogEvent?.Invoke($"Current firmware version: {major}.{minor}");
                    return;
                }
                else
                {
                    LogEvent?.Invoke("Init failed: Incorrect response");
                    return;
                }

            }, 200, false);

            return result;

        }

        // Updater parameters = major, minor, totalBlockCount
        public void VendorFwUpdateInit(byte major, byte minor, ushort totalBlocks, Action<bool> onComplete)
        {

            // Block count in the machine's byte order, which BitConverter gives as little-endian
            // on common hardware.
            byte[] blockCountBytes = BitConverter.GetBytes(totalBlocks).ToArray();
            // The first byte, 7, equals the length BuildPacket will write: flags and op code (2)
            // plus the five parameter bytes (major, minor, two count bytes, check).
            byte[] preCrcData = {  7, 0,(byte)OpCode.VENDOR_FW_INIT, major, minor, blockCountBytes[0], blockCountBytes[1] };
            byte crc = CRCUtil.GetCrc32Low8(0, preCrcData, 0, preCrcData.Length);
            byte[] pars = { major, minor, blockCountBytes[0], blockCountBytes[1], crc };

            Frame frame = new Frame { Flags = 0x00, OpCode = (byte)OpCode.VENDOR_FW_INIT, Parameter = pars };
            byte[] packet = BuildPacket(frame);

            HIDDeviceHandler.Instance.SendData(packet, (response) =>
            {
                // Any non-empty reply counts as success; its content is not inspected here.
                onComplete?.Invoke(response.Length != 0 ? true : false);
            }, 200, false);

        }

        // Updater parameters
        public void VendorFwUpdateCommit(byte major, byte minor, ushort totalBlocks, byte[] firmwareData, Action<bool> onComplete)
        {
            // Passes an empty target, so the parameters carry no type and subtype bytes and the
            // pseudo-header length stays 15.
            VendorFwUpdateCommit(major, minor, totalBlocks, firmwareData, Array.Empty<byte>(), onComplete);
        }

        /// <summary>
        /// A two-wire driver update also names the target device type and subtype; they follow
        /// the image CRC32 in the parameters.
        /// </summary>
        public void VendorFwUpdateCommit(byte major, byte minor, ushort totalBlocks, byte[] firmwareData, byte type, byte subtype, Action<bool> onComplete)
        {
            VendorFwUpdateCommit(major, minor, totalBlocks, firmwareData, new[] { type, subtype }, onComplete);
        }

        /// <summary>
        /// Parameters are major, minor, block count (2), image length (4), image CRC32 (4),
        /// optional target bytes and the 8-bit check. With a two-byte target, that gives 15
        /// parameter bytes and a packet length of 17.
        /// </summary>
        private void VendorFwUpdateCommit(byte major, byte minor, ushort totalBlocks, byte[] firmwareData, byte[] target, Action<bool> onComplete)
        {
            byte[] blockCountBytes = BitConverter.GetBytes(totalBlocks).ToArray();
            int totalLength = firmwareData.Length;
            byte[] totalLengthBytes = BitConverter.GetBytes(totalLength).ToArray();

            uint crc32 = 0;
            // Runs the whole image through ComputeCrc32 one byte at a time, seeding each call with
            // the running value, starting from 0.
            for (int i = 0; i < totalLength; i++)
            {
                crc32 = CRCUtil.ComputeCrc32(crc32, new byte[] { firmwareData[i] }, 0, 1);
            }
            byte[] crcBytes = BitConverter.GetBytes(crc32);

            // Pseudo header 15 (+ target length), 0, opcode, then major, minor, block count (2),
            // total length (4), image CRC32 (4) and the target bytes if any; the sent parameters
            // repeat those bytes plus the 8-bit check.
            byte[] preCrcData = new byte[] { (byte)(15 + target.Length), 0, (byte)OpCode.VENDOR_FW_CONFIRM, major, minor, blockCountBytes[0], blockCountBytes[1],
                                  totalLengthBytes[0], totalLengthBytes[1], totalLengthBytes[2], totalLengthBytes[3],
                                  crcBytes[0], crcBytes[1], crcBytes[2], crcBytes[3]  }.Concat(target).ToArray();

            byte preCrc = CRCUtil.GetCrc32Low8(0, preCrcData, 0, preCrcData.Length);

            int len = firmwareData.Length;

            // Must match preCrcData from its fourth byte onward; the check byte is appended last
            // so the receiver can recompute it.
            byte[] pars = new byte[] { major, minor, blockCountBytes[0], blockCountBytes[1],
                            totalLengthBytes[0], totalLengthBytes[1], totalLengthBytes[2], totalLengthBytes[3],
                            crcBytes[0],crcBytes[1], crcBytes[2], crcBytes[3] }.Concat(target).Append(preCrc).ToArray();

            Frame frame = new Frame { Flags = 0, OpCode = (byte)OpCode.VENDOR_FW_CONFIRM, Parameter = pars };
            byte[] packet = BuildPacket(frame);

            HIDDeviceHandler.Instance.SendData(packet, (response) =>
            {
                // false indicates that command execution doesn't succeed.
                var validated = CheckVendorFwSignalResponse(response);
                onComplete?.Invoke(validated);

            }, 200, false);
        }

        // Transmission progress based on block index 
        public void VendorFwBlockStart(uint addr, ushort index, ushort blockSize, Action<bool> onAck)
        {
            byte[] preAddr = BitConverter.GetBytes(addr).ToArray();
            byte[] preIndex = BitConverter.GetBytes(index).ToArray();
            byte[] preLen = BitConverter.GetBytes(blockSize).ToArray();
            byte[] preBlockData = new byte[4];
            // Length 15 is the 13 parameter bytes plus flags and op code. The four CRC bytes are
            // zero here, keeping the same 13-byte layout as VendorFwBlockPush.
            byte[] preCrcData = { 15, 0, (byte)OpCode.VENDOR_FW_BLOCK_START_FLAG, preAddr[0], preAddr[1], preAddr[2], preAddr[3], preIndex[0], preIndex[1], preLen[0], preLen[1], preBlockData[0], preBlockData[1], preBlockData[2], preBlockData[3] };
            byte crc = CRCUtil.GetCrc32Low8(0, preCrcData, 0, preCrcData.Length);
            // Build pars
            byte[] pars = new byte[13];
            Buffer.BlockCopy(preAddr, 0, pars, 0, 4);
            Buffer.BlockCopy(preIndex, 0, pars, 4, 2);
            Buffer.BlockCopy(preLen, 0, pars, 6, 2);
            Buffer.BlockCopy(preBlockData, 0, pars, 8, 4);
            pars[12] = crc;

            Frame frame = new Frame { Flags = 0, OpCode = (byte)OpCode.VENDOR_FW_BLOCK_START_FLAG, Parameter = pars };
            byte[] packet = BuildPacket(frame);

            HIDDeviceHandler.Instance.SendData(packet, (response) =>
            {
                var validated = CheckVendorFwSignalResponse(response);
                onAck?.Invoke(validated);
            }, 200, false);
        }

        public void VendorFwBlockPush(uint addr, ushort index, ushort blockSize, byte[] blockData, Action<bool> onAck)
        {
            // Calc CRC on variable length of data
            uint blockCrc32 = CRCUtil.ComputeCrc32(blockData);
            byte[] preBlockData = BitConverter.GetBytes(blockCrc32).ToArray();
            byte[] preAddr = BitConverter.GetBytes(addr).ToArray();
            byte[] preIndex = BitConverter.GetBytes(index).ToArray();
            byte[] preLen = BitConverter.GetBytes(blockSize).ToArray();
            byte[] preCrcData = { 15, 0, (byte)OpCode.VENDOR_FW_BLOCK_UPLOAD, preAddr[0], preAddr[1], preAddr[2], preAddr[3], preIndex[0], preIndex[1], preLen[0], preLen[1], preBlockData[0], preBlockData[1], preBlockData[2], preBlockData[3]};
            byte crc = CRCUtil.GetCrc32Low8(0, preCrcData, 0, preCrcData.Length);

            byte[] pars = new byte[13];
            Buffer.BlockCopy(preAddr, 0, pars, 0, 4);
            Buffer.BlockCopy(preIndex, 0, pars, 4, 2);
            Buffer.BlockCopy(preLen, 0, pars, 6, 2);
            Buffer.BlockCopy(preBlockData, 0, pars, 8, 4);
            pars[12] = crc;

            Frame frame = new Frame { Flags = 0, OpCode = (byte)OpCode.VENDOR_FW_BLOCK_UPLOAD, Parameter = pars };
            byte[] packet = BuildPacket(frame);

            HIDDeviceHandler.Instance.SendData(packet, (response) =>
            {
                // Checking the validity of signal.
                var validated = CheckVendorFwSignalResponse(response);
                onAck?.Invoke(validated);
            }, 200, false);
        }

        public async Task<bool> VendorFwFragment(byte[] fragmentData, CancellationToken ct = default)
        {
            // Check fragment Length.
            if (fragmentData.Length > 48)
            {
                LogEvent?.Invoke($"Fragment is too long");
                return false;
            }

            // Creat a frame, build data packet.
            Frame frame = new Frame { Flags = 0, OpCode = (byte)OpCode.VENDOR_FW_FRAGMENT_UPLOAD, Parameter = null, Data = fragmentData };
            byte[] data = BuildPacket(frame);

            // Unlike the other commands, this one is awaited through SendFragmentsData, which
            // honours the cancellation token, instead of a reply callback.
            return await HIDDeviceHandler.Instance.SendFragmentsData(data, ct);
        }


        public bool CheckVendorFwSignalResponse(byte[] response)
        {

            // check length
            if (response.Length < 7)
            {
                LogEvent?.Invoke($"Response too short");
                return false;
            }

            // check prefix
            byte[] expectedPrefix = { 0xAA, 0x55, 0x01, 0x03, 0x00, 0x1A };          // FLAGS -> 0x00
            if (!response.Take(6).SequenceEqual(expectedPrefix))
            {
                LogEvent?.Invoke("Error VendorFwSignal response");
                return false;
            }

            // Get check crc
            var inputCRCdata = response.Skip(4).Take(3).ToArray();
            ushort expectedCRC = (ushort)((response[8] << 8) | response[7]);
            ushort calculatedCRC = CRCUtil.ChecksumCalcCRC16(inputCRCdata);
            if (calculatedCRC != expectedCRC)
            {
                LogEvent?.Invoke("Validate CRC failed");
                return false;
            }

            byte statusCode = response[6];
            if (statusCode == 0x00) return true; // success !
            // Unrecognised non-zero codes get no specific message, but still reach the byte dump
            // below.
            if (statusCode == 0xFF) LogEvent?.Invoke("Validate fragments failed");
            if (statusCode == 0x55) LogEvent?.Invoke("Validate blocks failed");
            if (statusCode == 0xAA) LogEvent?.Invoke("Communication error, aborting transfer");
            
            if (statusCode != 0x00) {
                LogEvent?.Invoke($"[MyLog] error response:");
                foreach (var b in response) {
                    // Each byte is raised as its own LogEvent message, in hex.
                    LogEvent?.Invoke(b.ToString("X2") + " ");
                }
            }
            return false;

        }

        public byte[] BuildPacket(Frame frame)
        {
            // Length covers flags, op code, parameters and data, not the three header bytes or the
            // length byte itself. Example: a 13-byte parameter block gives 15.
            byte length = (byte)(2 + (frame.Parameter?.Length ?? 0) + (frame.Data?.Length ?? 0));

            if (length > 255) throw new ArgumentException("Length of data over 255");

            using (MemoryStream ms = new MemoryStream())
            {
                ms.WriteByte(0xAA);
                ms.WriteByte(0x55);
                ms.WriteByte(0x01);
                ms.WriteByte(length);
                ms.WriteByte(frame.Flags);
                ms.WriteByte(frame.OpCode);
                ms.Write(frame.Parameter);
                if (frame.Data != null)
                    ms.Write(frame.Data, 0, frame.Data.Length);

                // Calc check , crc16
                byte[] tempData = ms.ToArray();
                byte[] tempCalc = new byte[length];
                // The CRC16 input starts at offset 4, just after AA 55 01 and the length byte, and
                // runs for exactly the length bytes.
                Array.Copy(tempData, 4, tempCalc, 0, length); // Calc Flags | OpCode | Params | Data.
                ushort crcValue = CRCUtil.ChecksumCalcCRC16(tempCalc);

                // The CRC16 is appended little-endian, low byte first, matching how replies are
                // parsed in Ping and CheckVendorFwSignalResponse.
                ms.WriteByte((byte)(crcValue & 0xFF));
                ms.WriteByte((byte)((crcValue >> 8) & 0xFF));
                return ms.ToArray();
            }
        }

    }
}
