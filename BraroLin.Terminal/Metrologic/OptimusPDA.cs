using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using Microsoft.WindowsCE.Forms;
using BraroLin.Common.ActiveSync;


namespace BraroLin.Barcode.Metrologic
{
    /// <summary>
    /// Считыватель штрихкодов для терминалов OptimusPDA.
    /// </summary>
    /// <remarks>
    /// Реализация сделана в соответствии с документом "OptimusPDA_SDK_Guide_H_Developer.pdf" 
    /// и с кодом библиотек SharpEx.dll и SharpEx.h.
    /// </remarks>
    internal class OptimusPDA: ReaderBase
    {
        #region P/Invoke

        [DllImport("SharpEx.dll", SetLastError = true)]
        private static extern bool GetLastBarcode(char[] Buffer);

        [DllImport("SharpEx.dll", SetLastError = true)]
        private static extern bool GetLastBarTypeStr(char[] Buffer);

        [DllImport("SharpEx.dll", SetLastError = true)]
        private static extern void GetSharpExVersion(char[] Buffer);        
        
        [DllImport("SharpEx.dll", SetLastError = true)]
        static extern bool ClearLastResult();

        [DllImport("SharpEx.dll")]
        static extern bool SetMessageWindow(IntPtr hWnd);

        [DllImport("SharpEx.dll")]
        private static extern bool SetOpMode(int OpMode);

        [DllImport("SharpEx.dll")]
        private static extern bool SetBeamHold(bool Enable);

        [DllImport("SharpEx.dll")]
        private static extern bool SetBarcode([MarshalAs(UnmanagedType.I4)] BAR Type, bool bEnable);

        [DllImport("SharpEx.dll")]
        private static extern int GetBarcodeSettingAsInt([MarshalAs(UnmanagedType.LPWStr)] string Name);

        [DllImport("SharpEx.dll")]
        private static extern bool SetBarcodeSettingAsInt([MarshalAs(UnmanagedType.LPWStr)] string Name, int Value);

        [DllImport("SharpEx.dll", SetLastError = true)]
        private static extern void GetDeviceSerial(char[] Buffer);        

        [DllImport("SharpEx.dll")]
        private static extern bool TrigKeyDownEmu();

        [DllImport("SharpEx.dll")]
        private static extern bool TrigKeyUpEmu();

        #endregion

        #region Constants
        private const int WM_USER = 1024;
        #endregion

        #region Constants
        private const int WM_BAR_DECODED_DATA = WM_USER + 1000;
        #endregion

        #region Constants
        private const int RET_KEYSTROKE = 0;
        #endregion

        #region Constants
        private const int RET_MESSAGE = 1;
        #endregion

