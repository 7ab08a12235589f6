/*
 * Reads two diagnostic counters from a two-wire device and exposes them as bindable values.
 * Reading fetches one response through the protocol singleton, rebuilds each counter from four
 * bytes, and divides it by 3600. Writing, Validate and CheckAfterCompleting do no work.
 */
using NORMEMEX.Common.Config;
using NORMEMEX.Common.Protocols.TwoWire;
using System.Collections.Generic;
using NORMEMEX.Common.Utils;
using NORMEMEX.Interfaces;
using NORMEMEX.ViewModels.Interfaces;
using ReactiveUI.Fody.Helpers;

namespace NORMEMEX.ViewModels.TwoWire;

public class DiagnosticsViewModel : ViewModelBase, IFunction
{
    /// <summary>
    /// Always null for this function.
    /// </summary>
    public byte? Bit => null;

    public string? MapAddress { get; set; }

    [Reactive]
    public double? SystemOnTime { get; set; }

    [Reactive]
    public double? TotalLampOnTime { get; set; }

    public FunctionNames FunctionName => FunctionNames.Diagnostices;
    [Reactive]
    public bool IsChecked { get; set; }

    /// <summary>
    /// Parameters to write when the function is triggered; none are needed for diagnostics.
    /// </summary>
    /// <returns></returns>
    public List<ParamItemType> Writing()
    {
        return new List<ParamItemType>();
    }

    public bool Reading(ReadingParameters item)
    {
        var resp = TwoWireProtocol.Instance.ReadDiagnostic();
        // The fields go in order from _0 to _3, and BytesToLong receives them with its flag set to
        // false.
        var bytesSystemOnTime = new byte[] { resp.system_on_time_0, resp.system_on_time_1, resp.system_on_time_2, resp.system_on_time_3, };
        var intSystemOnTime = CommonUtils.BytesToLong(bytesSystemOnTime, false);
        // Dividing by 3600.0 keeps any fraction: a count of 5400 gives 1.5.
        SystemOnTime = intSystemOnTime / 3600.0;

        var bytesLampOnTime = new byte[] { resp.lamp_on_time_0, resp.lamp_on_time_1, resp.lamp_on_time_2, resp.lamp_on_time_3, };
        var intLampOnTime = CommonUtils.BytesToLong(bytesLampOnTime, false);
        TotalLampOnTime = intLampOnTime / 3600.0;

        // Always returns true; any exception from ReadDiagnostic is not caught here.
        return true;
    }
    /// <summary>
    /// Validation before trigger a function.
    /// </summary>
    /// <returns></returns>
    public ValidationMessage Validate()
    {
        return new ValidationMessage
        {
            IsValid = true
        };
    }

    /// <summary>
    /// Check the status right after writing.
    /// </summary>
    /// <returns></returns>
    public string CheckAfterCompleting()
    {
        return string.Empty;
    }

    [Reactive]
    public bool IsSupport { get; set; }

    public DiagnosticsViewModel()
    {
        // Every new instance starts out checked.
        IsChecked = true;
    }
}
