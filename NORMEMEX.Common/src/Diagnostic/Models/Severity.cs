/*
 * Three levels numbered 0, 1 and 2 in rising order, from Info to Critical.
 */
namespace NORMEMEX.Common.Diagnostic.Models
{
    public enum Severity
    {
        Info,
        Warning,
        Critical
    }
}
