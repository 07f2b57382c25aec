using System;
using System.Runtime.InteropServices;
using System.IO;
using System.Reflection;
using BraroLin.Common.ActiveSync;

namespace BraroLin.Barcode.CipherLab9400CE
{
    /// <summary>Реализация драйвера для сканеров терминалов CipherLab 9400CE.</summary>
    internal class CPT9400CE : ReaderBase
    {
        /// <summary>Схема распределения кодов управления применяемых в драйвере CipherLab 9400.</summary>
        private enum ErrorCode
        {
            /// <summary>Success, but function reinitializes reader/device.</summary>
            W_READER_ALREADY_INIT = -51,

            /// <summary>Reader isn't initialized.</summary>
            E_READER_NOT_INIT = -101,

            /// <summary>Initializes reader failed.</summary>
            E_READER_INIT_FAILED = -102,

            /// <summary>Resets barcode reader failed.</summary>
            E_READER_BC_RESET_FAILED = -111,

            /// <summary>Resets RFID failed.</summary>
            E_READER_RFID_RESET_FAILED = -112,

            /// <summary>Resets both barcode and RFID failed.</summary>
            E_READER_RESET_FAILED = -113,

            /// <summary>Retrieves reader parameters failed.</summary>
            E_READER_GET_PARAM_FAILED = -121,

            /// <summary>Reader paramters are wrong and cannot be set.</summary>
            E_READER_SET_PARAM_FAILED = -122,

            /// <summary>No a barcode reader.</summary>
            E_READER_NO_SPEC_DC_BC = -131,

            /// <summary>No an RFID reader.</summary>
            E_READER_NO_SPEC_DC_RFID = -132,

            /// <summary>No this reader.</summary>
            E_READER_NO_SPEC_DC = -133,

            /// <summary>Play WAV sound error, the index is incorrect, cannot find the file.</summary>
            E_SOUND_INVALID_INDEX = -241,

            /// <summary>The path is invalid.</summary>
            E_SOUND_INVALID_PATH = -242,

            /// <summary>Play WAV sound file failed.</summary>
            E_SOUND_PALY_FAILED = -243,

            /// <summary>Vibrator mode is incorrect.</summary>
            E_VIBRATOR_INVALID_MODE = -251,

            /// <summary>Vibrator duration is over range.</summary>
            E_VIBRATOR_INVALID_DURATION = -252,

            /// <summary>Vibrator mode and reader mode do not match.</summary>
            E_WRONG_READER_TYPE = -253,

            /// <summary>Reads RFID tag failed.</summary>
            E_TAG_READ_FAILED = -272,

            /// <summary>
            /// Data length, start address or panel index is over range.
            /// Cannot get HexPad or Segment7.
            /// </summary>
            E_TAG_VALUE_OVER_RANGE = -273,

            /// <summary>Data length is invalid, or start address is not word (0, 2, 4, ...).</summary>
            E_TAG_INVALID_LENGTH = -274,

            /// <summary>Cannot Read 7-Segment HEX Pad.</summary>
            E_TAG_GET_DATA_FAILED = -275,

            /// <summary>Cannot write 7-Segment panel.</summary>
            E_TAG_WRITE_FAILED = -276,

            /// <summary>This tag is not supported on this reader.</summary>
            E_TAG_CANNOT_WRITE = -277,

            /// <summary>There is no RFID tag.</summary>
            E_TAG_NO_TAG = -278,

            /// <summary>Write RFID tag timeout.</summary>
            E_TAG_WRITE_TIMEOUT = -279,

            /// <summary>This tag is not supported on this reader, cannot read.</summary>
            E_TAG_CANNOT_READ = -280,

            /// <summary>Read RFID tag timeout.</summary>
            E_TAG_READ_TIMEOUT = -281,

            /// <summary>Request buffer's size is too small.</summary>
            E_BUFF_IS_TOO_SMALL = -300,
        }

        /// <summary>Загружает библиотеку работы со сканером штрихкодов.</summary>
        [DllImport("9400CE_DLL.dll")]
        private static extern int InitReader();

        /// <summary>Освобождает библиотеку работы со сканером штрихкодов.</summary>
        [DllImport("9400CE_DLL.dll")]
        private static extern int HaltReader(ReaderType ReaderType);

        /// <summary>Не документировано.</summary>
        [DllImport("9400CE_DLL.dll")]
        private static extern int GetReaderType();

        /// <summary>Не документировано.</summary>
        [DllImport("9400CE_DLL.dll")]
        private static extern int SetActiveDevice(ReaderType ReaderType);

        /// <summary>Возвращает информацию о системе, в том числе серийный номер терминала.</summary>
        [DllImport("9400CE_SYS.DLL")]
        private static extern int GetSysInfo(ref SYSINFO pSysInfo);

        /// <summary>Разрешает или запрещает работу кнопки сканирования.</summary>
        [DllImport("9400CE_DLL.dll")]
        private static extern int SetTriggerKey(
            [MarshalAs(UnmanagedType.Bool)] bool Key);

        /// <summary>Возвращает набор параметров сканера штрихкодов.</summary>
        [DllImport("9400CE_DLL.dll")]
        private static extern int GetReaderSettings(ref ReaderParam Param);

        /// <summary>Устанавливает набор параметров сканера штрихкодов.</summary>
        [DllImport("9400CE_DLL.dll")]
        private static extern int SetReaderSettings(ref ReaderParam Param);

        /// <summary>
        /// Принимает с входного потока сканера полосу входных данных, сопоставляет ее с заранее выбранным
        /// алгоритмом декодирования и возвращает массив данных символов, которые представляют штрихкод.
        /// </summary>
        [DllImport("9400CE_DLL.dll")]
        private static extern int GetDecodeData(
            [MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 1)]
            byte[] Buffer, int BufferSize);

        /// <summary>Возвращает тип только что прочитанного штрихкода.</summary>
        [DllImport("9400CE_DLL.dll")]
        private static extern int GetDecodeType();

        /// <summary>
        /// Управляет сигналами положительного считывания штрихкода, звуковым и световым, зависимо от настроек параметров.
        /// </summary>
        [DllImport("9400CE_DLL.dll")]
        private static extern int Beeper(int nMode,
            [In, MarshalAs(UnmanagedType.LPArray)] byte[] szPath);

        /// <summary>Управляет вибросигналом положительного считывания штрихкода.</summary>
        [DllImport("9400CE_DLL.dll")]
        private static extern int SetVibrator(int nMode, int nDuration);

