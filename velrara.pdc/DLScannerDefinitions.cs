namespace velrara.pdc
{
    using System;

    /// <summary>
    /// Callback invoked when the barcode scanner raises an event.
    /// </summary>
    /// <param name="ScannerEvent">The kind of scanner event</param>
    /// <param name="Sender">The scanner that raised the event</param>
    public delegate void DLScannerListener(DLScannerEvent ScannerEvent, DLScanner Sender);

    /// <summary>
    /// An enumeration representing the events received from
    /// the Velrara barcode scanner.
    /// </summary>
    public enum DLScannerEvent
    {
        /// <summary>
        /// The SCANNER_EVENT_* names below alias these four values. A switch can therefore list
        /// only one name per value, and ToString on a value may return either name.
        /// </summary>
        GoodRead = 0,
        ScanStarted = 1,
        ScanStopped = 2,
        TimeOut = 3,
        SCANNER_EVENT_GOODREADS = GoodRead,
        SCANNER_EVENT_INIT = ScanStarted,
        SCANNER_EVENT_TERMINATED = ScanStopped,
        SCANNER_EVENT_TIMEOUT = TimeOut,
    }

    public enum DLScannerStatus
    {
        OK = 0,
        NotReady = 1
    }    

    /// <summary>
    /// DLScannerException class
    /// </summary>
    public class DLScannerException : System.Exception
    {
        public DLScannerStatus Reason;
        public DLScannerException(DLScannerStatus ScannerStatus)
        {   
            Reason = ScannerStatus;
        }

        /// <summary>
        /// The message is built from Reason alone. A value outside DLScannerStatus adds nothing
        /// after "DLScanner ERROR", and OK still yields error-prefixed text.
        /// </summary>
        public override string Message
        {
            get
            {
                string exceptionMessage = "DLScanner ERROR";
                switch (Reason)
                {
                    case DLScannerStatus.OK:
                        exceptionMessage += ": OK!";
                        break;
                    case DLScannerStatus.NotReady:
                        exceptionMessage += ": API Not Ready";
                        break;
                } // switch (Reason)
                return exceptionMessage;
            }
        }
    }

    public enum ReaderTypeProductionID
    {
	    /// <summary>
	    /// Members without initialisers count on from here, so RTP_Laser is 1, RTP_Imager 2 and
	    /// RTP_LinearCCD 3. Inserting a member before them shifts every later value and every
	    /// alias.
	    /// </summary>
	    RTP_Undefined = 0,    /// Undefined type of reader
	    RTP_Laser,            /// Laser reader
	    RTP_Imager,           /// 2D Imager reader
	    RTP_LinearCCD,        /// Linear CCD reader
	    READER_TYPE_LASER = RTP_Laser,
	    READER_TYPE_IMAGER = RTP_Imager,
	    READER_TYPE_LINEAR_CCD = RTP_LinearCCD,
	    LASER = RTP_Laser,
	    IMAGER = RTP_Imager,
	    LINEAR_SEG_1D = RTP_LinearCCD
    }

    public enum DLScanEngineClassID
    {
         /// <summary>
         /// Values 6 to 14 are unused. The largest value, 1610612736, still fits a signed 32-bit
         /// int, so the default int base type holds every member. A class id cast from any other
         /// number is not a defined member.
         /// </summary>
         SE_READER_BCD_CLASS_ID            = 0//!< Id for scan engine laser SE900 or SE925.
        ,SE_READER_IMAGER_CLASS_ID         = 1//!< Id for scan engine CAM 3300 VIS or IR.
        ,SE_READER_TAGR_CLASS_ID           = 2//!< Id for scan engine SE-TAGRTR-0000A using RFID module.
        ,SE_READER_BBCR_CLASS_ID           = 3//!< Id for scan engine SE-BBCRTR-0000A using Wireless Barcode Card.
        ,SE_SCAN_CONTROL_CLASS_ID          = 4//!< This ClassID is the class ID of the fictitious scan engine connected to the Scan Control Box.
        ,SE_READER_PR_CLASS_ID             = 5//!< Id for scan engine SE-PRRTR-0000A using RFID module.
        ,SE_READER_IMAGERSE4500_CLASS_ID   = 15//!< Id for scan engine CAM 3300 using Coaxial Products interface
        ,SE_READER_SERIAL_NO_RASTER        = 268435456//!< Id for unknown scan engine connected with 8051 Firmware using RS-232 interface.
        ,SE_READER_RF_COMBO_CLASS_ID       = 268435458//!< This ClassID is the class ID of Two Dimensional Imager Add On Board mounted on the Wireless Barcode Card.
        ,SE_READER_SERIAL_BCD_CLASS_ID     = 268435459//!< Id for scan engine SE925 using 8051 Firmware via RS-232 interface.
        ,SE_READER_SERIAL_CCDSE655_CLASS_ID= 268435460//!< Id for scan engine CCD Linear SE655 using 8051 Firmware via RS-232 interface.
        ,SE_READER_BCD                    = 536870912//!< Deprecated Id for SE900 scan engine using 8051 Firmware via RS-232 interface.
        ,SE_READER_RF2_CLASS_ID           = 1073741824//!< ID for scan engine SE-950-0000A using RFID module revision 2 on Serial Port driven by X3A.
        ,SE_READER_RF2_COMBO_CLASS_ID     = 1610612736//!< This ClassID is the class ID of Two Dimensional Imager Combo Add On Board mounted on the module for Serial Port driven CPU.
    }

    /// <summary>
    /// Codes 4 and 5 are unused, so casting them or any other undefined code yields an unnamed
    /// value.
    /// </summary>
    public enum DLScannerSetupStatus
    {
        OK = 0,
        ErrorOnGet = 1,
        ErrorOnSet = 2,
        NotReady = 3,
        ErrorOnUpdate = 6,   //!< Error on update operation for Scan Engine Parameters(SEP) File.
        ErrorOnReaderIdentifier = 7, //!< Specified Scanner ClassID not found.
        ErrorOnSetDefault = 8, //!< Error on set default value for one or more parameters.
        ErrorOnSave = 9      //!< Error while saving a Scan Parameters File.
    }

    public enum BARCODE_Identifier
    {
        /// <summary>
        /// The base type must stay signed for the -1 member. Members sit in 256-wide blocks, so
        /// value / 256 gives the block: 516 / 256 = 2 for CODE 39, and 8195 / 256 = 32 for
        /// DATAMATRIX. In C#, -1 / 256 is 0, the same as the CODE 25 block, so UNDEFINED needs
        /// checking before that division.
        /// </summary>
        BARCODE_ID_CODE_UNDEFINED = -1          //!< Barcode type unknown
        ,BARCODE_ID_CODE_25_CIP_HR = 0          //!< CODE 25 CIPHR
        ,BARCODE_ID_CODE_25_INTERLEAVED = 1     //!< CODE 25 INTERLEAVED
        ,BARCODE_ID_CODE_25_INDUSTRIAL = 2      //!< CODE 25 INDUSTRIAL
        ,BARCODE_ID_CODE_25_NORMAL = 3          //!< CODE 25 NORMAL
        ,BARCODE_ID_CODE_25_MATRIX = 4          //!< CODE 25 MATRIX
        ,BARCODE_ID_CODE_25_VELRARA = 5       //!< CODE 25 VELRARA (INVERSE ONLY)
        ,BARCODE_ID_CODE_25_IATA = 6            //!< CODE 25 IATA
        ,BARCODE_ID_EAN_8 = 257                 //!< EAN 8
        ,BARCODE_ID_EAN_13 = 258                //!< EAN 13
        ,BARCODE_ID_UPC_A = 260                 //!< UPC A
        ,BARCODE_ID_UPC_E = 264                 //!< UPC E
        ,BARCODE_ID_UPC_E1 = 265                //!< UPC E1
        ,BARCODE_ID_UPC_D = 266                 //!< UPC D
        ,BARCODE_ID_EAN_BOOKLAND = 267          //!< EAN_BOOKLAND
        ,BARCODE_ID_EAN_8_ADDON_2 = 273         //!< EAN 8 WITH ADDON 2
        ,BARCODE_ID_EAN_13_ADDON_2 = 274        //!< EAN 13 WITH ADDON 2
        ,BARCODE_ID_UPC_A_ADDON_2 = 276         //!< UPCA  WITH ADDON 2
        ,BARCODE_ID_UPC_E_ADDON_2 = 280         //!< UPC E WITH ADDON 2
        ,BARCODE_ID_UPC_E1_ADDON_2 = 282        //!< UPC E1 WITH ADDON 2
        ,BARCODE_ID_EAN_8_ADDON_5 = 289         //!< EAN 8 WITH ADDON 5
        ,BARCODE_ID_EAN_13_ADDON_5 = 290        //!< EAN 13 WITH ADDON 5
        ,BARCODE_ID_UPC_A_ADDON_5 = 292         //!< UPC A WITH ADDON 5
        ,BARCODE_ID_UPC_E_ADDON_5 = 296         //!< UPC E WITH ADDON 5
        ,BARCODE_ID_UPC_E1_ADDON_5 = 298        //!< UPC E1 WITH ADDON 5
        ,BARCODE_ID_CODE_39_CIP = 513           //!< CODE 39 CIP
        ,BARCODE_ID_CODE_32 = 514               //!< CODE 32
        ,BARCODE_ID_CODE_39_FULL_ASCII = 516    //!< CODE 39 FULL-ASCII
        ,BARCODE_ID_CODE_39_STANDARD = 520      //!< CODE 39 STANDARD
        ,BARCODE_ID_CODE_39_TRIOPTIC = 521      //!< CODE 39 TRIOPTIC
        ,BARCODE_ID_CODABAR_STANDARD = 769      //!< CODABAR STANDARD
        ,BARCODE_ID_CODABAR_ABC = 770           //!< CODABAR ABC
        ,BARCODE_ID_CODABAR_PHT = 772           //!< CODABAR PHT
        ,BARCODE_ID_CODABAR_NW7 = 773           //!< CODABAR NW7
        ,BARCODE_ID_CODE_MSI = 1024             //!< CODE MSI
        ,BARCODE_ID_CODE_PLESSEY = 1281         //!< CODE PLESSEY
        ,BARCODE_ID_CODE_PLESSEY_ANKER = 1282   //!< CODE PLESSEY ANKER (STANDARD)
        ,BARCODE_ID_CODE_11 = 1536              //!< CODE 11
        ,BARCODE_ID_DELTA_IBM = 1792            //!< DELTA IBM
        ,BARCODE_ID_CODE_128_STANDARD = 2049    //!< CODE 128 STANDARD
        ,BARCODE_ID_CODE_EAN_128 = 2050         //!< CODE EAN 128
        ,BARCODE_ID_CODE_ISBT_128 = 2052        //!< CODE ISBT 128
        ,BARCODE_ID_CODE_ISBT_128_CON = 2053    //!< CODE ISBT 128 CON
        ,BARCODE_ID_CODE_93 = 2304              //!< CODE 93
        ,BARCODE_ID_CODE_16K = 2560             //!< CODE 16K
        ,BARCODE_ID_TELEPEN = 2816              //!< TELEPEN
        ,BARCODE_ID_NIXDORF = 3072              //!< NIXDORF
        ,BARCODE_ID_CODE_49 = 3328              //!< CODE 49
        ,BARCODE_ID_CDBLKF_STD = 3585           //!< CDBLKF STD
        ,BARCODE_ID_CDBLKF_EAN = 3586           //!< CDBLKF EAN
        ,BARCODE_ID_CDBLKA_STD = 3840           //!< CDBLKA STD
        ,BARCODE_ID_ZW_A = 4097                 //!< Z&W A
        ,BARCODE_ID_ZW_B = 4098                 //!< Z&W B
        ,BARCODE_ID_ZW_C = 4100                 //!< Z&W C
        ,BARCODE_ID_PAKO = 4608                 //!< PAKO
        ,BARCODE_ID_BC412 = 4864                //!< BC 412
        ,BARCODE_ID_PDF417 = 8192               //!< PDF417
        ,BARCODE_ID_MICRO_PDF417 = 8193         //!< MICRO PDF417
        ,BARCODE_ID_MAXICODE = 8194             //!< MAXI CODE
        ,BARCODE_ID_DATAMATRIX = 8195           //!< DATAMATRIX (ECC200)
        ,BARCODE_ID_QR_CODE = 8196              //!< QR-CODE
        ,BARCODE_ID_COUPON_CODE = 8448          //!< COUPON CODE
        ,BARCODE_ID_COMPOSITE_CODE = 8449       //!< COMPOSITE CODE
        ,BARCODE_ID_US_POSTNET = 8451           //!< US POSTNET
        ,BARCODE_ID_US_PLANET = 8452            //!< US PLANET
        ,BARCODE_ID_CANADA_POST_BAR = 8453      //!< CANADA POST BAR
        ,BARCODE_ID_UK_POSTAL = 8454            //!< UK POSTAL
        ,BARCODE_ID_JAPANESE_POSTAL = 8455      //!< JAPANESE POSTAL
        ,BARCODE_ID_AUSTRALIAN_POSTAL = 8456    //!< AUSTRALIAN POSTAL
    }
}
