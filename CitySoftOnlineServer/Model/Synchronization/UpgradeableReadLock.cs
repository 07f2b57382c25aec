/*
 * Releases an upgradeable read lock the caller entered, and can escalate it to a write lock at
 * most once.
 */
using System.Threading;

namespace BraroLin.IxbeNiaOnline.Server.Model.Synchronization
{
  internal class UpgradeableReadLock : ReadLock
  {
    public bool IsUpgraded { get; protected set; }

    public UpgradeableReadLock(ReaderWriterLockSlim lockObject)
      :base(lockObject)
    {
    }

    public virtual void EnterWriteLock()
    {
      if (!IsUpgraded)
      {
        _lock.EnterWriteLock();
        IsUpgraded = true;
      }
    }

    protected override void ExitLock()
    {
      // The write lock is exited first because it was entered under the upgradeable read lock.
      if (IsUpgraded) _lock.ExitWriteLock();
      _lock.ExitUpgradeableReadLock();
    }
  }
}
