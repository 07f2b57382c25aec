/*
 * Adapts a laser scanner driver to the ReaderBase reader interface as one process-wide instance.
 * Initialize opens a DLScannerSetup for parameter access and reads the preamble and postamble
 * strings. It then builds a symbology-to-parameter-code table chosen by terminal model and reader
 * type, and creates the Laser object. The laser's GoodReadEvent strips those affixes and hands
 * each read to the shared IBarcodeProcessor. Most other members throw until Initialize has created
 * the laser, and ImpSymbologiesDL and ImpSymbologyDL route symbology queries back through the
 * table. LoadConfig validates an XML file, writes it through a fresh setup object and then
 * reinitializes.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using velrara.datacapture;
using velrara.pdc;
using System.Diagnostics;
using velrara.device;
using System.IO;
using System.Xml;
using BraroLin.Common.ActiveSync;

namespace BraroLin.Barcode.VelraraAdapter
{
    /// <summary>
    /// Класс-обертка над датакапчуром.
    /// </summary>
    public class Velrara : ReaderBase
    {
        /// <summary>
        /// Sound file name written to the good-read sound parameter when GoodReadSound is Default;
        /// every other mode writes an empty name instead.
        /// </summary>
        private const string strDefaultSound = "Beep.wav";

        // Объекты датакапчура:
        private velrara.datacapture.Laser mobjLaser;
        /// <summary>
        /// Parameter access object, created in Initialize, released in Terminate and briefly
        /// recreated by LoadConfig. Members that check only mobjLaser assume this is non-null
        /// whenever the laser is.
        /// </summary>
        private DLScannerSetup mobjScannerSetup;
        /// <summary>
        /// Created on first use by SetLed, and only on terminals other than Memor_X3.
        /// </summary>
        private Led led;               

        /// <summary>
        /// Receiver of decoded reads. Every GetInstance call overwrites it, so the single instance
        /// sends all later reads to whichever processor was passed last.
        /// </summary>
        private static IBarcodeProcessor _barcodeProcessor;

        /// <summary>
        /// Built during type initialization. The private constructor only creates the symbology
        /// wrapper, so no driver object exists until Initialize runs.
        /// </summary>
        private static Velrara mobjInstance = new Velrara();

        /// <summary>
        /// Maps a symbology to the driver parameter code that gets or sets its enabled state. It is
        /// static, cleared and refilled on each full Initialize. A symbology absent from it is
        /// reported unsupported, and EnableSymbology and IsSymbologyEnabled throw for it.
        /// </summary>
        private static Dictionary<Symbology, uint> mdicSymbologyToParamCode = new Dictionary<Symbology, uint>();
        /// <summary>
        /// Maps the driver's barcode type identifier to a symbology for each good read, with
        /// several identifiers sharing one symbology. Codablock and Trioptic can be reported here
        /// although no parameter table built in Initialize lets them be enabled.
        /// </summary>
        private static Dictionary<BARCODE_Identifier, Symbology> mdicBarcodeIdToSymbology = new Dictionary<BARCODE_Identifier, Symbology>();

        /// <summary>
        /// Returned by the Symbologies property.
        /// </summary>
        private ImpSymbologiesDL mobjSymbologies;

        // Синглтон
        public static ReaderBase GetInstance(IBarcodeProcessor barcodeProcessor)
        {
            _barcodeProcessor = barcodeProcessor;
            return mobjInstance;
        }

        #region Конструктор, деструктор и инициализация

        /// <summary>
        /// Private-конструктор.
        /// </summary>
        private Velrara()
        {
            // Passes itself so that each ImpSymbologyDL built later can call back into
            // EnableSymbology, IsSymbologyEnabled and IsSymbologySupported.
            mobjSymbologies = new ImpSymbologiesDL(this);

        }

        /// <summary>
        /// Fills the identifier table once per process, before mobjInstance is created. Each key is
        /// assigned exactly once.
        /// </summary>
        static Velrara()
        {
            // unchecked lets the constant -1 be converted even if the enum's underlying type is
            // unsigned, where it wraps to that type's maximum value.
            mdicBarcodeIdToSymbology[unchecked((BARCODE_Identifier)(-1))] = Symbology.None;
            mdicBarcodeIdToSymbology[(BARCODE_Identifier)1] = Symbology.Interleaved2of5;
            mdicBarcodeIdToSymbology[(BARCODE_Identifier)2] = Symbology.Industrial2of5;
            mdicBarcodeIdToSymbology[(BARCODE_Identifier)3] = Symbology.Industrial2of5;
            mdicBarcodeIdToSymbology[(BARCODE_Identifier)257] = Symbology.EAN8;
            mdicBarcodeIdToSymbology[(BARCODE_Identifier)273] = Symbology.EAN8;
            mdicBarcodeIdToSymbology[(BARCODE_Identifier)289] = Symbology.EAN8;
            mdicBarcodeIdToSymbology[(BARCODE_Identifier)258] = Symbology.EAN13;
            mdicBarcodeIdToSymbology[(BARCODE_Identifier)274] = Symbology.EAN13;
            mdicBarcodeIdToSymbology[(BARCODE_Identifier)290] = Symbology.EAN13;
            mdicBarcodeIdToSymbology[(BARCODE_Identifier)260] = Symbology.UPCA;
            mdicBarcodeIdToSymbology[(BARCODE_Identifier)276] = Symbology.UPCA;
            mdicBarcodeIdToSymbology[(BARCODE_Identifier)292] = Symbology.UPCA;
            mdicBarcodeIdToSymbology[(BARCODE_Identifier)264] = Symbology.UPCE;
            mdicBarcodeIdToSymbology[(BARCODE_Identifier)280] = Symbology.UPCE;
            mdicBarcodeIdToSymbology[(BARCODE_Identifier)296] = Symbology.UPCE;
            mdicBarcodeIdToSymbology[(BARCODE_Identifier)265] = Symbology.UPCE;
            mdicBarcodeIdToSymbology[(BARCODE_Identifier)282] = Symbology.UPCE;
            mdicBarcodeIdToSymbology[(BARCODE_Identifier)298] = Symbology.UPCE;
            mdicBarcodeIdToSymbology[(BARCODE_Identifier)513] = Symbology.Code39;
            mdicBarcodeIdToSymbology[(BARCODE_Identifier)516] = Symbology.Code39;
            mdicBarcodeIdToSymbology[(BARCODE_Identifier)520] = Symbology.Code39;
            mdicBarcodeIdToSymbology[(BARCODE_Identifier)521] = Symbology.Code39;
            mdicBarcodeIdToSymbology[(BARCODE_Identifier)769] = Symbology.Codabar;
            mdicBarcodeIdToSymbology[(BARCODE_Identifier)770] = Symbology.Codabar;
            mdicBarcodeIdToSymbology[(BARCODE_Identifier)772] = Symbology.Codabar;
            mdicBarcodeIdToSymbology[(BARCODE_Identifier)773] = Symbology.Codabar;
            mdicBarcodeIdToSymbology[(BARCODE_Identifier)1024] = Symbology.MSIPlessey;
            mdicBarcodeIdToSymbology[(BARCODE_Identifier)1281] = Symbology.Plessey;
            mdicBarcodeIdToSymbology[(BARCODE_Identifier)1282] = Symbology.Plessey;
            mdicBarcodeIdToSymbology[(BARCODE_Identifier)1536] = Symbology.Code11;
            mdicBarcodeIdToSymbology[(BARCODE_Identifier)2049] = Symbology.Code128;
            mdicBarcodeIdToSymbology[(BARCODE_Identifier)2052] = Symbology.Code128;
            mdicBarcodeIdToSymbology[(BARCODE_Identifier)2053] = Symbology.Code128;
            mdicBarcodeIdToSymbology[(BARCODE_Identifier)2050] = Symbology.GS1128;
            mdicBarcodeIdToSymbology[(BARCODE_Identifier)2304] = Symbology.Code93;
            mdicBarcodeIdToSymbology[(BARCODE_Identifier)2816] = Symbology.Codablock;
            mdicBarcodeIdToSymbology[(BARCODE_Identifier)514] = Symbology.Trioptic;
            mdicBarcodeIdToSymbology[(BARCODE_Identifier)8192] = Symbology.PDF417;
            mdicBarcodeIdToSymbology[(BARCODE_Identifier)8196] = Symbology.QRCode;
            mdicBarcodeIdToSymbology[(BARCODE_Identifier)8195] = Symbology.DataMatrix;
            mdicBarcodeIdToSymbology[(BARCODE_Identifier)8193] = Symbology.PDF417;
            mdicBarcodeIdToSymbology[(BARCODE_Identifier)8194] = Symbology.Maxicode;
        }
        #endregion


        // Уровень громкости звука хорошего считывания
        private GoodReadSoundMode mGoodReadSound = GoodReadSoundMode.Default;

        #region Методы и свойства ReaderBase
        /// <summary>
        /// Инициализация
        /// </summary>
        /// <param name="readerType"></param>
        public override void Initialize(ReaderType readerType)
        {
            LocalLog.Debug("VelraraAdapter.Velrara.Initialize");
            
            // Returns early while the laser exists, so repeated calls keep the current tables and
            // settings. Terminate must run first to rebuild them, as LoadConfig does.
            if (mobjLaser != null) return;

            mobjScannerSetup = new DLScannerSetup();
            mobjScannerSetup.init();
            // Turns the keyboard emulation parameter off; reads reach the program through the
            // GoodReadEvent handler attached below.
            mobjScannerSetup.setParameter(SCAN_Parameters.SCAN_PARAM_KEYBOARD_EMULATION, 0);

            // Cached so that the event handler can strip these affixes from every read; they are
            // re-read on each full Initialize, including the one after LoadConfig.
            _preamble = mobjScannerSetup.getParameterString(BCD_Parameters.BCD_PARAM_PREAMBLE_STRING);
            _postamble = mobjScannerSetup.getParameterString(BCD_Parameters.BCD_PARAM_POSTAMBLE_STRING); 

            // Cleared before refilling because the table is static and Initialize may run again
            // after Terminate or LoadConfig; without this, codes from an earlier model or reader
            // type would remain.
            mdicSymbologyToParamCode.Clear();
            
            ReaderTypeProductionID pdcReaderTypeProuctionID = mobjScannerSetup.GetCurrentReaderType();
            // Picks the parameter family. On Memor_X3, production ID 2 uses IMAGER codes and ID 3
            // uses BBCR codes; any other combination, including every other model, uses BCD codes.
            // The sets differ: only IMAGER has Aztec, DataMatrix, QRCode and Maxicode, only BCD
            // has Plessey, and BCD lacks PDF417 and BooklandEan.
            if (BarcodeReader.CurrentReader.Model == TerminalModel.Memor_X3 && pdcReaderTypeProuctionID == (ReaderTypeProductionID)2)
            {
                mdicSymbologyToParamCode[Symbology.Aztec] = IMAGER_Parameters.IMAGER_PARAM_AZTEC_CODE;
                mdicSymbologyToParamCode[Symbology.BooklandEan] = IMAGER_Parameters.IMAGER_PARAM_BOOKLAND_EAN;
                mdicSymbologyToParamCode[Symbology.Codabar] = IMAGER_Parameters.IMAGER_PARAM_CODABAR_ENABLED;
                mdicSymbologyToParamCode[Symbology.Code11] = IMAGER_Parameters.IMAGER_PARAM_CODE11;
                mdicSymbologyToParamCode[Symbology.Code128] = IMAGER_Parameters.IMAGER_PARAM_CODE128;
                mdicSymbologyToParamCode[Symbology.Code39] = IMAGER_Parameters.IMAGER_PARAM_CODE_39_ENABLED;
                mdicSymbologyToParamCode[Symbology.Code93] = IMAGER_Parameters.IMAGER_PARAM_CODE93;
                mdicSymbologyToParamCode[Symbology.DataMatrix] = IMAGER_Parameters.IMAGER_PARAM_DATAMATRIX;
                mdicSymbologyToParamCode[Symbology.GS1128] = IMAGER_Parameters.IMAGER_PARAM_EAN128;
                mdicSymbologyToParamCode[Symbology.EAN13] = IMAGER_Parameters.IMAGER_PARAM_EAN13;
                mdicSymbologyToParamCode[Symbology.EAN8] = IMAGER_Parameters.IMAGER_PARAM_EAN8;
                mdicSymbologyToParamCode[Symbology.Interleaved2of5] = IMAGER_Parameters.IMAGER_PARAM_CODE_25_INTERLEAVED;
                mdicSymbologyToParamCode[Symbology.Industrial2of5] = IMAGER_Parameters.IMAGER_PARAM_CODE_25_DISCRETE;
                mdicSymbologyToParamCode[Symbology.Maxicode] = IMAGER_Parameters.IMAGER_PARAM_MAXICODE;
                mdicSymbologyToParamCode[Symbology.MSIPlessey] = IMAGER_Parameters.IMAGER_PARAM_MSIP;
                mdicSymbologyToParamCode[Symbology.PDF417] = IMAGER_Parameters.IMAGER_PARAM_PDF417;
                mdicSymbologyToParamCode[Symbology.QRCode] = IMAGER_Parameters.IMAGER_PARAM_QRCODE;
                mdicSymbologyToParamCode[Symbology.GS1DataBarOmni] = IMAGER_Parameters.IMAGER_PARAM_GS1DATABAR_GENERAL;
                mdicSymbologyToParamCode[Symbology.GS1DataBarExp] = IMAGER_Parameters.IMAGER_PARAM_GS1DATABAR_EXPANDED;
                mdicSymbologyToParamCode[Symbology.GS1DataBarLtd] = IMAGER_Parameters.IMAGER_PARAM_GS1DATABAR_LIMITED;
                mdicSymbologyToParamCode[Symbology.UPCA] = IMAGER_Parameters.IMAGER_PARAM_UPCA;
                mdicSymbologyToParamCode[Symbology.UPCE] = IMAGER_Parameters.IMAGER_PARAM_UPCE;
            }
            else if (BarcodeReader.CurrentReader.Model == TerminalModel.Memor_X3 && pdcReaderTypeProuctionID == (ReaderTypeProductionID)3)
            {
                mdicSymbologyToParamCode[Symbology.BooklandEan] = BBCR_Parameters.BBCR_PARAM_BOOKLAND_EAN;
                mdicSymbologyToParamCode[Symbology.Codabar] = BBCR_Parameters.BBCR_PARAM_CODABAR;
                mdicSymbologyToParamCode[Symbology.Code11] = BBCR_Parameters.BBCR_PARAM_CODE11;
                mdicSymbologyToParamCode[Symbology.Code128] = BBCR_Parameters.BBCR_PARAM_CODE128;
                mdicSymbologyToParamCode[Symbology.Code39] = BBCR_Parameters.BBCR_PARAM_CODE39;
                mdicSymbologyToParamCode[Symbology.Code93] = BBCR_Parameters.BBCR_PARAM_CODE93;
                mdicSymbologyToParamCode[Symbology.GS1128] = BBCR_Parameters.BBCR_PARAM_UCC_EAN_128;
                mdicSymbologyToParamCode[Symbology.EAN13] = BBCR_Parameters.BBCR_PARAM_EAN_13;
                mdicSymbologyToParamCode[Symbology.EAN8] = BBCR_Parameters.BBCR_PARAM_EAN_8;
                mdicSymbologyToParamCode[Symbology.Interleaved2of5] = BBCR_Parameters.BBCR_PARAM_INTERLEAVED_2_OF_5;
                mdicSymbologyToParamCode[Symbology.MSIPlessey] = BBCR_Parameters.BBCR_PARAM_CODE_MSI;
                mdicSymbologyToParamCode[Symbology.PDF417] = BBCR_Parameters.BBCR_PARAM_PDF417;
                mdicSymbologyToParamCode[Symbology.GS1DataBarOmni] = BBCR_Parameters.BBCR_PARAM_RSS_14;
                mdicSymbologyToParamCode[Symbology.GS1DataBarExp] = BBCR_Parameters.BBCR_PARAM_RSS_EXPANDED;
                mdicSymbologyToParamCode[Symbology.GS1DataBarLtd] = BBCR_Parameters.BBCR_PARAM_RSS_LIMITED;
                mdicSymbologyToParamCode[Symbology.Industrial2of5] = BBCR_Parameters.BBCR_PARAM_DISCRETE_2_OF_5;
                mdicSymbologyToParamCode[Symbology.UPCA] = BBCR_Parameters.BBCR_PARAM_UPC_A;
                mdicSymbologyToParamCode[Symbology.UPCE] = BBCR_Parameters.BBCR_PARAM_UPC_E;
            }

            else
            {
                mdicSymbologyToParamCode[Symbology.Codabar] = BCD_Parameters.BCD_PARAM_CODABAR;
                mdicSymbologyToParamCode[Symbology.Code11] = BCD_Parameters.BCD_PARAM_CODE_11;
                mdicSymbologyToParamCode[Symbology.Code128] = BCD_Parameters.BCD_PARAM_CODE_128_STANDARD;
                mdicSymbologyToParamCode[Symbology.Code39] = BCD_Parameters.BCD_PARAM_CODE_39_STANDARD;
                mdicSymbologyToParamCode[Symbology.Code93] = BCD_Parameters.BCD_PARAM_CODE_93;
                mdicSymbologyToParamCode[Symbology.GS1128] = BCD_Parameters.BCD_PARAM_CODE_128_EAN;
                mdicSymbologyToParamCode[Symbology.EAN13] = BCD_Parameters.BCD_PARAM_EAN_13;
                mdicSymbologyToParamCode[Symbology.EAN8] = BCD_Parameters.BCD_PARAM_EAN_8;
                mdicSymbologyToParamCode[Symbology.Industrial2of5] = BCD_Parameters.BCD_PARAM_CODE_25_INDUSTRIAL;
                mdicSymbologyToParamCode[Symbology.Interleaved2of5] = BCD_Parameters.BCD_PARAM_CODE_25_INTERLEAVED;
                mdicSymbologyToParamCode[Symbology.MSIPlessey] = BCD_Parameters.BCD_PARAM_CODE_MSI;
                mdicSymbologyToParamCode[Symbology.Plessey] = BCD_Parameters.BCD_PARAM_PLESSEY;
                mdicSymbologyToParamCode[Symbology.GS1DataBarOmni] = BCD_Parameters.BCD_PARAM_RSS_14;
                mdicSymbologyToParamCode[Symbology.GS1DataBarExp] = BCD_Parameters.BCD_PARAM_RSS_EXP;
                mdicSymbologyToParamCode[Symbology.GS1DataBarLtd] = BCD_Parameters.BCD_PARAM_RSS_LIM;
                mdicSymbologyToParamCode[Symbology.UPCA] = BCD_Parameters.BCD_PARAM_UPC_A;
                mdicSymbologyToParamCode[Symbology.UPCE] = BCD_Parameters.BCD_PARAM_UPC_E;
            }

            

            // The laser is created last, after the tables and affixes exist. Other members treat a
            // non-null laser as "initialized", and the event handler reads those values.
            mobjLaser = new Laser();
            mobjLaser.ApplyDesignTimeConfiguration = false;
            mobjLaser.Init();
            // The handler is attached after Init and before the scanner is enabled, so every read
            // is delivered to it.
            mobjLaser.GoodReadEvent += new velrara.datacapture.ScannerEngine.LaserEventHandler(mobjLaser_GoodReadEvent);
            mobjLaser.ScannerEnabled = true;

            LocalLog.Debug("VelraraAdapter.Velrara.Initialize - выход");
        }

        void mobjLaser_GoodReadEvent(velrara.datacapture.ScannerEngine sender)
        {
            LocalLog.Debug("VelraraAdapter.Velrara.mobjLaser_GoodReadEvent");

            LocalLog.Debug("VelraraAdapter.Velrara.mobjLaser_GoodReadEvent: Barcode='{0}'", sender.BarcodeDataAsText);

            Symbology symbology;
            // Identifiers not listed in the static constructor become None instead of throwing.
            if (!mdicBarcodeIdToSymbology.TryGetValue(mobjLaser.BarcodeTypeAsIdentifier, out symbology))
            {
                symbology = Symbology.None;
            }
            
            var barcode = sender.BarcodeDataAsText;

            // The prefix is removed only when one is configured and actually present. For example,
            // preamble "]" turns "]123" into "123", while "123" stays unchanged.
            if (!string.IsNullOrEmpty(_preamble) && barcode.StartsWith(_preamble))
            {
                barcode = barcode.Substring(_preamble.Length);
            }

            // Checked against the text already trimmed of the preamble. Because EndsWith must
            // succeed first, Substring never gets a negative length; for example, postamble "#"
            // turns "123#" into "123".
            if (!string.IsNullOrEmpty(_postamble) && barcode.EndsWith(_postamble))
            {
                barcode = barcode.Substring(0, barcode.Length - _postamble.Length);
            }

            // The processor set by the latest GetInstance call receives the cleaned text and the
            // mapped symbology.
            _barcodeProcessor.BeginProcessBarcode(barcode, symbology);

            LocalLog.Debug("VelraraAdapter.Velrara.mobjLaser_GoodReadEvent - выход");
        }


        /// <summary>
        /// Освобождение ресурсов
        /// </summary>
        public override void Terminate()

        {
            // The laser is deinitialized and disposed before the setup object is released. Each
            // field is nulled, so Initialize can rebuild from scratch and a second Terminate does
            // nothing.
            if (mobjLaser != null)
            {
                mobjLaser.DeInit();
                mobjLaser.Dispose();
                mobjLaser = null;
            }

            if (mobjScannerSetup != null)
            {
                mobjScannerSetup.deinit();
                mobjScannerSetup = null;
            }
        }

        /// <summary>
        /// Проверка на возможность использовать данный ридер на этом терминале
        /// </summary>
        /// <returns></returns>
        public override bool TestIfTerminalIsSupported()
        {
            // Support is judged only by whether the driver library file exists in the device's
            // Windows folder; nothing is loaded here.
            return File.Exists(@"\Windows\sedapi.dll");
        }

        /// <summary>
        /// Производитель
        /// </summary>
        public override TerminalManufacturer Manufacturer
        {
            get { return TerminalManufacturer.Velrara; }
        }

        /// <summary>
        /// Модель
        /// </summary>
        public override TerminalModel Model
        {
            get { throw new NotImplementedException(); }
        }

        
        public override bool Supports(ReaderOptions Option)
        {
            throw new NotImplementedException();
        }

        

        /// <summary>
        /// Серийник
        /// </summary>
        public override string SerialNumber
        {
            get { throw new NotImplementedException(); }
        }

        /// <summary>
        /// Режим сканирования
        /// </summary>
        public override ScanMode ScanMode
        {
            get 
            {
                // On Memor_X3 the continuous-mode parameter decides: 0 gives Dynamic and any other
                // value gives EnterAndRelease. Every other model reports Dynamic. No
                // initialization check is made, so on Memor_X3 the setup object must already
                // exist.
                if (BarcodeReader.CurrentReader.Model == TerminalModel.Memor_X3)
                {
                    uint contMode = mobjScannerSetup.getParameter(SCAN_Parameters.SCAN_PARAM_CONTINUOUS_MODE);
                    if (contMode == 0)
                        return ScanMode.Dynamic;
                    else
                        return ScanMode.EnterAndRelease;
                }
                
                return ScanMode.Dynamic;
                        
            }
            set 
            {
                // Only Memor_X3 writes anything: EnterAndRelease maps to 1 and every other mode to
                // 0, and the parameter is written only when it differs. On other models the value
                // is ignored.
                if (BarcodeReader.CurrentReader.Model == TerminalModel.Memor_X3)
                {
                    uint needContinuousMode = (uint)(value == ScanMode.EnterAndRelease ? 1 : 0);
                    if (needContinuousMode != mobjScannerSetup.getParameter(SCAN_Parameters.SCAN_PARAM_CONTINUOUS_MODE))
                    {
                        mobjScannerSetup.setParameter(SCAN_Parameters.SCAN_PARAM_CONTINUOUS_MODE, needContinuousMode);
                    }
                }
            }
        }

        /// <summary>
        /// Вибрация
        /// </summary>
        /// <param name="interval"></param>
        public override void Vibrate(TimeSpan interval)
        {
            throw new NotImplementedException("Velrara не поддерживает вибрацию.");
        }

        /// <summary>
        /// Символики
        /// </summary>
        public override ISymbologies Symbologies
        {
            get { return mobjSymbologies; }
        }

        /// <summary>
        /// Values are passed unchanged to the native LED call; SetLed uses only Green.
        /// </summary>
        private enum LedColor : System.UInt32
        {
            Green = 0x80000000,
            Red = 0x80000001,
            Orange = 0x80000002,
            Yellow = 0x80000003,
            Blue = 0x80000004,
            White = 0x80000005,
            Green_Spot = 0x00000001
        }
        /// <summary>
        /// Native LED switch used only on Memor_X3. The enum is marshalled as its 32-bit value, and
        /// bool uses the default 4-byte Win32 BOOL marshalling.
        /// </summary>
        [DllImport("DeviceApi.dll", EntryPoint = "DeviceEnableLED")]
        private static extern void MemorX3_SetLed(Velrara.LedColor led, bool enable);
        
        #region Бип
        public override GoodReadSoundMode GoodReadSound
        {
            get { return mGoodReadSound; }
            set 
            {
                // Throws before storing anything, so the cached mode and the driver setting change
                // together. The getter returns only this cached value, so after Initialize it
                // reports Default whatever sound file the driver holds.
                if (mobjLaser == null) 
                    throw new Exception("Сканер не инициализирован."); 

                mGoodReadSound = value;
                if (mGoodReadSound == GoodReadSoundMode.Default)
                    mobjScannerSetup.setParameterString(SCAN_Parameters.SCAN_PARAM_GOOD_READ_SOUND_FILE, strDefaultSound);
                else
                    mobjScannerSetup.setParameterString(SCAN_Parameters.SCAN_PARAM_GOOD_READ_SOUND_FILE, "");
            }
        }
        #endregion

        #region Светодиод
        /// <summary>
        /// Включить/выключить зеленый светодиод
        /// </summary>
        /// <param name="isOn"></param>
        public override void SetLed(bool isOn)
        {
            // Does not need Initialize. Memor_X3 switches the green LED through the native call,
            // while other models create one Led lazily and reuse it.
            if (BarcodeReader.CurrentReader.Model == TerminalModel.Memor_X3)
            {
                MemorX3_SetLed(LedColor.Green, isOn);
            }
            else
            {
                if (led == null)
                    led = new Led();
                led.SetLed(isOn);
            }
        }
        #endregion

        #endregion

        #region Attention: Остальные членишки!!

        /// <summary>
        /// Внутренняя функция, прямой доступ не desired
        /// </summary>
        /// <param name="mSymbology"></param>
        /// <param name="value"></param>
        internal void EnableSymbology(Symbology mSymbology, bool value)
        {
            // Needs Initialize, and throws ArgumentException for symbologies missing from the
            // current table. The BCD enable and disable constants are written even when the table
            // holds IMAGER or BBCR codes.
            if (mobjLaser == null)
                throw new Exception("Сканер не инициализирован.");

            uint paramCode;
            if (!mdicSymbologyToParamCode.TryGetValue(mSymbology, out paramCode))
                throw new ArgumentException("Тип " + mSymbology.ToString() + " не поддерживается.");
            mobjScannerSetup.setParameter(paramCode, value ? BCD_Parameters.BCD_PARAM_ENABLE : BCD_Parameters.BCD_PARAM_DISABLE);
        }

        internal bool IsSymbologyEnabled(Symbology mSymbology)
        {
            if (mobjLaser == null)
                throw new Exception("Сканер не инициализирован.");

            uint paramCode;
            if (!mdicSymbologyToParamCode.TryGetValue(mSymbology, out paramCode))
                throw new ArgumentException("Тип " + mSymbology.ToString() + " не поддерживается.");
            // Any non-zero parameter value counts as enabled: 1 gives true, 0 gives false.
            return (mobjScannerSetup.getParameter(paramCode) != 0);
        }

        internal bool IsSymbologySupported(Symbology mSymbology)
        {
            // Makes no initialization check. Before the first Initialize the table is empty, so
            // every symbology reports unsupported.
            return mdicSymbologyToParamCode.ContainsKey(mSymbology);
        }

        public override TimeSpan TimeOut
        {
            get
            {
                if (mobjLaser == null)
                    throw new Exception("Сканер не инициализирован.");

                // A non-zero continuous-mode parameter is reported as a zero timeout; otherwise
                // the laser's ScanTimeout is read as milliseconds.
                if (mobjScannerSetup.getParameter(SCAN_Parameters.SCAN_PARAM_CONTINUOUS_MODE) > 0)
                    return TimeSpan.FromMilliseconds(0);
                else
                    return TimeSpan.FromMilliseconds(mobjLaser.ScanTimeout);
            }
            set
            {
                if (mobjLaser == null)
                    throw new Exception("Сканер не инициализирован.");

                // The cast truncates, so 1.9 ms becomes 1 and 0.5 ms becomes 0. Zero turns
                // continuous mode on and leaves ScanTimeout untouched. A positive value turns it
                // off and stores the timeout, while a negative value turns it off without storing.
                // On Memor_X3, ScanMode reads this same parameter, so a zero timeout makes it
                // report EnterAndRelease.
                int msec = (int)value.TotalMilliseconds;
                mobjScannerSetup.setParameter(SCAN_Parameters.SCAN_PARAM_CONTINUOUS_MODE, (msec == 0) ? 1U : 0U);
                if (msec > 0)
                    mobjLaser.ScanTimeout = msec;
            }
        }

        #endregion

        public override void LoadConfig(string configFileName)
        {
            if (mobjLaser == null)
                throw new Exception("Сканер не инициализирован.");

            string strConfig; 
            // The second argument turns on byte-order-mark encoding detection. The whole file is
            // read once, so the same text is both validated and stored.
            using (StreamReader sr = new StreamReader(configFileName, true))
            { strConfig = sr.ReadToEnd(); }

            // Проверка того факта, что на вход в этот метод подан правильный конфиг
            try
            {
                // A null XmlResolver stops external resources from being resolved while parsing.
                // The root element must be PARAM with NAME="Parameters". A parse error or a
                // missing node is rethrown as one format exception, and in that case the scanner
                // is left untouched.
                XmlDocument docTest = new XmlDocument();
                docTest.XmlResolver = null;
                docTest.LoadXml(strConfig);
                if (docTest.SelectSingleNode("/PARAM[@NAME=\"Parameters\"]") == null)
                    throw new Exception();
            }
            catch
            { throw new Exception("Файл конфига сканера имеет неверный формат."); }

            // Terminate releases both driver objects before the text is written and saved through
            // a separate setup object; Initialize then rebuilds everything and ignores its
            // argument. If writing or saving throws, the laser stays null and later calls throw as
            // uninitialized.
            Terminate();
            mobjScannerSetup = new DLScannerSetup();
            mobjScannerSetup.init();
            mobjScannerSetup.XMLDescription = strConfig;
            mobjScannerSetup.save();
            mobjScannerSetup.deinit();
            mobjScannerSetup = null;
            Initialize(ReaderType.Laser);
        }

        /// <summary>
        /// Set on the first disable and never reset, even across Terminate and Initialize.
        /// </summary>
        bool _alwaysOnDisabled;

        /// <summary>
        /// Включает/выкючает триггер.
        /// Обратите внимание, что даже если триггер выключен, сканер можно включить с помощью этой функции.
        /// Это Velrara, детка.
        /// </summary>
        /// <param name="bEnable"></param>
        public override void EnableTrigger(bool bEnable)
        {
            if (mobjLaser == null)
                throw new Exception("Сканер не инициализирован.");

            // Only the first disabling call clears the always-enabled parameter, with a 50 ms
            // pause before and after the write; enabling never sets it back. ScannerEnabled itself
            // is updated on every call.
            if (!bEnable && !_alwaysOnDisabled)
            {
                System.Threading.Thread.Sleep(50);
                mobjScannerSetup.setParameter(SCAN_Parameters.SCAN_PARAM_SCAN_ALWAYS_ENABLED, 0);
                System.Threading.Thread.Sleep(50);
                _alwaysOnDisabled = true;
            }

            mobjLaser.ScannerEnabled = bEnable;
        }

        /// <summary>
        /// Read from the driver in Initialize; null or empty means nothing is stripped from reads.
        /// </summary>
        private string _preamble;

        private string _postamble;
    }

    #region Класс ImpSymbologiesDL

    /// <summary>
    /// Builds a new ImpSymbologyDL on every index access. Two lookups of one symbology therefore
    /// give distinct objects that act on the same driver parameter.
    /// </summary>
    internal class ImpSymbologiesDL : ISymbologies
    {
        private Velrara mobjParent;

        internal ImpSymbologiesDL(Velrara Parent)
        {
            mobjParent = Parent;
        }

        public ISymbology this[Symbology index]
        {
            get { return new ImpSymbologyDL(mobjParent, index); }
        }
    }

    #endregion

    #region Класс ImpSymbologyDL

    /// <summary>
    /// Forwards to the reader. Supported can be read at any time, while Enabled throws until
    /// Initialize has run and for symbologies missing from the table.
    /// </summary>
    internal class ImpSymbologyDL : ISymbology
    {
        private Velrara mobjParent;
        private Symbology mSymbology;

        internal ImpSymbologyDL(Velrara Parent, Symbology Sym)
        {
            mobjParent = Parent;
            mSymbology = Sym;
        }

        public bool Supported
        {
            get { return mobjParent.IsSymbologySupported(mSymbology); }
        }

        public bool Enabled
        {
            get { return mobjParent.IsSymbologyEnabled(mSymbology); }
            set { mobjParent.EnableSymbology(mSymbology, value); }
        }

        public SymbologyFlags Options
        {
            // Always reads as no flags; assigned values are discarded.
            get { return (SymbologyFlags)0; }
            set { }
        }
    }

    #endregion
}
