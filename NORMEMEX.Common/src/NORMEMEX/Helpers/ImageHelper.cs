/*
 * Declares ImageHelper, a public class with no members.
 */
namespace NORMEMEX.Helpers
{
    public class ImageHelper
    {
    }
}
