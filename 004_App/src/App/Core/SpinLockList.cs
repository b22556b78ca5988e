/*
 * Keeps a list behind a spin lock made from one integer flag. Each operation loops on
 * CompareExchange until it swaps the flag from 0 to 1, works on the list, then sets the flag back
 * to 0 with Interlocked.Exchange. Every operation takes the same flag, so only one thread touches
 * the list at a time, and waiting threads spin instead of blocking. TryFind and TryTake release
 * the flag in finally blocks, so an exception from the predicate still frees it.
 */
using System.Collections.Generic;

namespace App.Core {
    public class SpinLockList<T> {
        private System.Collections.Generic.List<T> items;
        /// <summary>
        /// 0 means free and 1 means held by some thread.
        /// </summary>
        private int lockFlag;
        private long version;
        public long GetVersion() {
            return this.version;
        }
        public SpinLockList() {
            this.items = new System.Collections.Generic.List<T>();
            System.Threading.Thread.MemoryBarrier();
        }
        public int Count() {
            int previous;
            do {
                // CompareExchange returns the old value; a 1 means another thread holds the flag,
                // so the loop tries again.
                previous = System.Threading.Interlocked.CompareExchange(ref this.lockFlag, 1, 0);
            } while (previous == 1);
            int count = this.items.Count;
            // Interlocked.Exchange is a full fence, so the count read completes before other
            // threads can see the flag released.
            System.Threading.Interlocked.Exchange(ref this.lockFlag, 0);
            System.Threading.Thread.MemoryBarrier();
            return count;
        }
        public void Add(T item) {
            int previous;
            do {
                previous = System.Threading.Interlocked.CompareExchange(ref this.lockFlag, 1, 0);
            } while (previous == 1);
            this.items.Add(item);
            System.Threading.Interlocked.Exchange(ref this.lockFlag, 0);
            System.Threading.Thread.MemoryBarrier();
        }
        public bool TryFind(System.Func<T, bool> predicate, out T result) {
            int previous;
            do {
                previous = System.Threading.Interlocked.CompareExchange(ref this.lockFlag, 1, 0);
            } while (previous == 1);
            T found;
            found = default(T);
            bool success = false;
            try {
                for (int index = 0; index < this.items.Count; index++) {
                    // The predicate runs while the flag is held, so it must not call any method of
                    // this same list, or the thread spins on its own flag forever.
                    if (predicate.Invoke(this.items[index])) {
                        found = this.items[index];
                        success = true;
                        break;
                    }
                }
            } finally {
                System.Threading.Interlocked.Exchange(ref this.lockFlag, 0);
                System.Threading.Thread.MemoryBarrier();
            }
            result = found;
            return success;
        }
        /// <summary>
        /// Removes and returns only the first match; RemoveAt shifts the later items down, costing
        /// time linear in the list length.
        /// </summary>
        public bool TryTake(System.Func<T, bool> predicate, out T result) {
            int previous;
            do {
                previous = System.Threading.Interlocked.CompareExchange(ref this.lockFlag, 1, 0);
            } while (previous == 1);
            T found;
            found = default(T);
            bool success = false;
            try {
                for (int index = 0; index < this.items.Count; index++) {
                    if (predicate.Invoke(this.items[index])) {
                        found = this.items[index];
                        this.items.RemoveAt(index);
                        success = true;
                        break;
                    }
                }
            } finally {
                System.Threading.Interlocked.Exchange(ref this.lockFlag, 0);
                System.Threading.Thread.MemoryBarrier();
            }
            result = found;
            return success;
        }
    }
}
