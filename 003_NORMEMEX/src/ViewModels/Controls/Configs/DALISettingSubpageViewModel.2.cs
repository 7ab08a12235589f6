using Avalonia.Utilities;
using NORMEMEX.ViewModels.Controls.Configs.DataModels;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using System.Runtime.Serialization;

namespace NORMEMEX.ViewModels.Controls.Configs;

/// <summary>
/// Channel02VM is only meaningful when WithTwoChannel is true; TabIndex picks which channel the
/// tabs show.
/// </summary>
[DataContract]
public class DALISettingSubpageViewModel : DischargerConfigSubpageViewModelBase {


    #region option

    /// <summary>
    /// 是否支持该功能
    /// </summary>
    [Reactive]
    public bool IsSupport { get; set; } = false;

    /// <summary>
    /// Not initialised here, so it stays null until assigned and bindings must tolerate that.
    /// </summary>
    [Reactive]
    public DALIChannelViewModel Channel01VM { get; set; }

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
    public DALIChannelViewModel Channel02VM { get; set; }

    #endregion

}
