/*
 * Releases, on Dispose, a read lock the caller already entered; the constructor does not enter it.
 */
using System;
using System.Threading;

namespace BraroLin.IxbeNiaOnline.Server.Model.Synchronization
{
  internal class ReadLock : IDisposable
  {
    protected ReaderWriterLockSlim _lock;
    public ReadLock(ReaderWriterLockSlim lockObject)
    {
      _lock = lockObject;
    }

    public void Dispose()
    {
      if (_lock != null)
      {
        ExitLock();
        // Clearing the field makes a second Dispose a no-op instead of exiting the lock twice.
        _lock = null;
      }
    }

    protected virtual void ExitLock()
    {
      _lock.ExitReadLock();
    }
  }
}
