/*
 * Flat record for one command exchanged with RigoCotHelper; GearType defaults to UNKNOWN, and
 * RigoCommandId 999 loads back as DAPC.
 */
using NORMEMEX.Common.Devices.DALI;

namespace NORMEMEX.Common.Devices.DALI;

public class RigoDaliSequenceItem
{
    public uint Index { get; set; }
    public uint RigoCommandId { get; set; }
    public byte Opcode { get; set; }
    public byte Param { get; set; }
    public AddressMode Mode { get; set; }
    public byte Target { get; set; }
    public uint DelayMs { get; set; }
    public DaliDevType.DevTypeEnumeration GearType { get; set; } = DaliDevType.DevTypeEnumeration.UNKNOWN;
}
