/*
 * Names the selectable features and defines the contract a feature object offers. It reports its
 * FunctionNames value, an optional bit, checked and supported flags and a map address. It produces
 * the ParamItemType list to write, consumes ReadingParameters when reading, validates itself and
 * returns a string from its after-completion check.
 */
using System.Collections.Generic;

using NORMEMEX.Common.Config;
using NORMEMEX.ViewModels.Interfaces;

namespace NORMEMEX.Interfaces;

/// <summary>
/// 功能接口扩展
/// </summary>
public enum FunctionNames
{
    Aoc,
    Clo,
    IntelligentClo,
    DaliSetting,
    DaliAddressing,
    TunableWhite,
    DimmingLimit,
    DC_Emergency,
    LampOnTime,
    Corridor,
    StartUpTime,
    MemoryBank01,
    MemoryBank207,
    DimmingSetting,
    Dim_010V,
    ACAmplitudeDimming,
    EndOfLife,
    FailureCount,
    ProductInfo,
    PasswordProtection,
    Diagnostices,
    DirtyBytes,
    FloorLampParameters,
    Swarm,
    ALS,
    PIRSensor
}

/// <summary>
/// 功能接口
/// </summary>
public interface IFunction
{
    FunctionNames FunctionName { get; }

    /// <summary>
    /// Nullable, so an implementation may report no bit at all, which differs from bit zero.
    /// </summary>
    byte? Bit { get; }

    bool IsChecked { get; set; }

    bool IsSupport { get; set; }

    string MapAddress { get; set; }

    List<ParamItemType> Writing();

    string CheckAfterCompleting();

    bool Reading(ReadingParameters item);

    ViewModels.Interfaces.ValidationMessage Validate();
}
