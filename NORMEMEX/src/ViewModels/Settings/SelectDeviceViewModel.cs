/*
 * Declares a view model with only an empty constructor, holding no state or behavior.
 */
using Avalonia.Media.Imaging;
using ReactiveUI.Fody.Helpers;

namespace NORMEMEX.ViewModels.Settings
{
    public class SelectDeviceViewModel : ViewModelBase
    {
        public SelectDeviceViewModel()
        {
        }
    }
}
