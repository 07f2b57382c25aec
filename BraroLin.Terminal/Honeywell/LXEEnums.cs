namespace BraroLin.Barcode.Honeywell
{
    /// <summary>
    /// Тип встроенного сканера терминала LXE (результат LXEHasIntScanner).
    /// </summary>
    internal enum LXEInternalScannerType
    {
        None = 0,
        Symbol = 1,
        Honeywell = 2,
    }

    /// <summary>
    /// Коды ошибок функций LXEApi.dll (Marshal.GetLastWin32Error).
    /// </summary>
    internal enum LXELastError
    {
        /// <summary>
        /// These values are the standard Win32 error codes read through Marshal.GetLastWin32Error,
        /// so they must stay numerically equal to them.
        /// </summary>
        Success = 0,
        InvalidFunction = 1,
        FileNotFound = 2,
        AccessDenied = 5,
        InvalidHandle = 6,
        NotReady = 21,
        NotSupported = 50,
        InvalidParameter = 87,
        InsufficientBuffer = 122,
        Timeout = 1460,
    }
}
