using System.Collections.Generic;

namespace App.Core {
    /// <summary>
    /// Sorting for ThreadSafeList: a stable sort in place that reports whether the order changed.
    /// </summary>
    internal static class I {
        public static bool A<T0>(List<T0> items, IComparer<T0> comparer) {
            var sorted = new List<KeyValuePair<int, T0>>(items.Count);
            for (int i = 0; i < items.Count; i++) sorted.Add(new KeyValuePair<int, T0>(i, items[i]));
            sorted.Sort((x, y) => { int order = comparer.Compare(x.Value, y.Value); return order != 0 ? order : x.Key.CompareTo(y.Key); });
            bool changed = false;
            for (int i = 0; i < sorted.Count; i++) {
                changed |= sorted[i].Key != i;
                items[i] = sorted[i].Value;
            }
            return changed;
        }
    }
}
