/*
 * Holds a span of time as two tick counts, with -1 marking an unset bound, and offers value
 * equality, containment tests and text forms. Formatting maps an unset start to tick 0 and an
 * unset end to DateTime.MaxValue. ToLocalString treats the ticks as UTC before converting them to
 * local time.
 */
using System;
using System.Linq;
using System.Globalization;

namespace Core
{
    public class DateRange
    {
        private long startTicks;
        public long GetStartTicks()
        {
            return startTicks;
        }
        public void SetStartTicks(long value)
        {
            startTicks = value;
        }

        private long endTicks;
        public long GetEndTicks()
        {
            return endTicks;
        }
        public void SetEndTicks(long value)
        {
            endTicks = value;
        }

        /// <summary>
        /// A new range has both bounds unset (-1), so it is open-ended; CreateEmpty returns exactly
        /// this.
        /// </summary>
        public DateRange()
        {
            SetStartTicks(-1);
            SetEndTicks(-1);
        }

        public static DateRange CreateEmpty() => new DateRange();

        /// <summary>
        /// True when either bound is still -1, so a range with only its start set also counts as
        /// open-ended.
        /// </summary>
        public bool IsOpenEnded()
        {
            return GetStartTicks() == -1 || GetEndTicks() == -1;
        }

        public override bool Equals(object obj)
        {
            // obj as DateRange gives null for any other type, and this is never null, so comparing
            // with null or with a non-DateRange returns false.
            return this == (obj as DateRange);
        }

        /// <summary>
        /// Hashes the ticks, as equality compares them, so equal ranges hash alike.
        /// </summary>
        public override int GetHashCode()
        {
            return HashCode.Combine(GetStartTicks(), GetEndTicks());
        }

        public static bool operator ==(DateRange a, DateRange b)
        {
            // If both are null, return true.
            if ((Object)a == null && (Object)b == null)
            {
                return true;
            }
            // If one is null, but not both, return false.
            if ((Object)a == null || (Object)b == null)
            {
                return false;
            }
            // The casts to Object make this check and the null checks above reference comparisons;
            // comparing DateRange operands directly would call this operator again.
            if ((Object)a == (Object)b)
            {
                return true;
            }
            // Return true if the fields match:
            if (a.GetEndTicks() == b.GetEndTicks() && a.GetStartTicks() == b.GetStartTicks())
            {
                return true;
            }
            return false;
        }

        public static bool operator !=(DateRange a, DateRange b) => !(a == b);

        /// <summary>
        /// Both ends are inclusive: with start 100 and end 200, both 100 and 200 are contained and
        /// 201 is not. Here -1 is compared as a plain number, so an unset end puts every value
        /// above -1 outside the range.
        /// </summary>
        public bool ContainsTicks(long value)
        {
            return GetStartTicks() <= value && value <= GetEndTicks();
        }
        /// <summary>
        /// Inclusive on both sides, so equal ranges enclose each other; a null target throws
        /// NullReferenceException.
        /// </summary>
        public bool Encloses(DateRange target)
        {
            return GetStartTicks() <= target.GetStartTicks() && target.GetEndTicks() <= GetEndTicks();
        }

        // An unset bound of -1 is shown as the earliest start or the latest end.
        private DateTime StartOrEarliest => new DateTime(GetStartTicks() == -1 ? 0 : GetStartTicks());
        /// <summary>
        /// Any tick value outside 0 to DateTime.MaxValue.Ticks, such as a negative value other than
        /// -1, makes the DateTime constructor throw ArgumentOutOfRangeException; the same holds for
        /// the start.
        /// </summary>
        private DateTime EndOrLatest => new DateTime(GetEndTicks() == -1 ? DateTime.MaxValue.Ticks : GetEndTicks());

        public override string ToString()
        {
            // The format string from FL() gets the start as argument 0 and the end as argument 1.
            return string.Format(HubSettings.HubConstants.FL(), StartOrEarliest, EndOrLatest);
        }
        public string ToLocalString()
        {
            // ToLocalTime clamps to DateTime.MinValue or MaxValue instead of throwing when the
            // shift would overflow, so an unset end still formats.
            var from = DateTime.SpecifyKind(StartOrEarliest, DateTimeKind.Utc).ToLocalTime();
            var to = DateTime.SpecifyKind(EndOrLatest, DateTimeKind.Utc).ToLocalTime();

            // The patterns come from the UI culture, not the formatting culture.
            var culture = CultureInfo.CurrentUICulture;

            // Three layouts, chosen by how much the two ends share. Identical instants show one
            // date and one time, and the same local day shows the date once with two times.
            // Otherwise both dates and times are shown; for example, 09:00 to 17:00 on one day
            // takes the second branch.
            if (from == to)
            {
                return string.Format(HubSettings.HubConstants.Fl(), from.ToString(culture.DateTimeFormat.ShortDatePattern), from.ToString(culture.DateTimeFormat.ShortTimePattern));
            }
            if (from.Date == to.Date)
            {
                return string.Format(HubSettings.HubConstants.FM(), from.ToString(culture.DateTimeFormat.ShortDatePattern), from.ToString(culture.DateTimeFormat.ShortTimePattern), to.ToString(culture.DateTimeFormat.ShortTimePattern));
            }
            return string.Format(HubSettings.HubConstants.Fm(), from.ToString(culture.DateTimeFormat.ShortDatePattern), from.ToString(culture.DateTimeFormat.ShortTimePattern), to.ToString(culture.DateTimeFormat.ShortDatePattern), to.ToString(culture.DateTimeFormat.ShortTimePattern));
        }

    }
}
