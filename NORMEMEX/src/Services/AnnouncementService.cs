using System;
using System.Threading.Tasks;
using NORMEMEX.Helpers;

namespace NORMEMEX.Services
{
    /// <summary>
    /// Asks the announcement service what is new for this program version.
    /// </summary>
    public class AnnouncementService
    {
        public static AnnouncementService Instance { get; } = new AnnouncementService();

        /// <summary>
        /// Null when the service cannot be reached or answers with an error.
        /// </summary>
        public Task<AnnouncementInfo?> FetchAnnouncementAsync(string currentVersion)
        {
            return HttpHelper.GetAnnouncementAsync(currentVersion);
        }

        /// <summary>
        /// True when latestVersion is a higher version number than currentVersion; false when
        /// either is not a version number.
        /// </summary>
        public bool IsNewVersionAvailable(string currentVersion, string latestVersion)
        {
            return Version.TryParse(currentVersion, out var current)
                && Version.TryParse(latestVersion, out var latest)
                && latest > current;
        }
    }
}