        #region Public structures
        private enum SymbologyFlags
        {
            ENABLE = 0x00000001, /**< Enable */
            CHECK_ENABLE = 0x00000002, /**< UPC/EAN:  Enable / Disable N check digit */
CHECK_TRANSMIT = 0x00000004, /**< CODE39:   Enable / Disable checking and stripping of check digit */
START_STOP_XMIT = 0x00000008, /**< INT25:    Enable / Disable transmitting of start & end codes */
ENABLE_APPEND_MODE = 0x00000010, /**< CODE128 and EAN:  Enable / Disable Code append mode */
ENABLE_FULLASCII = 0x00000020, /**< CODE39 and CODE93 full ascii enable */
NUM_SYS_TRANSMIT = 0x00000040, /**< UPCE0: Enable / Disable transmit the number system */

TWO_DIGIT_ADDENDA = 0x00000080, /**< UPCx: Enable / Disable 2 digit product code decoding */
FIVE_DIGIT_ADDENDA = 0x00000100, /**< UPCx: Enable / Disable 5 digit product code decoding */
ADDENDA_REQUIRED = 0x00000200, /**< UPCx: 2 and / or 5 Digit addenda Required */
ADDENDA_SEPARATOR = 0x00000400, /**< UPCx: Addenda Separator Enable */


EXPANDED_UPCE = 0x00000800, /**< UPCE0: Expand 6-digit UPC-E to 12-digit UPC-A format. */
UPCE1_ENABLE = 0x00001000, /**< UPCE1: Enable / Disable UPCE1 */

COMPOSITE_UPC = 0x00002000, /**< SOURCE_CAUPC and SOURCE_EANST: Composite UPC Enable */
AZTEC_RUNE = 0x00004000, /**< AZTEC: Runed bar code enable */

AUSTRALIAN_BAR_WIDTH = 0x00010000, /**< IATA25: Enable / Disable Australian bar width */
AUS_CUST_FIELD_NUM = 0x00020000, /**< CODABLOCK: Enable / Disable decoding of custom field */
AUS_CUST_FIELD_AlPHA = 0x00040000, /**< CODABLOCK: Enable / Disable decoding of custom field */

ENABLE_MESA_IMS = 0x00020000, /**< MESA:      1ms Enable */
ENABLE_MESA_1MS = 0x00040000, /**< MESA:      1ms Enable */
ENABLE_MESA_3MS = 0x00080000, /**< MESA:      3ms Enable */
ENABLE_MESA_9MS = 0x00100000, /**< MESA:      9ms Enable */
ENABLE_MESA_UMS = 0x00200000, /**< MESA:      Unlimited Enable */
ENABLE_MESA_EMS = 0x00400000, /**< MESA:      Enhanced speed Enable */
ENABLE_MESA_MASK = 0x007E0000,/**< MESA speed mask */

RSE_ENABLE = 0x00800000, /**< SOURCE_RSS:  Reduced space symbols Enable */
RSL_ENABLE = 0x01000000, /**< SOURCE_RSS:  Reed-Solomon Error Correction Enable */
RSS_ENABLE = 0x02000000, /**< SOURCE_RSS:  Reduced space symbols Enable */
RSX_ENABLE_MASK = 0x03800000 /**< SOURCE_RSS:  Mask all RSS Enable bits */
        }

        enum BAR
        {
            AZTEC,      /**< AZTEC symbology */
MESA,       /**< MESA symbology */
CODABAR,    /**< CODABAR symbology */
CODE11,     /**< CODE11 symbology */
CODE128,    /**< CODE128 symbology */
CODE39,     /**< CODE39 symbology */
CODE49,     /**< CODE49 symbology */
CODE93,     /**< CODE93 symbology */
COMPOSITE,  /**< COMPOSITE symbology */
DATAMATRIX, /**< DATAMATRIX symbology */
EAN8,       /**< EAN8 symbology */
EAN13,      /**< EAN13 symbology */
INT25,      /**< INT25 symbology */
MAXICODE,   /**< MAXICODE symbology */
MICROPDF,   /**< MICROPDF symbology */
OCR,        /**< OCR symbology;  Exclusive only, enabling disables all other symbologies */
PDF417,     /**< PDF417 symbology */
POSTNET,    /**< POSTNET symbology */
QR,         /**< QR symbology */
RSS,        /**< RSS symbology */
UPCA,       /**< UPCA symbology */
UPCE0,      /**< UPCE0 symbology */
UPCE1,      /**< UPCE1 symbology */
ISBT,       /**< ISBT symbology */
BPO,        /**< BPO symbology */
CANPOST,    /**< CANPOST symbology */
AUSPOST,    /**< AUSPOST symbology */
IATA25,     /**< IATA symbology */
CODABLOCK,  /**< CODABLOCK symbology */
JAPOST,     /**< JAPOST symbology */
PLANET,     /**< PLANET symbology */
DUTCHPOST,  /**< DUTCHPOST symbology */
MSI,        /**< MSI symbology */
TLCODE39,   /**< TLCODE39 symbology */
MATRIX25,   /**< MATRIX25 symbology */
KORPOST,    /**< KORPOST symbology */
NUM_SYMBOLOGIES,    /**< x_SetBarcode: Total number of SCL symbologies */
ALL = 100,  /**< x_SetBarcode type param; For setting all symbologies */
}

        #endregion

        #region Constructors

        private OptimusPDA()
        {
            mobjSymbologies = new ImpSymbologiesOptimusPDA(this);
        }

        #endregion

        #region Public properties

        internal static OptimusPDA Instance { get { return mobjInstance; } }

        #endregion

        #region Public methods

