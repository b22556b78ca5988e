using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace App.Core {
    /// <summary>
    /// Every member takes itemsLock; the lock uses NoRecursion, so a callback passed to Apply,
    /// Read, TryRead, ForEach, RemoveAll or a predicate that calls back into this same list throws
    /// LockRecursionException.
    /// </summary>
    public class ThreadSafeList<T0> {
        public System.Collections.Generic.List<T0> ToList() {
            this.itemsLock.EnterReadLock();
            try {
                // Returns a snapshot copy, so callers can enumerate it after the read lock is
                // released.
                System.Collections.Generic.List<T0> copy = System.Linq.Enumerable.ToList<T0>(this.items);
                return copy;
            } finally {
                this.itemsLock.ExitReadLock();
            }
        }
        /// <summary>
        /// The action gets the live list under the write lock; it must not keep the reference and
        /// use it after returning.
        /// </summary>
        public void Apply(System.Action<System.Collections.Generic.List<T0>> action) {
            this.itemsLock.EnterWriteLock();
            try {
                action.Invoke(this.items);
            } finally {
                this.itemsLock.ExitWriteLock();
            }
        }
        /// <summary>
        /// Search and insert happen under one write lock, so two threads cannot both see no match
        /// and both add.
        /// </summary>
        public System.Collections.Generic.IEnumerable<T0> GetOrAdd(System.Func<T0, bool> predicate, System.Func<System.Collections.Generic.IEnumerable<T0>> factory) {
            this.itemsLock.EnterWriteLock();
            try {
                // Materialised with ToList so the returned matches do not re-run the predicate
                // against the list after the lock is released.
                System.Collections.Generic.IEnumerable<T0> matches = System.Linq.Enumerable.ToList<T0>(System.Linq.Enumerable.Where<T0>(this.items, predicate));
                if (!System.Linq.Enumerable.Any<T0>(matches)) {
                    // The factory runs while the write lock is held; it should not touch this
                    // list. The returned sequence is enumerated again by the caller, so a lazy
                    // factory result can yield different items than were added.
                    System.Collections.Generic.IEnumerable<T0> added = factory.Invoke();
                    this.items.AddRange(added);
                    return added;
                }
                return matches;
            } finally {
                this.itemsLock.ExitWriteLock();
            }
        }
        public void Read(System.Action<System.Collections.Generic.IReadOnlyCollection<T0>> action) {
            this.itemsLock.EnterReadLock();
            try {
                action.Invoke(this.items.AsReadOnly());
            } finally {
                this.itemsLock.ExitReadLock();
            }
        }
        /// <summary>
        /// Does not wait: if the read lock is not free at once, returns false with result set to
        /// default.
        /// </summary>
        public bool TryRead<TResult>(System.Func<System.Collections.Generic.IReadOnlyCollection<T0>, TResult> reader, out TResult result) {
            bool succeeded;
            if (this.itemsLock.TryEnterReadLock(0)) {
                try {
                    result = reader.Invoke(this.items.AsReadOnly());
                    succeeded = true;
                } finally {
                    this.itemsLock.ExitReadLock();
                }
            } else {
                result = default(TResult);
                return false;
            }
            return succeeded;
        }
        public void RemoveAll(System.Func<T0, bool> predicate) {
            ThreadSafeList<T0>.PredicateHolder holder = new ThreadSafeList<T0>.PredicateHolder();
            holder.Filter = predicate;
            this.itemsLock.EnterWriteLock();
            try {
                // List.RemoveAll needs a Predicate, so the Func is wrapped in a holder to adapt
                // the delegate type.
                this.items.RemoveAll(new System.Predicate<T0>(holder.Matches));
            } finally {
                this.itemsLock.ExitWriteLock();
            }
        }
        public void Remove(T0 item) {
            this.itemsLock.EnterWriteLock();
            try {
                this.items.Remove(item);
            } finally {
                this.itemsLock.ExitWriteLock();
            }
        }
        public T0 FirstOrDefault(System.Func<T0, bool> predicate) {
            this.itemsLock.EnterReadLock();
            try {
                T0 found = System.Linq.Enumerable.FirstOrDefault<T0>(this.items, predicate);
                return found;
            } finally {
                this.itemsLock.ExitReadLock();
            }
        }
        public T0 SingleOrDefault(System.Func<T0, bool> predicate) {
            this.itemsLock.EnterReadLock();
            try {
                // Throws InvalidOperationException when more than one item matches, with the lock
                // still released by finally.
                T0 found = System.Linq.Enumerable.SingleOrDefault<T0>(this.items, predicate);
                return found;
            } finally {
                this.itemsLock.ExitReadLock();
            }
        }
        public bool Any(System.Func<T0, bool> predicate) {
            this.itemsLock.EnterReadLock();
            try {
                bool found = System.Linq.Enumerable.Any<T0>(this.items, predicate);
                return found;
            } finally {
                this.itemsLock.ExitReadLock();
            }
        }
        public void Add(T0 item) {
            this.itemsLock.EnterWriteLock();
            try {
                this.items.Add(item);
            } finally {
                this.itemsLock.ExitWriteLock();
            }
        }
        public System.Collections.Generic.List<T0> Where(System.Func<T0, bool> predicate) {
            this.itemsLock.EnterReadLock();
            try {
                System.Collections.Generic.List<T0> matches = System.Linq.Enumerable.ToList<T0>(System.Linq.Enumerable.Where<T0>(this.items, predicate));
                return matches;
            } finally {
                this.itemsLock.ExitReadLock();
            }
        }
        public void ForEach(System.Action<T0> action) {
            ThreadSafeList<T0>.ActionHolder holder = new ThreadSafeList<T0>.ActionHolder();
            holder.Callback = action;
            this.itemsLock.EnterReadLock();
            try {
                // Runs under the read lock, so the action must not add to or remove from this
                // list.
                this.items.ForEach(new System.Action<T0>(holder.Run));
            } finally {
                this.itemsLock.ExitReadLock();
            }
        }
        public bool Sort(System.Collections.Generic.IComparer<T0> comparer) {
            this.itemsLock.EnterWriteLock();
            try {
                return I.A<T0>(this.items, comparer);
            } finally {
                this.itemsLock.ExitWriteLock();
            }
        }
        public float Max(System.Func<T0, float> selector) {
            this.itemsLock.EnterReadLock();
            try {
                // Returns NaN for an empty list instead of letting Enumerable.Max throw.
                float max = System.Linq.Enumerable.Any<T0>(this.items) ? System.Linq.Enumerable.Max<T0>(this.items, selector) : float.NaN;
                return max;
            } finally {
                this.itemsLock.ExitReadLock();
            }
        }
        /// <summary>
        /// Protected so subclasses can reach the list, but any access there must also go through
        /// itemsLock.
        /// </summary>
        protected System.Collections.Generic.List<T0> items = new System.Collections.Generic.List<T0>();
        private readonly System.Threading.ReaderWriterLockSlim itemsLock = new System.Threading.ReaderWriterLockSlim(System.Threading.LockRecursionPolicy.NoRecursion);
        public ThreadSafeList() {
        }
        private sealed class PredicateHolder {
            public System.Func<T0, bool> Filter;
            public PredicateHolder() {
            }
            internal bool Matches(T0 item) {
                return Filter.Invoke(item);
            }
        }
        private sealed class ActionHolder {
            public System.Action<T0> Callback;
            public ActionHolder() {
            }
            internal void Run(T0 item) {
                Callback.Invoke(item);
            }
        }
    }
}
