/*
 * Collects everything one diagnostic run produces for reporting: header fields, the result list,
 * the log and the device snapshots. The three severity counts are recomputed from Results on every
 * read, so they follow any later changes to that list.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace NORMEMEX.Common.Diagnostic.Models;

public class DiagnosticReport
{
    public string ProjectName { get; set; } = string.Empty;
    public string EngineerName { get; set; } = string.Empty;
    public DateTime DiagnosticDate { get; set; }
    public int TotalDevices { get; set; }
    public int GroupCount { get; set; }
    public List<DiagnosticResult> Results { get; set; } = new();
    public List<DaliLogEntry> Logs { get; set; } = new();
    public List<DaliDeviceSnapshot> DiscoveredDevices { get; set; } = new();
    public int CriticalCount => Results.Count(r => r.Severity == Severity.Critical);
    public int WarningCount => Results.Count(r => r.Severity == Severity.Warning);
    public int InfoCount => Results.Count(r => r.Severity == Severity.Info);
}
