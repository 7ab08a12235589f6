/*
 * Exposes the reader's ISO15693 tag operations as a COM-visible object. Each tag method builds its
 * frame with a command class and sends it through SendCommand to the shared HIDDeviceHandler. It
 * then parses the reply with the same command object and maps the outcome to a bool, a TagInfo
 * array or a MemoryBlock. Exceptions caught inside the command methods go to
 * CommunicationErrorOccurred, and replies parsed as failures go to CommandErrorOccurred.
 * DataReceived fires for every reply callback from the handler. SetTopOrFront changes a static
 * flag, so it alters every later frame from any instance.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using MP02Iso15693.Commands;
using MP02Iso15693.Models;
using MP02Iso15693.Protocol;
using MP02Iso15693.Protocols;

namespace MP02Iso15693
{
    /// <summary>
    /// MP02 SDK main class
    /// </summary>
    [ComVisible(true)]
    [Guid("F5A9B7CD-1234-5678-90AB-CDEF12345678")]
    [ClassInterface(ClassInterfaceType.None)]
    [ProgId("MP02Sdk.MP02Device")]
    public class MP02Sdk : IMP02Sdk, IDisposable
    {
        /// <summary>
        /// Comes from the shared singleton, so every MP02Sdk object works through one device handle
        /// and one DeviceList.
        /// </summary>
        private readonly HIDDeviceHandler _hidHandler;
        private bool _disposed;

        /// <summary>
        /// Delegate for transparent control
        /// </summary>
        /// <param name="data"></param>
        public delegate void SendDataDelegate(byte[] data);

        /// <summary>
        /// transparent Send data Event
        /// </summary>
        [field: NonSerialized]
        public event SendDataDelegate? DataSent;

        /// <summary>
        /// transparent Receive data Event
        /// </summary>
        [field: NonSerialized]
        public event SendDataDelegate? DataReceived;

        /// <summary>
        /// Communication error event
        /// </summary>
        [field: NonSerialized]
        public event EventHandler<Exception>? CommunicationErrorOccurred;

        /// <summary>
        /// Command execution error event
        /// </summary>
        [field: NonSerialized]
        public event EventHandler<Exception>? CommandErrorOccurred;

        /// <summary>
        /// Device connected state
        /// </summary>
        public bool IsConnected => _hidHandler.IsDeviceConnected;

        /// <summary>
        /// Constructor
        /// </summary>
        public MP02Sdk()
        {
            _hidHandler = HIDDeviceHandler.Instance;
        }

        /// <summary>
        /// Connect to device
        /// </summary>
        /// <returns>Connection success status</returns>
        public bool Connect()
        {
            try
            {
                // Connected means the scan left at least one matching device in DeviceList.
                // Reading IsDeviceConnected also opens the first of them.
                _hidHandler.ScanDevices(true);
                return _hidHandler.IsDeviceConnected;
            }
            catch (Exception ex)
            {
                CommunicationErrorOccurred?.Invoke(this, ex);
                return false;
            }
        }

        /// <summary>
        /// Inventory command - Scan for tags
        /// Returns: Array of TagInfo or empty array if no tags found
        /// </summary>
        public TagInfo[] Inventory()
        {
            var tags = new List<TagInfo>();
            try
            {
                var command = new Inventory();
                // Flags 0 are passed and BuildCommand ignores its other arguments. With the
                // default flag byte 0x01 the frame is AA 15 01 03 00 01 00 followed by the CRC low
                // and high bytes.
                var data = command.BuildCommand(0);
                var response = SendCommand(data);
                // DataSent fires after the exchange has already finished, and this is the only
                // command method that raises it.
                DataSent?.Invoke(data);
                // A missing or empty reply gives an empty array without raising either error
                // event.
                if (response == null || response.Length == 0) return tags.ToArray();
                // ParseResponse yields at most one tag, so the returned array holds zero or one
                // element.
                var result = command.ParseResponse(response);

                if (result.IsSuccess && result.Data != null)
                {
                    // ParseTagInfo reads the nine-byte payload Inventory packed: DSFID at index 0,
                    // UID at 1 to 8.
                    var tagInfo = ParseTagInfo(result.Data);
                    if (tagInfo != null)
                        tags.Add(tagInfo);
                }
                else if (!result.IsSuccess)
                {
                    // The error code's enum name becomes the exception message. A failed result
                    // without a code reports Unknown error.
                    CommandErrorOccurred?.Invoke(this, new Exception(result.ErrorCode?.ToString() ?? "Unknown error"));
                }
            }
            catch (Exception ex)
            {
                CommunicationErrorOccurred?.Invoke(this, ex);
            }

            return tags.ToArray();
        }

        /// <summary>
        /// StayQuiet command - Put tag in quiet state
        /// </summary>
        /// <param name="uid">Tag UID (8 bytes)</param>
        /// <returns>Operation success status</returns>
        public bool StayQuiet(byte[] uid)
        {
            try
            {
                var command = new StayQuiet();
                var data = command.BuildCommand(uid);
                var response = SendCommand(data);
                // SendCommand returns null both for a transport failure and for an empty reply, so
                // either gives false without raising an event.
                if (response == null) return false;
                var result = command.ParseResponse(response);
                if (!result.IsSuccess)
                {
                    // Unlike Inventory, a failure here both raises the event and returns false to
                    // the caller.
                    CommandErrorOccurred?.Invoke(this, new Exception(result.ErrorCode?.ToString() ?? "Unknown error"));
                }

                return result.IsSuccess;
            }
            catch (Exception ex)
            {
                CommunicationErrorOccurred?.Invoke(this, ex);
                return false;
            }
        }

        /// <summary>
        /// Read Single Block command
        /// </summary>
        /// <param name="uid">Tag UID (8 bytes)</param>
        /// <param name="blockAddress">Memory block address</param>
        /// <param name="includeLockStatus">Include lock bit in response</param>
        /// <returns>MemoryBlock with data or null if failed</returns>
        public IMemoryBlock? ReadSingleBlock(byte[] uid, byte blockAddress, bool includeLockStatus = true)
        {
            // This object is returned on every path, so callers get an empty Data array rather
            // than null when the exchange fails.
            var memoryBlockCom = new MemoryBlock();
            // BlockNumber keeps the caller's number, recorded before the address mapping.
            // ConverToBlockAddress returns its input unchanged.
            memoryBlockCom.BlockNumber = blockAddress;
            blockAddress = ConverToBlockAddress(blockAddress);
            try
            {
                var command = new ReadSingleBlock();
                var data = command.BuildCommand(uid, blockAddress);
                var response = SendCommand(data);
                // With no reply, the block comes back with empty Data and IsLocked false.
                if (response == null || response.Length == 0) return memoryBlockCom;
                var result = command.ParseResponse(response);

                // Fewer than five payload bytes leaves Data empty. That happens silently when the
                // result is a success.
                if (result.IsSuccess && result.Data is not null && result?.Data?.Length >= 5)
                {
                    // Only bit 0 of the first payload byte is read, so a first byte of 0x01 or
                    // 0x03 both give IsLocked true and 0x02 gives false.
                    memoryBlockCom.IsLocked = (result.Data[0] & 0x01) != 0;

                    // Data at index 1-4
                    memoryBlockCom.Data = new byte[4];
                    Array.Copy(result.Data, 1, memoryBlockCom.Data, 0, 4);
                    // Reversed so the byte received last comes first: payload bytes 11 22 33 44
                    // after the flag byte become Data 44 33 22 11.
                    Array.Reverse(memoryBlockCom.Data);
                }
                else if (!result.IsSuccess)
                {
                    CommandErrorOccurred?.Invoke(this, new Exception(result.ErrorCode?.ToString() ?? "Unknown error"));
                }
            }
            catch (Exception ex)
            {
                CommunicationErrorOccurred?.Invoke(this, ex);
            }

            return memoryBlockCom;
        }

        /// <summary>
        /// Write Single Block command
        /// </summary>
        /// <param name="uid">Tag UID (8 bytes)</param>
        /// <param name="blockAddress">Memory block address</param>
        /// <param name="data">Data to write (4 bytes)</param>
        /// <returns>Operation success status</returns>
        public bool WriteSingleBlock(byte[] uid, byte blockAddress, byte[] data)
        {
            try
            {
                var command = new WriteSingleBlock();
                blockAddress = ConverToBlockAddress(blockAddress);
                // The four data bytes go to the command in the caller's order, and the command
                // builds the frame from the mapped address.
                var commandData = command.BuildCommand(uid, blockAddress, data);
                var response = SendCommand(commandData);
                // A null reply covers both transport failure and an empty response, and neither
                // raises an event here.
                if (response == null) return false;
                var result = command.ParseResponse(response);
                if (!result.IsSuccess)
                {
                    CommandErrorOccurred?.Invoke(this, new Exception(result.ErrorCode?.ToString() ?? "Unknown error"));
                }

                return result.IsSuccess;
            }
            catch (Exception ex)
            {
                CommunicationErrorOccurred?.Invoke(this, ex);
                return false;
            }
        }

        /// <summary>
        /// Read Multiple Blocks command
        /// </summary>
        /// <param name="uid">Tag UID (8 bytes)</param>
        /// <param name="startBlockAddress">Starting memory block address</param>
        /// <param name="blockCount">Number of blocks to read</param>
        /// <param name="includeLockStatus">Include lock bit in response</param>
        /// <returns>MemoryBlock with combined data or null if failed</returns>
        public IMemoryBlock? ReadMultipleBlocks(byte[] uid, byte startBlockAddress, byte blockCount, bool includeLockStatus = true)
        {
            var memoryBlockCom = new MemoryBlock();
            // BlockNumber records the starting block as given, before address mapping.
            memoryBlockCom.BlockNumber = startBlockAddress;
            try
            {
                var command = new ReadMultipleBlocks();
                startBlockAddress = ConverToBlockAddress(startBlockAddress);
                var data = command.BuildCommand(uid, startBlockAddress, blockCount);
                var response = SendCommand(data);
                if (response == null || response.Length == 0) return memoryBlockCom;
                var result = command.ParseResponse(response);

                // A payload of two to four bytes passes this test but leaves Data empty, with no
                // event raised.
                if (result.IsSuccess && result.Data != null && result.Data.Length > 1)
                {
                    if (result.Data.Length >= 5)
                    {
                        // Data[3] is read as a length that counts one leading byte plus the block
                        // bytes. The copy therefore starts at index 5 and takes totalLength - 1
                        // bytes, so a value of 9 gives 8 bytes, two 4-byte blocks. If the payload
                        // is shorter than 5 + dataLen, Array.Copy throws and the catch reports a
                        // communication error.
                        var totalLength = result.Data[3];
                        byte actualBlockCount = (byte)((totalLength - 1) / 4);

                        // Data
                        int dataLen = totalLength - 1;
                        // A length byte of 0 or 1 makes dataLen zero or negative, so Data is set
                        // to an empty array.
                        if (dataLen > 0)
                        {
                            memoryBlockCom.Data = new byte[dataLen];
                            // The bytes keep reply order, without the per-block reversal
                            // ReadSingleBlock applies, and no lock status is extracted.
                            Array.Copy(result.Data, 5, memoryBlockCom.Data, 0, dataLen);
                        }
                        else
                        {
                            memoryBlockCom.Data = [];
                        }
                    }
                    
                }
                else if (!result.IsSuccess)
                {
                    CommandErrorOccurred?.Invoke(this, new Exception(result.ErrorCode?.ToString() ?? "Unknown error"));
                }
            }
            catch (Exception ex)
            {
                CommunicationErrorOccurred?.Invoke(this, ex);
            }
            return memoryBlockCom;
        }

        /// <summary>
        /// Write Multiple Blocks command
        /// </summary>
        /// <param name="uid">Tag UID (8 bytes)</param>
        /// <param name="startBlockAddress">Starting memory block address</param>
        /// <param name="blockCount">Number of blocks to write</param>
        /// <param name="data">Data to write (blockCount * 4 bytes)</param>
        /// <returns>Operation success status</returns>
        public bool WriteMultipleBlocks(byte[] uid, byte startBlockAddress, byte blockCount, byte[] data)
        {
            // Write each block individually
            for (int i = 0; i < blockCount; i++)
            {
                byte[] blockData = new byte[4];
                int offset = i * 4;
                   
                // Block i takes bytes 4i to 4i+3. With blockCount 3 and a 10-byte array, blocks 0
                // and 1 are written and the loop stops at block 2 (offset 8 + 4 > 10), still
                // returning true.
                if (offset + 4 <= data.Length)
                    Array.Copy(data, offset, blockData, 0, 4);
                else
                    break;
          

                // Each block is a separate exchange, and the first failure stops the loop with
                // earlier blocks already written. The byte cast wraps the address, so start 255
                // with i = 1 targets block 0.
                if (!WriteSingleBlock(uid, (byte)(startBlockAddress + i), blockData))
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Lock Block command (Write&Lock)
        /// </summary>
        /// <param name="uid">Tag UID (8 bytes) or null for addressed mode</param>
        /// <param name="blockAddress">Memory block address to lock</param>
        /// <returns>Operation success status</returns>
        public bool LockBlock(byte[] uid, byte blockAddress)
        {
            try
            {
                var command = new LockBlock();
                blockAddress = ConverToBlockAddress(blockAddress);
                // The uid is passed to the command as given, together with the mapped block
                // address.
                var data = command.BuildCommand(uid, blockAddress);
                var response = SendCommand(data);
                // A null reply returns false without raising any event.
                if (response == null) return false;
                var result = command.ParseResponse(response);
                if (!result.IsSuccess)
                {
                    CommandErrorOccurred?.Invoke(this, new Exception(result.ErrorCode?.ToString() ?? "Unknown error"));
                }

                return result.IsSuccess;
            }
            catch (Exception ex)
            {
                CommunicationErrorOccurred?.Invoke(this, ex);
                return false;
            }
        }

        /// <summary>
        /// Reset To Ready command
        /// </summary>
        /// <param name="uid">Tag UID (8 bytes) or null</param>
        /// <returns>Operation success status</returns>
        public bool ResetToReady(byte[] uid = null)
        {
            try
            {
                var command = new ResetToReady();
                // The uid defaults to null, and that null goes straight to the command's
                // BuildCommand.
                var data = command.BuildCommand(uid);
                var response = SendCommand(data);
                if (response == null) return false;
                var result = command.ParseResponse(response);
                if (!result.IsSuccess)
                {
                    CommandErrorOccurred?.Invoke(this, new Exception(result.ErrorCode?.ToString() ?? "Unknown error"));

                }

                return result.IsSuccess;
            }
            catch (Exception ex)
            {
                CommunicationErrorOccurred?.Invoke(this, ex);
                return false;
            }
        }

        /// <summary>
        /// Select command
        /// </summary>
        /// <param name="uid">Tag UID (8 bytes)</param>
        /// <returns>Operation success status</returns>
        public bool Select(byte[] uid)
        {
            try
            {
                var command = new Select();
                // As with the other single-exchange commands, parsing happens only when
                // SendCommand returned a non-empty reply.
                var data = command.BuildCommand(uid);
                var response = SendCommand(data);
                if (response == null) return false;
                var result = command.ParseResponse(response);
                if (!result.IsSuccess)
                {
                    CommandErrorOccurred?.Invoke(this, new Exception(result.ErrorCode?.ToString() ?? "Unknown error"));

                }

                return result.IsSuccess;
            }
            catch (Exception ex)
            {
                CommunicationErrorOccurred?.Invoke(this, ex);
                return false;
            }
        }

        /// <summary>
        /// Write AFI command
        /// </summary>
        /// <param name="uid">Tag UID (8 bytes) or null for addressed mode</param>
        /// <param name="afi">AFI value</param>
        /// <returns>Operation success status</returns>
        public bool WriteAfi(byte[] uid, byte afi)
        {
            try
            {
                var command = new WriteAfi();
                // The AFI value goes to the command unchanged alongside the uid.
                var data = command.BuildCommand(uid, afi);

                var response = SendCommand(data);
                if (response == null) return false;
                var result = command.ParseResponse(response);
                if (!result.IsSuccess)
                {
                    CommandErrorOccurred?.Invoke(this, new Exception(result.ErrorCode?.ToString() ?? "Unknown error"));

                }

                return result.IsSuccess;
            }
            catch (Exception ex)
            {
                CommunicationErrorOccurred?.Invoke(this, ex);
                return false;
            }
        }

        /// <summary>
        /// Lock AFI command
        /// </summary>
        /// <param name="uid">Tag UID (8 bytes) or null for addressed mode</param>
        /// <returns>Operation success status</returns>
        public bool LockAfi(byte[] uid = null)
        {
            try
            {
                var command = new LockAfi();
                // The uid defaults to null here as well, and whatever BuildCommand makes of it is
                // sent as is.
                var data = command.BuildCommand(uid);
                var response = SendCommand(data);
                if (response == null) return false;
                var result = command.ParseResponse(response);
                if (!result.IsSuccess)
                {
                    CommandErrorOccurred?.Invoke(this, new Exception(result.ErrorCode?.ToString() ?? "Unknown error"));

                }

                return result.IsSuccess;
            }
            catch (Exception ex)
            {
                CommunicationErrorOccurred?.Invoke(this, ex);
                return false;
            }
        }

        /// <summary>
        /// Transparent command - Send raw ISO15693 command
        /// </summary>
        /// <param name="data">Raw command data</param>
        /// <returns>Transparant success status</returns>
        public bool TransparentCommand(byte[] data)
        {
            // The caller's bytes are wrapped in the reader's frame without any command class, and
            // only the status byte is checked. The reply itself reaches callers only through
            // DataReceived.
            if (data == null || data.Length == 0) return false;
            // The length counts the 0xFF marker plus the payload. For data 12 34 the length byte
            // is 3, the CRC covers FF 12 34, and the frame is AA 15 <flag> 03 FF 12 34 followed by
            // CRC low and high.
            int cmdBytesLen = data.Length + 1;

            List<byte> commandbytes = new List<byte>();
            commandbytes.Add(0xAA);
            commandbytes.Add(0x15);
            commandbytes.Add(AppConfig.TopOrFrontFlag);
            // A payload of 255 bytes or more pushes the length past 255, and Convert.ToByte throws
            // an OverflowException that this method does not catch.
            commandbytes.Add(Convert.ToByte(cmdBytesLen));
            // 0xFF takes the place BuildFrame gives the flags byte, and it is included in both the
            // length and the CRC.
            commandbytes.Add(0xFF);

            commandbytes.AddRange(data);

            byte[] txdata = new byte[cmdBytesLen];
            // Index 4 skips the header AA, 15, flag and length, so the CRC spans exactly the
            // counted bytes, matching BuildFrame.
            Array.Copy(commandbytes.ToArray(), 4, txdata, 0,
              cmdBytesLen);
            ushort crcValue = MP02CRC.ChecksumCalcCRC16(txdata);

            commandbytes.Add((byte)(crcValue & 0xFF));
            commandbytes.Add((byte)((crcValue >> 8) & 0xFF));
            var respData = SendCommand(commandbytes.ToArray());

            if (respData == null || respData.Length == 0) return false;

            // Index 4 is the status byte. A reply shorter than five bytes makes this indexing
            // throw, and there is no try block here.
            if (respData[4] != 0x00)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// 设置上下标志
        /// 0x00 顶部
        /// 0x01 正面（默认）
        /// </summary>
        /// <param name="flag"></param>
        public void SetTopOrFront(byte flag)
        {
            // The flag is static in AppConfig, so the change applies to frames built by every
            // MP02Sdk instance from now on.
            AppConfig.TopOrFrontFlag = flag;
        }

        #region Private Methods

        private byte[] SendCommand(byte[] data)
        {
            byte[] response = null;
            // SendData invokes the callback before it returns, so response is already set when
            // checked below. DataReceived fires even for the empty array passed on failure.
            var result = _hidHandler.SendData(data, rsp =>
            {
                response = rsp;
                DataReceived?.Invoke(rsp);
            },200);

            // Failure, a missing reply and an empty reply all collapse to null, so callers cannot
            // tell them apart.
            if (!result || response is null || response.Length == 0)
                return null;

            return response;
        }

        /// <summary>
        /// Map block number to block address
        /// </summary>
        /// <param name="intValue">Block number</param>
        /// <returns>Block address</returns>
        private byte ConverToBlockAddress(byte intValue) {  return intValue; }

        private static TagInfo? ParseTagInfo(byte[] data)
        {
            // A payload under nine bytes yields null, and Inventory then returns an empty array.
            if (data.Length < 9) return null;

            var uid = new byte[8];
            Array.Copy(data, 1, uid, 0, 8);
            // Inventory already reversed the UID when packing the payload, so reversing again
            // restores the byte order the reader sent. AFI is left at its default of 0.
            Array.Reverse(uid);
            return new TagInfo
            {
                UID = uid,
                DSFID = data[0],
            };

        }

        #endregion

        #region IDisposable

        /// <summary>
        /// Only sets the flag. The shared handler and any device it holds stay open.
        /// </summary>
        public void Dispose()
        {
            if (!_disposed)
            {
                _disposed = true;
            }
        }

        #endregion
    }
}
