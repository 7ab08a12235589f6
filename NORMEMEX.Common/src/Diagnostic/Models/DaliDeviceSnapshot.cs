/*
 * Holds what the diagnostics know about one control gear. Its list, dictionary and string members
 * start empty rather than null, so callers can add or read without null checks.
 */
using System.Collections.Generic;
namespace NORMEMEX.Common.Diagnostic.Models;

public class DaliDeviceSnapshot
{
    public int ShortAddress { get; set; }
    public byte StatusByte { get; set; }
    public ulong GTIN { get; set; }
    public List<int> GroupAddresses { get; set; } = new();
    public Dictionary<string, int> Variables { get; set; } = new();
    public string FirmwareVersion { get; set; } = string.Empty;
    public string HardwareVersion { get; set; } = string.Empty;
}
