/*
 * Log accepts a format and arguments and discards them; Enabled starts false.
 */
using Progress;

namespace Core
{
    public static class Logger
    {
        public static bool Enabled = false;

        public static void Log(string format, params object[] args)
        {
        }
    }
}
