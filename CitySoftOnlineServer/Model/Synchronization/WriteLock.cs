/*
 * Releases a write lock the caller already holds.
 */
using System.Threading;

namespace BraroLin.IxbeNiaOnline.Server.Model.Synchronization
{
  internal class WriteLock : UpgradeableReadLock
  {
    public WriteLock(ReaderWriterLockSlim lockObject)
      : base(lockObject)
    {
      // Starting as upgraded means no further write lock is entered.
      IsUpgraded = true;
    }

    public override void EnterWriteLock()
    {
    }

    protected override void ExitLock()
    {
      // Only the write lock is exited, since no upgradeable read lock is held.
      _lock.ExitWriteLock();
    }
  }
}
