using ReactiveUI.Fody.Helpers;
using System.Reactive;
using System.Reactive.Linq;

namespace NORMEMEX.ViewModels.Controls.Configs;

/// <summary>
/// 应急功能的UI配置（用于配置DC类型的驱动器输出）
/// </summary>
public class DCEmergencySubpageViewModel : DischargerConfigSubpageViewModelBase {


    #region option

    /// <summary>
    /// 是否支持该功能
    /// </summary>
    [Reactive]
    public bool IsSupport { get; set; } = false;

    /// <summary>
    /// Not initialised here; stays null until assigned.
    /// </summary>
    [Reactive]
    public DCEmergencyChannelViewModel Channel01VM { get; set; }

    /// <summary>
    /// Tabs are hidden by default, which fits a single-channel driver.
    /// </summary>
    [Reactive]
    public bool ShowChannelTabs { get; set; } = false;

    /// <summary>
    /// 通道的索引
    /// </summary>
    [Reactive]
    public int TabIndex { get; set; } = 0;

    /// <summary>
    /// Marks a second channel in use.
    /// </summary>
    [Reactive]
    public bool WithTwoChannel { get; set; } = false;

    /// <summary>
    /// Null until assigned, even when WithTwoChannel is true.
    /// </summary>
    [Reactive]
    public DCEmergencyChannelViewModel Channel02VM { get; set; }

    #endregion


}
