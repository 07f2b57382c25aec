using System;
using System.Runtime.InteropServices;

namespace BraroLin.Barcode
{
  /// <summary>
  /// Функции Windows CE (coredll.dll): события, ожидание, реестр и уведомления об изменении реестра.
  /// </summary>
  internal static class WinApi {
    internal static class Handle {
      /// <summary>
      /// Value that some Win32 functions, CeFindFirstRegChange among them, return instead of a
      /// handle on failure.
      /// </summary>
      internal static readonly IntPtr INVALID_HANDLE_VALUE = new IntPtr( -1 );
    }

    internal static class Errors {
      internal const int ERROR_SUCCESS = 0;
    }

    internal static class Time {
      /// <summary>
      /// As a signed int, -1 has the same bits as the unsigned INFINITE wait value.
      /// </summary>
      internal const int INFINITE = -1;
    }

    internal static class WaitResult {
      internal const int WAIT_OBJECT_0 = 0;
      /// <summary>
      /// Returned when the timeout passes with no object signaled. On success the result is
      /// WAIT_OBJECT_0 plus the index of the signaled handle.
      /// </summary>
      internal const int WAIT_TIMEOUT = 0x102;
      /// <summary>
      /// Signed form of the unsigned failure value, so it can be compared with the int that
      /// WaitForMultipleObjects returns.
      /// </summary>
      internal const int WAIT_FAILED = -1;
    }

    /// <summary>
    /// Operations for EventModify, the call that setting, resetting and pulsing an event reduce to
    /// on Windows CE.
    /// </summary>
    internal enum EventFlags {
      Pulse = 1,
      Reset = 2,
      Set = 3
    }

    internal static class RegKeys {
      /// <summary>
      /// The predefined key values exceed int.MaxValue, so they are built with an unchecked cast.
      /// </summary>
      internal static readonly IntPtr HKEY_CLASSES_ROOT = new IntPtr( unchecked( (int)0x80000000 ) );
      internal static readonly IntPtr HKEY_CURRENT_USER = new IntPtr( unchecked( (int)0x80000001 ) );
      internal static readonly IntPtr HKEY_LOCAL_MACHINE = new IntPtr( unchecked( (int)0x80000002 ) );
    }

    /// <summary>
    /// These flags can be combined with bitwise OR into dwNotifyFilter.
    /// </summary>
    internal static class NotifyFilter {
      internal const int REG_NOTIFY_CHANGE_NAME = 0x1;
      internal const int REG_NOTIFY_CHANGE_ATTRIBUTES = 0x2;
      internal const int REG_NOTIFY_CHANGE_LAST_SET = 0x4;
      internal const int REG_NOTIFY_CHANGE_SECURITY = 0x8;
    }

    [DllImport( "coredll.dll", SetLastError = true, CharSet = CharSet.Unicode )]
    internal static extern IntPtr CreateEvent( IntPtr lpEventAttributes, bool bManualReset, bool bInitialState, string lpName );

    [DllImport( "coredll.dll", SetLastError = true )]
    internal static extern bool EventModify( IntPtr hEvent, EventFlags func );

    [DllImport( "coredll.dll", SetLastError = true )]
    internal static extern int WaitForMultipleObjects( int nCount, IntPtr[] lpHandles, bool fWaitAll, int dwMilliseconds );

    [DllImport( "coredll.dll", SetLastError = true, CharSet = CharSet.Unicode )]
    internal static extern int RegOpenKeyEx( IntPtr hKey, string lpSubKey, int ulOptions, int samDesired, out IntPtr phkResult );

    [DllImport( "coredll.dll", SetLastError = true )]
    internal static extern int RegCloseKey( IntPtr hKey );

    /// <summary>
    /// A handle returned here is released with CeFindCloseRegChange, not RegCloseKey.
    /// </summary>
    [DllImport( "coredll.dll", SetLastError = true )]
    internal static extern IntPtr CeFindFirstRegChange( IntPtr hKey, bool bWatchSubtree, int dwNotifyFilter );

    [DllImport( "coredll.dll", SetLastError = true )]
    internal static extern bool CeFindNextRegChange( IntPtr hChangeHandle );

    [DllImport( "coredll.dll", SetLastError = true )]
    internal static extern bool CeFindCloseRegChange( IntPtr hChangeHandle );
  }
}
