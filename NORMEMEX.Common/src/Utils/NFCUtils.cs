using HidApi;
using MP02Iso15693;
using System;
using System.Linq;
using static NORMEMEX.Common.Protocols.HIDDeviceHandler;

namespace NORMEMEX.Common.Utils
{
    public class NFCUtils
    {

        /// <summary>
        /// Checks only the first four hex characters of the ID (two for NTAG), ignoring case.
        /// </summary>
        public static NFCManufactureType getNFCTagManufactureType(string tagId)
        {
            //https://en.wikipedia.org/wiki/Radio-frequency_identification#ISO/IEC_15963
             if (tagId.ToUpper().StartsWith("E002")) {
                return NFCManufactureType.STM;
            }
            else if(tagId.ToUpper().StartsWith("E01D")) {
                return NFCManufactureType.FUDANM;
            }else if(tagId.ToUpper().StartsWith("E005")){
                return NFCManufactureType.INFINEON;
            }else if(tagId.StartsWith("04")){
                // ISO14443-A UID whose first byte is NXP's code 0x04: an NTAG chip.
                return NFCManufactureType.NTAG;
            }

            return NFCManufactureType.UNKNOWN;
        }
    }
}
