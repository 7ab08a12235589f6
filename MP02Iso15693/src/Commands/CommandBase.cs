using MP02Iso15693.Protocols;
using System;
using System.Collections.Generic;
using System.Linq;

namespace MP02Iso15693.Commands
{
    /// <summary>
    /// Base class for all ISO15693 commands
    /// </summary>
  internal abstract class CommandBase
    {
        /// <summary>
        /// Build command frame
        /// </summary>
        /// <param name="flags">Command flags</param>
        /// <param name="commandCode">Command code</param>
        /// <param name="uid">Optional UID (8 bytes)</param>
        /// <param name="param">Optional parameters</param>
        /// <returns>Complete command frame</returns>
        protected static byte[] BuildFrame(byte flags, byte commandCode, byte[]? uid = null, byte[]? param = null)
        {
            // The uid argument is never added to the frame, so every command is sent without an
            // address.
            var request = new List<byte>
            {
                flags,
                commandCode
            };


            if (param != null) request.AddRange(param);

            // The length counts flags, command code and parameters only; Inventory's frame has a
            // length of 3.
            var requestLength = request.Count;

            // Each Insert at index 0 puts the header in reverse order, so the frame starts AA, 15,
            // flag, length.
            request.Insert(0, Convert.ToByte(requestLength));

            //Top/Front
            request.Insert(0, AppConfig.TopOrFrontFlag);

            //REQ_RSP(21)
            request.Insert(0, 0x15);

            //AA
            request.Insert(0, 0xAA);

            var crcData = new byte[requestLength];
            // With the four header bytes in front, the CRC span starts at index 4 and covers
            // exactly requestLength bytes.
            Array.Copy(request.ToArray(), 4, crcData, 0, requestLength);
            var crc = MP02CRC.ChecksumCalcCRC16(crcData);
            request.Add((byte)(crc & 0xFF)); // CRC_LO
            request.Add((byte)((crc >> 8) & 0xFF));  // CRC_HI

            return [.. request];
        }

        /// <summary>
        /// Parse command response
        /// </summary>
        /// <param name="response">Response data</param>
        /// <returns>Parsed response</returns>
        public abstract CommandResponse ParseResponse(byte[] response);

        /// <summary>
        /// Build command data
        /// </summary>
        /// <returns>Command frame</returns>
        public abstract byte[] BuildCommand(byte flags, byte[]? uid = null, byte[]? param = null);

        /// <summary>
        /// Command code for this command
        /// </summary>
        public byte CommandCode { get; protected set; }

        /// <summary>
        /// Check if response is error response
        /// </summary>
        public static bool IsErrorResponse(byte[] response)
        {
            // A reply too short to hold the status byte counts as an error.
            if (response.Length < 5) return true;

            // Byte 4 is the status byte; anything other than zero counts as an error.
            return response[4] != 0x00;
        }

        /// <summary>
        /// Get error code from response
        /// </summary>
        public static ErrorCode? GetErrorCode(byte[] response)
        {
            if (response.Length < 6) return null;

            if (IsErrorResponse(response))
                return (ErrorCode)response[5];

            return null;
        }
    }
}
