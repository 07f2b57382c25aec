/*
 * Drives a barcode reader through a DLScanner and switches individual barcode symbologies on or
 * off. When not in design mode, initScannerObject creates the scanner and then fills four parallel
 * tables that share one row index: the Symbology value, and the parameter id for laser, imager and
 * linear CCD readers. EnableSymbology and EnableAllSymbologies read the current reader type from
 * scannerSetup, choose the matching table, and write 1 or 0 through SetParameter. Rows that a
 * reader cannot handle hold m_invalidParameterValue and are skipped. The tables must therefore be
 * filled before either enable method is called.
 */
using System.Windows.Forms;
using velrara.pdc;


namespace velrara.datacapture
{
    /// <summary>
    /// GenericScanner is a ScannerEngine which can be used type unhown. It allows to control barcode symbologies.
    /// </summary>
    public class GenericScanner : ScannerEngine
    {
        /// <summary>
        /// Defines the list of supported symbologies
        /// </summary>
        public enum Symbology
        { Ean13, 
          /// <summary>
          /// The members take implicit values by position: Ean13 is 0, Ean8 is 1, and so on up to
          /// Plessey at 34. PopulateSymbologyIds writes these same numbers as literals, so
          /// inserting or reordering a member here puts the enum out of step with the tables.
          /// </summary>
          Ean8, 
          UPC_A,
          UPC_E,
          GS1_Omnidirectional,
          GS1_Limited,
          GS1_Expanded,
          Code39,
          Code93,
          Code128,
          Code11,
          Interleave2Of5,
          Discrete2Of5,
          Matrix2Of5,
          Codabar,
          Msi,
          Img_Composite_CC_C,
          Img_Composite_CC_AB,
          Img_Postal_US_Postnet,
          Img_Postal_US_Planet,
          Img_Postal_UK,
          Img_Postal_Japan,
          Img_Postal_Australia,
          Img_Postal_Netherlands,
          Img_Postal_USPS_Intelligent_Mail,
          Img_Postal_UPU_FICS,
          Img_PDF417,
          Img_MicroPDF417,
          Img_DataMatrix,
          Img_Maxicode,
          Img_QRCode,
          Img_MicroQR,
          Img_Aztec,
          GS1_128,
          Plessey,
        };

#region local variables

        /// <summary>
        /// Each slot holds the Symbology value of its row as a uint. EnableSymbology searches this
        /// array, and the row it finds is the index into the three id arrays below.
        /// </summary>
        protected uint[] m_SymbArray;
        /// <summary>
        /// This is the size of every table. Only rows 0 to 34 are filled; the remaining slots keep
        /// m_invalidParameterValue and are skipped by every lookup.
        /// </summary>
        protected static uint MaxSymbologiesNumber= 100;
        /// <summary>
        /// This flag makes PopulateSymbologyIds allocate and fill the tables only once per
        /// instance.
        /// </summary>
        protected bool m_bSymbologyArraysPopulated = false;
        /// <summary>
        /// This value is written to a reader parameter to switch a symbology on, and DISABLE (0)
        /// switches it off.
        /// </summary>
        protected const uint ENABLE = 1;
        protected const uint DISABLE = 0;
        /// <summary>
        /// These are per-reader parameter ids, indexed by the same row as m_SymbArray.
        /// m_invalidParameterValue in a slot means that reader type has no parameter for that
        /// symbology.
        /// </summary>
        protected uint[] m_LaserIdArray;
        protected uint[] m_ImagerIdArray;
        protected uint[] m_LinearCCDIdArray;
#endregion

        /// <summary>
        /// In design mode neither the scanner nor the tables are created, so the symbology tables
        /// exist only at run time.
        /// </summary>
        protected override void initScannerObject()
        {
            if (!myDesignMode)
            {
                scanner = new velrara.pdc.DLScanner();
                // This runs after the scanner is created, and it has no effect on repeated calls
                // because of m_bSymbologyArraysPopulated.
                PopulateSymbologyIds();
            }
        }

        /// <summary>
        /// Returns a one-element array so the timeout parameter is left out of the items the base
        /// engine exposes.
        /// </summary>
        protected override int[] getHiddenItems()
        {
            int[] hidden = new int[1];
            hidden[0] = (int)SCAN_Parameters.SCAN_PARAM_TIMEOUT;
            return hidden;
        }

