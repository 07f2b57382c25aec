using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Windows.Forms;

using log4net;

namespace BraroLin.Barcode
{   
    /// <summary>
    /// Автоматический генератор событий для консьюмеров пистолета
    /// </summary>
    public partial class BarcodeConsumer : Component
    {
        /// <summary>
        /// Backing delegate for BarcodeRead. RaiseEvent reads it without taking any lock.
        /// </summary>
        private EventHandler<BarcodeReadEventArgs> _barcodeRead;
        
        public event EventHandler<BarcodeReadEventArgs> BarcodeRead
        {
            // An instance accessor marked Synchronized locks on this component, not on _syncRoot.
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { _barcodeRead += value; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { _barcodeRead -= value; }
        }

        // задан ли owner
        private Form _owner = null;
        private bool _autoInitialize = false; // автоматически выполнять инициализацию пистолета?        
        /// <summary>
        /// Starts as true, so a consumer with no Owner receives every scan. Once an Owner is set,
        /// the Owner's Activated and Deactivate events drive this flag.
        /// </summary>
        private bool _activated = true; // активна ли форма сейчас?
        private bool _autoInitializeScheduled = false; // запланирована ли автоинициализация? 
        private object _syncRoot = new object();

        public bool ManualScanningResuming
        { get { return _manualScanningResuming; } set { _manualScanningResuming = value; } }
        bool _manualScanningResuming = false;
        
        /// <summary>
        /// Both constructors subscribe to the static BarcodeReader.BarcodeRead. The static event
        /// keeps this instance reachable until Dispose unsubscribes.
        /// </summary>
        public BarcodeConsumer()
        {
            DoInitialize();
        }

        public BarcodeConsumer(IContainer container)
        {
            container.Add(this);
            DoInitialize();
        }

        /// <summary>
        /// Общая функция инициализации
        /// </summary>
        private void DoInitialize()
        {
            this.ManualScanningResuming = false;           
            
            // подписка на событие нужна всегда - даже если Owner пока не задан
            Barcode.BarcodeReader.BarcodeRead += BarcodeReader_BarcodeRead;
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            // Without this unsubscription, the static event keeps the component alive and it goes
            // on receiving reads after disposal.
            Barcode.BarcodeReader.BarcodeRead -= BarcodeReader_BarcodeRead;
        }

        /// <summary>
        /// Текущий ридер, с которым работает компонент (только для чтения)
        /// </summary>
        public ReaderBase CurrentReader
        {
            get { return BarcodeReader.CurrentReader; }
        }

        /// <summary>
        /// Возвращает форму, для которой сгенерировано событие
        /// </summary>
        public Form Owner
        {
            get
            {
                return _owner;
            }
            set
            {
                // Detach from the previous form first, so its activation or disposal can no longer
                // change _activated or reset Owner.
                if (_owner != null)
                {
                    // отписаться от событий старого Owner-а
                    _owner.Activated -= Owner_Activated;
                    _owner.Deactivate -= Owner_Deactivate;
                    _owner.Disposed -= Owner_Disposed;
                    _owner.HandleCreated -= Owner_HandleCreated;
                }
                LocalLog.Debug("BarcodeConsumer.DoInitialize: задан Owner={0}", value == null ? "null" : value.GetType().Name);
                _owner = value;
                if (_owner != null)
                {
                    // This runs before HandleCreated is subscribed. If scheduling is not possible
                    // yet, Owner_HandleCreated tries again once the handle exists.
                    ScheduleAutoInitialize();
                    // подписка на события _owner-а необходиа для отслеживания момента активации формы
                    _owner.Activated += Owner_Activated;
                    _owner.Deactivate += Owner_Deactivate;
                    _owner.Disposed += Owner_Disposed;
                    _owner.HandleCreated += Owner_HandleCreated;
                    // Activated may already have fired before the subscription above, so the
                    // current visibility stands in for the activation state.
                    _activated = _owner.Visible;
                }
            }
        }

        private void Owner_Activated(object sender, EventArgs e)
        {
            LocalLog.Debug("BarcodeConsumer.Owner_Activated");
            _activated = true;
        }

        private void Owner_Deactivate(object sender, EventArgs e)
        {
            LocalLog.Debug("BarcodeConsumer.Owner_Deactivated");
            _activated = false;
        }

        private void Owner_Disposed(object sender, EventArgs e)
        {
            LocalLog.Debug("BarcodeConsumer.Owner_Disposed");
            // Setting Owner to null unhooks all four handlers from the disposed form and stops
            // marshalling to it.
            Owner = null;
        }
        
        private void Owner_HandleCreated(object sender, EventArgs e)
        {
            ScheduleAutoInitialize();
        }

        /// <summary>
        /// Запланировать выполнение автоинициализации, если не запланировано
        /// </summary>
        private void ScheduleAutoInitialize()
        {
            // Initialization is scheduled at most once per component. _autoInitializeScheduled is
            // never cleared, so later Owner changes or handle recreation do not schedule it again.
            if (_autoInitialize && _owner != null && _owner.Handle != IntPtr.Zero && !_autoInitializeScheduled)
            {
                this._autoInitializeScheduled = true;
                // BeginInvoke posts the call to the form's thread, so InitializeReader runs there
                // after the current message has been processed.
                _owner.BeginInvoke(new ThreadStart(delegate
                    {
                        BarcodeReader.InitializeReader();
                        return;
                    }));
            }
        }

        /// <summary>
        /// Handles a read from the static BarcodeReader.BarcodeRead and forwards it to this
        /// component's subscribers, on the Owner's thread when that is needed.
        /// </summary>
        private void BarcodeReader_BarcodeRead(object sender, BarcodeReadEventArgs e)
        {
            LocalLog.Debug("BarcodeConsumer.BarcodeReader_BarcodeRead(Barcode='{0}', Symbology={1})", e.Barcode, e.Symbology.ToString());
            // защита от непотокобезопасного доступа
            lock (_syncRoot)
            {
                // нет ни одного подписавшегося или форма неактивна - обработка завершена
                if (_barcodeRead == null || !_activated)
                {
                    LocalLog.Debug("BarcodeConsumer.BarcodeReader_Consumer: событие игнорируется, выходим");
                    return;
                }
            }
            // создаём копию объекта, чтобы обработчики не изменяли исходный объект
            BarcodeReadEventArgs args = new BarcodeReadEventArgs(e);
            
            // если требуется инвокация, то отложить её на асинхронный вызов
            if (_owner != null && _owner.InvokeRequired)
            {
                // Both the copy and the caller's original get the handle. Whoever holds e can then
                // wait until the handlers have run on the form's thread.
                args.DelayedInvokedEvent = delayedInvokedEvent;
                e.DelayedInvokedEvent = delayedInvokedEvent;
                // Reset must come before BeginInvoke. Otherwise the posted RaiseEvent could set
                // the handle before it is cleared, and a waiter would block for good.
                delayedInvokedEvent.Reset();
                _owner.BeginInvoke(new RaiseEventDelegate(RaiseEvent), new object[] { args });
            }
            else
            {
                RaiseEvent(args);
            }
        }
        
        private delegate void RaiseEventDelegate(BarcodeReadEventArgs args);
        /// <summary>
        /// A single handle is shared by all reads of this component. It is reset for each
        /// marshalled read.
        /// </summary>
        private ManualResetEvent delayedInvokedEvent = new ManualResetEvent(false);
        
        /// <summary>
        /// Calls subscribers one at a time on a second copy of args. It stops at the first handler
        /// that sets Handled.
        /// </summary>
        private void RaiseEvent(BarcodeReadEventArgs args)
        {
            LocalLog.Debug("BarcodeConsumer.RaiseEvent");
            try
            {
                // дополнительная проверка, чтобы исключить ситуацию когда после BeginInvoke компонент уже был выгружен
                if (_barcodeRead == null || !_activated)
                    return;
                // Handlers get their own copy, so Handled set by one of them never reaches args or
                // the original.
                BarcodeReadEventArgs invokedArgs = new BarcodeReadEventArgs(args);
                // Each handler is called separately. An exception in one is logged at Debug level
                // and swallowed, and the next handler still runs.
                foreach (EventHandler<BarcodeReadEventArgs> del in _barcodeRead.GetInvocationList())
                {
                    try
                    {
                        del(this, invokedArgs);
                    }
                    catch (Exception ex)
                    {
                        LocalLog.Debug(ex.ToString());
                    }
                    if (invokedArgs.Handled)
                        break;
                }
            }
            finally
            {
                // This runs in finally, so the handle is also set on an early return or an
                // exception. Only marshalled reads carry a handle.
                if (args.DelayedInvokedEvent != null)
                    // установить состояние "событие завершилось"
                    delayedInvokedEvent.Set();
            }
            LocalLog.Debug("BarcodeConsumer.RaiseEvent - выход");
        }

        /// <summary>
        /// Выполнять автоинициализацию? При выполнении автоинициализации после того как Owner уже задан и Owner.Handle создан
        /// устройство будет автоматически инициализировано
        /// </summary>
        public bool AutoInitialize
        {
            get { return this._autoInitialize; }
            // Setting this to true after an Owner with a created handle exists schedules
            // initialization right away. Otherwise it happens on the next Owner assignment or
            // HandleCreated.
            set { _autoInitialize = value; ScheduleAutoInitialize(); }
        }

        /// <summary>
        /// Нужно ли включать пистолет при очередной активации формы
        /// </summary>
        /// <returns></returns>
        internal bool IsAutoResumeRequired()
        {
            // Resume automatically only while the form is active and manual resuming is off.
            return this._activated && !ManualScanningResuming;
        }
    }

