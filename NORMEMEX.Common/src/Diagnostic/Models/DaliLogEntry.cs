/*
 * One entry in a DALI diagnostic log: either a timestamped frame or a step/result line, with a
 * fault flag. HexString renders Data as space-separated uppercase hex, so {0xFF, 0x05} becomes "FF
 * 05". EntryType defaults to Tx, so IsStep is false unless it is set.
 */
using System;
namespace NORMEMEX.Common.Diagnostic.Models;

public class DaliLogEntry
{
    public DateTime Timestamp { get; set; }
    public DaliLogDirection Direction { get; set; }
    public byte[] Data { get; set; } = Array.Empty<byte>();
    public string HexString => BitConverter.ToString(Data).Replace("-", " ");
    public string Description { get; set; } = string.Empty;
    public DaliLogEntryType EntryType { get; set; } = DaliLogEntryType.Tx;
    public bool IsStep => EntryType == DaliLogEntryType.Step;
    public bool IsFault { get; set; }

    public DaliLogEntry() { }

    public DaliLogEntry(DateTime timestamp, DaliLogDirection direction, byte[] data)
    {
        Timestamp = timestamp;
        Direction = direction;
        Data = data;
    }
}
