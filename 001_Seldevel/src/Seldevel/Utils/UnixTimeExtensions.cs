using System;

namespace Seldevel.Utils
{
    /// <summary>Unix time in whole seconds, UTC.</summary>
    public static class UnixTimeExtensions
    {
        public static long ToUnixTime(this DateTime time) => new DateTimeOffset(time.ToUniversalTime()).ToUnixTimeSeconds();

        /// <summary>Throws ArgumentOutOfRangeException past the DateTime range.</summary>
        public static DateTime FromUnixTime(this long seconds) => DateTimeOffset.FromUnixTimeSeconds(seconds).UtcDateTime;
    }
}
