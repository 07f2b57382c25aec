/*
 * Declares the native entry points for two libraries: one that identifies the handheld device and
 * its model, and one that drives the optical code reader. The reader functions open and close it,
 * choose the trigger keys, select how scans are announced, set the buffer and buzzer modes, query
 * status and read one scan's bytes. Each import returns an int status, which ErrorCode names,
 * while the nested enums fix the argument values and their marshalled sizes.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;
namespace BraroLin.Barcode.Casio
{
    internal static class CasioImports
    {
        #region SystemLib.dll

        /// <summary>
        /// The caller must give the StringBuilder enough capacity beforehand, because the native
        /// side writes into that buffer.
        /// </summary>
        [DllImport("SystemLib.dll")]
        internal static extern int SysGetDeviceIDCode([In, Out] StringBuilder deviceId);
        /// <summary>
        /// All three values come back through refs; a model number with no entry below still
        /// arrives, just as an unnamed Model value.
        /// </summary>
        [DllImport("SystemLib.dll")]
        internal static extern int SysGetModelName(ref Model dwModel, ref int dwVersion, ref int dwPlatform);

        #endregion
        #region OBRLib.dll

        [DllImport("OBReadLib.dll")]
        internal static extern int OBROpen(IntPtr hWnd, int dwMode);
        [DllImport("OBReadLib.dll")]
        internal static extern int OBRClose();
        [DllImport("OBReadLib.dll")]
        internal static extern int OBRSetScanningKey(int dwKey);
        [DllImport("OBReadLib.dll")]
        internal static extern int OBRSetScanningNotification(NotificationMode mode, IntPtr hWnd);
        [DllImport("OBReadLib.dll")]
        internal static extern int OBRGets([In, Out] byte[] pData, ref int pCode, ref byte pLength);
        [DllImport("OBReadLib.dll")]
        internal static extern int OBRGetStatus(ref int pSize, ref byte pNum);

        /// <summary>
        /// These typed overloads marshal ScanningKey as an int, so values OR'd together, such as
        /// LeftTrigger|RightTrigger = 0x03, pass straight through.
        /// </summary>
        [DllImport("OBReadLib.dll")]
        internal static extern int OBRGetScanningKey(ref ScanningKey pKey);
        [DllImport("OBReadLib.dll")]
        internal static extern int OBRSetScanningKey(ScanningKey dwKey);

        /// <summary>
        /// BufferMode is byte-based, so it is marshalled as a single byte, unlike the int-based
        /// enums.
        /// </summary>
        [DllImport("OBReadLib.dll")]
        internal static extern int OBRSetBuffType(BufferMode mode);
        [DllImport("OBReadLib.dll")]
        internal static extern int OBRSetBuzzer(BuzzerMode mode);
        [DllImport("OBReadLib.dll")]
        internal static extern int OBRGetBuzzer(ref BuzzerMode mode);
        
        #region Consts

        internal static class Consts
        {
            /// <summary>
            /// Declared static readonly rather than const, so it cannot serve as a switch case
            /// label.
            /// </summary>
            internal static readonly int WM_OBR_SCANNING = 0x0930; // 2352
        }

        #endregion
        #region Enums

        /// <summary>
        /// Any failure is a negative int. For example, 0xFFFF0700 cast unchecked gives -63744, and
        /// OBR_PRM is -2. OBR_OK is zero.
        /// </summary>
        internal enum ErrorCode
        {
            OBR_OK = 0,
            OBR_PON = unchecked((int)0xFFFF0700),
            OBR_POF = unchecked((int)0xFFFF0701),
            OBR_PRM = unchecked((int)0xFFFFFFFE),
            OBR_NOT_DEVICE = unchecked((int)0xFFFF0703),
            OBR_NOT_DEVICE_DECODE = unchecked((int)0xFFFF0704),
            OBR_ERROR_HOTKEY = unchecked((int)0xFFFF0705),
            OBR_ERROR_FILE = unchecked((int)0xFFFF0706),
            OBR_ERROR_MEMORY = unchecked((int)0xFFFF0707),
            OBR_ERROR_SCANNING = unchecked((int)0xFFFF0708),
            OBR_ERROR_IRDA = unchecked((int)0xFFFF0709),
            OBR_ERROR_UNSUPPORTED = unchecked((int)0xFFFF0710),
            OBR_ERROR_INVALID_ACCESS = unchecked((int)0xFFFF0711),
        }
        internal enum NotificationMode
        {
            Message = 1,
            Event = 2
        }
        /// <summary>Defines methods to use the Code Scanner</summary>
        internal enum ScanningKey
        {
            /// <summary>Not use</summary>
            None = 0x00,
            /// <summary>Use left trigger</summary>
            LeftTrigger = 0x01,
            /// <summary>Use right trigger</summary>
            RightTrigger = 0x02,
            /// <summary>Use multi key</summary>
            MultiKey = 0x04,
            /// <summary>Use cursor left</summary>
            CursorLeft = 0x08,
            /// <summary>Use cursor right</summary>
            CursorRight = 0x10,
            /// <summary>Use cursor up</summary>
            CursorUp = 0x20,
            /// <summary>Use cursor down</summary>
            CursorDown = 0x40,
            /// <summary>DT-X11用</summary>
            GunTrigger = 0x80,
            /// <summary>Use gun grip (Same as GUN_TRIGGER)</summary>
            GubGrip = 0x80,
            /// <summary>Use center trigger</summary>
            CenterTrigger = 0x100,
        }
        /// <summary>
        /// Values 1 and 2 are not named, so only the four listed modes can be requested by name.
        /// </summary>
        internal enum BufferMode : byte
        {
            OBR_BUFOBR = 0,     /* バッファモード */
            OBR_STOFF = 2,     /* スキャンストップ */
            OBR_ASTOFF = 3,     /* スキャンストップ＋自動スキャン */
            OBR_KEYBOARD = 4,     /* キーボードエミュレータ */
        }
        internal enum BuzzerMode : byte
        {
            Off = 0x00, /* ブザーオフ [EU] */
            On = 0x01, /* ブザーオン [EE] */
        }
        /// <summary>
        /// Unknown is 0, which is the default value a ref argument holds if the native call does
        /// not overwrite it.
        /// </summary>
        internal enum Model
        {
            Unknown = 0,
            IT3100 = 4,
            IT600 = 7,
            DTX11 = 8,
            DTX7 = 9,
            DTX30 = 10,
            DTX30WM = 11,
            IT800WM = 13,
            IT300 = 15,
            DTX8 = 16,
        }

        #endregion
        #endregion
    }
}
