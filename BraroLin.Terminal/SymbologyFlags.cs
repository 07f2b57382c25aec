namespace BraroLin.Barcode
{
	/// <include file='Documentation.xml' path='//member[@name="T:BraroLin.Barcode.SymbologyFlags"]/summary' />
	/// <remarks>
	/// <para>UNICODE and 933 ASCII are supported ON A PER BARCODE BASIS!</para>
	/// </remarks>
	[System.Flags]
	public enum SymbologyFlags
	{
		/// <include file='Documentation.xml' path='//member[@name="F:BraroLin.Barcode.SymbologyFlags.None"]/summary' />
		None = 0,
		/// <summary>
		/// Not relevant to Bookland EAN, ISSN EAN, UPC A or Maxicode<br />
		/// <b>Available on:</b> Code 128, UPC-E, UPC-A, UPC/EAN
		/// </summary>
		TwoDigitAddon = 0x1,
		/// <summary>
		/// Not valid with ISSN EAN, UPC E/A or Maxicode<br />
		/// <b>Available on:</b> Code 128, EAN‐128, EAN/UCC Composite, UPC‐A, UPC‐E, EAN/JAN
		/// </summary>
		FiveDigitAddon = 0x2,
		/// <summary>
		/// Mandatory with 2D/5D Addon of these symbologies<br />
		/// <b>Available on:</b> Code 128, EAN/UCC Composite, UPC-A, UPS-E, EAN/JAN
		/// </summary>
		AddonRequired = 0x4,
		/// <summary>
		/// Not valid with Codabar, Code 128, Code 32/Code 39 and Composite<br />
		/// <b>Available on:</b> Code 128, UPC‐E, UPC‐A, EAN/UCC Composite
		/// </summary>
		ConvertToEan13 = 0x8,
		/// <summary>
		/// Not valid with Code 128, EAN-128, EAN/UCC Composite, EAN13, EAN8<br />
		/// <b>Available on:</b> UPC‐E
		/// </summary>
		ConvertUpcEToUpcA = 0x10,
		/// <summary>
		/// Not valid with Maxicode<br />
		/// <b>Available on:</b> UPC‐E, UPC‐A, EAN/JAN
		/// </summary>
		TransmitSystemDigit = 0x20,
		/// <summary>
		/// Not relevant to Code 128, EAN-128, UPU FCC and Maxicode<br />
		/// <b>Available on:</b> Code 11, Code 32/Code 39, Code 93, UPC-E, UPC-A, EAN-JAN, MSI, I 2 of 5
		/// </summary>
		TransmitCheckDigit = 0x40,
		/// <summary>
		/// <b>Available on:</b> UPC-A (Symbol): transmit the preamble (system character and country code)
		/// </summary>
		P_UpcAa = 0x80,
		/// <summary>
		/// <b>Available on:</b> GS1 DataBar (Symbol): the reader turns off after its timeout
		/// </summary>
		IsDataBarTimeoutEnabled = 0x100,

		// Имена, под которыми те же флаги известны в адаптерах.
		Addenda2Digit = TwoDigitAddon,
		/// <summary>
		/// Each flag is one bit from 0x1 to 0x100, and flags combine with |. Each alias reuses its
		/// member's bit, so Addenda5Digit is FiveDigitAddon (0x2).
		/// </summary>
		Addenda5Digit = FiveDigitAddon,
		AddendaRequired = AddonRequired,
		/// <summary>
		/// ConvertToEAN is ConvertToEan13 (0x8).
		/// </summary>
		ConvertToEAN = ConvertToEan13,
		/// <summary>
		/// P_UpcEa is ConvertUpcEToUpcA (0x10), not P_UpcAa (0x80).
		/// </summary>
		P_UpcEa = ConvertUpcEToUpcA,
		SystemDigit = TransmitSystemDigit,
		/// <summary>
		/// SystemDigit and P_UpcEs are both 0x20.
		/// </summary>
		P_UpcEs = TransmitSystemDigit,
		/// <summary>
		/// SendChecksum, SendCheckCharacter and P_UpcEc are all 0x40. ToString of a combined value
		/// shows one name per bit, and which one is not defined.
		/// </summary>
		SendChecksum = TransmitCheckDigit,
		SendCheckCharacter = TransmitCheckDigit,
		P_UpcEc = TransmitCheckDigit
	}
}
