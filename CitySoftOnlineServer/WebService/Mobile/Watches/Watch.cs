/*
 * Base for long-polling watches. A waiter blocks in Wait on a manual-reset event until Signal
 * stores the changed object, Cancel marks the watch cancelled, or the timeout passes.
 */
using System;
using System.Threading;
using BraroLin.IxbeNiaOnline.Mobile.MobileServiceLibrary.Dtos;
using BraroLin.IxbeNiaOnline.Server.Model.Entities;

namespace BraroLin.IxbeNiaOnline.Server.WebService.Mobile.Watches
{
    internal class Watch : IDisposable
    {
        public Session Session { get; private set; }
        public Guid ObjectId { get; private set; }
        public bool Cancelled { get; private set; }
        public bool Changed { get; private set; }
        public bool IsDisposed { get; private set; }
        public WatchableObject ChangedObject { get; private set; }
        private EventWaitHandle _event;
        private readonly object _lock = new object();

        public Watch(Session session, Guid objectId)
        {
            Session = session;
            ObjectId = objectId;
            // This is a manual-reset event, so once set it stays set, and a Signal made before
            // Wait still lets Wait return at once.
            _event = new ManualResetEvent(false);
        }

        public virtual void Dispose()
        {
            lock (_lock)
            {
                _event.Dispose();
                IsDisposed = true;
            }
        }

        public void Cancel()
        {
            Cancelled = true;
            SetEvent();
        }

        public void Signal(WatchableObject changedObject)
        {
            ChangedObject = changedObject;
            Changed = true;
            SetEvent();
        }

        private void SetEvent()
        {
            // The lock pairs with the one in Dispose so that Set is never called on a disposed
            // handle. A signal arriving after disposal is dropped.
            lock (_lock)
            {
                if (!IsDisposed)
                {
                    _event.Set();
                }
            }
        }

        public void Wait(TimeSpan timeout)
        {
            _event.WaitOne(timeout, false);
        }
    }
}
