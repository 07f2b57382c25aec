namespace velrara.pdc
{
    /// Identifiers of Laser (BCD) scan parameters under the names of the newer SDK:
    /// each one is the BCD_Parameters parameter of the same meaning.
    public enum LaserScanParameters : uint
    {
        /// <summary>
        /// Each value is the BCD identifier itself, so changing a number makes the member point at
        /// a different parameter. The trailing comment names the matching BCD_Parameters member.
        /// </summary>
        DL_PS_GS1_OMN_ENABLE = 95,          // BCD_PARAM_RSS_14
        DL_PS_GS1_LIM_ENABLE = 97,          // BCD_PARAM_RSS_LIM
        DL_PS_GS1_EXP_ENABLE = 98           // BCD_PARAM_RSS_EXP
    }

    /// Identifiers of Imager scan parameters under the names of the newer SDK:
    /// each one is the IMAGER_Parameters parameter of the same meaning.
    public enum ImagerScanParameters : uint
    {
        /// <summary>
        /// Every value here lies between 16777216 and 16777375. Keep each one exact, because the
        /// number alone selects the imager parameter.
        /// </summary>
        DL_IS_GS1_OMN_ENABLE = 16777302,                    // IMAGER_PARAM_GS1DATABAR_GENERAL
        DL_IS_GS1_LIM_ENABLE = 16777303,                    // IMAGER_PARAM_GS1DATABAR_LIMITED
        DL_IS_GS1_EXP_ENABLE = 16777304,                    // IMAGER_PARAM_GS1DATABAR_EXPANDED
        /// <summary>
        /// The members are not in numeric order. Every value is explicit, so reordering or
        /// inserting members changes no identifier.
        /// </summary>
        IMAGER_PARAM_INTERLVD2OF5_ENABLE = 16777241,        // IMAGER_PARAM_CODE_25_INTERLEAVED
        DL_IS_INDUSTRIAL25_ENABLE = 16777341,               // IMAGER_PARAM_CODE_25_DISCRETE
        IMAGER_PARAM_MATRIX2OF5_ENABLE = 16777344,          // IMAGER_PARAM_CODE_25_MATRIX
        IMAGER_PARAM_CODE_11_ENABLE = 16777362,             // IMAGER_PARAM_CODE11
        IMAGER_PARAM_COMPOSITE_CC_C_ENABLE = 16777374,      // IMAGER_PARAM_COMPOSITE_CC_C
        IMAGER_PARAM_COMPOSITE_CC_AB_ENABLE = 16777375,     // IMAGER_PARAM_COMPOSITE_CC_AB
        IMAGER_PARAM_POSTNET_ENABLE = 16777319,             // IMAGER_PARAM_POSTAL_POSTN
        IMAGER_PARAM_PLANET_ENABLE = 16777320,              // IMAGER_PARAM_POSTAL_PLAN
        IMAGER_PARAM_UK_POSTAL_ENABLE = 16777321,           // IMAGER_PARAM_POSTAL_UK
        IMAGER_PARAM_JAPAN_POSTAL_ENABLE = 16777322,        // IMAGER_PARAM_POSTAL_JAP
        IMAGER_PARAM_AUSTRALIA_POSTAL_ENABLE = 16777323,    // IMAGER_PARAM_POSTAL_AUSTRALIAN
        IMAGER_PARAM_NETHERLANDS_POSTAL_ENABLE = 16777324,  // IMAGER_PARAM_POSTAL_DUTCH
        IMAGER_PARAM_USPS_INTL_ENABLE = 16777325,           // IMAGER_PARAM_POSTAL_USPS
        IMAGER_PARAM_UPU_FICS_ENABLE = 16777326,            // IMAGER_PARAM_POSTAL_UPU
        IMAGER_PARAM_PDF417 = 16777258,
        IMAGER_PARAM_MICROPDF417 = 16777259,
        IMAGER_PARAM_DATAMATRIX = 16777260,
        IMAGER_PARAM_QRCODE = 16777265,
        IMAGER_PARAM_AZTEC = 16777273,                      // IMAGER_PARAM_AZTEC_CODE
        IMAGER_PARAM_MAXICODE = 16777318,
        IMAGER_PARAM_MICROQR = 16777338
    }

    /// Identifiers of Linear CCD (BBCR) scan parameters under the names of the newer SDK:
    /// each one is the BBCR_Parameters parameter of the same meaning.
    public enum LinearCCDScanParameters : uint
    {
        /// <summary>
        /// These values are written in hex, unlike the decimal values of the other enums. For
        /// example, 0x300000A is 50331658 in decimal.
        /// </summary>
        DL_CCD_ENABLE_INDUSTRIAL_2_OF_5 = 0x3000005,        // BBCR_PARAM_DISCRETE_2_OF_5
        DL_CCD_ENABLE_CODE_11 = 0x300000A,                  // BBCR_PARAM_CODE11
        DL_CCD_GS1_OMN_ENABLE = 0x3000107,                  // BBCR_PARAM_RSS_14
        DL_CCD_GS1_LIM_ENABLE = 0x3000108,                  // BBCR_PARAM_RSS_LIMITED
        DL_CCD_GS1_EXP_ENABLE = 0x3000109,                  // BBCR_PARAM_RSS_EXPANDED
        DL_CCD_ENABLE_MATRIX_2_OF_5 = 0x3000111             // BBCR_PARAM_MATRIX_2_OF_5
    }
}