        /// <summary>
        /// Returns the type string that the base engine uses for this scanner.
        /// </summary>
        protected override string getScannerType()
        {
            return "REDIRECTOR";
        }

#region private methods

        /// <summary>
        /// Builds the lookup tables. Row i pairs Symbology value i with the reader parameter that
        /// enables it on each of the three reader types.
        /// </summary>
        protected void PopulateSymbologyIds()
        {
            uint index = 0;
            // On the first call the flag is set and filling goes ahead; on any later call the
            // method returns at once, so existing tables are never reallocated.
            if (!m_bSymbologyArraysPopulated)
            {
                m_bSymbologyArraysPopulated = true;
            }
            else
            {
                return;
            }

            m_SymbArray = new uint[(int)MaxSymbologiesNumber];
            m_LaserIdArray = new uint[(int)MaxSymbologiesNumber];
            m_ImagerIdArray = new uint[(int)MaxSymbologiesNumber];
            m_LinearCCDIdArray = new uint[(int)MaxSymbologiesNumber];

            // Every slot is pre-filled with the sentinel, so rows 35 to 99, and any reader left
            // unassigned in a row, are treated as unsupported.
            for (index = 0; index < MaxSymbologiesNumber; index++)
            {
                m_SymbArray[index] = m_invalidParameterValue;
                m_LaserIdArray[index] = m_invalidParameterValue;
                m_ImagerIdArray[index] = m_invalidParameterValue;
                m_LinearCCDIdArray[index] = m_invalidParameterValue;
            }
            // MUST BE IN THIS EXACT ORDER

            index = 0;
            // EAN-13
            m_SymbArray[index] = (uint)0;
            // Row 0 pairs with Symbology.Ean13, whose implicit value 0 matches the literal stored
            // just above.
            m_LaserIdArray[index] = BCD_Parameters.BCD_PARAM_EAN_13;
            m_ImagerIdArray[index] = IMAGER_Parameters.IMAGER_PARAM_EAN13_ENABLED;
            m_LinearCCDIdArray[index] = BBCR_Parameters.BBCR_PARAM_EAN_13;
            index++; // = 1
            // EAN-8
            m_SymbArray[index] = (uint)1;
            m_LaserIdArray[index] = BCD_Parameters.BCD_PARAM_EAN_8;
            m_ImagerIdArray[index] = IMAGER_Parameters.IMAGER_PARAM_EAN8_ENABLED;
            m_LinearCCDIdArray[index] = BBCR_Parameters.BBCR_PARAM_EAN_8;
            index++; // = 2
            // UPC-A
            m_SymbArray[index] = (uint)2;
            m_LaserIdArray[index] = BCD_Parameters.BCD_PARAM_UPC_A;
            m_ImagerIdArray[index] = IMAGER_Parameters.IMAGER_PARAM_UPC_A_ENABLED;
            m_LinearCCDIdArray[index] = BBCR_Parameters.BBCR_PARAM_UPC_A;
            index++; // = 3
            // UPC-E
            m_SymbArray[index] = (uint)3;
            m_LaserIdArray[index] = BCD_Parameters.BCD_PARAM_UPC_E;
            m_ImagerIdArray[index] = IMAGER_Parameters.IMAGER_PARAM_UPC_E_ENABLED;
            m_LinearCCDIdArray[index] = BBCR_Parameters.BBCR_PARAM_UPC_E;
            index++; // = 4
            // GS1 Omnidirectional
            m_SymbArray[index] = (uint)4;
            // The GS1 DataBar rows take their ids from the LaserScanParameters,
            // ImagerScanParameters and LinearCCDScanParameters enumerations, cast to uint to fit
            // the tables.
            m_LaserIdArray[index] = (uint)LaserScanParameters.DL_PS_GS1_OMN_ENABLE;
            m_ImagerIdArray[index] = (uint)ImagerScanParameters.DL_IS_GS1_OMN_ENABLE;
            m_LinearCCDIdArray[index] = (uint)LinearCCDScanParameters.DL_CCD_GS1_OMN_ENABLE;
            index++; // = 5
            // GS1 Limited
            m_SymbArray[index] = (uint)5;
            m_LaserIdArray[index] = (uint)LaserScanParameters.DL_PS_GS1_LIM_ENABLE;
            m_ImagerIdArray[index] = (uint)ImagerScanParameters.DL_IS_GS1_LIM_ENABLE;
            m_LinearCCDIdArray[index] = (uint)LinearCCDScanParameters.DL_CCD_GS1_LIM_ENABLE;
            index++; // = 6
            // GS1 Expanded
            m_SymbArray[index] = (uint)6;
            m_LaserIdArray[index] = (uint)LaserScanParameters.DL_PS_GS1_EXP_ENABLE;
            m_ImagerIdArray[index] = (uint)ImagerScanParameters.DL_IS_GS1_EXP_ENABLE;
            m_LinearCCDIdArray[index] = (uint)LinearCCDScanParameters.DL_CCD_GS1_EXP_ENABLE;
            index++; // = 7
            // CODE_39
            m_SymbArray[index] = (uint)7;
            m_LaserIdArray[index] = BCD_Parameters.BCD_PARAM_CODE_39_STANDARD;
            m_ImagerIdArray[index] = IMAGER_Parameters.IMAGER_PARAM_CODE_39_ENABLED;
            m_LinearCCDIdArray[index] = BBCR_Parameters.BBCR_PARAM_CODE39;
            index++; // = 8
            // CODE_93
            m_SymbArray[index] = (uint)8;
            m_LaserIdArray[index] = BCD_Parameters.BCD_PARAM_CODE_93;
            m_ImagerIdArray[index] = IMAGER_Parameters.IMAGER_PARAM_CODE93;
            m_LinearCCDIdArray[index] = BBCR_Parameters.BBCR_PARAM_CODE93;
            index++; // = 9
            // CODE_128
            m_SymbArray[index] = (uint)9;
            m_LaserIdArray[index] = BCD_Parameters.BCD_PARAM_CODE_128_STANDARD;
            m_ImagerIdArray[index] = IMAGER_Parameters.IMAGER_PARAM_CODE128;
            m_LinearCCDIdArray[index] = BBCR_Parameters.BBCR_PARAM_CODE128;
            index++; // = 10
            // CODE_11
            m_SymbArray[index] = (uint)10;
            m_LaserIdArray[index] = BCD_Parameters.BCD_PARAM_CODE_11;
            // Code 11 mixes sources: a BCD id for laser and enumeration ids for imager and CCD.
            m_ImagerIdArray[index] = (uint)ImagerScanParameters.IMAGER_PARAM_CODE_11_ENABLE;
            m_LinearCCDIdArray[index] = (uint)LinearCCDScanParameters.DL_CCD_ENABLE_CODE_11;
            index++; // = 11
            // INTERLEAVE_2_OF_5
            m_SymbArray[index] = (uint)11;
            m_LaserIdArray[index] = BCD_Parameters.BCD_PARAM_CODE_25_INTERLEAVED;
            m_ImagerIdArray[index] = (uint)ImagerScanParameters.IMAGER_PARAM_INTERLVD2OF5_ENABLE;
            m_LinearCCDIdArray[index] = BBCR_Parameters.BBCR_PARAM_INTERLEAVED_2_OF_5;
            index++; // = 12
            // DISCRETE_2_OF_5
            m_SymbArray[index] = (uint)12;
            m_LaserIdArray[index] = (uint)BCD_Parameters.BCD_PARAM_CODE_25_INDUSTRIAL;
            m_ImagerIdArray[index] = (uint)ImagerScanParameters.DL_IS_INDUSTRIAL25_ENABLE;
            m_LinearCCDIdArray[index] = (uint)LinearCCDScanParameters.DL_CCD_ENABLE_INDUSTRIAL_2_OF_5;
            index++; // = 13
            // MATRIX_2_OF_5
            m_SymbArray[index] = (uint)13;
            m_LaserIdArray[index] = BCD_Parameters.BCD_PARAM_CODE_25_MATRIX;
            m_ImagerIdArray[index] = (uint)ImagerScanParameters.IMAGER_PARAM_MATRIX2OF5_ENABLE;
            m_LinearCCDIdArray[index] = (uint)LinearCCDScanParameters.DL_CCD_ENABLE_MATRIX_2_OF_5;
            index++; // = 14
            // CODABAR
            m_SymbArray[index] = (uint)14;
            m_LaserIdArray[index] = BCD_Parameters.BCD_PARAM_CODABAR;
            m_ImagerIdArray[index] = IMAGER_Parameters.IMAGER_PARAM_CODABAR_ENABLED;
            m_LinearCCDIdArray[index] = BBCR_Parameters.BBCR_PARAM_CODABAR;
            index++; // = 15
            // MSI
            m_SymbArray[index] = (uint)15;
            m_LaserIdArray[index] = BCD_Parameters.BCD_PARAM_CODE_MSI;
            m_ImagerIdArray[index] = IMAGER_Parameters.IMAGER_PARAM_MSIP;
            m_LinearCCDIdArray[index] = BBCR_Parameters.BBCR_PARAM_CODE_MSI;
            index++; // = 16
            // Img-Composite_CC-C
            m_SymbArray[index] = (uint)16;
            // From row 16 through row 32 the symbologies are imager-only. The laser and CCD slots
            // keep the sentinel, so enabling these symbologies on those readers returns false
            // without touching the device.
            m_LaserIdArray[index] = m_invalidParameterValue; // Not supported => do not remove
            m_ImagerIdArray[index] = (uint)ImagerScanParameters.IMAGER_PARAM_COMPOSITE_CC_C_ENABLE;
            m_LinearCCDIdArray[index] = m_invalidParameterValue; // Not supported => do not remove
            index++; // = 17
            // Img-Composite_CC-AB
            m_SymbArray[index] = (uint)17;
            m_LaserIdArray[index] = m_invalidParameterValue; // Not supported => do not remove
            m_ImagerIdArray[index] = (uint)ImagerScanParameters.IMAGER_PARAM_COMPOSITE_CC_AB_ENABLE;
            m_LinearCCDIdArray[index] = m_invalidParameterValue; // Not supported => do not remove
            index++; // = 18
            // Img-Postal-US_Postnet
            m_SymbArray[index] = (uint)18;
            m_LaserIdArray[index] = m_invalidParameterValue; // Not supported => do not remove
            m_ImagerIdArray[index] = (uint)ImagerScanParameters.IMAGER_PARAM_POSTNET_ENABLE;
            m_LinearCCDIdArray[index] = m_invalidParameterValue; // Not supported => do not remove
            index++; // = 19
            // Img-Postal-US_Planet
            m_SymbArray[index] = (uint)19;
            m_LaserIdArray[index] = m_invalidParameterValue; // Not supported => do not remove
            m_ImagerIdArray[index] = (uint)ImagerScanParameters.IMAGER_PARAM_PLANET_ENABLE;
            m_LinearCCDIdArray[index] = m_invalidParameterValue; // Not supported => do not remove
            index++; // = 20
            // Img-Postal-UK
            m_SymbArray[index] = (uint)20;
            m_LaserIdArray[index] = m_invalidParameterValue; // Not supported => do not remove
            m_ImagerIdArray[index] = (uint)ImagerScanParameters.IMAGER_PARAM_UK_POSTAL_ENABLE;
            m_LinearCCDIdArray[index] = m_invalidParameterValue; // Not supported => do not remove
            index++; // = 21
            // Img-Postal-Japan
            m_SymbArray[index] = (uint)21;
            m_LaserIdArray[index] = m_invalidParameterValue; // Not supported => do not remove
            m_ImagerIdArray[index] = (uint)ImagerScanParameters.IMAGER_PARAM_JAPAN_POSTAL_ENABLE;
            m_LinearCCDIdArray[index] = m_invalidParameterValue; // Not supported => do not remove
            index++; // = 22
            // Img-Postal_Australia
            m_SymbArray[index] = (uint)22;
            m_LaserIdArray[index] = m_invalidParameterValue; // Not supported => do not remove
            m_ImagerIdArray[index] = (uint)ImagerScanParameters.IMAGER_PARAM_AUSTRALIA_POSTAL_ENABLE;
            m_LinearCCDIdArray[index] = m_invalidParameterValue; // Not supported => do not remove
            index++; // = 23
            // Img-Postal_Netherlands
            m_SymbArray[index] = (uint)23;
            m_LaserIdArray[index] = m_invalidParameterValue; // Not supported => do not remove
            m_ImagerIdArray[index] = (uint)ImagerScanParameters.IMAGER_PARAM_NETHERLANDS_POSTAL_ENABLE;
            m_LinearCCDIdArray[index] = m_invalidParameterValue; // Not supported => do not remove
            index++; // = 24
            // Img-Postal-USPS_Intelligent_Mail
            m_SymbArray[index] = (uint)24;
            m_LaserIdArray[index] = m_invalidParameterValue; // Not supported => do not remove
            m_ImagerIdArray[index] = (uint)ImagerScanParameters.IMAGER_PARAM_USPS_INTL_ENABLE;
            m_LinearCCDIdArray[index] = m_invalidParameterValue; // Not supported => do not remove
            index++; // = 25
            // Img-Postal-UPU_FICS
            m_SymbArray[index] = (uint)25;
            m_LaserIdArray[index] = m_invalidParameterValue; // Not supported => do not remove
            m_ImagerIdArray[index] = (uint)ImagerScanParameters.IMAGER_PARAM_UPU_FICS_ENABLE;
            m_LinearCCDIdArray[index] = m_invalidParameterValue; // Not supported => do not remove
            index++; // = 26
            // Img-PDF417
            m_SymbArray[index] = (uint)26;
            m_LaserIdArray[index] = m_invalidParameterValue; // Not supported => do not remove
            m_ImagerIdArray[index] = (uint)ImagerScanParameters.IMAGER_PARAM_PDF417;
            m_LinearCCDIdArray[index] = m_invalidParameterValue; // Not supported => do not remove
            index++; // = 27
            // Img-MicroPDF417
            m_SymbArray[index] = (uint)27;
            m_LaserIdArray[index] = m_invalidParameterValue;  // Not supported => do not remove
            m_ImagerIdArray[index] = (uint)ImagerScanParameters.IMAGER_PARAM_MICROPDF417;
            m_LinearCCDIdArray[index] = m_invalidParameterValue; // Not supported => do not remove
            index++; // = 28
            // Img-DataMatrix
            m_SymbArray[index] = (uint)28;
            m_LaserIdArray[index] = m_invalidParameterValue;  // Not supported => do not remove
            m_ImagerIdArray[index] = (uint)ImagerScanParameters.IMAGER_PARAM_DATAMATRIX;
            m_LinearCCDIdArray[index] = m_invalidParameterValue; // Not supported => do not remove
            index++; // = 29
            // Img-Maxicode
            m_SymbArray[index] = (uint)29;
            m_LaserIdArray[index] = m_invalidParameterValue;  // Not supported => do not remove
            m_ImagerIdArray[index] = (uint)ImagerScanParameters.IMAGER_PARAM_MAXICODE;
            m_LinearCCDIdArray[index] = m_invalidParameterValue; // Not supported => do not remove
            index++; // = 30
            // Img-Qrcode
            m_SymbArray[index] = (uint)30;
            m_LaserIdArray[index] = m_invalidParameterValue;  // Not supported => do not remove
            m_ImagerIdArray[index] = (uint)ImagerScanParameters.IMAGER_PARAM_QRCODE;
            m_LinearCCDIdArray[index] = m_invalidParameterValue; // Not supported => do not remove
            index++; // = 31
            // Img-Micro-QR
            m_SymbArray[index] = (uint)31;
            m_LaserIdArray[index] = m_invalidParameterValue;  // Not supported => do not remove
            m_ImagerIdArray[index] = (uint)ImagerScanParameters.IMAGER_PARAM_MICROQR;
            m_LinearCCDIdArray[index] = m_invalidParameterValue; // Not supported => do not remove
            index++; // = 32
            // Img Aztec
            m_SymbArray[index] = (uint)32;
            m_LaserIdArray[index] = m_invalidParameterValue;  // Not supported => do not remove
            m_ImagerIdArray[index] = (uint)ImagerScanParameters.IMAGER_PARAM_AZTEC;
            m_LinearCCDIdArray[index] = m_invalidParameterValue; // Not supported => do not remove
            index++; // = 33
            // GS1-128
            m_SymbArray[index] = (uint)33;
            // Row 33 is GS1_128 and is supported on all three reader types.
            m_LaserIdArray[index] = BCD_Parameters.BCD_PARAM_CODE_128_EAN;
            m_ImagerIdArray[index] = (uint)IMAGER_Parameters.IMAGER_PARAM_EAN128;
            m_LinearCCDIdArray[index] = BBCR_Parameters.BBCR_PARAM_DEPRECATED_128_EAN;
            index++; // = 34
            // PLESSEY
            m_SymbArray[index] = (uint)34;
            m_LaserIdArray[index] = BCD_Parameters.BCD_PARAM_PLESSEY;
            // Plessey is laser-only, so on imager and CCD readers EnableSymbology returns false
            // for it.
            m_ImagerIdArray[index] = m_invalidParameterValue;
            m_LinearCCDIdArray[index] = m_invalidParameterValue;
            // index ends at 35, the number of filled rows, but it is not read afterwards.
            index++; // = 35
        }

