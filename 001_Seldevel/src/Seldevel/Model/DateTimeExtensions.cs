using System;

namespace Seldevel.Model
{
    public static class DateTimeExtensions
    {
        /// <summary>Rounds down to a whole multiple of the period (counted from tick zero).</summary>
        public static DateTime FloorToWholePeriod(this DateTime time, TimeSpan period)
        {
            if (period <= TimeSpan.Zero)
                return time;
            return new DateTime(time.Ticks - time.Ticks % period.Ticks, time.Kind);
        }

        /// <summary>Rounds up to a whole multiple of the period; a whole value stays.</summary>
        public static DateTime CeilToWholePeriod(this DateTime time, TimeSpan period)
        {
            var floor = time.FloorToWholePeriod(period);
            return floor == time || floor.Ticks > DateTime.MaxValue.Ticks - period.Ticks ? floor : floor.Add(period);
        }
    }
}
