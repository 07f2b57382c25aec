using System;
using System.Threading;

namespace BraroLin.Barcode
{
    class ProcessBarcodeAsyncResult : IAsyncResult
    {
        private ManualResetEvent _waitHandle;
        private bool _completed;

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
                if(this._waitHandle == null)
                {
                    this._waitHandle = new ManualResetEvent(this.IsCompleted);
                }
                return this._waitHandle;
            }
        }

        public bool IsCompleted
        {
            get
            {
                return this._completed;
            }
            internal set
            {
                this._completed = value;
                if(value && this._waitHandle != null)
                {
                    this._waitHandle.Set();
                }
            }
        }
    }
}
