namespace NORMEMEX.Common.Utils
{
    /// <summary>
    /// UNKNOWN holds the value 6; the default value 0 is MOTOROLA, not UNKNOWN.
    /// </summary>
    public enum NFCManufactureType
    {
        MOTOROLA,
        STM,
        HITACHI,
        NXP,
        INFINEON,
        FUDANM,
        UNKNOWN,
        NTAG
    }
}
