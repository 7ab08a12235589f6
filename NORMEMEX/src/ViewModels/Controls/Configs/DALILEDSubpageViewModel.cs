/*
 * Holds the DALI LED subpage state for binding: a support flag that starts false and an
 * AlogrithmCurve value that starts at 0.
 */
using ReactiveUI.Fody.Helpers;

namespace NORMEMEX.ViewModels.Controls.Configs;


public class DALILEDSubpageViewModel : ViewModelBase
{
    [Reactive]
    public bool IsSupport { get; set; }

    [Reactive]
    public int AlogrithmCurve { get; set; }

    public DALILEDSubpageViewModel()
    {
        IsSupport = false;
        AlogrithmCurve = 0;
    }
}
