using NORMEMEX.ViewModels.Controls.Configs.DataModels;
using NORMEMEX.ViewModels.Common;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using System.Reactive;
using System.Reactive.Linq;
using System.Runtime.Serialization;

namespace NORMEMEX.ViewModels.Controls.Configs;

/// <summary>
/// Each level holds a nullable number plus a "--" text mask shown in its place, so a missing
/// reading stays distinct from zero; the reset flags only toggle the reset button for that mask.
/// </summary>
[DataContract]
public class DALIChannelViewModel : ViewModelBase {


    #region mask

    /// <summary>
    /// When true the view hides the minimum and maximum level fields, whatever their values are.
    /// </summary>
    [Reactive]
    public bool HideMinAndMaxLevel { get; set; } = false;

    /// <summary>
    /// 最小物理亮度的蒙版
    /// </summary>
    [Reactive]
    public string PhysicalMinimumLevelProxi { get; set; } = "--";

    /// <summary>
    /// 最低亮度
    /// </summary>
    [Reactive]
    public int? MinimumLevel { get; set; }


    /// <summary>
    /// 存储最小物理亮度的变量
    /// </summary>
    [Reactive]
    public int PhysicalMinimumLevel { get; set; }

    /// <summary>
    /// 最低亮度值的蒙版
    /// </summary>
    [Reactive]
    public string MinimumLevelProxmi { get; set; } = "--";


    /// <summary>
    /// 控制最低亮度中的复位蒙版按钮是否可见
    /// </summary>
    [Reactive]
    public bool ResetMinimumLevelMask { get; set; } = false;


    /// <summary>
    /// 最大亮度
    /// </summary>
    [Reactive]
    public int? MaximumLevel { get; set; }

    /// <summary>
    /// 最大亮度值的蒙版
    /// </summary>
    [Reactive]
    public string MaximumLevelProxmi { get; set; } = "--";

    /// <summary>
    /// 控制开机亮度中的复位蒙版按钮是否可见
    /// </summary>
    [Reactive]
    public bool ResetPowerOnLevelMask { get; set; } = false;

    /// <summary>
    /// 开机亮度值
    /// </summary>
    [Reactive]
    public int? PowerOnLevelValue { get; set; }

    /// <summary>
    /// 开机亮度值的蒙版
    /// </summary>
    [Reactive]
    public string PowerOnLevelProxmi { get; set; } = "--";


    /// <summary>
    /// 亮度值是否能够使用
    /// </summary>
    [Reactive]
    public bool PowerOnLevelHasError { get; set; } = false;

    /// <summary>
    /// 控制系统异常亮度中的复位蒙版按钮是否可见
    /// </summary>
    [Reactive]
    public bool ResetSystemFailureLevelMask { get; set; } = false;

    /// <summary>
    /// 系统异常亮度值
    /// </summary>
    [Reactive]
    public int? SystemFailureLevelValue { get; set; }

    /// <summary>
    /// 系统异常亮度值的蒙版
    /// </summary>
    [Reactive]
    public string SystemFailureLevelProxmi { get; set; } = "--";

    /// <summary>
    /// 亮度值是否能够使用
    /// </summary>
    [Reactive]
    public bool SystemFailureLevelHasError { get; set; } = false;

    /// <summary>
    /// 是否控制色温
    /// </summary>
    [Reactive]
    public bool ShowCT { get; set; } = false;

    /// <summary>
    /// 最低色温，使用Kelvin作为单位
    /// </summary>
    [Reactive]
    public int MinimumCT { get; set; }

    /// <summary>
    /// 控制最低色温中的复位蒙版按钮是否可见
    /// </summary>
    [Reactive]
    public bool ResetMinimumCTMask { get; set; } = false;

    /// <summary>
    /// 最高色温，使用Kelvin作为单位
    /// </summary>
    [Reactive]
    public int MaximumCT { get; set; }


    /// <summary>
    /// Null means no power-on colour temperature is set, unlike MinimumCT and MaximumCT, which
    /// always hold a number.
    /// </summary>
    [Reactive]
    public int? PowerOnCT { get; set; }

    /// <summary>
    /// 控制色温中的复位蒙版按钮是否可见
    /// </summary>
    [Reactive]
    public bool ResetPowerOnCTMask { get; set; } = false;

    /// <summary>
    /// 色温值是否能够使用
    /// </summary>
    [Reactive]
    public bool PowerOnCTHasError { get; set; } = false;

    /// <summary>
    /// Null means no failure colour temperature is set; it pairs with SystemFailureCTHasError.
    /// </summary>
    [Reactive]
    public int? SystemFailureCT { get; set; }

    /// <summary>
    /// 控制色温中的复位蒙版按钮是否可见
    /// </summary>
    [Reactive]
    public bool ResetSystemFailureCTMask { get; set; } = false;


    /// <summary>
    /// 色温值是否能够使用
    /// </summary>
    [Reactive]
    public bool SystemFailureCTHasError { get; set; } = false;

    #endregion

}