        public override bool TestIfTerminalIsSupported()
        {
            return File.Exists(@"\Windows\SharpEx.dll");
        }
        
        /// <summary>
        /// Производитель считывателя штрихкодов.
        /// </summary>
        public override TerminalManufacturer Manufacturer { get { return TerminalManufacturer.Metrologic; } }

        /// <summary>
        /// Модель терминала.
        /// </summary>
        public override TerminalModel Model { get { return TerminalModel.MetrologicOptimusPDA; } }

        public override void Initialize(ReaderType readerType)
        {
            eventWnd = new EventWindow();
            eventWnd.MsgProcessedEvent += new MsgProcessedEventHandler(eventWnd_MsgProcessedEvent);

            SetOpMode(1);
            SetMessageWindow(eventWnd.Handle);
        }

        void eventWnd_MsgProcessedEvent(ref Microsoft.WindowsCE.Forms.Message msg)
        {
            if (msg.Msg == WM_BAR_DECODED_DATA)
            {
                string Barcode;
                Symbology Sym;
                RetrieveBarcode(out Barcode, out Sym);
                BarcodeReader.BarcodeProcessor.BeginProcessBarcode(Barcode, Sym);
            }
        }

        public override void Terminate()
        {
            eventWnd.MsgProcessedEvent -= new MsgProcessedEventHandler(eventWnd_MsgProcessedEvent);
            eventWnd.Dispose();
            eventWnd = null;
        }

        private void RetrieveBarcode(out string Barcode, out Symbology sym)
        {
            char[] buffer = new char[256];
            GetLastBarcode(buffer);
            Barcode = Util.TrimZero(new string(buffer));

            GetLastBarTypeStr(buffer);
            string symid = Util.TrimZero(new string(buffer));

            if (!mdicNameToSymbology.TryGetValue(symid, out sym))
                sym = Symbology.Unknown;
        }

        public override bool Supports(ReaderOptions Option)
        {
            switch (Option)
            {
                case ReaderOptions.SerialNumber:
                case ReaderOptions.ScanMode:
                case ReaderOptions.Symbologies:
                    return true;
            }
            return false;
        }

        #endregion

        #region Public properties

        /// <summary>
        /// Серийный номер устройства считывания штрих-кодов.
        /// </summary>
        public override string SerialNumber 
        { 
            get 
            {
                if (mstrSerialNumber == null)
                {
                    char[] buffer = new char[256];
                    GetDeviceSerial(buffer);
                    mstrSerialNumber = Util.TrimZero(new string(buffer));
                }
                return mstrSerialNumber;
            }
        }

        /// <summary>
        /// Режим работы сканера.
        /// </summary>
        public override ScanMode ScanMode
        {
            get { return ScanMode.Memory; /* Не видно в документации настройки для установки режима work mode */ }
            set { }
        }

        /// <summary>
        /// Возвратить описатель символики с указанным типом.
        /// </summary>
        public override ISymbologies Symbologies 
        {
            get { return mobjSymbologies; }
        }

        #endregion

        #region Internal methods

        internal bool IsSymbologyEnabled(Symbology Sym)
        {
            string Name;
            if (mdicSymbologyToName.TryGetValue(Sym, out Name))
            {
                int Flags = GetBarcodeSettingAsInt(Name);
                if (Flags != -1)
                    return (Flags & (int)SymbologyFlags.ENABLE) != 0;
            }
            throw new ArgumentException("Тип " + Sym.ToString() + " не поддерживается.");
        }

        internal void EnableSymbology(Symbology Sym, bool bEnable)
        {
            BAR BarCodeSym;
            string Name;
            int Flags;
            if (mdicSymbologyToBAR.TryGetValue(Sym, out BarCodeSym))
            {
                SetBarcode(BarCodeSym, bEnable);
            }
            else if (mdicSymbologyToName.TryGetValue(Sym, out Name) && (Flags = GetBarcodeSettingAsInt(Name)) != -1)
            {
                SetBarcodeSettingAsInt(Name, bEnable ? Flags | (int)SymbologyFlags.ENABLE : Flags & ~(int)SymbologyFlags.ENABLE);
            }
            else
                throw new ArgumentException("Тип " + Sym.ToString() + " не поддерживается.");
        }

