/*
 * Holds one row of a burn report as a view model whose properties raise change notifications, and
 * can render that row as a single text line.
 */
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using System;

namespace NORMEMEX.ViewModels.Tools.Models;

public class BurnReportItem : ViewModelBase
{
    [Reactive] public Guid TaskID { get; set; }

    [Reactive] public string TaskName { get; set; }

    [Reactive] public string TargetDevice { get; set; }

    [Reactive] public int Index { get; set; }

    [Reactive] public string Timestamp { get; set; }

    [Reactive] public string IDD { get; set; }

    [Reactive] public string Result { get; set; }

    [Reactive] public bool Success { get; set; }

    [Reactive] public string Reason { get; set; }

    /// <summary>
    /// Builds semicolon-separated Key:Value pairs; TargetDevice and Success are left out of the
    /// text.
    /// </summary>
    public string Print()
    {
        return $"Index:{Index};IDD:{IDD};TaskID:{TaskID};TaskName:{TaskName};Timestamp:{Timestamp};Result:{Result};Reason:{Reason}";
    }

    /// <summary>
    /// Strings start empty rather than null; TaskID stays Guid.Empty and Index stays 0.
    /// </summary>
    public BurnReportItem()
    {
        TaskName = string.Empty;
        TargetDevice = string.Empty;
        Timestamp = string.Empty;
        IDD = string.Empty;
        Result = string.Empty;
        Success = false;
        Reason = string.Empty;
    }
}