        /// <summary>
        /// Returns the SetParameter result for the reader type that is current now. It returns
        /// false when the value is not in the table, when that reader's slot holds the sentinel, or
        /// when the reader type is not laser, imager or linear CCD.
        /// </summary>
        public bool EnableSymbology(Symbology symbologyId, bool enable)
        {
            bool bRetVal = false;
            bool bSymbolFound = false;
            uint index = 0;
            uint paramValue;

            // The bool maps to ENABLE (1) or DISABLE (0).
            if (enable)
            {
                paramValue = (uint)ENABLE;
            }
            else
            {
                paramValue = (uint)DISABLE;
            }

            // The for statement increments index before it tests bSymbolFound again, so after a
            // match index is one past the matching row.
            for ( index = 0; (index < MaxSymbologiesNumber) && !bSymbolFound; index++)
            { 
                if ((uint)symbologyId == m_SymbArray[index])
                {
                    bSymbolFound = true;
                }
            }
            if (bSymbolFound)
            {
                // This steps back to the matching row. For example, Code39 (7) matches at row 7,
                // the loop exits with index 8, and the decrement restores 7.
                if (index > 0)
                {
                    index--;
                }

                // The reader type is read on every call, so the same Symbology can map to a
                // different parameter id if the reader changes.
                ReaderTypeProductionID readerType = scannerSetup.GetCurrentReaderType();
                // Each branch checks the sentinel first, so unsupported combinations leave bRetVal
                // false instead of writing an invalid id.
                if (readerType == ReaderTypeProductionID.LASER)
                {
                    if (m_LaserIdArray[index] != m_invalidParameterValue)
                    {
                        bRetVal = SetParameter(m_LaserIdArray[index], paramValue);
                    }
                }
                else if (readerType == ReaderTypeProductionID.IMAGER)
                {
                    if (m_ImagerIdArray[index] != m_invalidParameterValue)
                    {
                        bRetVal = SetParameter(m_ImagerIdArray[index], paramValue);
                    }
                }
                else if (readerType == ReaderTypeProductionID.LINEAR_SEG_1D)
                {
                    if (m_LinearCCDIdArray[index] != m_invalidParameterValue)
                    {
                        bRetVal = SetParameter(m_LinearCCDIdArray[index], paramValue);
                    }
                }
            }
            return bRetVal;
        }