        #endregion

        #region Тайм-аут считывания
        /// <summary>
        /// Таймаут операции считывания.
        /// </summary>
        /// <exception cref="System.NotSupportedException">
        /// C OptimusPDA таймаут считывания штрихкода не поддерживается.
        /// </exception>
        public override TimeSpan TimeOut
        {
            get { throw new NotSupportedException("OptimusPDA не поддерживает таймаут считывания штрихкода."); }
            set { throw new NotSupportedException("OptimusPDA не поддерживает таймаут считывания штрихкода."); }
        }
        #endregion

        #region Vibrate

        //
        // Summary:
        //     Forces the unit to vibrate for the specified period.
        //
        // Parameters:
        //   interval:
        //     The total amount of vibration desired.
        public override void Vibrate(TimeSpan interval)
        {
            throw new NotSupportedException("OptimusPDA не поддерживает вибрацию.");
        }

        #endregion

        #region EnableTrigger

//
// Summary:
//     Enables or disables a hardware trigger through a scripted interface.
//
// Parameters:
//   enable:
//     true to enable the hardware button; false to disable the button.
public override void EnableTrigger(Boolean enable)
{
    // No support in API
}


        #endregion

        #region GoodReadSound
        /// <summary>
        /// Режим воспроизведения звука при успешном декодировании штрихкода.
        /// </summary>
        public override GoodReadSoundMode GoodReadSound
        {
            get { return mGoodReadSound; }
            set { mGoodReadSound = value; BarcodeReader.PlayInternalGoodReadSound = (mGoodReadSound == GoodReadSoundMode.InternalWinBarcodeLibSound); }
        }
        #endregion

        #region Fields

        private static OptimusPDA mobjInstance = new OptimusPDA();
        private string mstrSerialNumber;
        /** create map for x_SetBarcode parameters */        
        private static Dictionary<Symbology, BAR> mdicSymbologyToBAR = new Dictionary<Symbology, OptimusPDA.BAR>();
        private static Dictionary<string, Symbology> mdicNameToSymbology = new Dictionary<string, Symbology>(StringComparer.CurrentCultureIgnoreCase);
        private static Dictionary<Symbology, string> mdicSymbologyToName = new Dictionary<Symbology, string>();
        private EventWindow eventWnd;
        private ImpSymbologiesOptimusPDA mobjSymbologies;

        private GoodReadSoundMode mGoodReadSound = GoodReadSoundMode.StandardTerminalSound;

