using NORMEMEX.ViewModels.NFCMP02;
using Jab;

namespace NORMEMEX
{
    [ServiceProvider]
    [Singleton(typeof(MP02InterfaceViewModel))]
    [Singleton(typeof(MP02AocViewModel))]
    [Singleton(typeof(MP02CloViewModel))]
    [Singleton(typeof(MP02IntelligentCloViewModel))]

    [Singleton(typeof(MP02DaliSettingViewModel))]
    [Singleton(typeof(MP02DaliAddressingViewModel))]
    [Singleton(typeof(MP02TunableWhiteViewModel))]
    [Singleton(typeof(MP02DimmingLimitViewModel))]
    [Singleton(typeof(MP02DCEmergencyViewModel))]
    [Singleton(typeof(MP02LampOnTimeViewModel))]
    [Singleton(typeof(MP02CorridorViewModel))]
    [Singleton(typeof(MP02StartUpTimeViewModel))]
    [Singleton(typeof(MP02MemoryBank01ViewModel))]
    [Singleton(typeof(MP02MemoryBank207ViewModel))]
    [Singleton(typeof(MP02DimmingSettingViewModel))]
    [Singleton(typeof(MP02Dim010vViewModel))]
    [Singleton(typeof(MP02ACAmplitudeDimmingViewModel))]
    [Singleton(typeof(MP02EndOfLifeViewModel))]
    [Singleton(typeof(MP02ProductInfoViewModel))]
    [Singleton(typeof(MP02ConfigViewModel))]
    [Singleton(typeof(MP02DiagnosticsViewModel))]
    [Singleton(typeof(MP02OEMViewModel))]

    [Singleton(typeof(DirtyBytes))]
    public partial class NFCMP02ServiceProvider
    {
    }
}
