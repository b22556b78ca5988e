using System.Collections.Generic;

namespace App.Core {
    /// <summary>
    /// Sorting for ThreadSafeList: a stable sort in place that reports whether the order changed.
    /// </summary>
    internal static class ListSorter {
        public static bool StableSort<T>(List<T> items, IComparer<T> comparer) {
            var sorted = new List<KeyValuePair<int, T>>(items.Count);
            for (int i = 0; i < items.Count; i++) sorted.Add(new KeyValuePair<int, T>(i, items[i]));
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