        static OptimusPDA()
        {

            mdicSymbologyToBAR[Symbology.Codabar] = BAR.CODABAR;
            mdicSymbologyToBAR[Symbology.Code128] = BAR.CODE128;
            mdicSymbologyToBAR[Symbology.Code39] = BAR.CODE39;
            mdicSymbologyToBAR[Symbology.Code93] = BAR.CODE93;
            mdicSymbologyToBAR[Symbology.Code11] = BAR.CODE11;
            mdicSymbologyToBAR[Symbology.Standard25] = BAR.IATA25;
            mdicSymbologyToBAR[Symbology.Interleaved25] = BAR.INT25;
            mdicSymbologyToBAR[Symbology.EAN13] = BAR.EAN13;
            mdicSymbologyToBAR[Symbology.EAN8] = BAR.EAN8;
            mdicSymbologyToBAR[Symbology.MSI] = BAR.MSI;
            mdicSymbologyToBAR[Symbology.UPC_A] = BAR.UPCA;
            mdicSymbologyToBAR[Symbology.UPC_E] = BAR.UPCE0;

            // create map for records: value of barcode symbology, name of features
            //
            // the mapping between the internal system data symbologies and the names of symbologies in the file
            // you can view the file in a text editor MmSwitch \ WinBarParam.ini
            // in the [Barcode] section
            mdicNameToSymbology["Codabar"] = Symbology.Codabar;
            mdicNameToSymbology["IATA 2of 5"] = Symbology.Standard25;
            mdicNameToSymbology["Interleaved 2 of 5"] = Symbology.Interleaved25;
            mdicNameToSymbology["Code39"] = Symbology.Code39;
            mdicNameToSymbology["Code128"] = Symbology.Code128;
            mdicNameToSymbology["EAN8"] = Symbology.EAN8;
            mdicNameToSymbology["EAN13"] = Symbology.EAN13;
            mdicNameToSymbology["UPCA"] = Symbology.UPC_A;
            mdicNameToSymbology["Code93"] = Symbology.Code93;
            mdicNameToSymbology["EAN128"] = Symbology.EAN128;
            mdicNameToSymbology["MSI"] = Symbology.MSI;
            mdicNameToSymbology["Plessey"] = Symbology.Plessey;
            mdicNameToSymbology["Code11"] = Symbology.Code11;
            mdicNameToSymbology["Telepen"] = Symbology.Telepen;
            mdicNameToSymbology["Code32"] = Symbology.Code32;

            mdicSymbologyToName[Symbology.Codabar]  = "Codabar";
            mdicSymbologyToName[Symbology.Code11] = "Code11";
            mdicSymbologyToName[Symbology.Code128] = "Code128";
            mdicSymbologyToName[Symbology.Code39] = "Code39";
            mdicSymbologyToName[Symbology.Code93] = "Code93";
            mdicSymbologyToName[Symbology.Standard25] = "IATA2of5";
            mdicSymbologyToName[Symbology.Interleaved25] = "Interleaved2of5";
            mdicSymbologyToName[Symbology.EAN128] = "EAN128";
            mdicSymbologyToName[Symbology.EAN13] = "EAN13";
            mdicSymbologyToName[Symbology.EAN8] = "EAN8";
            mdicSymbologyToName[Symbology.MSI] = "MSI";
            mdicSymbologyToName[Symbology.Plessey] = "Plessey";
            mdicSymbologyToName[Symbology.UPC_A] = "UPCA";
            mdicSymbologyToName[Symbology.UPC_E] = "UPCE0";
            mdicSymbologyToName[Symbology.Code32] = "Code32";
            mdicSymbologyToName[Symbology.Telepen] = "Telepen";
        }

        #endregion
    }

    internal class ImpSymbologiesOptimusPDA : ISymbologies
    {
        internal ImpSymbologiesOptimusPDA(OptimusPDA Parent)
        {
            mobjParent = Parent;
        }
        #region Доступ к символикам
        public ISymbology this[Symbology index]
        {
            get
            {
                return new ImpSymbologyOptimusPDA(mobjParent, index);
            }
        }
        #endregion

        #region Данные
        private OptimusPDA mobjParent;
        #endregion
    }

    internal class ImpSymbologyOptimusPDA : ISymbology
    {
        internal ImpSymbologyOptimusPDA(OptimusPDA Parent, Symbology Sym)
        {
            mobjParent = Parent;
            mSymbology = Sym;
        }

        #region Управление поддержкой на уровне приложения
        public bool Supported
        {
            get
            {
                switch (mSymbology)
                {
                    case Symbology.Code11:
                    case Symbology.Code39:
                    case Symbology.Code93:
                    case Symbology.Code128:
                    case Symbology.EAN8:
                    case Symbology.EAN13:
                    case Symbology.EAN128:
                    case Symbology.UPC_A:
                    case Symbology.UPC_E:
                    case Symbology.Code32:
                    case Symbology.Telepen:                    
                    case Symbology.Standard25:
                    case Symbology.Interleaved25:
                    case Symbology.Codabar:
                    case Symbology.MSI:
                    case Symbology.Plessey:
                    case Symbology.LabelCode:
                    case Symbology.DeltaCode:
                        return true;
                }
                return false;                
            }
        }

        #endregion

        #region Управление разрешенными символиками штрихкодов
        public bool Enabled
        {
            get
            {
                return mobjParent.IsSymbologyEnabled(mSymbology);
            }
            set
            {
                mobjParent.EnableSymbology(mSymbology, value);
            }
        }

        #endregion

        #region Управление параметрами
        public SymbologyFlags Options
        {
            get
            {
                return SymbologyFlags.None;
            }
            set
            {
            }
        }
        #endregion

        #region Данные
        private OptimusPDA mobjParent;
        private Symbology mSymbology;
        #endregion
    }
}
