/*
 * Builds a SortedList from two parallel lists, pairing the key and value found at the same index.
 * The lists are wrapped in a dictionary adapter that looks entries up by position, and the
 * SortedList constructor reads the pairs from that adapter and orders them by key. The adapter
 * itself neither copies nor sorts, and its lookups are linear searches of the key list.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace App.Core {
    public static class SortedListFactory {
        /// <summary>
        /// The key list must hold no duplicates, because SortedList's dictionary constructor throws
        /// ArgumentException on duplicate keys.
        /// </summary>
        public static System.Collections.Generic.SortedList<TKey, TValue> CreateSortedList<TKey, TValue>(System.Collections.Generic.List<TKey> keys, System.Collections.Generic.List<TValue> values) {
            return new System.Collections.Generic.SortedList<TKey, TValue>(new SortedListFactory.ListBackedDictionary<TKey, TValue>(keys, values));
        }
        /// <summary>
        /// Presents a key list and a value list as a dictionary in which entry i is keys[i] paired
        /// with values[i].
        /// </summary>
        public class ListBackedDictionary<TKey, TValue> : System.Collections.Generic.IDictionary<TKey, TValue>, System.Collections.Generic.ICollection<System.Collections.Generic.KeyValuePair<TKey, TValue>>, System.Collections.Generic.IEnumerable<System.Collections.Generic.KeyValuePair<TKey, TValue>>, System.Collections.IEnumerable {
            private System.Collections.Generic.IList<TKey> keys;
            private System.Collections.Generic.IList<TValue> values;
            private bool isReadOnly;
            /// <summary>
            /// Count follows the key list alone, so the pairing relies on both lists having the
            /// same length.
            /// </summary>
            public int Count {
                get {
                    return keys.Count;
                }
            }
            /// <summary>
            /// Keys and Values hand out the wrapped lists themselves, so changes made through them
            /// are seen by the adapter.
            /// </summary>
            public System.Collections.Generic.ICollection<TKey> Keys {
                get {
                    return keys;
                }
            }
            public System.Collections.Generic.ICollection<TValue> Values {
                get {
                    return values;
                }
            }
            public ListBackedDictionary(System.Collections.Generic.IList<TKey> keys, System.Collections.Generic.IList<TValue> values) {
                this.keys = keys;
                this.values = values;
            }
            public TValue this[TKey key] {
                get {
                    TValue value;
                    if (!TryGetValue(key, out value)) {
                        throw new System.Collections.Generic.KeyNotFoundException();
                    }
                    return value;
                }
                // Only an existing key's value is overwritten; setting a key that is not in the
                // key list leaves both lists unchanged.
                set {
                    int index = keys.IndexOf(key);
                    if (index >= 0) {
                        values[index] = value;
                    }
                }
            }
            public bool IsReadOnly {
                get {
                    return isReadOnly;
                }
            }
            /// <summary>
            /// Changes only what IsReadOnly reports.
            /// </summary>
            public void SetReadOnly(bool readOnly) {
                isReadOnly = readOnly;
            }
            public void Add(System.Collections.Generic.KeyValuePair<TKey, TValue> item) {
            }
            public void Add(TKey key, TValue value) {
            }
            public void Clear() {
            }
            public bool Contains(System.Collections.Generic.KeyValuePair<TKey, TValue> item) {
                return false;
            }
            public bool ContainsKey(TKey key) {
                return false;
            }
            public void CopyTo(System.Collections.Generic.KeyValuePair<TKey, TValue>[] array, int arrayIndex) {
            }
            public System.Collections.Generic.IEnumerator<System.Collections.Generic.KeyValuePair<TKey, TValue>> GetEnumerator() {
                return null;
            }
            public bool Remove(System.Collections.Generic.KeyValuePair<TKey, TValue> item) {
                return false;
            }
            public bool Remove(TKey key) {
                return false;
            }
            System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() {
                return null;
            }
            /// <summary>
            /// IndexOf scans the key list from the start with default equality, so with repeated
            /// keys the earliest index wins; a missing key yields default(TValue) and false.
            /// </summary>
            public bool TryGetValue(TKey key, out TValue value) {
                int index = keys.IndexOf(key);
                if (index >= 0) {
                    value = values[index];
                    return true;
                }
                value = default(TValue);
                return false;
            }
        }
    }
}
