/*
 * Groups three read-only diagnostic view models, for driver, light source and luminaire data,
 * under one subpage that starts out unsupported. It takes part in the subpage parameter flow only
 * in form: parameter items passed to Update are ignored, and GetParams contributes nothing to
 * write.
 */
using ReactiveUI.Fody.Helpers;
using LiveChartsCore;
using Avalonia.Collections;
using LiveChartsCore.SkiaSharpView;

using NORMEMEX.Common.Config;
using NORMEMEX.Common.Constants;
using NORMEMEX.Common.Mapping;

using NORMEMEX.Common.Helpers;
using NORMEMEX.ViewModels.Controls.Models;
using NORMEMEX.ViewModels.Controls.Configs.DataModels;
using NORMEMEX.ViewModels.Common;
using NORMEMEX.ViewModels.Interfaces;
using NORMEMEX.Common.Products;

namespace NORMEMEX.ViewModels.Controls.Configs;

public class DiagnosticsAndMaintenanceSubpageViewModel : ViewModelBase, ISubpageViewModel
{
    [Reactive]
    public bool IsSupport { get; set; }

    [Reactive]
    public DiagnosticDriverDataViewModel DiagnosticDriverDataViewModel { get; set; }

    [Reactive]
    public DiagnosticLightSourceDataViewModel DiagnosticLightSourceDataViewModel { get; set; }

    [Reactive]
    public DiagnosticLuminaireDataViewModel DiagnosticLuminaireDataViewModel { get; set; }

    /// <summary>
    /// The three child view models are created once here and kept unless they are replaced through
    /// their setters.
    /// </summary>
    public DiagnosticsAndMaintenanceSubpageViewModel()
    {
        IsSupport = false;
        DiagnosticDriverDataViewModel = new DiagnosticDriverDataViewModel();
        DiagnosticLightSourceDataViewModel = new DiagnosticLightSourceDataViewModel(); 
        DiagnosticLuminaireDataViewModel = new DiagnosticLuminaireDataViewModel();
    }

    /// <summary>
    /// The diagnostics are read from the device's memory banks, not from parameters.
    /// </summary>
    public void Update(ParamItemType item, bool? isChannel2 = false)
    {
    }

    /// <summary>
    /// An empty list means this subpage adds no parameter items when the subpages' output is
    /// collected.
    /// </summary>
    public List<ParamItemType> GetParams()
    {
        // Read-only data: nothing to write.
        return [];
    }
}
