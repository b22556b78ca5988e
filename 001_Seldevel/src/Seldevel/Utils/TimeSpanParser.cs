using System;
using System.Globalization;

namespace Seldevel.Utils
{
    public static class TimeSpanParser
    {
        /// <summary>Reads "60 minutes", "90 seconds", "2 hours", "1 day", or a plain TimeSpan ("00:10:00").</summary>
        public static TimeSpan TimeSpanFromString(string text)
        {
            var parts = text.Trim().Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length == 2 && double.TryParse(parts[0], NumberStyles.Float, CultureInfo.InvariantCulture, out var count))
            {
                var unit = parts[1].ToLowerInvariant().TrimEnd('s');
                switch (unit)
                {
                    case "second": case "sec": return TimeSpan.FromSeconds(count);
                    case "minute": case "min": return TimeSpan.FromMinutes(count);
                    case "hour": return TimeSpan.FromHours(count);
                    case "day": return TimeSpan.FromDays(count);
                }
            }
            return TimeSpan.Parse(text, CultureInfo.InvariantCulture);
        }
    }
}
