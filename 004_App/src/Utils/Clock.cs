/*
 * Supplies the time through a replaceable function: Set installs an override that UtcNow and Now
 * use until Reset clears it, otherwise DateTime.UtcNow.
 */
namespace Utils
{
    public static class Clock
    {
        public static System.DateTime UtcNow => ( _override ?? _utcNow)();

        /// <summary>
        /// ToLocalTime treats an override value whose Kind is Unspecified as UTC.
        /// </summary>
        public static System.DateTime Now => ( _override ?? _utcNow)().ToLocalTime();

        public static void Set( System.Func<System.DateTime> func )
        {
            _override = func;
        }

        public static void Reset()
        {
            _override = null;
        }

        private static System.Func<System.DateTime> _utcNow = () => System.DateTime.UtcNow;
        private static System.Func<System.DateTime>? _override = default;
    }
}
