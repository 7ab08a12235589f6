using Jab;
using NORMEMEX.ViewModels.FloorLamp;

namespace NORMEMEX
{
    [ServiceProvider]
    [Singleton(typeof(FloorLampALSViewModel))]
    [Singleton(typeof(FloorLampAocViewModel))]
    [Singleton(typeof(FloorLampConfigViewModel))]
    [Singleton(typeof(FloorLampParameterViewModel))]
    [Singleton(typeof(FloorLampPIRSensorViewModel))]
    [Singleton(typeof(FloorLampProductInfoViewModel))]
    [Singleton(typeof(FloorLampSwarmViewModel))]
    [Singleton(typeof(FloorLampDirtyBytes))]
    public partial class FloorLampServiceProvider
    {
    }
}
