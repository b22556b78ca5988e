/*
 * Holds a reading as an integer whole part plus a float fraction, and compares two readings with a
 * tolerance that applies to the fraction only.
 */
#pragma warning disable 109
namespace Import {
    public class Reading {
        private int whole;
        private float fraction;
        public int Whole {
            get {
                return whole;
            }
            set {
                whole = value;
            }
        }
        public float Fraction {
            get {
                return fraction;
            }
            set {
                fraction = value;
            }
        }
        public Reading(int whole, float fraction) {
            this.Whole = whole;
            this.Fraction = fraction;
        }
        /// <summary>
        /// Two nulls count as equal and a single null as unequal; otherwise the whole parts must
        /// match exactly.
        /// </summary>
        public static bool AreNearlyEqual(Reading first, Reading second, float tolerance) {
            if ((first == null) && (second == null)) {
                return true;
            }
            if ((first == null) || (second == null)) {
                return false;
            }
            // Readings with whole parts 3 and 4 never match, however small the tolerance.
            return (first.Whole == second.Whole) && (Core.FloatComparer.AreNearlyEqual(first.Fraction, second.Fraction, tolerance));
        }
    }
}
