/*
 * Holds the reactive emergency settings for one channel: an on/off flag, sliders for emergency
 * brightness and colour temperature, and flags for option visibility and slider locking, each
 * raising change notifications through the Reactive attribute.
 */
using Avalonia.Controls.Shapes;
using NORMEMEX.ViewModels.Common;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using System.Reactive;
using System.Reactive.Linq;
using System.Reactive.Subjects;

namespace NORMEMEX.ViewModels.Controls.Configs;

/// <summary>
/// 单一通道的控制视图
/// </summary>
public class DCEmergencyChannelViewModel : ViewModelBase {


    #region option

    /// <summary>
    /// 是否启用应急功能
    /// </summary>
    [Reactive]
    public bool Enabled { get; set; }

    /// <summary>
    /// Slider for the emergency brightness level; it has no initializer, so it stays null until
    /// assigned.
    /// </summary>
    [Reactive]
    public SliderViewModel EmergencyLevelVM { get; set; }

    /// <summary>
    /// Whether the channel supports emergency colour temperature; nothing in this class links it to
    /// the colour temperature slider.
    /// </summary>
    [Reactive]
    public bool IsSupportEmergencyColorTemperature { get; set; }

    /// <summary>
    /// Slider for emergency colour temperature; like the brightness slider, it stays null until
    /// assigned.
    /// </summary>
    [Reactive]
    public SliderViewModel EmergencyColorTemperatureVM { get; set; }

    /// <summary>
    /// 控制UI中的应急亮度和应急色温的可见性
    /// </summary>
    [Reactive]
    public bool ShowOptions { get; set; } = false;

    /// <summary>
    /// 控制UI中的应急亮度的滑块禁用状态
    /// </summary>
    [Reactive]
    public bool EnableDCLightLevelLocked { get; set; }

    /// <summary>
    /// 控制UI中的应急色温的滑块禁用状态
    /// </summary>
    [Reactive]
    public bool EnableDCLigtParameterLocked { get; set; }

    #endregion

}
