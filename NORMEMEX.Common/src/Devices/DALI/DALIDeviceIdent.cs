/*
 * Holds a device identity: a 64-bit GTIN that defaults to 0 and a serial number that defaults to
 * empty.
 */
using System;
using System.Runtime.CompilerServices;
using System.Security.AccessControl;
using System.Security.Policy;

namespace NORMEMEX.Common.Devices.DALI
{
    public class DALIDeviceIdent
    {
        public UInt64 GTIN { get; set; } = 0;
        public string SerialNumber { get; set; } = string.Empty;
    }
}
