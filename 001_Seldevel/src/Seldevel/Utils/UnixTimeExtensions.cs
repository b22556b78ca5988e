using System;

namespace Seldevel.Utils
{
    /// <summary>Unix time in whole seconds (or milliseconds where named), UTC.</summary>
    public static class UnixTimeExtensions
    {
        public static long ToUnixTime(this DateTime time) => new DateTimeOffset(time.ToUniversalTime()).ToUnixTimeSeconds();

        /// <summary>Throws ArgumentOutOfRangeException past the DateTime range.</summary>
        public static DateTime FromUnixTime(this long seconds) => DateTimeOffset.FromUnixTimeSeconds(seconds).UtcDateTime;

        /// <summary>Unix time in milliseconds, for the hub's message fields that carry them.</summary>
        public static long ToUnixTimeMilliseconds(this DateTime time) => new DateTimeOffset(time.ToUniversalTime()).ToUnixTimeMilliseconds();

        public static DateTime FromUnixTimeMilliseconds(this long milliseconds) => DateTimeOffset.FromUnixTimeMilliseconds(milliseconds).UtcDateTime;
    }
}
