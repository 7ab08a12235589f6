/*
 * Keeps a single bindable IsSupport flag for the emergency lighting subpage, which starts as
 * false.
 */
using System.Runtime.CompilerServices;
using ReactiveUI.Fody.Helpers;

namespace NORMEMEX.ViewModels.IDALI
{
    public class DALIEmergencyLightingSubpageViewModel : ViewModelBase
    {
        [Reactive] public bool IsSupport { get; set; } = false;

        public DALIEmergencyLightingSubpageViewModel()
        {
            IsSupport = false;
        }
    }
}
