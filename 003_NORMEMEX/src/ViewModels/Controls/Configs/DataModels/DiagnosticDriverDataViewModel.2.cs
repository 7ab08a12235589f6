using ReactiveUI.Fody.Helpers;
using System.Reactive;

namespace NORMEMEX.ViewModels.Controls.Configs.DataModels;

/// <summary>
/// Counters are kept as display text, so no unit conversion happens here; the class does not derive
/// from ReactiveObject.
/// </summary>
public class DiagnosticDriverDataViewModel {


    [Reactive]
    public string? OperatingTime { get; set; }

    [Reactive]
    public string? SupplyOverVoltage { get; set; }

    [Reactive]
    public string? StartCounter { get; set; }

    [Reactive]
    public string? SupplyOverVoltageCounter { get; set; }



}
