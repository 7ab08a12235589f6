/*
 * Assigns fixed zero-based indexes to the DALI function sections. The values run 0 through 19
 * without gaps, twenty entries in all.
 */
#nullable enable
namespace NORMEMEX.ViewModels.IDALI;

public enum DALIFunctionIndexEnums
{
    BASIC_INFO_INDEX = 0,
    GROUPS_FUNC_INDEX = 1,
    SCENES_FUNC_INDEX = 2,
    LED_INDEX = 3,
    TUNABLE_WHITE_INDEX = 4,    
    DALI_ADDR_FUNC_INDEX = 5,
    DALI_FUNC_INDEX = 6,
    AOC_FUNC_INDEX = 7,
    CLO_FUNC_INDEX = 8,    
    DC_EMERGENCY_INDEX = 9,
    CORRIDOR_INDEX = 10,
    INTEGRATED_POWER_SUPPLY_FUNC_INDEX = 11,
    MEMORY_BANK_01_FUNC_INDEX = 12,
    ENERGY_POWER_FUNC_INDEX = 13,
    DIAGNOSTICS_DATA_FUNC_INDEX = 14,
    LUMINAIRE_TEMPERATURE_PROTECTION_FUNC_INDEX = 15,
    AC_AMPLITUDE_DIMMING_FUNC_INDEX = 16,
    LUMINAIRE_END_OF_LIFE_FUNC_INDEX = 17,
    NIGHT_ENERGY_SAVING_MODE_FUNC_INDEX = 18,
    DT1_EMERGENCY_LIGHTING_FUNC_INDEX = 19,
}
