/*
 * Exposes a native barcode decode library to .NET through P/Invoke and wraps its calls in small
 * typed helpers. The constants and enums supply the numeric item codes. Each code is a major group
 * shifted into the high 16 bits plus a minor index, so DecodeApiInfo values line up with the INFOI
 * and CONFIGI constants. The helpers send scalar settings by value in the last argument of
 * DecodeApiSet, with a null buffer and zero size. Reads come back through the ref pn argument, or
 * through a buffer for strings and the result record. Each helper returns the native success flag
 * and still assigns its out value when that flag is false, so callers must check it.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace BraroLin.Barcode.PointMobile {
    /// <summary>
    /// The class holds no fields of its own, so any state these calls change lives in the native
    /// library.
    /// </summary>
    internal static class DecodeApi {

        /// <summary>
        /// Minor indices here combine with a major group to form an item code, e.g.
        /// DECODEAPI_CONFIG | DECODEAPI_CONFIGI_TRIGGER_MODE = 0x30000 | 0x0d = 0x3000d, which
        /// equals DecodeApiInfo.DECODEAPI_CONFIG_TRIGGER_MODE.
        /// </summary>
        internal static class Consts {
            /** Decode API version 1.30 */
            internal const uint DECODEAPI_MAJORI_ERROR = 1;
            internal const uint DECODEAPI_MAJORI_INFO = 2;
            /** NOTE: Note Static or Dynamic Configuration Item is defined as follow:
           Static Item: after power reset, this configuration must be restored.
           Dynamic Item: after power reset, this configuration should be the same as before power reset. */
            internal const uint DECODEAPI_MAJORI_CONFIG = 3;
            internal const uint DECODEAPI_MAJORI_IMAGE = 4;
            internal const uint DECODEAPI_MAJORI_SYMPROP = 5;
            /// <summary>
            /// One past the highest group (SYMPROP = 5), so valid major groups run from 1 to 5.
            /// </summary>
            internal const uint DECODEAPI_MAJORI_LAST = 6;

            /// <summary>
            /// Shifting the group into the high 16 bits leaves the low 16 for the item index: 2
            /// &lt;&lt; 16 = 0x20000 for info items and 3 &lt;&lt; 16 = 0x30000 for configuration
            /// items.
            /// </summary>
            internal const uint DECODEAPI_INFO = (DECODEAPI_MAJORI_INFO << 16);
            internal const uint DECODEAPI_CONFIG = (DECODEAPI_MAJORI_CONFIG << 16);

            /// <summary>
            /// ModuleType
            /// </summary>
            internal const uint DECODEAPI_INFOI_COUNT = 0x00;
            internal const uint DECODEAPI_INFOI_MODULE_TYPE = 0x01;
            internal const uint DECODEAPI_INFOI_MODULE_NAME = 0x02;
            internal const uint DECODEAPI_INFOI_MODULE_VERSION = 0x03;
            internal const uint DECODEAPI_INFOI_DRIVER_VERSION = 0x04;
            internal const uint DECODEAPI_INFOI_SUPPORT_2D = 0x05;
            internal const uint DECODEAPI_INFOI_API_VERSION = 0x06;
            /// <summary>
            /// One past API_VERSION (0x06), so info indices run from 0x01 to 0x06, the same range
            /// DecodeApiInfo covers in the 0x20000 group.
            /// </summary>
            internal const uint DECODEAPI_INFOI_LAST = 0x07;

            /// <summary>
            /// Configuration Definition
            /// </summary>
            internal const uint DECODEAPI_CONFIGI_OEM_INIT = 0x01;
            internal const uint DECODEAPI_CONFIGI_DEFAULT_ALL = 0x02;
            internal const uint DECODEAPI_CONFIGI_DECODE_ENABLE = 0x03;
            internal const uint DECODEAPI_CONFIGI_RESULT_TARGET = 0x04;
            internal const uint DECODEAPI_CONFIGI_RESULT_TYPE = 0x05;
            internal const uint DECODEAPI_CONFIGI_RESULT_SYM_ID_ENABLE = 0x06;
            internal const uint DECODEAPI_CONFIGI_RESULT = 0x07;
            internal const uint DECODEAPI_CONFIGI_PREFIX_ENABLE = 0x08;
            internal const uint DECODEAPI_CONFIGI_PREFIX = 0x09;
            internal const uint DECODEAPI_CONFIGI_POSTFIX_ENABLE = 0x0a;
            internal const uint DECODEAPI_CONFIGI_POSTFIX = 0x0b;
            internal const uint DECODEAPI_CONFIGI_TERMINATOR = 0x0c;
            internal const uint DECODEAPI_CONFIGI_TRIGGER_MODE = 0x0d;
            internal const uint DECODEAPI_CONFIGI_TRIGGER_INTERVAL = 0x0e;
            internal const uint DECODEAPI_CONFIGI_TRIGGER_ON = 0x0f;
            internal const uint DECODEAPI_CONFIGI_TRIGGER_ENABLE = 0x10;
            internal const uint DECODEAPI_CONFIGI_TRIGGER_TIMEOUT = 0x11;
            internal const uint DECODEAPI_CONFIGI_LINEAR_SECURITY_LEVEL = 0x12;
            internal const uint DECODEAPI_CONFIGI_BIDIRECTIONAL_MODE = 0x13;
            internal const uint DECODEAPI_CONFIGI_CENTER_WINDOW_ENABLE = 0x14;
            internal const uint DECODEAPI_CONFIGI_DECODE_MODE = 0x15;
            internal const uint DECODEAPI_CONFIGI_DECODE_DELAY = 0x16;
            internal const uint DECODEAPI_CONFIGI_LIGHT_MODE = 0x17;
            internal const uint DECODEAPI_CONFIGI_AIM_ON = 0x18;
            internal const uint DECODEAPI_CONFIGI_ILLUM_ON = 0x19;
            internal const uint DECODEAPI_CONFIGI_ENGINE_CONFIG = 0x1a;
            internal const uint DECODEAPI_CONFIGI_LED_ENABLE = 0x1b;
            internal const uint DECODEAPI_CONFIGI_BEEP_ENABLE = 0x1c;
            internal const uint DECODEAPI_CONFIGI_BEEP_SCALE = 0x1d;
            internal const uint DECODEAPI_CONFIGI_BEEP_SUCCESS_FILE = 0x1e;
            internal const uint DECODEAPI_CONFIGI_BEEP_FAIL_FILE = 0x1f;
            internal const uint DECODEAPI_CONFIGI_VIBRATOR_ENABLE = 0x20;
            internal const uint DECODEAPI_CONFIGI_VIBRATOR_SUCCESS_INTERVAL = 0x21;
            internal const uint DECODEAPI_CONFIGI_VIBRATOR_FAIL_INTERVAL = 0x22;
            internal const uint DECODEAPI_CONFIGI_REDUNDANCY_LEVEL = 0x23;
            internal const uint DECODEAPI_CONFIGI_SECURITY_LEVEL = 0x24;
            internal const uint DECODEAPI_CONFIGI_BIDIRECTIONAL_REDUNDENCY = 0x25;
            internal const uint DECODEAPI_CONFIGI_STITCHING_ENABLE = 0x26;
            internal const uint DECODEAPI_CONFIGI_STITCHING_LEVEL = 0x27;
            internal const uint DECODEAPI_CONFIGI_ALLOW_NON_PROPORTIONAL = 0x28;
            internal const uint DECODEAPI_CONFIGI_ROUNDING_UNCERTAINTY_LEVEL = 0x29;
            internal const uint DECODEAPI_CONFIGI_CLOCK_MODE_24MHZ = 0x2a;
            internal const uint DECODEAPI_CONFIGI_EXPOSURE_SETTINGS = 0x2b;
            internal const uint DECODEAPI_CONFIGI_OCR_SETTINGS = 0x2c;
            internal const uint DECODEAPI_CONFIGI_INVERSE1DMODE = 0x2d;
            internal const uint DECODEAPI_CONFIGI_POWERSAVEMODE = 0x2e;
            internal const uint DECODEAPI_CONFIGI_POWERSAVETIMEOUT = 0x2f;
            internal const uint DECODEAPI_CONFIGI_CENTERWINDOWRECT = 0x30;
            /// <summary>
            /// One past CENTERWINDOWRECT (0x30); DecodeApiInfo mirrors indices 0x01 to 0x30 with
            /// 0x30000 added, so a new item needs a matching member there too.
            /// </summary>
            internal const uint DECODEAPI_CONFIGI_LAST = 0x31;

            /// <summary>
            /// WM_USER is the Windows base for private window message numbers. These three are
            /// static readonly rather than const, so their values are read at run time and they
            /// cannot serve as switch case labels.
            /// </summary>
            internal static readonly int WM_USER = 0x400;
            /// <summary>
            /// The sums give 0x400 + 0x7777 = 0x7B77 for the decode-done message and 0x7B78 for the
            /// image message; window code that compares message numbers must use these same values.
            /// </summary>
            internal static readonly int WM_DECODE_DONE = WM_USER + 0x7777;
            internal static readonly int WM_IMAGE = WM_USER + 0x7778;
        }

        /// <summary>
        /// Sequential layout keeps the fields in declaration order for marshalling. Each ByValTStr
        /// field is a fixed inline character array of its SizeConst, so the three strings occupy
        /// 260, 260 and 3900 characters whatever the decoded length.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct DECODE_RESULT {
            // 장치에서 Decode된 Data Value
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
            public string wcsDecodeValue;
            // Barcode Name
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
            public string wcsSymName;
            // Barcode SymId(ISO-15424)
            public char wcSymId;
            // Reserved for Future Use
            public uint dwSymType;
            // reserved for future use, currently set '\0'.
            public char wcLetter;
            // reserved for future use, currently set '\0'.
            public char wcModifier;
            // Decode된 Data Length
            public uint dwDecodeLength;
            // Puressence Only, Not Used for Legacy AllinOne
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 3900)]
            public string wcsDecodeValueEx;
            /// <summary>
            /// Adding, removing or reordering fields changes both the size aDecodeGetResult passes
            /// and the offsets the native side writes to.
            /// </summary>
            public uint dwDecodeTimeMillisecond; // Decode 시간(Millisecond).
        }

        /// <summary>
        /// Values are marshalled as 32-bit indices. Implicit members take the previous value plus
        /// one, so MODULE_NAME is 0x20002 and API_VERSION 0x20006.
        /// </summary>
        internal enum DecodeApiInfo: uint
        {
            DECODEAPI_INFO_MODULE_TYPE = 0x20001,
            DECODEAPI_INFO_MODULE_NAME,
            DECODEAPI_INFO_MODULE_VERSION,
            DECODEAPI_INFO_DRIVER_VERSION,
            DECODEAPI_INFO_SUPPORT_2D,
            DECODEAPI_INFO_API_VERSION,
            /// <summary>
            /// Restarts in the configuration group. Without this explicit value OEM_INIT would
            /// continue from API_VERSION as 0x20007.
            /// </summary>
            DECODEAPI_CONFIG_OEM_INIT = 0x30001,
            DECODEAPI_CONFIG_DEFAULT_ALL,
            DECODEAPI_CONFIG_DECODE_ENABLE,
            DECODEAPI_CONFIG_RESULT_TARGET,
            /// <summary>
            /// SYM_ID_ENABLE and RESULT_TYPE are declared out of numeric order, so both carry
            /// explicit values. Without the explicit RESULT = 0x30007 below, RESULT would follow
            /// RESULT_TYPE as 0x30006 and collide with SYM_ID_ENABLE.
            /// </summary>
            DECODEAPI_CONFIG_RESULT_SYM_ID_ENABLE = 0x30006,
            DECODEAPI_CONFIG_RESULT_TYPE = 0x30005,
            DECODEAPI_CONFIG_RESULT = 0x30007,
            DECODEAPI_CONFIG_PREFIX_ENABLE,
            /// <summary>
            /// 0x30009 equals the implicit value after PREFIX_ENABLE (0x30008). From here every
            /// member counts up by one, e.g. TRIGGER_ENABLE reaches 0x30010 and CENTERWINDOWRECT
            /// 0x30030, so inserting a member in between shifts every later code.
            /// </summary>
            DECODEAPI_CONFIG_PREFIX = 0x30009,
            DECODEAPI_CONFIG_POSTFIX_ENABLE,
            DECODEAPI_CONFIG_POSTFIX,
            DECODEAPI_CONFIG_TERMINATOR,
            DECODEAPI_CONFIG_TRIGGER_MODE,
            DECODEAPI_CONFIG_TRIGGER_INTERVAL,
            DECODEAPI_CONFIG_TRIGGER_ON,
            DECODEAPI_CONFIG_TRIGGER_ENABLE,
            DECODEAPI_CONFIG_TRIGGER_TIMEOUT,
            DECODEAPI_CONFIG_LINEAR_SECURITY_LEVEL,
            DECODEAPI_CONFIG_BIDIRECTIONAL_MODE,
            DECODEAPI_CONFIG_CENTER_WINDOW_ENABLE,
            DECODEAPI_CONFIG_DECODE_MODE,
            DECODEAPI_CONFIG_DECODE_DELAY,
            DECODEAPI_CONFIG_LIGHT_MODE,
            DECODEAPI_CONFIG_AIM_ON,
            DECODEAPI_CONFIG_ILLUM_ON,
            DECODEAPI_CONFIG_ENGINE_CONFIG,
            DECODEAPI_CONFIG_LED_ENABLE,
            DECODEAPI_CONFIG_BEEP_ENABLE,
            DECODEAPI_CONFIG_BEEP_SCALE,
            DECODEAPI_CONFIG_BEEP_SUCCESS_FILE,
            DECODEAPI_CONFIG_BEEP_FAIL_FILE,
            DECODEAPI_CONFIG_VIBRATOR_ENABLE,
            DECODEAPI_CONFIG_VIBRATOR_SUCCESS_INTERVAL,
            DECODEAPI_CONFIG_VIBRATOR_FAIL_INTERVAL,
            DECODEAPI_CONFIG_REDUNDANCY_LEVEL,
            DECODEAPI_CONFIG_SECURITY_LEVEL,
            DECODEAPI_CONFIG_BIDIRECTIONAL_REDUNDENCY,
            DECODEAPI_CONFIG_STITCHING_ENABLE,
            DECODEAPI_CONFIG_STITCHING_LEVEL,
            DECODEAPI_CONFIG_ALLOW_NON_PROPORTIONAL,
            DECODEAPI_CONFIG_ROUNDING_UNCERTAINTY_LEVEL,
            DECODEAPI_CONFIG_CLOCK_MODE_24MHZ,
            DECODEAPI_CONFIG_EXPOSURE_SETTINGS,
            DECODEAPI_CONFIG_OCR_SETTINGS,
            DECODEAPI_CONFIG_INVERSE1DMODE,
            DECODEAPI_CONFIG_POWERSAVEMODE,
            DECODEAPI_CONFIG_POWERSAVETIMEOUT,
            DECODEAPI_CONFIG_CENTERWINDOWRECT
        }

        /// <summary>
        /// NO_ERROR is 0 and NO_READ is 1.
        /// </summary>
        internal enum DecodeResultCode {
            DCD_RESULT_NO_ERROR = 0,
            DCD_RESULT_NO_READ,
        }

        /// <summary>
        /// UNKNOWN is -1, below every other code listed here, which start at NONE = 0;
        /// aDecodeGetModuleType uses it as the preset before asking the library.
        /// </summary>
        internal enum ModuleType {
            DCD_MODULE_TYPE_UNKNOWN = -1,
            DCD_MODULE_TYPE_NONE = 0x0,
            DCD_MODULE_TYPE_IT4000 = 0x1,
            DCD_MODULE_TYPE_IT4100 = 0x2,
            DCD_MODULE_TYPE_IT4300 = 0x3,
            DCD_MODULE_TYPE_IT5100 = 0x4,
            DCD_MODULE_TYPE_IT5300 = 0x5,
            DCD_MODULE_TYPE_IS4813 = 0x6,
            DCD_MODULE_TYPE_SE955 = 0x7,
            DCD_MODULE_TYPE_SE4500 = 0x8,
            DCD_MODULE_TYPE_SE655 = 0x9,
            DCD_MODULE_TYPE_N4313 = 0x0A,
        }

        /// <summary>
        /// Values 0 to 2 are written by aDecodeSetResultType and read back by aDecodeGetResultType.
        /// </summary>
        internal enum ResultType: uint {
            /** Send result data via Windows Message */
            DCD_RESULT_USERMSG = 0x00,
            /** Send result data via keyboard */
            DCD_RESULT_KBDMSG = 0x01,
            /** Set result data to clipboard */
            DCD_RESULT_COPYPASTE = 0x02
        }

        /// <summary>
        /// The comment on each member names the type that property uses in the p argument of the
        /// symbology property calls. The helpers in this class use only DCD_PROP_ENABLE: they pass
        /// the flag by value in n and leave p null.
        /// </summary>
        internal enum SymProp : uint {
            DCD_PROP_NIL = 0x00,
            /**
             * <summary>
             *    uint*
             * </summary>
             */
            DCD_PROP_COUNT = 0x01,

            /**
             * <summary>
             *    char*
             *    bool*
             * </summary>
             */
            DCD_PROP_ENABLE = 0x02,
            /**
             * <summary>
             *    none
             * </summary>   
             */   
            DCD_PROP_ENABLE_ALL = 0x03,
            /**
             * <summary>
             *    char*   
             * </summary>  
             */   
            DCD_PROP_NAME = 0x04,   
            /**
             * <summary>
             *    char*     
             * </summary>   
             */   
            DCD_PROP_MIN_MAX_ENABLE = 0x05,
            /**
             * <summary>
             *    uint2*    
             * </summary>  
             */   
            DCD_PROP_MIN_MAX = 0x06,
            /**
             * <summary>
             *    uint2*
             * </summary>   
             */   
            DCD_PROP_DEFAULT_MIN_MAX = 0x07,
            /**
             * <summary>
             *    bool*   
             * </summary>  
             */   
            DCD_PROP_SEND_SYMID_ENABLE = 0x08,
            /**
             * <summary>
             *   TBD_BARCODE_TYPE*  
             * </summary>
             */   
            DCD_PROP_SYMID = 0x09,
            /**
             * <summary>
             *   uint*  
             * </summary>
             */
            DCD_PROP_LOCAL_PROP_COUNT = 0x0A,
            /**
             * <summary>
             *   char**
             * </summary>
             */
            DCD_PROP_LOCAL_PROP_NAME = 0x0B,
            /**
             * <summary>
             *   none   
             * </summary>
             */   
            DCD_PROP_LOCAL_PROP_ENABLE = 0x0C,
            /**
             * <summary>
             *   uint   
             * </summary>
             */   
            DCD_PROP_REDUNDANCY = 0x0D,
        }
        /// <summary>
        /// AZTEC is declared after AUSTRALIAN_POSTAL but is given 0x3, with AUSTRALIAN_POSTAL at
        /// 0x4. BOOKLAND_EAN is set to 0x5 and the rest count up from it, e.g. BPO 6, CODABAR 10
        /// and CODE128 13.
        /// </summary>
        internal enum SymbologyId : uint {
            DCD_SYM_AIRLINE_2OF5_13_DIGIT = 0x1,
            /// <summary>
            /// Implicitly 2, one after the 13-digit variant.
            /// </summary>
            DCD_SYM_AIRLINE_2OF5_15_DIGIT,
            DCD_SYM_AUSTRALIAN_POSTAL = 0x4,
            DCD_SYM_AZTEC = 0x3,
            DCD_SYM_BOOKLAND_EAN = 0x5,
            DCD_SYM_BPO,
            DCD_SYM_CANPOST,
            DCD_SYM_CHINAPOST,
            DCD_SYM_CHINESE_2OF5,
            DCD_SYM_CODABAR,
            DCD_SYM_CODABLOCK,
            DCD_SYM_CODE11,
            DCD_SYM_CODE128,
            DCD_SYM_CODE16K,
            DCD_SYM_CODE32,
            DCD_SYM_CODE39,
            DCD_SYM_CODE49,
            DCD_SYM_CODE93,
            DCD_SYM_COMPOSITE,
            DCD_SYM_COUPON_CODE,
            DCD_SYM_DATAMATRIX,
            DCD_SYM_DISCRETE_2OF5,
            DCD_SYM_DUTCH_POSTAL,
            DCD_SYM_EAN128,
            DCD_SYM_EAN13,
            DCD_SYM_EAN8,
            /**<GS1 Databar-14*/
            DCD_SYM_GS1_DATABAR_14,
            /** GS1 Databar-Expanded */
            DCD_SYM_GS1_DATABAR_EXPANDED,
            /**<GS1 Databar-Limited*/
            DCD_SYM_GS1_DATABAR_LIMITED,
            /**< Hongkong 2 of 5 */
            DCD_SYM_HONGKONG_2OF5,
            /// <summary>
            /// Counting continues through the commented GS1 and Hongkong members, so IATA_2OF5 is
            /// 31. Inserting or removing any member above shifts every later code sent to the
            /// library.
            /// </summary>
            DCD_SYM_IATA_2OF5,
            DCD_SYM_IDTAG,
            DCD_SYM_INTERLEAVED_2OF5,
            DCD_SYM_ISBT128,
            DCD_SYM_JAPANESE_POSTAL,
            DCD_SYM_KOREAN_POSTAL,
            DCD_SYM_MATRIX_2OF5,
            DCD_SYM_MAXICODE,
            DCD_SYM_MESA,
            DCD_SYM_MICRO_PDF417,
            DCD_SYM_MICRO_QR,
            DCD_SYM_MSI,
            DCD_SYM_NEC_2OF5,
            DCD_SYM_OCR,
            DCD_SYM_PDF417,
            DCD_SYM_PLESSEY,
            DCD_SYM_POSICODE,
            DCD_SYM_POST_US4,
            DCD_SYM_QR,
            DCD_SYM_STRAIGHT_2OF5,
            DCD_SYM_STANDARD_2OF5,
            DCD_SYM_TELEPEN,
            DCD_SYM_TLCODE39,
            DCD_SYM_TRIOPTIC,
            DCD_SYM_UK_POSTAL,
            DCD_SYM_UPCA,
            DCD_SYM_UPCE,
            DCD_SYM_UPCE1,
            DCD_SYM_US_PLANET,
            DCD_SYM_US_POSTNET,
            DCD_SYM_USPS_4CB,
            /**<GS1 RSS */
            DCD_SYM_RSS,
            DCD_SYM_LABEL,
            DCD_SYM_HANXIN,
            /// <summary>
            /// The last member; with the count running on from IATA_2OF5 it ends at 65.
            /// </summary>
            DCD_SYM_GRIDMATRIX
        }

        /// <summary>
        /// Implicit values: ONESHOT 0, AUTO 1, CONTINUOUS 2, read and written through the trigger
        /// mode helpers below.
        /// </summary>
        internal enum TriggerMode:uint {
            /** Make Trigger Off after Decode Success. */
            DCD_TRIGGER_MODE_ONESHOT,
            /** Trigger On is automatically Off after Trigger Timeout */
            DCD_TRIGGER_MODE_AUTO,
            /** Always Decode Enable*/
            DCD_TRIGGER_MODE_CONTINUOUS
        }

        /// <summary>
        /// Each import targets the same native library with the Winapi convention and returns its
        /// success flag as a .NET bool. The helpers pass that flag back unchanged.
        /// </summary>
        [DllImport("PM_DecodeApi.dll", CallingConvention = CallingConvention.Winapi)]
        internal static extern bool DecodeApiInit();

        [DllImport("PM_DecodeApi.dll", CallingConvention = CallingConvention.Winapi)]
        internal static extern bool DecodeApiDeinit();

        /// <summary>
        /// Scalar settings travel in n; every helper that uses this overload passes a null p and a
        /// size of 0.
        /// </summary>
        [DllImport("PM_DecodeApi.dll", CallingConvention = CallingConvention.Winapi)]
        internal static extern bool DecodeApiSet(
            [MarshalAs(UnmanagedType.U4)] DecodeApiInfo dwApiIndex,
            IntPtr p,
            uint size,
            uint n
        );

        /// <summary>
        /// Same entry point with a pointer-sized last argument, so a window handle keeps its full
        /// width instead of being narrowed to a 32-bit uint.
        /// </summary>
        [DllImport("PM_DecodeApi.dll", CallingConvention = CallingConvention.Winapi)]
        internal static extern bool DecodeApiSet(
            [MarshalAs(UnmanagedType.U4)] DecodeApiInfo dwApiIndex,
            IntPtr p,
            uint size,
            IntPtr n
        );

        /// <summary>
        /// Text items: the native side writes into the builder's buffer, size carries its capacity
        /// and pn is passed as IntPtr.Zero.
        /// </summary>
        [DllImport("PM_DecodeApi.dll", CallingConvention = CallingConvention.Winapi)]
        internal static extern bool DecodeApiGet(
            [MarshalAs(UnmanagedType.U4)] DecodeApiInfo dwApiIndex,
            StringBuilder p,
            int size,
            int n,
            IntPtr pn
        );

        /// <summary>
        /// Signed scalar reply written into pn; used for the module type so the -1 preset can be
        /// represented.
        /// </summary>
        [DllImport("PM_DecodeApi.dll", CallingConvention = CallingConvention.Winapi)]
        internal static extern bool DecodeApiGet(
            [MarshalAs(UnmanagedType.U4)] DecodeApiInfo dwApiIndex,
            IntPtr p,
            int size,
            int n,
            ref int pn
        );

        /// <summary>
        /// Unsigned scalar reply written into pn; used for flags, modes and the trigger timeout.
        /// </summary>
        [DllImport("PM_DecodeApi.dll", CallingConvention = CallingConvention.Winapi)]
        internal static extern bool DecodeApiGet(
            [MarshalAs(UnmanagedType.U4)] DecodeApiInfo dwApiIndex,
            IntPtr p,
            int size,
            int n,
            ref uint pn
        );

        /// <summary>
        /// [In, Out] makes the record be copied to native memory and back after the call, so fields
        /// filled by the library reach the caller.
        /// </summary>
        [DllImport("PM_DecodeApi.dll", CallingConvention = CallingConvention.Winapi)]
        internal static extern bool DecodeApiGet(
            [MarshalAs(UnmanagedType.U4)] DecodeApiInfo dwApiIndex,
            [In, Out] ref DECODE_RESULT p,
            int size,
            int n,
            IntPtr pn
        );

        /// <summary>
        /// temp starts as UNKNOWN (-1), so if the library leaves pn unwritten the caller sees
        /// UNKNOWN. The cast has no range check, so a code outside the enum comes through as a bare
        /// number.
        /// </summary>
        public static bool aDecodeGetModuleType(out ModuleType type) {
            int temp = (int)ModuleType.DCD_MODULE_TYPE_UNKNOWN;
            bool result = DecodeApiGet(
                DecodeApiInfo.DECODEAPI_INFO_MODULE_TYPE, 
                IntPtr.Zero,
                0,
                0,
                ref temp
                );
            type = (ModuleType)temp;
            return result;
        }

        /// <summary>
        /// The builder is created with 256 characters and its Capacity is passed as the size. The
        /// text goes through Util.TrimZero, and name is assigned even when the call returns false.
        /// </summary>
        public static bool aDecodeGetModuleName(out string name) {
            StringBuilder nameBuilder = new StringBuilder(256); // MAX_PATH
            bool result = DecodeApiGet(
                DecodeApiInfo.DECODEAPI_INFO_MODULE_NAME,
                nameBuilder,
                nameBuilder.Capacity,
                0,
                IntPtr.Zero
                );
            name = Util.TrimZero(nameBuilder.ToString());
            return result;
        }

        /// <summary>
        /// Same buffer pattern as aDecodeGetModuleName, for the module version item.
        /// </summary>
        public static bool aDecodeGetModuleVersion(out string version) {
            StringBuilder versionBuilder = new StringBuilder(256); // MAX_PATH
            bool result = DecodeApiGet(
                DecodeApiInfo.DECODEAPI_INFO_MODULE_VERSION,
                versionBuilder,
                versionBuilder.Capacity,
                0,
                IntPtr.Zero
                );
            version = Util.TrimZero(versionBuilder.ToString());
            return result;
        }

        /// <summary>
        /// temp starts at 0, so an unwritten reply reads as false; any nonzero value counts as
        /// true.
        /// </summary>
        public static bool aDecodeGetSupport2D(out bool supports2D) {
            uint temp = 0;
            bool result = DecodeApiGet(
                DecodeApiInfo.DECODEAPI_INFO_SUPPORT_2D,
                IntPtr.Zero,
                0,
                0,
                ref temp
                );
            supports2D = (temp != 0);
            return result;
        }

        /// <summary>
        /// The symbology index is marshalled as a 32-bit value; propIndex is a uint-based enum, so
        /// it also travels as 32 bits.
        /// </summary>
        [DllImport("PM_DecodeApi.dll", CallingConvention = CallingConvention.Winapi)]
        internal static extern bool aDecodeSetSymProp(
                [MarshalAs(UnmanagedType.U4)]SymbologyId symIndex,
                SymProp propIndex,
                IntPtr p,
                int n
                );

        /// <summary>
        /// pn is [In, Out], so the caller's preset value goes to the native side and the reply
        /// comes back in the same variable.
        /// </summary>
        [DllImport("PM_DecodeApi.dll", CallingConvention = CallingConvention.Winapi)]
        internal static extern bool aDecodeGetSymProp(
                [MarshalAs(UnmanagedType.U4)]SymbologyId symIndex,
                SymProp propIndex,
                IntPtr p,
                int n,
                [In, Out]ref uint pn);

        /// <summary>
        /// Any nonzero reply means decoding is enabled; the preset 0 reads as disabled if nothing
        /// is written.
        /// </summary>
        public static bool aDecodeGetDecodeEnable(out bool enable) {
            uint result = 0;
            bool b = DecodeApiGet(
                DecodeApiInfo.DECODEAPI_CONFIG_DECODE_ENABLE,
                IntPtr.Zero,
                0,
                0,
                ref result
                );
            enable = (result != 0);
            return b;
        }

        /// <summary>
        /// The flag travels as 1 or 0 in n.
        /// </summary>
        public static bool aDecodeSetDecodeEnable(bool enable) {
            return DecodeApiSet(
                DecodeApiInfo.DECODEAPI_CONFIG_DECODE_ENABLE,
                IntPtr.Zero,
                0,
                ((uint)(enable ? 1 : 0))
                );
        }

        /// <summary>
        /// A fresh record starts with empty strings and zero numbers. Marshal.SizeOf gives the
        /// native byte size of the sequential layout, which tells the library how much it may fill.
        /// </summary>
        public static bool aDecodeGetResult(out DECODE_RESULT result) {
            result = new DECODE_RESULT();
            return DecodeApiGet(
                    DecodeApiInfo.DECODEAPI_CONFIG_RESULT,
                    ref result,
                    System.Runtime.InteropServices.Marshal.SizeOf(result),
                    0,
                    IntPtr.Zero);
        }

        /// <summary>
        /// Uses the IntPtr overload so the window handle is passed at full pointer width in n.
        /// </summary>
        public static bool aDecodeSetResultTarget(IntPtr hWnd) {
            return DecodeApiSet(
                DecodeApiInfo.DECODEAPI_CONFIG_RESULT_TARGET,
                IntPtr.Zero,
                0,
                hWnd
                );
        }

        /// <summary>
        /// The reply is cast to ResultType without a range check, so values other than 0 to 2 pass
        /// through as bare numbers.
        /// </summary>
        public static bool aDecodeGetResultType(out ResultType resultType) {
            uint result = 0;
            bool b = DecodeApiGet(
                DecodeApiInfo.DECODEAPI_CONFIG_RESULT_TYPE,
                IntPtr.Zero,
                0,
                0,
                ref result
                );
            resultType = (ResultType)result;
            return b;
        }

        /// <summary>
        /// The double (uint) cast is the same as a single cast; the enum's 32-bit value goes in n.
        /// </summary>
        public static bool aDecodeSetResultType(ResultType resultType) {
            return DecodeApiSet(
                DecodeApiInfo.DECODEAPI_CONFIG_RESULT_TYPE,
                IntPtr.Zero,
                0,
                ((uint)(uint)resultType)
                );
        }

        /// <summary>
        /// Writes item 0x3000f (TRIGGER_ON), a different item from TRIGGER_ENABLE (0x30010) used by
        /// aDecodeSetTriggerEnable.
        /// </summary>
        public static bool aDecodeSetTriggerOn(bool enable) {
            return DecodeApiSet(
                DecodeApiInfo.DECODEAPI_CONFIG_TRIGGER_ON,
                IntPtr.Zero,
                0,
                ((uint)(enable ? 1 : 0))
                );
        }

        public static bool aDecodeSetTriggerEnable(bool enable) {
            return DecodeApiSet(
                DecodeApiInfo.DECODEAPI_CONFIG_TRIGGER_ENABLE,
                IntPtr.Zero,
                0,
                ((uint)(enable ? 1 : 0))
                );
        }

        /// <summary>
        /// Any nonzero reply means the trigger is enabled; the preset 0 reads as disabled.
        /// </summary>
        public static bool aDecodeGetTriggerEnable(out bool enable) {
            uint result = 0;
            bool b = DecodeApiGet(
                DecodeApiInfo.DECODEAPI_CONFIG_TRIGGER_ENABLE,
                IntPtr.Zero,
                0,
                0,
                ref result
                );
            enable = (result != 0);
            return b;
        }

        /// <summary>
        /// The flag goes as 1 or 0 in n with a null p, the by-value form of DCD_PROP_ENABLE.
        /// </summary>
        public static bool aDecodeSymSetEnable(SymbologyId symId, bool enable) {
            return aDecodeSetSymProp(
                symId,
                SymProp.DCD_PROP_ENABLE,
                IntPtr.Zero,
                (enable ? 1 : 0)
                );
        }

        /// <summary>
        /// result starts at 0, so a symbology the library does not answer for reads as disabled.
        /// </summary>
        public static bool aDecodeSymGetEnable(SymbologyId symId, out bool enable) {
            uint result = 0;
            bool b = aDecodeGetSymProp(
                symId,
                SymProp.DCD_PROP_ENABLE,
                IntPtr.Zero,
                0,
                ref result
                );
            enable = (result != 0);
            return b;
        }

        /// <summary>
        /// Any nonzero reply means the beep is enabled.
        /// </summary>
        public static bool aDecodeGetBeepEnable(out bool enable) {
            uint result = 0;
            bool b = DecodeApiGet(
                DecodeApiInfo.DECODEAPI_CONFIG_BEEP_ENABLE,
                IntPtr.Zero,
                0,
                0,
                ref result
                );
            enable = (result != 0);
            return b;
        }

        /// <summary>
        /// The flag travels as 1 or 0 in n.
        /// </summary>
        public static bool aDecodeSetBeepEnable(bool enable) {
            return DecodeApiSet(
                DecodeApiInfo.DECODEAPI_CONFIG_BEEP_ENABLE,
                IntPtr.Zero,
                0,
                ((uint)(enable ? 1 : 0))
                );
        }

        /// <summary>
        /// The reply is read as milliseconds, e.g. 5000 becomes a 5-second TimeSpan.
        /// </summary>
        public static bool aDecodeGetTriggerTimeout(out TimeSpan timeout) {
            uint result = 0;
            bool b = DecodeApiGet(
                DecodeApiInfo.DECODEAPI_CONFIG_TRIGGER_TIMEOUT,
                IntPtr.Zero,
                0,
                0,
                ref result
                );
            timeout = TimeSpan.FromMilliseconds(result);
            return b;
        }

        /// <summary>
        /// TotalMilliseconds is a double, and the cast drops the fraction, e.g. 2.5 s becomes 2500
        /// and 1.0005 s becomes 1000.
        /// </summary>
        public static bool aDecodeSetTriggerTimeout(TimeSpan timeout) {
            return DecodeApiSet(
                DecodeApiInfo.DECODEAPI_CONFIG_TRIGGER_TIMEOUT,
                IntPtr.Zero,
                0,
                ((uint)timeout.TotalMilliseconds)
                );
        }

        /// <summary>
        /// The reply is cast without a check: 0, 1 and 2 map to the declared modes, and other
        /// values pass through as bare numbers.
        /// </summary>
        public static bool aDecodeGetTriggerMode(out TriggerMode mode) {
            uint result = 0;
            bool b = DecodeApiGet(
                DecodeApiInfo.DECODEAPI_CONFIG_TRIGGER_MODE,
                IntPtr.Zero,
                0,
                0,
                ref result
                );
            mode = (TriggerMode)result;
            return b;
        }

        /// <summary>
        /// The mode's numeric value (0, 1 or 2) travels in n.
        /// </summary>
        public static bool aDecodeSetTriggerMode(TriggerMode mode) {
            return DecodeApiSet(
                DecodeApiInfo.DECODEAPI_CONFIG_TRIGGER_MODE,
                IntPtr.Zero,
                0,
                ((uint)(uint)mode)
                );
        }
    }
}
