/*
 * Rounds a value to a number of significant digits by scaling it below magnitude one, rounding,
 * and scaling back.
 */
using System;

namespace App.Core {
    public static class MathRounding {
        public static double RoundSignificant(double value, int digits) {
            if (value == 0d) {
                return value;
            }

            // For 1234.5 with 2 digits the scale is 10^4, 0.12345 rounds to 0.12, and the result
            // is about 1200.
            double scale = Math.Pow(10d, Math.Floor(Math.Log10(Math.Abs(value))) + 1d);
            return scale * Math.Round(value / scale, digits);
        }
    }
}
