/*
 * Nests the byte-backed InterfaceType enum: NFC is 1, TwoWire is 2.
 */
using System;
using System.Runtime.Versioning;

namespace NORMEMEX.Common.Protocols
{
    public class HIDCommand 
    {
        public enum InterfaceType: Byte {
            NFC = 1, 
            TwoWire = 2
        }
    }
}
