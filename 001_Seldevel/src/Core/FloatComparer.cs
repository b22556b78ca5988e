using System;

namespace Core
{
    public static class FloatComparer
    {
        /// <summary>The reply time that marks no reply.</summary>
        public const float NullPing = -1f;

        /// <summary>True when the value is zero within the smallest float step.</summary>
        public static bool IsZero(float value)
        {
            return Math.Abs(value) < float.Epsilon;
        }

        /// <summary>
        /// True when the two values differ by no more than the tolerance.
        /// </summary>
        public static bool AreNearlyEqual(float first, float second, float tolerance)
        {
            return Math.Abs(first - second) <= tolerance;
        }
    }
}
