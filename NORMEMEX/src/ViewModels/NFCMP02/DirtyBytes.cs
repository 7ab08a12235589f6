/*
 * Implements a device function whose write step builds a bitmask from every function service that
 * is checked, supported and has a bit position. The mask is then sent over the two-wire protocol
 * as four bytes, least significant first, and WriteDirtyByteCheck is always sent before it. After
 * completion, both the dirty byte and its check are read back. Reading and validation succeed
 * without any device traffic, and Writing always returns an empty list.
 */
using NORMEMEX.Common.Config;
using NORMEMEX.Common.Protocols.TwoWire;
using NORMEMEX.Interfaces;
using NORMEMEX.ViewModels.Interfaces;
using System;
using System.Collections.Generic;

namespace NORMEMEX.ViewModels.NFCMP02
{
    public class DirtyBytes : IFunction
    {
        public FunctionNames FunctionName { get => FunctionNames.DirtyBytes; }
        /// <summary>
        /// A null Bit keeps this entry out of the mask that its own Writing builds.
        /// </summary>
        public byte? Bit => null;

        public bool IsChecked { get; set; } = true;
        public bool IsSupport { get; set; } = true;

        public string MapAddress { get => throw new NotSupportedException(); set => throw new NotSupportedException(); }

        public string CheckAfterCompleting()
        {
            TwoWireProtocol.Instance.ReadDirtyByte();
            TwoWireProtocol.Instance.ReadDirtyByteCheck();
            return string.Empty;
        }

        public bool Reading(ReadingParameters item)
        {
            return true;
        }

        public ValidationMessage Validate()
        {
            return new ValidationMessage { IsValid = true };
        }

        public List<ParamItemType> Writing()
        {
            TwoWireProtocol.Instance.WriteDirtyByteCheck();
            int dirtyBits = 0;
            foreach (var nfcFunc in App.ServiceProvider.GetFunctionServices())
            {
                // A function with Bit 3 sets 1 << 3 = 0x08, and functions sharing a bit position
                // simply OR into the same bit.
                if ((nfcFunc as IFunction).IsChecked && (nfcFunc as IFunction).IsSupport && (nfcFunc as IFunction).Bit.HasValue)
                    dirtyBits |= (1 << (nfcFunc as IFunction).Bit.Value);
            }
            // Passing false gives little-endian order, so a mask of 0x00000105 becomes { 0x05,
            // 0x01, 0x00, 0x00 }.
            byte[] _set = DirtyBytes.SplitIntTo4Bytes(dirtyBits, false);

            TwoWireProtocol.Instance.WriteDirtyBytes(_set);
            return new List<ParamItemType>() { };
        }

        /// <summary>
        /// Shifts out each byte of the int from most to least significant, then returns them in
        /// that order or reversed.
        /// </summary>
        public static byte[] SplitIntTo4Bytes(int value, bool isBigEndian = true)
        {
            byte[] bytes = new byte[4];

            byte b0 = (byte)((value >> 24) & 0xFF);
            byte b1 = (byte)((value >> 16) & 0xFF);
            byte b2 = (byte)((value >> 8) & 0xFF);
            byte b3 = (byte)(value & 0xFF);

            if (isBigEndian)
            {
                bytes = new byte[] { b0, b1, b2, b3 };
            }
            else
            {
                bytes = new byte[] { b3, b2, b1, b0 };
            }
            return bytes;
        }
    }
}
