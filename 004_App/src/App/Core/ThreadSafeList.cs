/*
 * Wraps a List<T> behind a ReaderWriterLockSlim, so queries share the read lock and changes take
 * the write lock, each released in finally. Predicates, actions and factories run while the lock
 * is held. Because the lock uses NoRecursion, a callback that calls back into the same list throws
 * LockRecursionException instead of deadlocking. Methods that return lists copy the items out
 * under the lock, so callers can use the results after the lock is released.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace App.Core {
    public class ThreadSafeList<T> {
        /// <summary>
        /// Returns a snapshot copied under the read lock, so later changes to the list do not show
        /// in it.
        /// </summary>
        public System.Collections.Generic.List<T> ToList() {
            this.itemsLock.EnterReadLock();
            try {
                return System.Linq.Enumerable.ToList<T>(this.items);
            } finally {
                this.itemsLock.ExitReadLock();
            }
        }
        /// <summary>
        /// The action gets the live list under the write lock and must not keep the reference,
        /// since any use after it returns would be unguarded.
        /// </summary>
        public void Apply(System.Action<System.Collections.Generic.List<T>> action) {
            this.itemsLock.EnterWriteLock();
            try {
                action.Invoke(this.items);
            } finally {
                this.itemsLock.ExitWriteLock();
            }
        }
        /// <summary>
        /// The check and the add happen under one write lock, so two threads cannot both see no
        /// match and both add. Matches are copied before Any, so the predicate runs once per item.
        /// AddRange enumerates the factory's sequence and the same sequence is returned, so a lazy
        /// one is enumerated again by the caller.
        /// </summary>
        public System.Collections.Generic.IEnumerable<T> GetOrAdd(System.Func<T, bool> predicate, System.Func<System.Collections.Generic.IEnumerable<T>> factory) {
            this.itemsLock.EnterWriteLock();
            try {
                System.Collections.Generic.IEnumerable<T> matches = System.Linq.Enumerable.ToList<T>(System.Linq.Enumerable.Where<T>(this.items, predicate));
                if (!System.Linq.Enumerable.Any<T>(matches)) {
                    System.Collections.Generic.IEnumerable<T> added = factory.Invoke();
                    this.items.AddRange(added);
                    return added;
                }
                return matches;
            } finally {
                this.itemsLock.ExitWriteLock();
            }
        }
        /// <summary>
        /// The read-only wrapper still reads the live list, so the action must not keep it after
        /// returning.
        /// </summary>
        public void Read(System.Action<System.Collections.Generic.IReadOnlyCollection<T>> action) {
            this.itemsLock.EnterReadLock();
            try {
                action.Invoke(this.items.AsReadOnly());
            } finally {
                this.itemsLock.ExitReadLock();
            }
        }
        public bool TryRead<TResult>(System.Func<System.Collections.Generic.IReadOnlyCollection<T>, TResult> reader, out TResult result) {
            bool succeeded;
            // A timeout of 0 means the read lock is tried only once: if it is not available at
            // once, the method returns false with default(TResult) instead of waiting.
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
        public void RemoveAll(System.Func<T, bool> predicate) {
            // The holder adapts the Func to the Predicate<T> delegate type that List.RemoveAll
            // takes.
            ThreadSafeList<T>.PredicateHolder holder = new ThreadSafeList<T>.PredicateHolder();
            holder.Filter = predicate;
            this.itemsLock.EnterWriteLock();
            try {
                this.items.RemoveAll(new System.Predicate<T>(holder.Matches));
            } finally {
                this.itemsLock.ExitWriteLock();
            }
        }
        public void Remove(T item) {
            this.itemsLock.EnterWriteLock();
            try {
                this.items.Remove(item);
            } finally {
                this.itemsLock.ExitWriteLock();
            }
        }
        public T FirstOrDefault(System.Func<T, bool> predicate) {
            this.itemsLock.EnterReadLock();
            try {
                return System.Linq.Enumerable.FirstOrDefault<T>(this.items, predicate);
            } finally {
                this.itemsLock.ExitReadLock();
            }
        }
        public T SingleOrDefault(System.Func<T, bool> predicate) {
            this.itemsLock.EnterReadLock();
            try {
                // SingleOrDefault throws if more than one item matches; finally still releases the
                // read lock.
                return System.Linq.Enumerable.SingleOrDefault<T>(this.items, predicate);
            } finally {
                this.itemsLock.ExitReadLock();
            }
        }
        public bool Any(System.Func<T, bool> predicate) {
            this.itemsLock.EnterReadLock();
            try {
                return System.Linq.Enumerable.Any<T>(this.items, predicate);
            } finally {
                this.itemsLock.ExitReadLock();
            }
        }
        public void Add(T item) {
            this.itemsLock.EnterWriteLock();
            try {
                this.items.Add(item);
            } finally {
                this.itemsLock.ExitWriteLock();
            }
        }
        public System.Collections.Generic.List<T> Where(System.Func<T, bool> predicate) {
            this.itemsLock.EnterReadLock();
            try {
                return System.Linq.Enumerable.ToList<T>(System.Linq.Enumerable.Where<T>(this.items, predicate));
            } finally {
                this.itemsLock.ExitReadLock();
            }
        }
        public void ForEach(System.Action<T> action) {
            ThreadSafeList<T>.ActionHolder holder = new ThreadSafeList<T>.ActionHolder();
            holder.Callback = action;
            // The action runs under the read lock, so adding or removing through this list from
            // inside it throws because of NoRecursion.
            this.itemsLock.EnterReadLock();
            try {
                this.items.ForEach(new System.Action<T>(holder.Run));
            } finally {
                this.itemsLock.ExitReadLock();
            }
        }
        public bool Sort(System.Collections.Generic.IComparer<T> comparer) {
            // Sorting under the write lock keeps readers from seeing a half-sorted list.
            this.itemsLock.EnterWriteLock();
            try {
                return ListSorter.StableSort<T>(this.items, comparer);
            } finally {
                this.itemsLock.ExitWriteLock();
            }
        }
        public float Max(System.Func<T, float> selector) {
            this.itemsLock.EnterReadLock();
            try {
                // An empty list gives NaN, because Enumerable.Max over an empty float sequence
                // would throw InvalidOperationException.
                return System.Linq.Enumerable.Any<T>(this.items) ? System.Linq.Enumerable.Max<T>(this.items, selector) : float.NaN;
            } finally {
                this.itemsLock.ExitReadLock();
            }
        }
        /// <summary>
        /// Protected, so subclasses reach the list itself, outside the lock that guards the methods
        /// here.
        /// </summary>
        protected System.Collections.Generic.List<T> items = new System.Collections.Generic.List<T>();
        private readonly System.Threading.ReaderWriterLockSlim itemsLock = new System.Threading.ReaderWriterLockSlim(System.Threading.LockRecursionPolicy.NoRecursion);
        public ThreadSafeList() {
        }
        private sealed class PredicateHolder {
            public System.Func<T, bool> Filter;
            public PredicateHolder() {
            }
            internal bool Matches(T item) {
                return Filter.Invoke(item);
            }
        }
        private sealed class ActionHolder {
            public System.Action<T> Callback;
            public ActionHolder() {
            }
            internal void Run(T item) {
                Callback.Invoke(item);
            }
        }
    }
}