        /// <summary>Не документировано.</summary>
        [DllImport("9400CE_DLL.dll")]
        private static extern int GetDllVer(
            [MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 1)]
            byte[] szSN, int size);

        /// <summary>Управляет светодиодом возле кнопки сканирования.</summary>
        [DllImport("9400CE_SYS.dll")]
        private static extern int SetLEDLight(int Color, bool bOn);

        /// <summary>Управляет подсветкой экрана.</summary>
        [DllImport("9400CE_SYS.dll")]
        private static extern int SetBacklightST(bool isOn);

        #region Заголовочные файлы библиотеки

        /// <summary>
        /// Switch to decide use standard terminal good read sound or internal WinBarcodeLib sound
        /// </summary>
        private GoodReadSoundMode mGoodReadSound = GoodReadSoundMode.StandardTerminalSound;

        /// <summary>Режим открытия библиотеки.</summary>
        private enum ReaderType : byte
        {
            /// <summary>Режим сканера штрихкодов.</summary>
            Barcode = 7,

            /// <summary>Режим работы с RFID.</summary>
            RFID = 32,

            /// <summary>Все режимы.</summary>
            All = 255,
        }

        /// <summary>Передает информацию о системе.</summary>
        private struct SYSINFO
        {
            /// <summary>Серийный номер в ASCII.</summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
            public byte[] SerialNum;

            /// <summary>Неиспользуемые данные.</summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 92)]
            private byte[] Padding;
        }

        /// <summary>Тип используемого сканера.</summary>
        /// <remarks>
        /// <para>Возможные значения:</para>
        /// <list type="bullet">
        /// <item>0x01 - одномерный сканер в ближнем фокусе</item>
        /// <item>0x02 - одномерный сканер в дальнем фокусе</item>
        /// <item>0x04 - двухмерный сканер</item>
        /// <item>0x20 - RFID сканер</item>
        /// </list>
        /// </remarks>
        private enum DCType : byte
        {
            /// <summary>One Dim Scan Engine.</summary>
            OneDim = 0x01,

            /// <summary>One Dim Scan Engine.</summary>
            OneDimLong = 0x02,

            /// <summary>Two Dim Scan Engine.</summary>
            TwoDim = 0x04,

            /// <summary>Rfid Reader</summary>
            RFID = 0x20,
        }

        /// <summary>Информации о типе используемого сканера.</summary>
        private struct DEVICE_ID
        {
            /// <summary>Total size, in bytes, of this device ID structure.</summary>
            public int dwSize;
            /// <summary>Offset from the beginning of the structure to search for the preset ID.</summary>
            public int dwPresetIDOffset;
            /// <summary>The preset ID.</summary>
            public int dwPresetIDBytes;
            /// <summary>Offset from the beginning of the structure to search for the platform ID.</summary>
            public int dwPlatformIDOffset;
            /// <summary>The platform ID.</summary>
            public int dwPlatformIDBytes;
            /// <summary>The platform ID data bytes, valid when dwPlatformIDBytes is 0.</summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 512)]
            public byte[] Data;
        }

        /// <summary>Параметры чтения.</summary>
        private struct ReaderParam
        {
            /// <summary>Читаемые типы кодов.</summary>
            [MarshalAs(UnmanagedType.U1)]
            public DCType CtrlDCtype;
            /// <summary>Параметры чтения штрихкодов.</summary>
            public BARCODE bcBC;
            /// <summary>Неиспользуемые данные.</summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 240)]
            private byte[] Padding1;
            /// <summary>Текущий тип сканера.</summary>
            [MarshalAs(UnmanagedType.U1)]
            public ReaderType gsActiveDC;
            /// <summary>Громкость звука положительного считывания.</summary>
            /// <remarks>Возможные значения - 0 для выключения, 1 и 2 для вариантов громкости.</remarks>
            public byte gsGoodRead;
            /// <summary>Громкость предупреждающего сигнала.</summary>
            /// <remarks>Возможные значения - 0 для выключения, 1 и 2 для вариантов громкости.</remarks>
            public byte gsWarningBeep;
            /// <summary>Включен ли вибросигнал положительногоо считывания.</summary>
            [MarshalAs(UnmanagedType.U1)]
            public bool gsEnaVibrator;
            /// <summary>Длительность вибросигнала в млисекундах.</summary>
            public byte gsVibraDuration;
            /// <summary>Флаг отправки декодированных данных в KeyCode.</summary>
            [MarshalAs(UnmanagedType.U1)]
            public bool gsSendDecodeData;
            /// <summary>Режим ввода декодированных данных.</summary>
            /// <remarks>
            /// <para>Возможные значения:</para>
            /// <list type="bullet">
            /// <item>0 - отключен</item>
            /// <item>1 - автоввод, нажимается Enter</item>
            /// <item>2 - автоввод, нажимается указанный ASCII-символ</item>
            /// </list>
            /// </remarks>
            public byte gsAutoEnterWay;
            /// <summary>Код ASCII-символа (если указан в gsAutoEnterWay) после считывания штрихкода.</summary>
            public byte gsAutoEnterChar;
            /// <summary>Префиксный код перед декодированием данных</summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 11)]
            public byte[] gsPrefixCode;
            /// <summary>Суффиксный код перед декодированием данных</summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 11)]
            public byte[] gsSuffixCode;
            /// <summary>Буфер или курсор показывает код типа декодированных данных.</summary>
            [MarshalAs(UnmanagedType.U1)]
            public bool gsShowCodeType;
            /// <summary>Буфер или курсор показывает символов длину декодированных данных.</summary>
            [MarshalAs(UnmanagedType.U1)]
            public bool gsShowCodeLen;
            /// <summary>Светодиод индикации удачного чтения штрихкода.</summary>
            public byte gsGoodReadLedDuration;
            /// <summary>Звуковой динамик сигнализации удачного чтения штрихкода.</summary>
            public byte gsBuzzerDuration;
            /// <summary>Частота звука считывания.</summary>
            public byte gsBuzzerFreq;
            /// <summary>Неиспользуемые данные.</summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 25)]
            private byte[] Reserve;
        }

        /// <summary>Избыточность чтения.</summary>
        private enum ReadRedundancy : byte
        {
            /// <summary>Выключен.</summary>
            No = 0,
            /// <summary>Код должен быть считан 2 раза.</summary>
            One = 1,
            /// <summary>Код должен быть считан 3 раза.</summary>
            Two = 2,
            /// <summary>Код должен быть считан 4 раза.</summary>
            Three = 3,
        }

        /// <summary>Настройки штрихкодного сканера.</summary>
        private struct BARCODE
        {
            /// <summary>Настройки чтения штрихкодов формата Code39.</summary>
            public CODE39 bcCode39;

            /// <summary>Настройки чтения штрихкодов формата ItPharma.</summary>
            public ITPHARMA bcItPharma;

            /// <summary>Настройки чтения штрихкодов формата FrPharma.</summary>
            public FRPHARMA bcFrPharma;

            /// <summary>Настройки чтения штрихкодов формата Industrial25.</summary>
            public INDUST25 bcIndust25;

            /// <summary>Настройки чтения штрихкодов формата Interleaved25.</summary>
            public INTER25 bcInter25;

            /// <summary>[Deprecated] Настройки чтения штрихкодов формата Matrix25.</summary>
            public MATRIX25 bcMatrix25;

            /// <summary>Настройки чтения штрихкодов формата Codabar.</summary>
            public CODABAR bcCodabar;

            /// <summary>Настройки чтения штрихкодов формата MSI.</summary>
            public MSI bcMSI;

            /// <summary>Настройки чтения штрихкодов формата Plessey.</summary>
            public PLESSEY bcPlessey;

            /// <summary>Настройки чтения штрихкодов формата UPC-E.</summary>
            public UPCE bcUPCE;

            /// <summary>Настройки чтения штрихкодов формата EAN8.</summary>
            public EAN8 bcEAN8;

            /// <summary>Настройки чтения штрихкодов формата EAN13.</summary>
            public EAN13 bcEAN13;

            /// <summary>Настройки чтения штрихкодов формата Telepen.</summary>
            public TELEPEN bcTelepen;

            /// <summary>Настройки чтения штрихкодов формата RSS14.</summary>
            public RSS14 bcRSS14;

            /// <summary>Настройки чтения штрихкодов формата RSS14LIM.</summary>
            public RSS14LIM bcRSS14Lim;

            /// <summary>Настройки чтения штрихкодов формата RSS14EXP.</summary>
            public RSS14EXP bcRSS14Exp;

            /// <summary>Настройки чтения штрихкодов формата Code93.</summary>
            public CODE93 bcCode93;

            /// <summary>Настройки чтения штрихкодов формата Code128.</summary>
            public CODE128 bcCode128;

            /// <summary>Настройки чтения штрихкодов формата EAN128.</summary>
            public EAN128 bcEAN128;

            /// <summary>Режим сканирования штрихкода.</summary>
            [MarshalAs(UnmanagedType.U1)]
            public ScanMode gsScanMode;

            /// <summary>Таймаут чтения в секундах.</summary>
            public byte gsTimeOut;

            /// <summary>Физическая достоверность сканирования.</summary>
            [MarshalAs(UnmanagedType.U1)]
            public ReadRedundancy gsReadRedundancy;

            /// <summary>Не используется.</summary>
            [MarshalAs(UnmanagedType.U1)]
            public bool gsNegativeBC;

            /// <summary>Не поддерживается.</summary>
            public byte gsGtin;

            /// <summary>Padding - не используется.</summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 18)]
            private byte[] Reserve;
        };

        /// <summary>Настройки штрихкода Codabar.</summary>
        public struct CODABAR      // Only support for barcode engine
        {
            /// <summary>1 if enabled.</summary>
            public byte Enabled;

            /// <summary>0 - Disable, 1 - abcd/ABCD, 2 - abcd/abcd, 3 - abcd/tn*e, 4 - ABCD/TN*E</summary>
            public byte SelStartStop;
        };

        /// <summary>Настройки штрихкода Code128.</summary>
        public struct CODE128      // Only support for barcode engine
        {
            /// <summary>1 if enabled.</summary>
            public byte Enabled;
        };

        /// <summary>Настройки штрихкода Code39.</summary>
        public struct CODE39      // Only support for barcode engine
        {
            /// <summary>1 if enabled.</summary>
            public byte Enabled;

            /// <summary>1 to send start and stop characters.</summary>
            public byte SendStartStop;

            /// <summary>1 if checksum should be verified.</summary>
            public byte VerifyCheck;

            /// <summary>True to transmit checksum character.</summary>
            [MarshalAs(UnmanagedType.U1)]
            public bool SendChecksum;

            /// <summary>1 if full ASCII handling is enabled.</summary>
            public byte FullASCII;
        };

        /// <summary>Настройки штрихкода Code93.</summary>
        public struct CODE93      // Only support for barcode engine
        {
            /// <summary>1 if enabled.</summary>
            public byte Enabled;
        };

        /// <summary>Настройки штрихкода EAN128.</summary>
        public struct EAN128      // Only support for barcode engine
        {
            /// <summary>1 if enabled.</summary>
            public byte Enabled;

            /// <summary>1 if AIM id prepended to output data</summary>
            public byte SendCodeID;
        };

        /// <summary>Настройки штрихкода EAN13.</summary>
        public struct EAN13      // Only support for barcode engine
        {
            /// <summary>1 if enabled.</summary>
            public byte Enabled;

            /// <summary>1 if ISBN conversion is enabled.</summary>
            public byte ISBNConversion;

            /// <summary>1 if ISSN conversion is enabled.</summary>
            public byte ISSNConversion;

            /// <summary>True if checksum character is transmitted, false otherwise.</summary>
            [MarshalAs(UnmanagedType.U1)]
            public bool SendChecksum;

            /// <summary>1 if addon 2 is enabled.</summary>
            public byte UseAddon2;

            /// <summary>1 if addon 5 is enabled.</summary>
            public byte UseAddon5;

            /// <summary>1 if UPC-A system number is transmitted.</summary>
            public byte SendUPCAsysNumber;

            /// <summary>True if checksum is transmitted for UPC-A system number, false otherwise.</summary>
            [MarshalAs(UnmanagedType.U1)]
            public bool SendUPCAchecksum;

            /// <summary>1 if conversion is enabled.</summary>
            public byte ConvUPCAtoEAN13;
        };

        /// <summary>Настройки штрихкода EAN8.</summary>
        public struct EAN8      // Only support for barcode engine
        {
            /// <summary>1 if enabled.</summary>
            public byte Enabled;

            /// <summary>True if checksum character should be transmitted.</summary>
            [MarshalAs(UnmanagedType.U1)]
            public bool SendChecksum;

            /// <summary>1 if addon 2 can be decoded.</summary>
            public byte UseAddon2;

            /// <summary>1 if addon 5 can be decoded.</summary>
            public byte UseAddon5;

            /// <summary>1 if the bar code should be converted to EAN13 format.</summary>
            public byte ConvertToEAN13;
        };

        /// <summary>Настройки штрихкода FrPharma.</summary>
        public struct FRPHARMA    // Only support for barcode engine
        {
            /// <summary>1 if enabled.</summary>
            public byte Enabled;

            /// <summary>True to send check character.</summary>
            [MarshalAs(UnmanagedType.U1)]
            public bool SendChecksum;
        };

        /// <summary>Настройки штрихкода Industry25.</summary>
        public struct INDUST25    // Only support for barcode engine
        {
            /// <summary>1 if enabled.</summary>
            public byte Enabled;

            /// <summary>1 to send start and stop characters.</summary>
            public byte SelStartStop;

            /// <summary>1 if checksum verification is enabled.</summary>
            public byte VerifyCheck;

            /// <summary>True to send checksum.</summary>
            [MarshalAs(UnmanagedType.U1)]
            public bool SendChecksum;

            /// <summary>Number options.</summary>
            public byte LenFormat;

            /// <summary>First arbitrary number.</summary>
            public byte LenParam1;

            /// <summary>Second arbitrary number.</summary>
            public byte LenParam2;
        };

        /// <summary>Настройки штрихкода Interleaved25.</summary>
        public struct INTER25     // Only support for barcode engine
        {
            /// <summary>1 if enabled.</summary>
            public byte Enabled;

            /// <summary>1 to send start and stop characters.</summary>
            public byte SelStartStop;

            /// <summary>1 if checksum verification is enabled.</summary>
            public byte VerifyCheck;

            /// <summary>True to send checksum.</summary>
            [MarshalAs(UnmanagedType.U1)]
            public bool SendChecksum;

            /// <summary>Number options.</summary>
            public byte LenFormat;

            /// <summary>First arbitrary number.</summary>
            public byte LenParam1;

            /// <summary>Second arbitrary number.</summary>
            public byte LenParam2;
        };

        /// <summary>Настройки штрихкода ItPharma.</summary>
        public struct ITPHARMA    // Only support for barcode engine
        {
            /// <summary>1 if enabled.</summary>
            public byte Enabled;

            /// <summary>True to send check character.</summary>
            [MarshalAs(UnmanagedType.U1)]
            public bool SendChecksum;
        };

        /// <summary>Настройки штрихкода Matrix25.</summary>
        public struct MATRIX25    // Only support for barcode engine
        {
            /// <summary>1 if enabled.</summary>
            public byte Enabled;

            /// <summary>1 to send start and stop characters.</summary>
            public byte SelStartStop;

            /// <summary>1 if checksum verification is enabled.</summary>
            public byte VerifyCheck;

            /// <summary>True to send checksum.</summary>
            [MarshalAs(UnmanagedType.U1)]
            public bool SendChecksum;

            /// <summary>Number options.</summary>
            public byte LenFormat;

            /// <summary>First arbitrary number.</summary>
            public byte LenParam1;

            /// <summary>Second arbitrary number.</summary>
            public byte LenParam2;
        };

        /// <summary>Настройки штрихкода MSI.</summary>
        public struct MSI       // Only support for barcode engine
        {
            /// <summary>1 if enabled.</summary>
            public byte Enabled;

            /// <summary>0 - No, 1 - Mod10, 2 - Mod10+10, 3 - Mod11-10, 4 - Mod10+11.</summary>
            public byte SelVerifyChecksum;

            /// <summary>0 - None, 1 - MSI Checksum Character, 2 - USD-3 Checksum Characters.</summary>
            public byte SelSendCheckSum;

            /// <summary>1 - length is fixed, 2 - length is in a range</summary>
            public byte LenFormat;

            /// <summary>First arbitrary number.</summary>
            public byte LenParam1;

            /// <summary>Second arbitrary number.</summary>
            public byte LenParam2;
        };

        /// <summary>Настройки штрихкода Plessey.</summary>
        public struct PLESSEY     // Only support for barcode engine
        {
            /// <summary>1 if enabled.</summary>
            public byte Enabled;

            /// <summary>1 if convert to normal UK Plessey code.</summary>
            public byte ConvertToUK;

            /// <summary>True to send checksum character.</summary>
            [MarshalAs(UnmanagedType.U1)]
            public bool SendChecksum;
        };

        /// <summary>Настройки штрихкода RSS14.</summary>
        public struct RSS14      // Only support for barcode engine
        {
            /// <summary>1 if enabled.</summary>
            public byte Enabled;

            /// <summary>True if checksum character is transmitted, false otherwise.</summary>
            [MarshalAs(UnmanagedType.U1)]
            public bool SendChecksum;

            /// <summary>1 if application ID is transmitted, false otherwise.</summary>
            public byte SendAppID;

            /// <summary>1 if AIM id prepended to output data</summary>
            public byte SendCodeID;
        };

        /// <summary>Настройки штрихкода RSS14EXP.</summary>
        public struct RSS14EXP    // Only support for barcode engine
        {
            /// <summary>1 if enabled.</summary>
            public byte Enabled;

            /// <summary>1 if AIM id prepended to output data</summary>
            public byte SendCodeID;
        };

        /// <summary>Настройки штрихкода RSS14LIM.</summary>
        public struct RSS14LIM    // Only support for barcode engine
        {
            /// <summary>1 if enabled.</summary>
            public byte Enabled;

            /// <summary>True if checksum character is transmitted, false otherwise.</summary>
            [MarshalAs(UnmanagedType.U1)]
            public bool SendChecksum;

            /// <summary>1 if application ID is transmitted, false otherwise.</summary>
            public byte SendAppID;

            /// <summary>1 if AIM id prepended to output data</summary>
            public byte SendCodeID;
        };

        /// <summary>Настройки штрихкода Telepen.</summary>
        public struct TELEPEN     // Only support for barcode engine
        {
            /// <summary>1 if enabled.</summary>
            public byte Enabled;

            /// <summary>False - choose Alpha + Numberic, True - Full ASCII.</summary>
            public byte Format;
        };

        /// <summary>Настройки штрихкода UPCE.</summary>
        public struct UPCE      // Only support for barcode engine
        {
            /// <summary>1 if enabled.</summary>
            public byte Enabled;

            /// <summary>1 if conversion is enabled.</summary>
            public byte ConvertToUPCA;

            /// <summary>1 to for number system character.</summary>
            public byte SendSysNumber;

            /// <summary>True if checksum is set.</summary>
            [MarshalAs(UnmanagedType.U1)]
            public bool SendChecksum;

            /// <summary>1 if addon 2 can be decoded.</summary>
            public byte UseAddon2;

            /// <summary>1 if addon 5 can be decoded.</summary>
            public byte UseAddon5;
        };
        #endregion

        /// <summary>
        /// The constructor is private; the single instance is reached through Instance.
        /// </summary>
        private CPT9400CE()
        {
            // The symbologies object keeps a reference back to this driver and forwards every
            // query to it.
            mobjSymbologies = new ImpSymbologies9400CE(this);
        }

        /// <summary>Реализация драйвера для CipherLab 9400CE.</summary>
        internal static CPT9400CE Instance
        {
            // One shared instance is created when the type is first used and is returned on every
            // call.
            get { return mobjInstance; }
        }

        /// <summary>Реализация драйвера для CipherLab 9400CE.</summary>
        private static CPT9400CE mobjInstance = new CPT9400CE();

        ImpSymbologies9400CE mobjSymbologies;

        /// <summary>Ответит True, если это CipherLab 9400CE.</summary>
        public override bool TestIfTerminalIsSupported()
        {
            // Once initialized, the terminal is known to be supported, so the file and native
            // probing is skipped.
            if (bolInitialized)
            {
                return true;
            }

            try
            {
                // The file is checked before any native call, so on other terminals the probe ends
                // without loading the library.
                if (!File.Exists(@"\Windows\9400CE_DLL.dll"))
                {
                    return false;
                }

                SYSINFO SysInfo = new SYSINFO();
                // GetSysInfo lives in 9400CE_SYS.DLL, which the File.Exists check above does not
                // cover. If that library or its entry point is missing, the exception is caught
                // below and the terminal reports as unsupported.
                int ret = GetSysInfo(ref SysInfo);
                if (ret == 0)
                {
                    // This is the only place the serial number is set. SerialNumber stays null
                    // until this method has run with a zero return from GetSysInfo.
                    mstrSerialNumber = Util.GetStringFromBytes(SysInfo.SerialNum);
                }

                // The terminal counts as supported only when a non-empty serial number was read. A
                // nonzero return leaves mstrSerialNumber as it was.
                return !string.IsNullOrEmpty(mstrSerialNumber);
            }
            catch
            {
                // Any exception while probing, including a missing native library or entry point,
                // means the terminal is not this model.
                return false;
            }
        }

        /// <summary>Производитель - CipherLab.</summary>
        public override TerminalManufacturer Manufacturer
        {
            get { return TerminalManufacturer.CipherLab; }
        }

        /// <summary>Модель - CipherLab 9400CE.</summary>
        public override TerminalModel Model
        {
            get { return TerminalModel.CipherLab9400CE; }
        }

        /// <summary>Производит настройку сканера штрихкодов.</summary>
        /// <remarks>
        /// <para>Процедура настройки:</para>
        /// <list type="number">
        /// <item>Загрузка библиотеки.</item>
        /// <item>Регистрация оконного сообщения, в которое сканер будет выгружать новые данные.</item>
        /// <item>Устновка активного сканера в значение - штрихкоды (Barcode).</item>
        /// <item>Разрешение на использование кнопок сканирования.</item>
        /// <item>Установка дополнительных настроек ввода данных.</item>
        /// </list>
        /// </remarks>
        public override void Initialize(BraroLin.Barcode.ReaderType readerType)
        {
            if (bolInitialized)
            {
                return;
            }

            // The native library is accepted either next to the executing assembly's first module
            // or in \Windows. Without it, FileNotFoundException is thrown before any native call
            // is made.
            string TargetDllName = Assembly.GetExecutingAssembly().GetModules()[0].FullyQualifiedName;
            TargetDllName = Path.Combine(Path.GetDirectoryName(TargetDllName), "9400CE_DLL.dll");
            if (!File.Exists(TargetDllName) && !File.Exists(@"\Windows\9400CE_DLL.dll"))
            {
                throw new FileNotFoundException("Файл 9400CE_DLL.dll не найден.");
            }

            // Zero means the message has not been registered yet. The registration is done once
            // and reused by later Initialize calls.
            if (WM_DECODEDATA == 0)
            {
                WM_DECODEDATA = Subclassing.RegisterWindowMessage("WM_DECODEDATA");
            }

            Subclassing.InitializeSubclass();
            // Decoded scans reach this driver through WM_DECODEDATA and OnMessage. The hook is
            // attached before the reader is started.
            Subclassing.RegisterHook(WM_DECODEDATA, OnMessage);

            // InitReader must come before the other reader calls. The library has a distinct
            // not-initialized error code for calls made earlier.
            int ret = InitReader();
            CheckError("InitReader", ret);

            // Only barcode mode is activated. Terminate halts the same mode.
            ret = SetActiveDevice(ReaderType.Barcode);
            CheckError("SetActiveDevice", ret);

            EnableTrigger(true);

            // Read-modify-write: fields not set below keep the values the device already has.
            ReaderParam ReaderParam = new ReaderParam();
            ret = GetReaderSettings(ref ReaderParam);
            CheckError("GetReaderSettings", ret);

            // Per the field's summary, this turns off sending decoded data to KeyCode, leaving
            // OnMessage as the delivery path.
            ReaderParam.gsSendDecodeData = false;
            ReaderParam.gsGoodRead = 3;
            // The scan timeout is 3 seconds, matching what the TimeOut getter will report.
            ReaderParam.bcBC.gsTimeOut = 3;
            // Checksum characters for EAN13, UPC-A and EAN8 are kept in the decoded text.
            ReaderParam.bcBC.bcEAN13.SendChecksum = true;
            ReaderParam.bcBC.bcEAN13.SendUPCAchecksum = true;
            ReaderParam.bcBC.bcEAN8.SendChecksum = true;

            ret = SetReaderSettings(ref ReaderParam);
            CheckError("SetReaderSettings", ret);

            // The flag is set only after every step has succeeded. If any call above throws, the
            // flag stays false and the next Initialize repeats all steps, including RegisterHook.
            bolInitialized = true;
        }

        /// <summary>Ответ на сообщение "WM_DECODEDATA".</summary>
        private IntPtr OnMessage(IntPtr hWnd, int uMsg, IntPtr wParam, IntPtr lParam)
        {
            string Barcode;
            Symbology Sym;

            // If the native read fails, CheckError throws here, inside the window-message hook,
            // and no barcode is passed on.
            RetrieveBarcode(out Barcode, out Sym);

            BarcodeReader.BarcodeProcessor.BeginProcessBarcode(Barcode, Sym);
            return IntPtr.Zero;
        }

        /// <summary>Прекращает работу со сканером штрихкодов.</summary>
        public override void Terminate()
        {
            if (!bolInitialized)
            {
                return;
            }

            // If HaltReader fails, CheckError throws before the flag is cleared, and the driver
            // still counts as initialized.
            int ret = HaltReader(ReaderType.Barcode);
            CheckError("HaltReader", ret);

            bolInitialized = false;
        }

        /// <summary>Проверяет ошибку и при наличии ошибки создает исключение.</summary>
        /// <param name="FunctionName">Название функции, что вызывает проверку.</param>
        /// <param name="ReturnCode">Код ошибки от функции.</param>
        private void CheckError(string FunctionName, int ReturnCode)
        {
            // Only a negative value counts as a failure. Zero and positive results pass, because
            // GetDecodeData and GetDecodeType return a length and a type code through the same
            // value.
            if (ReturnCode < 0)
            {
                string ErrorText;
                // IsDefined accepts the int directly because ErrorCode has an int underlying type.
                // An unlisted negative code gets generic text but still throws.
                if (Enum.IsDefined(typeof(ErrorCode), ReturnCode))
                {
                    ErrorText = ((ErrorCode)ReturnCode).ToString();
                }
                else
                {
                    ErrorText = "неизвестная ошибка";
                }

                string mssgErrorWhileExecutingFunction = string.Format("Ошибка работы со сканером штрихкодов: функция {0} вернула код ошибки {1} ({2})",
                    FunctionName, ReturnCode, ErrorText);
                // A plain Exception is thrown, so callers cannot tell reader errors from others by
                // type, only by message.
                throw new Exception(mssgErrorWhileExecutingFunction);
            }
        }

        /// <summary>Устанавливает параметры, расшифровываемые из потока, в переменные вызвавшей процедуры</summary>
        /// <param name="Barcode">Переменная для получения значения расшифрованного штрихкода.</param>
        /// <param name="Sym">Переменная для получения кода произошедшего сканирования.</param>
        internal void RetrieveBarcode(out string Barcode, out Symbology Sym)
        {
            // The fixed 4096-byte buffer and its length are passed together, and the native call
            // returns the number of bytes it filled.
            byte[] Buffer = new byte[4096];
            int ret = GetDecodeData(Buffer, Buffer.Length);

            CheckError("GetDecodeData", ret);

            // CheckError has already thrown for negative results, so the empty-string branch is
            // reached only when zero bytes were decoded. A positive ret is the byte count, and
            // only that many bytes of the buffer are converted.
            Barcode = ret <= 0 ? string.Empty : Util.GetStringFromBytes(Buffer, ret);

            // The type is read right after the data, since GetDecodeType reports the barcode that
            // was just read.
            ret = GetDecodeType();
            CheckError("GetDecodeType", ret);

            // Several native type codes fold into one Symbology. 0x4A-0x4C and 0x61-0x63 all give
            // UPC_E, 0x4D-0x4F give EAN8, 0x50-0x52 give EAN13, and 0x42 and 0x68 both give
            // Code32. An unlisted code gives Unknown instead of throwing, so the barcode text is
            // still delivered.
            switch (ret)
            {
                case 0x41:
                    Sym = Symbology.Code39;
                    break;
                case 0x42:
                    Sym = Symbology.Code32;
                    break;
                case 0x43:
                    Sym = Symbology.FrenchPharmacode;
                    break;
                case 0x44:
                    Sym = Symbology.Standard25;
                    break;
                case 0x45:
                    Sym = Symbology.Interleaved25;
                    break;
                case 0x47:
                    Sym = Symbology.Codabar;
                    break;
                case 0x48:
                    Sym = Symbology.Code93;
                    break;
                case 0x49:
                    Sym = Symbology.Code128;
                    break;
                case 0x4A:
                case 0x4B:
                case 0x4C:
                    Sym = Symbology.UPC_E;
                    break;
                case 0x4D:
                case 0x4E:
                case 0x4F:
                    Sym = Symbology.EAN8;
                    break;
                case 0x50:
                case 0x51:
                case 0x52:
                    Sym = Symbology.EAN13;
                    break;
                case 0x53:
                    Sym = Symbology.MSI;
                    break;
                case 0x54:
                    Sym = Symbology.Plessey;
                    break;
                case 0x55:
                    Sym = Symbology.EAN128;
                    break;
                case 0x5A:
                    Sym = Symbology.Telepen;
                    break;
                case 0x5B:
                    Sym = Symbology.RSS14;
                    break;
                case 0x5C:
                    Sym = Symbology.RSSLimited;
                    break;
                case 0x5D:
                    Sym = Symbology.RSSExpanded;
                    break;
                case 0x5E:
                case 0x5F:
                case 0x60:
                    Sym = Symbology.UPC_A;
                    break;
                case 0x61:
                case 0x62:
                case 0x63:
                    Sym = Symbology.UPC_E;
                    break;
                case 0x66:
                    Sym = Symbology.BooklandEAN;
                    break;
                case 0x68:
                    Sym = Symbology.Code32;
                    break;
                default:
                    Sym = Symbology.Unknown;
                    break;
            }
        }

        /// <summary>Отвечает True на любую поддерживаемую опцию, включая Symbologies.</summary>
        /// <param name="Option">Интересующая опция.</param>
        public override bool Supports(ReaderOptions Option)
        {
            switch (Option)
            {
                // These options return true; every other option reports false.
                case ReaderOptions.SerialNumber:
                case ReaderOptions.ScanMode:
                case ReaderOptions.Vibrate:
                case ReaderOptions.Symbologies:
                case ReaderOptions.TimeOut:
                case ReaderOptions.Led:
                case ReaderOptions.Backlight:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>Возвращает или устанавливает параметры сканера штрихкодов.</summary>
        private ReaderParam ReaderSettings
        {
            get
            {
                // ReaderParam goes to the native library by reference, so its marshaled layout
                // must match the native one byte for byte. Every member marshals to one byte, so
                // no alignment padding is inserted. BARCODE comes to 100 bytes and the whole
                // structure to 401 (1 + 100 + 240 + 8 + 22 + 2 + 3 + 25). Adding, removing or
                // widening a field shifts every field after it. So does dropping a U1 marker on a
                // bool, since a bool in a struct otherwise marshals as a four-byte BOOL.
                ReaderParam ret = new ReaderParam();
                // Nothing is cached: every read fetches a fresh copy from the device. Each
                // property below therefore costs one native call to read and two to change.
                int re = GetReaderSettings(ref ret);
                CheckError("GetReaderSettings", re);
                return ret;
            }
            set
            {
                ReaderParam newValue = value;
                // The whole structure is written back, not only the field a caller changed. A
                // caller must start from a fresh ReaderSettings read, or stale values for the
                // other fields reach the device.
                int re = SetReaderSettings(ref newValue);
                CheckError("SetReaderSettings", re);
            }
        }

        /// <summary>Возвращает или устанавливает режим сканирования.</summary>
        public override ScanMode ScanMode
        {
            get
            {
                ReaderParam ret = ReaderSettings;
                return ret.bcBC.gsScanMode;
            }
            set
            {
                int val = (byte)value;
                if (val < 0 && val > 8)
                {
                    throw new NotSupportedException(string.Format("Режим сканирования {0} не поддерживается.", value.ToString()));
                }

                // ReaderParam is a struct, so the change to ret reaches the device only through
                // the assignment back to ReaderSettings.
                ReaderParam ret = ReaderSettings;
                ret.bcBC.gsScanMode = value;
                ReaderSettings = ret;
            }
        }

        /// <summary>Возвращает серийный номер терминала.</summary>
        public override string SerialNumber
        {
            // This is filled only by TestIfTerminalIsSupported.
            get { return mstrSerialNumber; }
        }

        /// <summary>Возвращает объект "Symbologies".</summary>
        public override ISymbologies Symbologies
        {
            get { return mobjSymbologies; }
        }

        /// <summary>Возвращает или устанавливает таймаут (тайм-аут) ожидания результата сканирования.</summary>
        public override System.TimeSpan TimeOut
        {
            get
            {
                ReaderParam ret = ReaderSettings;
                // The device keeps whole seconds in one byte, so the result is always a whole
                // number of seconds from 0 to 255.
                return TimeSpan.FromSeconds(ret.bcBC.gsTimeOut);
            }
            set
            {
                ReaderParam ret = ReaderSettings;
                // The value is capped at 255 seconds and the fraction is dropped by the cast. For
                // example, 2.7 s is stored as 2 and 400 s as 255.
                ret.bcBC.gsTimeOut = (byte)Math.Min(value.TotalSeconds, 0xFF);
                ReaderSettings = ret;
            }
        }

        /// <summary>Проверяет, разрешен ли для сканирования выбранный код.</summary>
        /// <param name="Sym">Код для проверки.</param>
        internal bool IsSymbologyEnabled(Symbology Sym)
        {
            ReaderParam ret = ReaderSettings;

            switch (Sym)
            {
                case Symbology.Code128:
                    return ret.bcBC.bcCode128.Enabled != 0;
                case Symbology.Code39:
                    return ret.bcBC.bcCode39.Enabled != 0;
                case Symbology.Code93:
                    return ret.bcBC.bcCode93.Enabled != 0;
                case Symbology.EAN8:
                    return ret.bcBC.bcEAN8.Enabled != 0;
                case Symbology.EAN13:
                // EAN13 and UPC_A share the bcEAN13 flag, so both always report the same state.
                case Symbology.UPC_A:
                    return ret.bcBC.bcEAN13.Enabled != 0;
                case Symbology.EAN128:
                    return ret.bcBC.bcEAN128.Enabled != 0;
                case Symbology.UPC_E:
                    return ret.bcBC.bcUPCE.Enabled != 0;
                case Symbology.RSS14:
                    return ret.bcBC.bcRSS14.Enabled != 0;
                case Symbology.RSSLimited:
                    return ret.bcBC.bcRSS14Lim.Enabled != 0;
                case Symbology.RSSExpanded:
                    return ret.bcBC.bcRSS14Exp.Enabled != 0;
                case Symbology.Code32:
                    return ret.bcBC.bcItPharma.Enabled != 0;
                case Symbology.FrenchPharmacode:
                    return ret.bcBC.bcFrPharma.Enabled != 0;
                case Symbology.Telepen:
                    return ret.bcBC.bcTelepen.Enabled != 0;
                case Symbology.Interleaved25:
                    return ret.bcBC.bcInter25.Enabled != 0;
                case Symbology.Standard25:
                    return ret.bcBC.bcIndust25.Enabled != 0;
                case Symbology.Codabar:
                    return ret.bcBC.bcCodabar.Enabled != 0;
                case Symbology.MSI:
                    return ret.bcBC.bcMSI.Enabled != 0;
                case Symbology.Plessey:
                    return ret.bcBC.bcPlessey.Enabled != 0;
                default:
                    // Only the symbologies that ImpSymbology9400CE.Supported reports as true are
                    // handled. Any other value throws ArgumentException, so Enabled must not be
                    // used on an unsupported symbology.
                    throw new ArgumentException();
            }
        }

        /// <summary>Запрещает или разрешает сканирование выбранного кода.</summary>
        /// <param name="Sym">Код для установки запрета/разрешения.</param>
        /// <param name="bEnable">Если true - разрешить, если false - запретить.</param>
        internal void EnableSymbology(Symbology Sym, bool bEnable)
        {
            ReaderParam ret = ReaderSettings;
            // The device flag is stored as 1 or 0, and the readers treat any nonzero value as
            // enabled.
            byte v = bEnable ? (byte)1 : (byte)0;

            switch (Sym)
            {
                case Symbology.Code128:
                    ret.bcBC.bcCode128.Enabled = v;
                    break;
                case Symbology.Code39:
                    ret.bcBC.bcCode39.Enabled = v;
                    break;
                case Symbology.Code93:
                    ret.bcBC.bcCode93.Enabled = v;
                    break;
                case Symbology.EAN8:
                    ret.bcBC.bcEAN8.Enabled = v;
                    break;
                case Symbology.EAN13:
                // Enabling or disabling UPC_A changes EAN13 as well, and the other way round,
                // because both write the same flag.
                case Symbology.UPC_A:
                    ret.bcBC.bcEAN13.Enabled = v;
                    break;
                case Symbology.EAN128:
                    ret.bcBC.bcEAN128.Enabled = v;
                    break;
                case Symbology.UPC_E:
                    ret.bcBC.bcUPCE.Enabled = v;
                    break;
                case Symbology.RSS14:
                    ret.bcBC.bcRSS14.Enabled = v;
                    break;
                case Symbology.RSSLimited:
                    ret.bcBC.bcRSS14Lim.Enabled = v;
                    break;
                case Symbology.RSSExpanded:
                    ret.bcBC.bcRSS14Exp.Enabled = v;
                    break;
                case Symbology.Code32:
                    ret.bcBC.bcItPharma.Enabled = v;
                    break;
                case Symbology.FrenchPharmacode:
                    ret.bcBC.bcFrPharma.Enabled = v;
                    break;
                case Symbology.Telepen:
                    ret.bcBC.bcTelepen.Enabled = v;
                    break;
                case Symbology.Interleaved25:
                    ret.bcBC.bcInter25.Enabled = v;
                    break;
                case Symbology.Standard25:
                    ret.bcBC.bcIndust25.Enabled = v;
                    break;
                case Symbology.Codabar:
                    ret.bcBC.bcCodabar.Enabled = v;
                    break;
                case Symbology.MSI:
                    ret.bcBC.bcMSI.Enabled = v;
                    break;
                case Symbology.Plessey:
                    ret.bcBC.bcPlessey.Enabled = v;
                    break;
                default:
                    throw new ArgumentException();
            }

            // All changes are sent to the device in a single write.
            ReaderSettings = ret;
        }

        /// <summary>Заставляет терминал вибрировать выбранное количество времени.</summary>
        public override void Vibrate(TimeSpan interval)
        {
            // Any vibration already running is stopped first. A zero or negative interval
            // therefore just silences the vibrator.
            SetVibrator(0, 0);
            // The interval is rounded up to whole seconds. For example, 1.2 s gives 2 and 0.4 s
            // gives 1.
            int TimeInSeconds = (int)Math.Ceiling(interval.TotalSeconds);
            if (TimeInSeconds > 0)
            {
                // Mode 1 is started only for a positive whole-second count.
                SetVibrator(1, TimeInSeconds);
            }
        }

        /// <summary>Управляет активностью кнопок сканирования.</summary>
        /// <param name="enable">True - разрешить, False - запретить.</param>
        public override void EnableTrigger(bool enable)
        {
            int ret = SetTriggerKey(enable);
            CheckError("SetTriggerKey", ret);
        }

        /// <summary>Возвращает или устанавливает уровень звука положительного сканирования.</summary>
        public override GoodReadSoundMode GoodReadSound
        {
            // The cached mode is returned, not the device setting. It starts as
            // StandardTerminalSound.
            get { return mGoodReadSound; }
            set
            {
                // Exactly one source plays the good-read sound. In standard mode the device beeps
                // loudly and the library stays quiet. In internal mode the device is silenced and
                // the library plays the sound.
                mGoodReadSound = value;
                ReaderParam r = ReaderSettings;
                // Standard terminal good read sound or internal sound?
                if (mGoodReadSound == GoodReadSoundMode.StandardTerminalSound)
                {
                    // The field's documented range is 0 for off and 1 or 2 for volume levels.
                    r.gsGoodRead = 2;   // 2 for loud mode
                }
                else
                {
                    r.gsGoodRead = 0;       // 0 for silent mode, Internal WinBarcodeLib sound will play barcode good read sound.
                }
                ReaderSettings = r;
                // This flag is set after the device write. If that write throws, the library flag
                // keeps its old value.
                BarcodeReader.PlayInternalGoodReadSound = mGoodReadSound == GoodReadSoundMode.InternalWinBarcodeLibSound;
            }
        }

        /// <summary>Устанавливает состояние светодиода возле кнопки сканирования.</summary>
        public override void SetLed(bool isOn)
        {
            SetLEDLight(2, isOn);
        }

        /// <summary>Устанавливает состояние подсветки экрана.</summary>
        public override void SetBacklight(bool isOn)
        {
            SetBacklightST(isOn);
        }

        const uint FILE_DEVICE_HAL = 0x00000101;

        const uint METHOD_BUFFERED = 0x00000000;

        const uint FILE_ANY_ACCESS = 0x00000000;

        const uint IOCTL_HAL_GET_DEVICEID =
            (((FILE_DEVICE_HAL) << 16) | ((FILE_ANY_ACCESS) << 14) | ((21) << 2) | (METHOD_BUFFERED));

        [DllImport("coredll", EntryPoint = "KernelIoControl", SetLastError = true)]
        private static extern int KernelIoControl_DeviceID(
            uint dwIoControlCode,
            IntPtr InData,
            int InDataSize,
            ref DEVICE_ID OutData,
            int nOutDataSize,
            ref int lpBytesReturned
            );

        private int WM_DECODEDATA;

        private bool bolInitialized;

        private string mstrSerialNumber;
    }

    /// <summary>Провайдер объекта "Symbologies".</summary>
    internal class ImpSymbologies9400CE : ISymbologies
    {
        CPT9400CE mobjParent;

        /// <summary>Загружает свойства объекта "Symbologies" - список кодов.</summary>
        /// <param name="Parent">Драйвер CipherLab 9400CE.</param>
        internal ImpSymbologies9400CE(CPT9400CE Parent)
        {
            mobjParent = Parent;
        }

        /// <summary>Возвращает объект с информацией о конкретном коде.</summary>
        /// <param name="index">Код.</param>
        public ISymbology this[Symbology index]
        {
            // A new wrapper is built on each access. It holds no settings of its own, so every
            // Enabled read or write goes to the device.
            get { return new ImpSymbology9400CE(mobjParent, index); }
        }
    }

    /// <summary>Реализует установки конкретного кода.</summary>
    internal class ImpSymbology9400CE : ISymbology
    {
        CPT9400CE mobjParent;

        /// <summary>Выбранный код.</summary>
        Symbology mSymbology;

        /// <summary>Загружает свойства конкретного кода.</summary>
        /// <param name="Parent">Драйвер CipherLab 9400CE.</param>
        /// <param name="Sym">Выбранный код.</param>
        internal ImpSymbology9400CE(CPT9400CE Parent, Symbology Sym)
        {
            mobjParent = Parent;
            mSymbology = Sym;
        }

        /// <summary>Ответит True, если выбранный код поддерживается.</summary>
        public bool Supported
        {
            get
            {
                // This list must stay in step with the cases in IsSymbologyEnabled and
                // EnableSymbology. A symbology added here but not there makes Enabled throw
                // ArgumentException.
                switch (mSymbology)
                {
                    case Symbology.Code39:
                    case Symbology.Code93:
                    case Symbology.Code128:
                    case Symbology.EAN8:
                    case Symbology.EAN13:
                    case Symbology.EAN128:
                    case Symbology.UPC_A:
                    case Symbology.UPC_E:
                    case Symbology.RSS14:
                    case Symbology.RSSLimited:
                    case Symbology.RSSExpanded:
                    case Symbology.Code32:
                    case Symbology.FrenchPharmacode:
                    case Symbology.Telepen:
                    case Symbology.Standard25:
                    case Symbology.Interleaved25:
                    case Symbology.Codabar:
                    case Symbology.MSI:
                    case Symbology.Plessey:
                        return true;
                    default:
                        return false;
                }
            }
        }

        /// <summary>Возвращает или устанавливает, разрешен ли прием сканирования символа.</summary>
        public bool Enabled
        {
            // Each read fetches the full reader settings from the device.
            get { return mobjParent.IsSymbologyEnabled(mSymbology); }
            set
            {
                // Each write reads and rewrites the full reader settings.
                mobjParent.EnableSymbology(mSymbology, value);
            }
        }

        /// <summary>Не используется.</summary>
        public SymbologyFlags Options
        {
            // Options are always None, and the setter discards whatever it is given.
            get { return SymbologyFlags.None; }
            set { }
        }
    }
}
