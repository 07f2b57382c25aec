/*
 * Implements IAsyncResult for barcode processing. Other code in the assembly marks completion
 * through the internal IsCompleted setter. The wait handle is created only on first request, and
 * one lock covers both the flag and the handle. A handle created after completion therefore starts
 * signalled, and one created earlier is set when completion is flagged.
 */
using System;
using System.Threading;

namespace BraroLin.Barcode
{
    class ProcessBarcodeAsyncResult : IAsyncResult
    {
        private ManualResetEvent _waitHandle;
        private bool _completed;
        private readonly object _lock = new object();

        public ProcessBarcodeAsyncResult(object state)
        {
            this.AsyncState = state;
            CompletedSynchronously = false;
        }

        public object AsyncState
        {
            get;
            private set;
        }

        public bool CompletedSynchronously
        {
            get;
            internal set;
        }

        public WaitHandle AsyncWaitHandle
        {
            get
            {
                // Without the lock, completion could be flagged between the null check and the
                // creation of the handle, and the new handle would then never be set.
                lock(this._lock)
                {
                    if(this._waitHandle == null)
                    {
                        this._waitHandle = new ManualResetEvent(this._completed);
                    }
                    return this._waitHandle;
                }
            }
        }

        public bool IsCompleted
        {
            get
            {
                // Reads the flag without taking the lock.
                return this._completed;
            }
            internal set
            {
                lock(this._lock)
                {
                    this._completed = value;
                    // Setting false does not reset an already-signalled handle.
                    if(value && this._waitHandle != null)
                    {
                        this._waitHandle.Set();
                    }
                }
            }
        }
    }
}
