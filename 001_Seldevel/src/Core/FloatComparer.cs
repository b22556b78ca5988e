using System;

namespace Core
{
    public static class FloatComparer
    {
        /// <summary>
        /// True when the two values differ by no more than the tolerance.
        /// </summary>
        public static bool AreNearlyEqual(float first, float second, float tolerance)
        {
            return Math.Abs(first - second) <= tolerance;
        }
    }
}
