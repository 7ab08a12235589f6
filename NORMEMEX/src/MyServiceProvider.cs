/*
 * Declares a compile-time dependency container with the Jab source generator: each Singleton
 * attribute registers one type, and Jab generates the rest of this partial class, including the
 * GetService methods. Each registered type is created once per provider and reused on later
 * requests. GetFunctionServices gathers four of those singletons and hands them back as IFunction
 * instances.
 */
using NORMEMEX.Common.Programs;
using NORMEMEX.Common.Reader;
using NORMEMEX.Interfaces;
using NORMEMEX.Settings;
using NORMEMEX.ViewModels;
using NORMEMEX.ViewModels.Controls;
using NORMEMEX.ViewModels.Controls.Configs;
using NORMEMEX.ViewModels.ICOM;
using NORMEMEX.ViewModels.IDALI;
using NORMEMEX.ViewModels.INFC;
using NORMEMEX.ViewModels.NFCMP02;
using NORMEMEX.ViewModels.TwoWire;
using Jab;
using System.Collections.Generic;
using System.Net.NetworkInformation;

namespace NORMEMEX
{
    [ServiceProvider]
    [Singleton<ProgramInitializer>]
    [Singleton<GlobalSetting>]
    [Singleton<ReaderModule>]


    [Singleton<NFCInterfaceViewModel>]
    [Singleton<DALIInterfaceViewModel>]
    [Singleton<COMInterfaceViewModel>]
    [Singleton<TwoWireInterfaceViewModel>]

    [Singleton<DALIMonitorWindowViewModel>]
    [Singleton<MainWindowViewModel>]
    [Singleton<LogWindowViewModel>]

    [Singleton<PasswordProtectionViewModel>]


    [Singleton<AocViewModel>]
    [Singleton<Dim010vViewModel>]
    [Singleton<CloViewModel>]
    [Singleton<ProductInfoViewModel>]
    [Singleton<TwoWireConfigViewModel>]
    [Singleton<FailureCountViewModel>]
    [Singleton<DiagnosticsViewModel>]
    [Singleton<LampOnTimeViewModel>]
    [Singleton<NORMEMEX.ViewModels.TwoWire.DirtyBytes>]


    public partial class MyServiceProvider
    {
        /// <summary>
        /// Returns the function view models in a fixed order; as they are singletons, repeated
        /// calls yield the same instances, though each call builds a new list.
        /// </summary>
        public IEnumerable<IFunction> GetFunctionServices()
        {
            // Only these four view models are included, so a new function type must be registered
            // with a Singleton attribute above and also added here.
            var functions = new List<IFunction>()
            {
                GetService<AocViewModel>(),
                GetService<Dim010vViewModel>(),
                GetService<CloViewModel>(),

                GetService<LampOnTimeViewModel>(),

            };
            // The list is returned as IEnumerable, so that type offers callers enumeration but no
            // add or remove.
            return functions;
        }
    }

}
