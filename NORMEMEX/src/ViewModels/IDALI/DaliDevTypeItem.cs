/*
 * Holds one DALI device type entry with a display name, an enumeration value and an index.
 */
using System;
using static NORMEMEX.Common.Devices.DALI.DaliDevType;

namespace NORMEMEX.ViewModels.IDALI;

public class DaliDevTypeItem
{
    public string Name { get; set; } = String.Empty;
    public DevTypeEnumeration Type { get; set; }
    public int Index { get; set; }
}
