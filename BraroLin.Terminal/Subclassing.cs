using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace BraroLin.Barcode
{
  /// <summary>
  /// Оконная процедура, получающая сообщение, зарегистрированное через Subclassing.RegisterHook.
  /// </summary>
  internal delegate IntPtr WindowProcDelegate(IntPtr hWnd, int uMsg, IntPtr wParam, IntPtr lParam);

  /// <summary>
  /// Окно библиотеки для приёма сообщений от драйверов сканеров.
  /// Драйверу передаётся WindowHandle, пришедшие сообщения передаются зарегистрированным обработчикам.
  /// </summary>
  internal static class Subclassing {
    /// <summary>
    /// On Windows CE the window-message functions are exported by coredll.dll.
    /// </summary>
    [DllImport( "coredll.dll", EntryPoint = "RegisterWindowMessageW", CharSet = CharSet.Unicode )]
    private static extern int RegisterWindowMessageCE( string lpString );

    private static object mobjSync = new object();
    private static HookWindow mobjWindow;
    private static int mintRefCount;
    /// <summary>
    /// Holds one handler per message number. A later RegisterHook for the same number replaces the
    /// earlier handler.
    /// </summary>
    private static Dictionary<int, WindowProcDelegate> mdicHooks = new Dictionary<int, WindowProcDelegate>();

    /// <summary>
    /// Создаёт окно для приёма сообщений. Вызовы считаются: окно разрушается последним TerminateSubclass.
    /// </summary>
    internal static void InitializeSubclass() {
      lock( mobjSync ) {
        // Only the first call creates the window; later calls only increase the count.
        if( mobjWindow == null ) {
          CreateParams cp = new CreateParams();
          cp.Caption = string.Empty;
          mobjWindow = new HookWindow();
          mobjWindow.CreateHandle( cp );
        }
        mintRefCount++;
      }
    }

    internal static void TerminateSubclass() {
      lock( mobjSync ) {
        // The guard keeps the count at zero when Terminate is called more often than Initialize.
        if( mintRefCount > 0 )
          mintRefCount--;
        if( mintRefCount == 0 && mobjWindow != null ) {
          mobjWindow.DestroyHandle();
          mobjWindow = null;
          // Hooks are cleared together with the window, so after the last Terminate a reader must
          // register its hook again.
          mdicHooks.Clear();
        }
      }
    }

    /// <summary>
    /// Дескриптор окна, которому драйверы посылают сообщения.
    /// </summary>
    internal static IntPtr WindowHandle {
      get {
        lock( mobjSync ) {
          // Throwing here means a driver is never registered against a missing window.
          if( mobjWindow == null )
            throw new InvalidOperationException( "Subclassing.InitializeSubclass не вызван." );
          return mobjWindow.Handle;
        }
      }
    }

    /// <summary>
    /// Регистрирует обработчик сообщения uMsg.
    /// </summary>
    internal static void RegisterHook( int uMsg, WindowProcDelegate hook ) {
      lock( mobjSync ) {
        mdicHooks[uMsg] = hook;
      }
    }

    /// <summary>
    /// Возвращает номер сообщения, зарегистрированного в системе под этим именем (его же получает драйвер).
    /// </summary>
    internal static int RegisterWindowMessage( string name ) {
      return RegisterWindowMessageCE( name );
    }

    private class HookWindow : NativeWindow {
      protected override void WndProc( ref Message m ) {
        WindowProcDelegate hook;
        // The handler is looked up under the lock but runs outside it, so other threads calling
        // RegisterHook are not blocked while a hook runs.
        lock( mobjSync ) {
          mdicHooks.TryGetValue( m.Msg, out hook );
        }
        if( hook != null ) {
          m.Result = hook( m.HWnd, m.Msg, m.WParam, m.LParam );
          // A message that has a hook never reaches the default procedure. Its result is whatever
          // the hook returned.
          return;
        }
        base.WndProc( ref m );
      }
    }
  }
}
