/*
 * Holds one log row: a tag name, a date string and a failure flag, with both strings defaulting to
 * empty.
 */
namespace NORMEMEX.ViewModels.Tools.Models
{
    public class BurnLogItem
    {
        public string TagName { get; set; } = string.Empty;

        public string BurnDate { get; set; } = string.Empty;

        public bool IsFailed { get; set; }

    }

}