        /// <summary>
        /// Walks all MaxSymbologiesNumber rows and writes the same value to every id that is valid
        /// for the current reader type. The results of SetParameter are ignored, so one failure
        /// does not stop the rest.
        /// </summary>
        public void EnableAllSymbologies(bool enable)
        {
            uint index;
            uint paramValue;

            if (enable)
            {
                paramValue = (uint)ENABLE;
            }
            else
            {
                paramValue = (uint)DISABLE;
            }

            // The reader type is read once before the loop, so at most one of the three conditions
            // below can hold for all rows.
            ReaderTypeProductionID readerType = scannerSetup.GetCurrentReaderType();
            for (index = 0; index < MaxSymbologiesNumber; index++)
            {
                // Rows beyond 34 and unsupported slots fail the sentinel test and are skipped.
                if ((m_LaserIdArray[index] != m_invalidParameterValue) && (readerType == ReaderTypeProductionID.LASER))
                {
                    SetParameter(m_LaserIdArray[index], paramValue);
                }
                if ((m_ImagerIdArray[index] != m_invalidParameterValue) && (readerType == ReaderTypeProductionID.IMAGER))
                {
                    SetParameter(m_ImagerIdArray[index], paramValue);
                }
                if ((m_LinearCCDIdArray[index] != m_invalidParameterValue) && (readerType == ReaderTypeProductionID.LINEAR_SEG_1D))
                {
                    SetParameter(m_LinearCCDIdArray[index], paramValue);
                }
            }
        }
#endregion

        /// <summary>
        /// Exposes the base scanner field cast to DLScanner. In design mode no scanner is created,
        /// so the cast yields null.
        /// </summary>
        public velrara.pdc.DLScanner DLScanner
        {
            get
            {
                return (velrara.pdc.DLScanner)scanner;
            }
        }

    }
}
