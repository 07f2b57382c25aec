/*
 * Defines numeric codes for reader parameters and tag types, and converts tag-type codes to
 * display names and back. TagTypeToString and TagTypeParse hold the same eleven code and name
 * pairs, so a known code comes back unchanged after passing through both. Parameter identifiers
 * sit on the 0x2000000 base. Value codes are small integers reused across groups, so a value is
 * read according to the parameter it goes with.
 */
namespace velrara.pdc
{
    public class RF_Parameters
    {
        /// <summary>
        /// Compares tagtype with each tag-type field in turn and returns the first matching display
        /// name, so 0xB gives "Mifare 1K". The fields are read at call time, so the mapping follows
        /// their current values.
        /// </summary>
        public static string TagTypeToString(System.UInt32 tagtype)
        {
            if (tagtype == RF_PARAM_PHILIPS_ICODE)
                return "I.CODE 1 Philips";
            else
            {
                if (tagtype == RF_PARAM_TEXAS_TAGIT)
                    return "Tag-It Texas";
                else
                {
                    if (tagtype == RF_PARAM_ISO15693)
                        return "Iso-15693";
                    else
                    {
                        if (tagtype == RF_PARAM_ISO15693_TAGIT)
                            return "Tag-It HF-I (Iso-15693)";
                        else
                        {
                            if (tagtype == RF_PARAM_ISO15693_ICODE)
                                return "I.CODE SLI (Iso-15693)";
                            else
                            {
                                if (tagtype == RF_PARAM_INFINEON)
                                    return "Infineon";
                                else
                                {
                                    if (tagtype == RF_PARAM_ISO14443A)
                                        return "Iso-14443A";
                                    else
                                    {
                                        if (tagtype == RF_PARAM_ISO14443B)
                                            return "Iso-14443B";
                                        else
                                        {
                                            if (tagtype == RF_PARAM_MIFARE_ULTRALIGHT)
                                                return "Mifare ULTRALIGHT";
                                            else
                                            {
                                                if (tagtype == RF_PARAM_MIFARE_1K)
                                                    return "Mifare 1K";
                                                else
                                                {
                                                    // This display name is spelled "MIfare 4K", and
                                                    // TagTypeParse matches that exact spelling, so
                                                    // changing it on only one side breaks the round trip
                                                    // for the 4K code.
                                                    if (tagtype == RF_PARAM_MIFARE_4K)
                                                        return "MIfare 4K";
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            // Any code without a display name, including RF_PARAM_BARCODE, falls through to an
            // empty string and raises no error.
            return ("");
        }

        /// <summary>
        /// Reverses TagTypeToString by returning the code whose display name equals tagtype
        /// exactly. The comparison is ordinal and case-sensitive, so "iso-15693" or a name with
        /// extra spaces does not match.
        /// </summary>
        public static System.UInt32 TagTypeParse(string tagtype)
        {
            if (tagtype == "I.CODE 1 Philips")
                return RF_PARAM_PHILIPS_ICODE;
            else
            {
                if (tagtype == "Tag-It Texas")
                    return RF_PARAM_TEXAS_TAGIT;
                else
                {
                    if (tagtype == "Iso-15693")
                        return RF_PARAM_ISO15693;
                    else
                    {
                        if (tagtype == "Tag-It HF-I (Iso-15693)")
                            return RF_PARAM_ISO15693_TAGIT;
                        else
                        {
                            if (tagtype == "I.CODE SLI (Iso-15693)")
                                return RF_PARAM_ISO15693_ICODE;
                            else
                            {
                                if (tagtype == "Infineon")
                                    return RF_PARAM_INFINEON;
                                else
                                {
                                    // From here the literal's Equals is called instead of ==. Both
                                    // forms give false for a null tagtype, so null reaches the
                                    // final default.
                                    if ("Iso-14443A".Equals(tagtype))
                                        return RF_PARAM_ISO14443A;
                                    else
                                    {
                                        if ("Iso-14443B".Equals(tagtype))
                                            return RF_PARAM_ISO14443B;
                                        else
                                        {
                                            if ("Mifare ULTRALIGHT".Equals(tagtype))
                                                return RF_PARAM_MIFARE_ULTRALIGHT;
                                            else
                                            {
                                                if ("Mifare 1K".Equals(tagtype))
                                                    return RF_PARAM_MIFARE_1K;
                                                else
                                                {
                                                    if ("MIfare 4K".Equals(tagtype))
                                                        return RF_PARAM_MIFARE_4K;
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            // Any input that matches no name maps to RF_PARAM_ISO15693 (3), including null and the
            // empty string returned for unknown codes. So TagTypeToString(RF_PARAM_BARCODE) parsed
            // back gives 3, not 0xD00.
            return RF_PARAM_ISO15693;
        }

        /// <summary>
        /// Parameter identifiers count up from 0x2000000 to 0x200000a. Each one names a setting,
        /// and the groups below give the values such settings take.
        /// </summary>
        public static System.UInt32 RF_PARAM_SEPARATOR_STRING = ((System.UInt32)0x2000000);
        public static System.UInt32 RF_PARAM_PREAMBLE_STRING = ((System.UInt32)0x2000001);
        public static System.UInt32 RF_PARAM_POSTAMBLE_STRING = ((System.UInt32)0x2000002);
        public static System.UInt32 RF_PARAM_TAG_TYPE = ((System.UInt32)0x2000003);
        /// <summary>
        /// RF_PARAM_LABEL_TYPE has the same value as RF_PARAM_TAG_TYPE, so the two names select the
        /// same parameter.
        /// </summary>
        public static System.UInt32 RF_PARAM_LABEL_TYPE = ((System.UInt32)0x2000003);
        public static System.UInt32 RF_PARAM_READ_TYPE = ((System.UInt32)0x2000004);
        public static System.UInt32 RF_PARAM_DATA_BUFFER_FORMAT = ((System.UInt32)0x2000005);
        public static System.UInt32 RF_PARAM_DATA_BUFFER_ADDRESSING_MODE = ((System.UInt32)0x2000006);
        public static System.UInt32 RF_PARAM_DATA_BUFFER_ADDRESS = ((System.UInt32)0x2000007);
        public static System.UInt32 RF_PARAM_DATA_BUFFER_DIMENSION = ((System.UInt32)0x2000008);
        public static System.UInt32 RF_PARAM_ID_BUFFER_FORMAT = ((System.UInt32)0x2000009);
        public static System.UInt32 RF_PARAM_ID_FORMAT = ((System.UInt32)0x200000a);

        /// <summary>
        /// These are the tag-type codes used by the two conversion methods, and none of them has
        /// the value 6.
        /// </summary>
        public static System.UInt32 RF_PARAM_PHILIPS_ICODE = ((System.UInt32)0x1);
        public static System.UInt32 RF_PARAM_TEXAS_TAGIT = ((System.UInt32)0x2);
        public static System.UInt32 RF_PARAM_ISO15693 = ((System.UInt32)0x3);
        public static System.UInt32 RF_PARAM_ISO15693_TAGIT = ((System.UInt32)0x4);
        public static System.UInt32 RF_PARAM_ISO15693_ICODE = ((System.UInt32)0x5);
        public static System.UInt32 RF_PARAM_INFINEON = ((System.UInt32)0x7);
        /// <summary>
        /// RF_PARAM_BARCODE appears in neither conversion method, so TagTypeToString returns an
        /// empty string for it and TagTypeParse never produces it.
        /// </summary>
        public static System.UInt32 RF_PARAM_BARCODE = ((System.UInt32)0xD00);
        public static System.UInt32 RF_PARAM_ISO14443A = ((System.UInt32)0x8);
        public static System.UInt32 RF_PARAM_ISO14443B = ((System.UInt32)0x9);
        public static System.UInt32 RF_PARAM_MIFARE_ULTRALIGHT = ((System.UInt32)0xA);
        public static System.UInt32 RF_PARAM_MIFARE_1K = ((System.UInt32)0xB);
        public static System.UInt32 RF_PARAM_MIFARE_4K = ((System.UInt32)0xC);

        /// <summary>
        /// The read-type values run from 0 to 3. The four names cover the ID, the data buffer, and
        /// the two orders of both together.
        /// </summary>
        public static System.UInt32 RF_PARAM_ID = ((System.UInt32)0x0);
        public static System.UInt32 RF_PARAM_ID_AND_DATA_BUFFER = ((System.UInt32)0x1);
        public static System.UInt32 RF_PARAM_DATA_BUFFER_AND_ID = ((System.UInt32)0x2);
        public static System.UInt32 RF_PARAM_DATA_BUFFER = ((System.UInt32)0x3);
        /// <summary>
        /// The ASCII and hex format values are 0 and 1.
        /// </summary>
        public static System.UInt32 RF_PARAM_ASCII_FORMAT = ((System.UInt32)0x0);
        public static System.UInt32 RF_PARAM_HEX_FORMAT = ((System.UInt32)0x1);
        /// <summary>
        /// The addressing-mode values start at 1, not 0.
        /// </summary>
        public static System.UInt32 RF_PARAM_BYTEADDR = ((System.UInt32)0x1);
        public static System.UInt32 RF_PARAM_BLOCKADDR = ((System.UInt32)0x2);
        /// <summary>
        /// LSB and MSB use 0 and 1, the same numbers as the ASCII and hex formats, so only the
        /// parameter tells them apart.
        /// </summary>
        public static System.UInt32 RF_PARAM_LSB_FORMAT = ((System.UInt32)0x0);
        public static System.UInt32 RF_PARAM_MSB_FORMAT = ((System.UInt32)0x1);
        /// <summary>
        /// The bounds named for the buffer dimension run from 1 to 0x10000, which is 65536.
        /// </summary>
        public static System.UInt32 RF_PARAM_MIN_BUFFER_DIM = ((System.UInt32)0x1);
        public static System.UInt32 RF_PARAM_MAX_BUFFER_DIM = ((System.UInt32)0x10000);
    }
}