    /// <summary>
    /// Barcode and Symbology are fixed at construction. Handled and DelayedInvokedEvent are
    /// per-instance state that the copy constructor does not carry over.
    /// </summary>
    public class BarcodeReadEventArgs : EventArgs
    {
        public BarcodeReadEventArgs(String barcode, Symbology sym)
        {
            this.Barcode = barcode;
            this.Symbology = sym;
        }

        public BarcodeReadEventArgs(BarcodeData data)
        {
            this.Barcode = data.Barcode;
            this.Symbology = data.Symbology;
        }

        /// <summary>
        /// Copies only Barcode and Symbology. The new instance starts with Handled false and no
        /// wait handle.
        /// </summary>
        internal BarcodeReadEventArgs(BarcodeReadEventArgs other)
        {
            this.Barcode = other.Barcode;
            this.Symbology = other.Symbology;
        }

        private String _barcode;

        public String Barcode
        {
            get { return _barcode; }
            private set { _barcode = value; }
        }
       
        private Symbology _symbology;

        public Symbology Symbology
        {
            get { return _symbology; }
            private set { _symbology = value; }
        }
       
        /// <summary>
        /// Подавляет вызов любых последующих обработчиков события если установлен в true
        /// </summary>
        public bool Handled { get { return _handled; } set { _handled = value; } }
        
        /// <summary>
        /// Событие, устанавливаемое по завершении отложенного вызова обработчиков
        /// </summary>
        internal WaitHandle DelayedInvokedEvent { get { return _delayedInvokedEvent; } set { _delayedInvokedEvent = value; } }
        WaitHandle _delayedInvokedEvent = null;
        bool _handled = false;
    }
}
