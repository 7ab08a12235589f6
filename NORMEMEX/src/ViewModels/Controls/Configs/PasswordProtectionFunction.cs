/*
 * Numbers the password-protectable functions with explicit values, and attaches a Description text
 * to most of them. The values are not a dense range: 23 and 24 appear in reverse order, and the
 * numbering jumps to 28 and 38.
 */
using System.ComponentModel;

namespace NORMEMEX.ViewModels.Controls.Configs;

public enum PasswordProtectionFunction
{
    [Description("AOC")]
    AOC = 0,
    /// <summary>
    /// Has no Description attribute, so code reading that attribute finds none for this member.
    /// </summary>
    ZTV = 1,
    [Description("CLO")]
    CLO = 2,
    [Description("DC Emergency")]
    DC_EMERGENCY = 3,
    [Description("Lamp/Life Time")]
    LAMP_ON_TIME = 4,
    [Description("Diagnostics")]
    DIAGNOSTICS_READ = 5,
    [Description("Dimming Limit")]
    DALI_MIN_DIM_LEVEL = 6,
    [Description("Tunable White")]
    WARM_AND_COLD_WHITE = 7,    
    [Description("DALI Setting")]
    DALI_SETTING = 8,
    [Description("DALI Addressing")]
    DALI_ADDRESSING = 9,
    [Description("Corridor")]
    CORRIDOR = 10,
    AUX_POWER = 11,
    [Description("Start-Up Time")]
    START_UP_TIME = 12,
    GTIN = 13,
    MB1 = 14,
    MB207 = 15,
    DTL = 16,
    SERIAL_NUMBER = 17,
    [Description("Luminaire TP")]
    LUMINAIRE_TEMPERATURE_PROTECTION = 18,
    [Description("AC AMP")]
    AC_AMPLITUDE_DIMMING = 19,
    [Description("End Of Life")]
    END_OF_LIFE = 20,
    [Description("Season Control")]
    NIGHT_ENERGY_SAVING_MODE = 21,
    [Description("IDPS")]
    INTEGRATED_DALI_POWER_SUPPLY = 22,
    /// <summary>
    /// Declared before OWP but valued 24. The explicit values, not the declaration order, fix each
    /// member's number, so renumbering changes what each number maps to.
    /// </summary>
    INTELLIGENT_CLO = 24,
    OWP = 23,
    /// <summary>
    /// Values jump from 24 to 28 and then to 38, so these numbers cannot serve as contiguous array
    /// indexes.
    /// </summary>
    [Description("Dim Setting")]
    DIM_SETTING = 28,
    [Description("Dim Setting 0-10V")]
    _010V_SETTING = 38
}
