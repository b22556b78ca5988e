/*
 * Holds one ReaderWriterLockSlim mode for the lifetime of the object: the constructor enters the
 * lock in the given mode, and Dispose exits that same mode. The constructor blocks until the lock
 * is granted. ReaderWriterLockSlim needs the exit to happen on the thread that entered, so dispose
 * the scope on that thread.
 */
using System;
using System.Threading;

namespace Core
{
    public class LockScope: IDisposable
    {
        private readonly ReaderWriterLockSlim lockSlim;
        private readonly LockMode mode;
        public LockScope(ReaderWriterLockSlim thelock, LockMode typeOfLock)
        {
            lockSlim = thelock;
            mode = typeOfLock;
            // An unknown mode enters nothing, and Release then exits nothing, which keeps enter
            // and exit balanced.
            switch (mode)
            {
                case LockMode.Read:
                    lockSlim.EnterReadLock();
                    break;
                case LockMode.UpgradeableRead:
                    lockSlim.EnterUpgradeableReadLock();
                    break;
                case LockMode.Write:
                    lockSlim.EnterWriteLock();
                    break;
                default:
                    break;
            }
        }
        /// <summary>
        /// Call this exactly once, because each call exits the lock again.
        /// </summary>
        public void Dispose()
        {
            this.Release(true);
            GC.SuppressFinalize(this);
        }

        // The bulk of the clean-up code is implemented in Release(bool)
        protected virtual void Release(bool disposing)
        {
            if (disposing)
            {
                // free managed resources
                switch (mode)
                {
                    case LockMode.Read:
                        lockSlim.ExitReadLock();
                        break;
                    case LockMode.UpgradeableRead:
                        lockSlim.ExitUpgradeableReadLock();
                        break;
                    case LockMode.Write:
                        lockSlim.ExitWriteLock();
                        break;
                    default:
                        break;
                }

            }
        }
    }
}
