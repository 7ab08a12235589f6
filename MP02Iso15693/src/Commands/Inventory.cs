/*
 * Builds the reader's inventory request and reduces its reply to a compact byte payload.
 * BuildCommand hands the shared frame builder one fixed parameter byte. ParseResponse reads the
 * status byte at index 4, the DSFID at 5 and eight UID bytes from index 6. It packs the DSFID
 * followed by the reversed UID into nine bytes, which MP02Sdk.Inventory turns back into a TagInfo.
 */
using MP02Iso15693.Models;
using System;
using System.Collections.Generic;
using System.Linq;

namespace MP02Iso15693.Commands
{
    /// <summary>
    /// Inventory command implementation
    /// </summary>
    class Inventory : CommandBase
    {
        public const byte CODE = 0x01;

        public Inventory()
        {
            CommandCode = CODE;
        }

        #region CommandBase

        public override byte[] BuildCommand(byte flags, byte[]? uid = null, byte[]? param = null)
        {
            // The uid and param arguments are ignored. The request body is flags, code, 0x00, so
            // the length byte becomes 3.
            return BuildFrame(flags, CommandCode, null, new byte[1] { 0x00 });
        }

        public override CommandResponse ParseResponse(byte[] response)
        {
            if (response.Length < 1) return CommandResponse.Error(ErrorCode.UnknownError, "Empty response");
            if (response.Length < 10) return CommandResponse.Error(ErrorCode.UnknownError, $"Response too short");

            byte flags = response[4];

            // Only status 0x01 counts as failure here, while CommandBase.IsErrorResponse treats
            // any nonzero status as an error.
            if (flags == 0x01)
            {
                return CommandResponse.Error(ErrorCode.UnknownError);
            }
            else
            {
                byte dsfid = response[5];

                var uid = new byte[8];
                Array.Copy(response, 6, uid, 0, 8);
                Array.Reverse(uid);

                var tagInfo = new TagInfo
                {
                    UID = uid,
                    DSFID = dsfid,
                    AFI = 0
                };

                return CommandResponse.Success(ObjectToBytes(tagInfo));
            }
        }

        private static byte[] ObjectToBytes(TagInfo tagInfo)
        {
            // Layout is DSFID at index 0 and the already reversed UID at indexes 1 to 8.
            byte[] data = new byte[1 + 8]; // DSFID (1 byte) + UID (8 bytes)
            data[0] = tagInfo.DSFID;
            tagInfo.UID.CopyTo(data, 1);

            return data;
        }
        #endregion
    }
}
