/*
 * Lists the function page names and defines two parameter-exchange contracts for view models. A
 * channel view model updates from, and returns, a single ParamItemType. A subpage view model takes
 * one item with an optional channel-2 flag and returns a list.
 */
#nullable enable

namespace NORMEMEX.ViewModels.Controls.Models;

public enum FuncPageNameEnums
{
    AOC_PAGE,
    INTELLIGENT_CLO_PAGE,
    CLO_PAGE,
    TUNABLE_WHITE_PAGE,
    CORRIDOR_PAGE,
    START_UP_TIME_PAGE,
    DALI_SETTING_PAGE,
    DALI_ADDRESSING_PAGE,
    DIMMING_LIMIT_PAGE,
    DC_EMERGENCY_PAGE,
    DIAGNOSTICS_PAGE,
    LAMP_ON_TIME_PAGE,
    MEMORY_BANK_01_PAGE,
    MEMORY_BANK_207_PAGE,
    DIM_SETTING_PAGE,
    DIM_FOR_010V_SETTING_PAGE,
    OEM_PROTECTION,
    LUMINAIRE_TEMPERATURE_PROTECTION_PAGE,
    AC_AMPLITUDE_DIMMING_PAGE,
    END_OF_LIFE_PAGE,
    NIGHT_ENERGY_SAVING_MODE_PAGE,
    INTEGRATED_DALI_POWER_SUPPLY_PAGE
}

public interface IChannelViewModel
{
    void Update(NORMEMEX.Common.Config.ParamItemType item);
    NORMEMEX.Common.Config.ParamItemType GetParams();
}

public interface ISubpageViewModel
{
    /// <summary>
    /// isChannel2 is a bool? defaulting to false, so callers may also pass null as a third state.
    /// </summary>
    void Update(NORMEMEX.Common.Config.ParamItemType item, bool? isChannel2 = false);
    System.Collections.Generic.List<NORMEMEX.Common.Config.ParamItemType> GetParams();
}
