using System;

namespace NORMEMEX.Services
{
    public class HolidayInfo
    {
        /// <summary>
        /// One of the names the greeting popup has a picture for.
        /// </summary>
        public string Name { get; set; } = string.Empty;

        public string Greeting { get; set; } = string.Empty;
    }

    /// <summary>
    /// Tells whether today is one of the holidays the program greets.
    /// </summary>
    public class HolidayService
    {
        public static HolidayService Instance { get; } = new HolidayService();

        private static readonly (int Month, int Day, string Name, string Greeting)[] FixedHolidays =
        {
            (1, 1, "New Year", "Happy New Year!"),
            (2, 14, "Valentine's Day", "Happy Valentine's Day!"),
            (10, 31, "Halloween", "Happy Halloween!"),
            (12, 25, "Christmas", "Merry Christmas!"),
        };

        /// <summary>
        /// Null on an ordinary day.
        /// </summary>
        public HolidayInfo? CheckTodayHoliday()
        {
            var today = DateTime.Today;
            foreach (var h in FixedHolidays)
            {
                if (today.Month == h.Month && today.Day == h.Day)
                    return new HolidayInfo { Name = h.Name, Greeting = h.Greeting };
            }
            return null;
        }
    }
}
