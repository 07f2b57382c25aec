/*
 * Watches the terminal's power transitions on a background thread and turns them into the PowerOn,
 * Suspend, UserIdle and UserActive events. Start chooses whether unattended mode is used, clears
 * the shared stop event and starts a new PowerMessageWaiter thread. That thread creates a message
 * queue, subscribes it to PBT_TRANSITION and PBT_RESUME notifications, and waits on the queue and
 * the stop event together. It decodes each transition's flag bits into events. Stop signals the
 * stop event, waits up to five seconds, then aborts the thread. All state is static and shared:
 * the running flag, the stop event handle, the idle flag and the handler delegates.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using System.Threading;
using log4net;

namespace BraroLin.Terminal.Hardware
{
  /// <summary>
  /// Отслеживает состояния питания терминала и вызывает соответствующие события.
  /// </summary>
  public static class PowerTracker
  {
    /// <summary>
    /// Происходит при включении питания после приостановки.
    /// </summary>
    public static event PowerOnEventDelegate PowerOn
    {
      // On a static accessor, Synchronized locks on the type object, so concurrent add and remove
      // calls from different threads do not lose handlers.
      [MethodImpl(MethodImplOptions.Synchronized)]
      add { mevnPowerOn += value; }
      [MethodImpl(MethodImplOptions.Synchronized)]
      remove { mevnPowerOn -= value; }
    }

    /// <summary>
    /// Происходит при переходе терминала в состояние POWER_STATE_UNATTENDED,
    /// если отслеживание этого состояния включено при вызове Start.
    /// </summary>
    public static event SuspendEventDelegate Suspend
    {
      [MethodImpl(MethodImplOptions.Synchronized)]
      add { mevnSuspend += value; }
      [MethodImpl(MethodImplOptions.Synchronized)]
      remove { mevnSuspend -= value; }
    }

    ///<summary>
    ///Происходит при переходе терминала в состояние бездействия пользователя.
    ///<seealso cref="UserActive" />
    /// </summary>
    public static event PowerEventDelegate UserIdle
    {
      [MethodImpl(MethodImplOptions.Synchronized)]
      add { mevnUserIdle += value; }
      [MethodImpl(MethodImplOptions.Synchronized)]
      remove { mevnUserIdle -= value; }
    }

    ///<summary>
    ///Происходит при выходе терминала из состояния бездействия пользователя.
    ///<seealso cref="UserIdle" />
    ///</summary>
    public static event PowerEventDelegate UserActive
    {
      [MethodImpl(MethodImplOptions.Synchronized)]
      add { mevnUserActive += value; }
      [MethodImpl(MethodImplOptions.Synchronized)]
      remove { mevnUserActive -= value; }
    }

    private static PowerOnEventDelegate mevnPowerOn;

    private static SuspendEventDelegate mevnSuspend;

    private static PowerEventDelegate mevnUserIdle;

    private static PowerEventDelegate mevnUserActive;

    /// <summary>
    /// Manual-reset event created once in the static constructor. Stop sets it, Start resets it,
    /// and the waiter watches it as the second handle in its wait array.
    /// </summary>
    private static IntPtr mhStopEvent;
    private static Thread thrPowerMessageWaiter;
    /// <summary>
    /// Set in Start: true only when the caller asks for it and the OS is 5.1 or newer. The waiter
    /// reads it once, when its thread begins.
    /// </summary>
    private static bool mbolUseUnattendedMode = false;
    private static ILog Log = null;
    /// <summary>
    /// Set by Start after the thread is launched and cleared in the waiter's finally block, so
    /// Start can launch a new thread only after the previous one has exited.
    /// </summary>
    private static bool mbolRunning = false;

    ///<summary>
    ///Типы уведомлений о питании.
    ///</summary>
    [Flags()]
    private enum PowerMessage
    {
      /// <summary>
      /// These are flag values so they can be ORed in RequestPowerNotifications; the waiter passes
      /// PBT_TRANSITION | PBT_RESUME = 3.
      /// </summary>
      PBT_TRANSITION = 1,
      PBT_RESUME = 2,
      PBT_POWERSTATUSCHANGE = 4,
      PBT_POWERINFOCHANGE = 8
    }

    /// <summary>
    /// First argument of PowerPolicyNotify. Only UnattendedMode is used here, with data 1 to enter
    /// the mode and 0 to leave it.
    /// </summary>
    private enum PowerMode
    {
      ReevaluateStat = 1,
      PowerChange = 2,
      UnattendedMode = 3,
      SuspendKeyOrPwrButtonPressed = 4,
      SuspendKeyReleased = 5,
      AppButtonPressed = 6
    }

    ///<summary>
    ///Флаги состояния питания, переданные вместе с сообщением PBT_TRANSITION.
    ///Флаги могут комбинироваться.
    ///</summary>
    [Flags()]
    private enum PowerState
    {
      POWER_STATE_ON = 0x10000,
      POWER_STATE_OFF = 0x20000,
      POWER_STATE_CRITICAL = 0x40000,
      POWER_STATE_BOOT = 0x80000,
      POWER_STATE_IDLE = 0x100000,
      POWER_STATE_SUSPEND = 0x200000,
      POWER_STATE_UNATTENDED = 0x400000,
      POWER_STATE_RESET = 0x800000,
      POWER_STATE_USERIDLE = 0x1000000,
      POWER_STATE_PASSWORD = 0x10000000
    }

    /// <summary>
    /// Used only for logging, so that bits outside this list are dropped from the enum text while
    /// the raw hex still shows them; e.g. 0x03010000 logs as POWER_STATE_ON, POWER_STATE_USERIDLE
    /// (0x3010000).
    /// </summary>
    private const PowerState KnownPowerStateFlags =
      PowerState.POWER_STATE_ON
      | PowerState.POWER_STATE_OFF
      | PowerState.POWER_STATE_CRITICAL
      | PowerState.POWER_STATE_BOOT
      | PowerState.POWER_STATE_IDLE
      | PowerState.POWER_STATE_SUSPEND
      | PowerState.POWER_STATE_UNATTENDED
      | PowerState.POWER_STATE_RESET
      | PowerState.POWER_STATE_USERIDLE
      | PowerState.POWER_STATE_PASSWORD;

    /// <summary>
    /// Passed by ref to CreateMsgQueue; the fields are five 32-bit values in declaration order, and
    /// dwSize is filled from Marshal.SizeOf before the call.
    /// </summary>
    private struct MSGQUEUEOPTIONS
    {
      public Int32 dwSize;
      public Int32 dwFlags;
      public Int32 dwMaxMessages;
      public Int32 cbMaxMessage;
      public Int32 bReadAccess;
    }

    /// <summary>
    /// Receive buffer for ReadMsgQueue, marshalled as three 32-bit fields plus a 256-byte inline
    /// array (268 bytes). The same size is the queue's maximum message size, so a whole message
    /// fits in one read.
    /// </summary>
    private struct POWER_BROADCAST
    {
      [MarshalAs(UnmanagedType.I4)]
      public PowerMessage Message;
      [MarshalAs(UnmanagedType.I4)]
      public PowerState Flags;
      public Int32 Length;
      [MarshalAs(UnmanagedType.ByValArray, SizeConst = 256)]
      private byte[] bytSystemPowerState;
    }

    private enum EventFlags
    {
      PULSE = 1,
      RESET = 2,
      SET = 3
    }


    [DllImport("coredll", EntryPoint = "CreateMsgQueue")]
    private static extern IntPtr CreateMsgQueue(string lpszName, ref MSGQUEUEOPTIONS lpOptions);

    [DllImport("coredll", EntryPoint = "CloseMsgQueue")]
    private static extern IntPtr CloseMsgQueue(IntPtr hMsgQ);

    [DllImport("coredll", EntryPoint = "RequestPowerNotifications")]
    private static extern IntPtr RequestPowerNotifications(IntPtr hMsgQ, PowerMessage Flags);

    [DllImport("coredll", EntryPoint = "StopPowerNotifications")]
    private static extern bool StopPowerNotifications(IntPtr h);

    [DllImport("coredll", EntryPoint = "WaitForSingleObject", SetLastError = true)]
    private static extern int WaitForSingleObject(IntPtr hHandle, int dwMilliseconds);

    /// <summary>
    /// The return value is the index of the signalled handle in lpHandles, or a timeout or failure
    /// code. The waiter treats 0 as the queue, 1 as the stop event and anything else as "wait
    /// again".
    /// </summary>
    [DllImport("coredll", EntryPoint = "WaitForMultipleObjects", SetLastError = true)]
    private static extern int WaitForMultipleObjects(
        int nCount,
        [In]
        [MarshalAs(UnmanagedType.LPArray)]
        IntPtr[] lpHandles,
        bool bWaitAll,
        int dwMilliseconds
        );

    /// <summary>
    /// Called with timeout -1 only after the queue handle was signalled, so a message is already
    /// waiting and the call does not block indefinitely.
    /// </summary>
    [DllImport("coredll", EntryPoint = "ReadMsgQueue", SetLastError = true)]
    private static extern bool ReadMsgQueue(IntPtr hMsgQ, ref POWER_BROADCAST lpBuffer, int cbBufferSize, ref int lpNumberOfBytesRead, int dwTimeout, ref int pdwFlags);

    [DllImport("coredll", EntryPoint = "PowerPolicyNotify")]
    private static extern bool PowerPolicyNotify(PowerMode Message, int Data);

    [DllImport("coredll.dll", EntryPoint = "SetSystemPowerState", SetLastError = true)]
    private static extern int SetSystemPowerState(string psState, PowerState StateFlags, int Options);

    [DllImport("coredll", EntryPoint = "CreateEvent", SetLastError = true)]
    private static extern IntPtr CreateEvent(
        IntPtr lpEventAttributes,
        [In]
        [MarshalAs(UnmanagedType.Bool)] bool bManualReset,
        [In]
        [MarshalAs(UnmanagedType.Bool)] bool bIntialState,
        [In]
        [MarshalAs(UnmanagedType.LPWStr)] string lpName
        );

    [DllImport("coredll", EntryPoint = "EventModify", SetLastError = true)]
    private static extern bool EventModify(IntPtr hEvent, EventFlags dEvent);

    /// <summary>
    /// Вызывает EventModify с флагом SET для указанного события.
    /// </summary>
    private static bool SetEvent(IntPtr hEvent)
    {
      return PowerTracker.EventModify(hEvent, EventFlags.SET);
    }

    /// <summary>
    /// Вызывает EventModify с флагом RESET для указанного события.
    /// </summary>
    private static bool ResetEvent(IntPtr hEvent)
    {
      return PowerTracker.EventModify(hEvent, EventFlags.RESET);
    }

    /// <summary>
    /// The Thread built here is replaced in every Start, because a Thread object cannot be started
    /// twice.
    /// </summary>
    static PowerTracker()
    {
      thrPowerMessageWaiter = new Thread(PowerMessageWaiter);
      thrPowerMessageWaiter.IsBackground = true;

      // Manual reset, initially not signalled, unnamed.
      mhStopEvent = CreateEvent(IntPtr.Zero, true, false, null);
    }

    /// <summary>
    /// Останавливает поток, который запустила функция PowerTracker.Start.
    /// </summary>
    /// <remarks>
    /// Вызывать следует при завершении программы с тем,
    /// чтобы этот поток успел завершиться.
    /// </remarks>
    public static void Stop()
    {
      if (mbolRunning == true)
      {
        // The stop event is signalled first so the loop returns on its own and its finally block
        // releases the queue. Join then allows up to 5000 ms before Abort.
        PowerTracker.SetEvent(mhStopEvent);
        thrPowerMessageWaiter.Join(5000);
        // If the thread is still inside the loop, the abort raises ThreadAbortException there; the
        // catch returns, so the finally cleanup still runs.
        thrPowerMessageWaiter.Abort();
      }
    }

    /// <summary>
    /// Запускает отслеживание состояний терминала и вызывает соответствующие
    /// события.
    /// </summary>
    /// <param name="CatchSuspendEvent">   
    /// Если true и версия ОС 5.x не ниже 5.1, то на время работы включается
    /// режим UnattendedMode и при переходе в состояние POWER_STATE_UNATTENDED
    /// вызывается событие Suspend. На других версиях ОС режим UnattendedMode не используется.
    /// </param>
    public static void Start(bool CatchSuspendEvent)
    {
      // Created on first Start, before any thread runs, because the waiter logs through Log.
      if (Log == null)
        Log = LogManager.GetLogger("BraroLin.Terminal.Hardware.PowerTracker");

      // A repeated Start while running is ignored, and the first call's unattended-mode choice
      // stays in effect.
      if (mbolRunning == true)
        return;

      Version OsVersion = Environment.OSVersion.Version;
      // Example: version 5.1 or 5.2 honours CatchSuspendEvent; 4.2 or 6.0 forces unattended mode
      // off.
      if ((OsVersion.Major == 5) && (OsVersion.Minor >= 1))
        mbolUseUnattendedMode = CatchSuspendEvent;
      else
        mbolUseUnattendedMode = false;

      // Clears the signal left by an earlier Stop; otherwise the new thread would see index 1 on
      // its first wait and exit at once.
      PowerTracker.ResetEvent(mhStopEvent);

      thrPowerMessageWaiter = new Thread(PowerMessageWaiter);
      thrPowerMessageWaiter.IsBackground = true;
      thrPowerMessageWaiter.Start();
      mbolRunning = true;
    }

    private static void PowerMessageWaiter()
    {
      MSGQUEUEOPTIONS opts = new MSGQUEUEOPTIONS();
      opts = new MSGQUEUEOPTIONS();
      opts.dwSize = Marshal.SizeOf(opts);
      opts.dwMaxMessages = 0; // Без ограничения количества сообщений
      // The queue's maximum message size equals the buffer passed to ReadMsgQueue, so reads are
      // never truncated.
      opts.cbMaxMessage = Marshal.SizeOf(typeof(POWER_BROADCAST));
      opts.dwFlags = 0;
      opts.bReadAccess = 1; //true;

      // Создать очередь сообщений
      IntPtr hCriticalPowerMemoryQueue = CreateMsgQueue("SCPowerTracker", ref opts);

      // Установить перехват Power-сообщений в созданную очередь
      IntPtr hNotificationHandle =
        RequestPowerNotifications(hCriticalPowerMemoryQueue,
          PowerMessage.PBT_TRANSITION | PowerMessage.PBT_RESUME);

      // A local copy fixes the mode for this thread's whole run; the finally block uses the same
      // value to decide whether to leave unattended mode.
      bool blnStopSuspendNotification = mbolUseUnattendedMode;
      // Records that a SUSPEND transition was seen, so that only the next ON transition raises
      // PowerOn; an ON with no earlier suspend raises nothing.
      bool blnSuspend = false;
      if (blnStopSuspendNotification)
        // Включить режим UnattendedMode
        PowerPolicyNotify(PowerMode.UnattendedMode, 1);

      try
      {
        // The loop ends only by return: on the stop event, on a failed read, or on an abort.
        while (true)
        {
          try
          {
            IntPtr[] waitEvt = new IntPtr[2];
            waitEvt[0] = hCriticalPowerMemoryQueue;
            waitEvt[1] = mhStopEvent;
            // The 5000 ms timeout makes the loop wake periodically even when nothing arrives; a
            // timeout result falls to the continue below.
            int evtNum = WaitForMultipleObjects(waitEvt.Length, waitEvt, false, 5000);

            if (evtNum == 1)
              // Установлено событие остановки
              return;

            if (evtNum != 0)
              continue;

            // Пришло сообщение в очередь

            POWER_BROADCAST data = new POWER_BROADCAST();
            int BytesRead = 0;
            int dwFlags = 0;
            bool res = ReadMsgQueue(hCriticalPowerMemoryQueue, ref data,
              Marshal.SizeOf(data),
              ref BytesRead, -1, ref dwFlags);

            // A failed read ends the thread; the finally block then unsubscribes, closes the queue
            // and clears mbolRunning.
            if (!res)
            {
              Log.Error("ReadMsgQueue вернула false.");
              return;
            }

            Log.DebugFormat("POWER_BROADCAST: Message={0}, Flags={1} (0x{2:X})",
              data.Message, data.Flags & KnownPowerStateFlags, (int)data.Flags);
            // Only transition messages raise events; PBT_RESUME messages are logged and otherwise
            // ignored.
            if (data.Message == PowerMessage.PBT_TRANSITION)
            {
              // Пришло сообщение об изменении состояния питания


              // Приостановка
              if ((data.Flags & PowerState.POWER_STATE_UNATTENDED) == PowerState.POWER_STATE_UNATTENDED)
              {
                // The Suspend handlers run first; unattended mode is switched off only after they
                // return, followed by a 100 ms pause.
                if (blnStopSuspendNotification)
                {
                  OnSuspend();

                  // Выключить режим UnattendedMode
                  PowerPolicyNotify(PowerMode.UnattendedMode, 0);
                  Thread.Sleep(100);
                }
              }

              if ((data.Flags & PowerState.POWER_STATE_SUSPEND) == PowerState.POWER_STATE_SUSPEND)
              {
                blnSuspend = true;
              }

              // Включение питания
              if ((data.Flags & PowerState.POWER_STATE_ON) == PowerState.POWER_STATE_ON)
              {
                // Нас побеспокоило включение питания после приостановки, а не после выключения.
                if (blnSuspend)
                {
                  blnSuspend = false;
                  OnPowerOn();
                  // Re-enters unattended mode after resume, since it was switched off when Suspend
                  // was raised. Typical sequence: UNATTENDED raises Suspend, SUSPEND sets
                  // blnSuspend, then ON raises PowerOn here.
                  if (blnStopSuspendNotification)
                  {
                    // Снова включить режим UnattendedMode
                    PowerPolicyNotify(PowerMode.UnattendedMode, 1);
                  }
                }
              }

              // Бездействие пользователя
              if ((data.Flags & PowerState.POWER_STATE_USERIDLE) == PowerState.POWER_STATE_USERIDLE)
              {
                // Edge detection through _idle: a run of USERIDLE transitions raises UserIdle
                // once, and the next transition without that bit raises UserActive once.
                if (!_idle)
                {
                  _idle = true;
                  OnUserIdle();
                }
              }
              else
                if (_idle)
                {
                  _idle = false;
                  OnUserActive();
                }
            }
          }
          catch (ThreadAbortException)
          {
            // Завершение потока
            return;
          }
          catch (Exception exUew)
          {
            // Any exception other than an abort is logged, and the loop goes on after a one-second
            // pause so a repeating error does not spin.
            Log.Error("Исключение в PowerMessageWaiter", exUew);
            System.Threading.Thread.Sleep(1000);
          } // try
        } //while
      } //try
      finally
      {
        // Отменить перехват Power-сообщений
        StopPowerNotifications(hNotificationHandle);
        // Runs on every exit path, so the notification subscription and the queue are released
        // whether the thread stops, fails to read or is aborted.
        CloseMsgQueue(hCriticalPowerMemoryQueue);

        // Выключить режим UnattendedMode
        if (blnStopSuspendNotification)
          PowerPolicyNotify(PowerMode.UnattendedMode, 0);

        mbolRunning = false;
      } //finally
    }

    /// <summary>
    /// Written only by the waiter thread and tested on every transition message.
    /// </summary>
    private static bool _idle;

    /// <summary>
    /// Handlers run on the waiter thread, not on the UI thread. Their exceptions are swallowed so
    /// that one subscriber cannot end the loop; the other On methods follow the same pattern.
    /// </summary>
    private static void OnPowerOn()
    {
      try
      {
        if (mevnPowerOn != null)
          mevnPowerOn();
      }
      catch
      {
      }
    }

    private static void OnSuspend()
    {
      try
      {
        if (mevnSuspend != null)
          mevnSuspend();
      }
      catch
      {
      }
    }

    private static void OnUserIdle()
    {
      try
      {
        if (mevnUserIdle != null)
          mevnUserIdle();
      }
      catch
      {
      }
    }

    private static void OnUserActive()
    {
      try
      {
        if (mevnUserActive != null)
          mevnUserActive();
      }
      catch
      {
      }
    }
  }
}
