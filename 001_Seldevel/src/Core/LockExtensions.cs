/*
 * Adds ReadLock, UpgradeableReadLock and WriteLock to ReaderWriterLockSlim. Each one enters the
 * lock at once through a LockScope and returns that scope, so a using block exits the same mode
 * when it ends.
 */
using System;

using System.Threading;

namespace Core
{
    public static class LockExtensions
    {
        public static IDisposable ReadLock(this System.Threading.ReaderWriterLockSlim thelock)
        {
            return new LockScope(thelock, LockMode.Read);
        }

        public static IDisposable UpgradeableReadLock(this System.Threading.ReaderWriterLockSlim thelock)
        {
            return new LockScope(thelock, LockMode.UpgradeableRead);
        }

        public static IDisposable WriteLock(this System.Threading.ReaderWriterLockSlim thelock)
        {
            return new LockScope(thelock, LockMode.Write);
        }
    }
}
