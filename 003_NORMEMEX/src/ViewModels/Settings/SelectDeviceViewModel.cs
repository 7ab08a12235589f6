using Avalonia.Media.Imaging;
using NORMEMEX.Common.Protocols.USB;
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
