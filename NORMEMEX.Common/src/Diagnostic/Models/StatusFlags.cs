namespace NORMEMEX.Common.Diagnostic.Models
{
    /// <summary>
    /// Fault bits of the DALI QUERY STATUS answer that the status check reports.
    /// </summary>
    [Flags]
    public enum StatusFlags : byte
    {
        controlGearFailure = 0x01,
        lampFailure = 0x02,
        limitError = 0x08
    }
}
