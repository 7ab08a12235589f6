/*
 * Declares NativeTraces, a public class with no members.
 */
namespace NORMEMEX.Common.Tracking
{
    public class NativeTraces
    {
    }
}
