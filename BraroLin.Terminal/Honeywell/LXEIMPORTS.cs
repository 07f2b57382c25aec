/*
 * Declares entry points of LXEApi.dll for the internal scanner, its trigger keys, vibration,
 * backlight, serial number and cold boot. It also defines constants for LED colors, window message
 * numbers and registry names. Every import except LXEScannerGetData sets SetLastError, so after a
 * false result Marshal.GetLastWin32Error reports the native error code; for LXEScannerGetData that
 * value is not captured.
 */
using System;
using System.Runtime.InteropServices;
using Microsoft.WindowsCE.Forms;

namespace BraroLin.Barcode.Honeywell
{
    static class LXEImports
    {
        internal static class Consts
        {
            /// <summary>
            /// These are static readonly rather than const, so callers in other assemblies read the
            /// values at run time instead of copying them in when compiled.
            /// </summary>
            internal static readonly int VersionStringSize = 100;
            internal static readonly int LED_RED = 0;
            internal static readonly int LED_GREEN = 1;
            internal static readonly int LED_ORANGE = 2;

            internal static readonly int WM_LXE_SCANDONE = 0x600;
            /// <summary>
            /// FLAG_SYMBOL below also has the value 0x999, so matching on the number alone cannot
            /// tell this message and that flag apart.
            /// </summary>
            internal static readonly int WM_LXE_SCANDONE_ALT = 0x999;

            internal static readonly int FLAG_SYMBOL = 0x999;
            /// <summary>
            /// Full registry path with the hive named at the front; the value names that follow are
            /// names of values under this key.
            /// </summary>
            internal static readonly string ConfigKey = "HKEY_LOCAL_MACHINE\\SOFTWARE\\LXE\\Scanner";
            internal static readonly string AlternateMessageValueName	= "UseAlternate";
            internal static readonly string StripIDValueName = "StripID";
            internal static readonly string SymIDValueName = "IdType";
            internal static readonly string SoundModeValueName = "SndBeeps";
            internal static readonly string SymbologyEnabledValueName = "Enable";
        }

        #region DLLImports
        [DllImport("LXEApi.dll",EntryPoint="LXEHasIntScanner",SetLastError=true)]
        [return: MarshalAs(UnmanagedType.I4)]
		internal static extern LXEInternalScannerType LXEHasIntScanner();
			
		[DllImport("LXEApi.dll",EntryPoint="LXEScannerDisable",SetLastError=true)]
		internal static extern bool LXEScannerDisable();
			
		[DllImport("LXEApi.dll",EntryPoint="LXEScannerEnable",SetLastError=true)]
		internal static extern bool LXEScannerEnable();
			
		[DllImport("LXEApi.dll",EntryPoint="LXEScannerIsEnabled",SetLastError=true)]
		internal static extern bool LXEScannerIsEnabled();
			
		[DllImport("LXEApi.dll",EntryPoint="LXEScannerInputDisable",SetLastError=true)]
		internal static extern bool LXEScannerInputDisable();
			
		[DllImport("LXEApi.dll",EntryPoint="LXEScannerInputEnable",SetLastError=true)]
		internal static extern bool LXEScannerInputEnable();
			
		[DllImport("LXEApi.dll",EntryPoint="LXEScannerKeysOff",SetLastError=true)]
		internal static extern bool LXEScannerKeysOff();
			
		[DllImport("LXEApi.dll",EntryPoint="LXEScannerKeysOn",SetLastError=true)]
		internal static extern bool LXEScannerKeysOn();
			
		[DllImport("LXEApi.dll",EntryPoint="LXEScannerKeyStatus",SetLastError=true)]
		internal static extern bool LXEScannerKeyStatus();
			
		[DllImport("LXEApi.dll",EntryPoint="LXEVersionSerial",SetLastError=true)]
		internal static extern bool LXEVersionSerial([In,Out] byte[] serial);
			
		[DllImport("LXEApi.dll",EntryPoint="LXEScannerGetData")]
		internal static extern bool LXEScannerGetData([In,Out]byte[] buf,[In,Out] ref int BufferLen);
			
		[DllImport("LXEApi.dll",EntryPoint="LXEScannerSetWindow",SetLastError=true)]
		internal static extern bool LXEScannerSetWindow(IntPtr hWnd);
			
		[DllImport("LXEApi.dll",EntryPoint="LXEScannerReset",SetLastError=true)]
		internal static extern bool LXEScannerReset();
			
		[DllImport("LXEApi.dll",EntryPoint="LXESetVibration",SetLastError=true)]
		internal static extern bool LXESetVibration(int milliseconds);
			
		[DllImport("LXEApi.dll",EntryPoint="LXEPowerVib",SetLastError=true)]
		internal static extern bool LXEPowerVib(bool enable);
	
		[DllImport("LXEApi.dll",EntryPoint="LXESetBacklightOn",SetLastError=true)]
		internal static extern bool LXESetBacklightOn(bool enable);
			
		[DllImport("LXEApi.dll",EntryPoint="LXEBootCold",SetLastError=true)]
		internal static extern bool LXEBootCold(); 
        #endregion
	}

}
