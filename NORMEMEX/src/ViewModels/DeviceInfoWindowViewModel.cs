/*
 * Holds no state or commands and gives the device information window only what ViewModelBase
 * provides.
 */
namespace NORMEMEX.ViewModels;

public class DeviceInfoWindowViewModel:ViewModelBase
{
    public DeviceInfoWindowViewModel()
    {
    }
}
