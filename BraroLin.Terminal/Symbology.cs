namespace BraroLin.Barcode
{
	/// <summary>
	/// Specifies the supported barcode symbologies.
	/// </summary>
	public enum Symbology
	{
		/// <summary>
		/// The symbology is not supported by this library.
		/// </summary>
		Unknown			= 0,					
		/// <summary>
		/// Specifies the Code 11 barcode symbology.<br />
		/// <b>Not currently supported.</b>
		/// </summary>
		Code11			= 0x01,
		/// <summary>
		/// Specifies the Code 39 barcode symbology.
		/// </summary>
		Code39,	
		/// <summary>
		/// Specifies the Code 93 barcode symbology.
		/// </summary>
		Code93,
		/// <summary>
		/// Specifies the Code 128 barcode symbology.
		/// </summary>
		Code128,
		/// <summary>
		/// Specifies the EAN-8 barcode symbology.
		/// </summary>
		EAN8,					
		/// <summary>
		/// Specifies the EAN-13 barcode symbology.
		/// </summary>
		EAN13,					
		/// <summary>
		/// Specifies the EAN 128 barcode symbology (formerly UCC).<br />
		/// <b>Not currently supported.</b>
		/// </summary>
		EAN128,
		/// <summary>
		/// Specifies the UPC-A barcode symbology.<br />
		/// <b>Not currently supported.</b>
		/// </summary>
		UPC_A,					
		/// <summary>
		/// Specifies the UPC-E barcode symbology.<br />
		/// <b>Not currently supported.</b>
		/// </summary>
		UPC_E,					
		/// <summary>
		/// Specifies the GS1 DataBar-14 barcode symbology (formerly RSS 14).
		/// </summary>
		RSS14,					
		/// <summary>
		/// Specifies the GS1 DataBar-Limited barcode symbology (formerly RSS Limited).
		/// </summary>
		RSSLimited,					
		/// <summary>
		/// Specifies the GS1 DataBar Expanded barcode symbology (formerly RSS Expanded).
		/// </summary>
		RSSExpanded,					
		/// <summary>
		/// Specifies the Code-32 symbology, Italian Pharmacode version.<br />
		/// <b>Not currently supported.</b>
		/// </summary>
		Code32,					
		/// <summary>
		/// Specifies the Code-32 symbology, Italian Pharmacode version.<br />
		/// This is an alias for Code32.<br />
		/// <b>Not currently supported.</b>
		/// </summary>
		Pharmacode = Code32,
		/// <summary>
		/// Specifies the Code-32 symbology, Italian Pharmacode version.<br />
		/// This is an alias for Code32.<br />
		/// <b>Not currently supported.</b>
		/// </summary>
		ItalianPharmacode = Code32,
		/// <summary>
		/// Specifies the Code-32 symbology, French Pharmacode (CIP128) version.
		/// </summary>
		FrenchPharmacode,
		/// <summary>
		/// Specifies the Telepen ASCII and Telepen Numeric Symbology.<br />
		/// <b>Not currently supported.</b>
		/// </summary>
		Telepen,				
		/// <summary>
		/// Specifies the Standard 2 of 5 barcode symbology (also known as Industrial 2 of 5).
		///<remarks><para> <b> Note:</b> "Standard" and "Industrial" are names for the same barcode. For more information, refer to Matrix
		/// 2 of 5 Symbology. </para><para> The mobject of "Standard" or "Industrial" in the name of Symbology is due to different countries
		/// using different names to refer to the same Symbology. </para></remarks>
		/// </summary>
		Standard25 = 0x10,					
		/// <summary>
		/// Specifies the Interleaved 2 of 5 barcode symbology.
		/// </summary>
		Interleaved25,				
		/// <summary>
		/// Specifies the Standard 2 of 5 barcode symbology (also known as Industrial 2 of 5).
		///<remarks><para> <b> Note:</b> "Standard" and "Industrial" are names for the same barcode. For more information, refer to Matrix
		/// 2 of 5 Symbology. </para><para> The mobject of "Standard" or "Industrial" in the name of Symbology is due to different countries
		/// using different names to refer to the same Symbology. </para></remarks>
		/// </summary>
		Industrial25 = Standard25,
		/// <summary>
		/// Specifies the Codabar barcode symbology.
		/// </summary>
		Codabar = 0x12,
		/// <summary>
		/// Specifies the MSI barcode symbology.<br />
		/// This barcode is also known as MSI Plessey.<br />
		/// <b>Not currently supported.</b>
		/// </summary>
		MSI,					
		/// <summary>
		/// Specifies the Plessey barcode symbology.<br />
		/// <b>Not currently supported.</b>
		/// </summary>
		Plessey,					
		/// <summary>
		/// Specifies the Label-code variant of Code 32.<br />
		/// <b>Not currently supported.</b>
		/// </summary>
		LabelCode,					
		/// <summary>
		/// Specifies the Delta Code variant of Code 32.<br />
		/// <b>Not currently supported.</b>
		/// </summary>
		DeltaCode,				
		/// <summary>
		/// Specifies the Bookland EAN barcode symbology.
		/// </summary>
		BooklandEAN,
		/// <summary>
		/// Specifies the IATA 2 of 5 barcode symbology.
		/// </summary>
		IATA2of5,
		/// <summary>
		/// Specifies the Trioptic Code 39 barcode symbology.
		/// </summary>
		Trioptic,
		/// <summary>
		/// Specifies the EAN 2-digit add-on.
		/// </summary>
		EAN2,
		/// <summary>
		/// Specifies the UPC-A barcode with a 2 or 5 digit add-on.
		/// </summary>
		UPCA_Addon,
		/// <summary>
		/// Specifies the UPC-E barcode with a 2 or 5 digit add-on.
		/// </summary>
		UPCE_Addon,
		/// <summary>
		/// Specifies the Codablock barcode symbology.
		/// </summary>
		Codablock,
		/// <summary>
		/// Specifies the GS1 Composite barcode symbology.
		/// </summary>
		CompositeCode,
		/// <summary>
		/// Specifies the QR Code barcode symbology.<br />
		/// <b>Not currently supported.</b>
		/// </summary>
		QR = 0x64,
		/// <summary>
		/// Specifies the Data Matrix barcode symbology.
		/// </summary>
		DataMatrix,
		/// <summary>
		/// Specifies the Aztec barcode symbology.
		/// </summary>
		Aztec,
		/// <summary>
		/// Specifies the Maxicode barcode symbology.
		/// </summary>
		Maxicode,
		/// <summary>
		/// Specifies the PDF417 barcode symbology.
		/// </summary>
		Pdf417,
		/// <summary>
		/// Specifies the Maximum Value of all enumeration items.
		/// </summary>
		MaximumValue = Pdf417,

		// Имена, под которыми те же символики известны в адаптерах и клиенте.
		None = Unknown,
		/// <summary>
		/// Main values: Unknown 0, Code11 1 up to Code32 13. FrenchPharmacode is 14 because it
		/// follows the Code32 aliases, and Telepen is 15. Standard25 is 0x10 = 16, Interleaved25
		/// 17, Codabar 0x12 = 18 up to CompositeCode 30, and QR 0x64 = 100 up to Pdf417 104.
		/// </summary>
		Undefined = Unknown,
		/// <summary>
		/// Every alias below shares the number of the member it names. ToString on such a value
		/// returns one of its names, and which one is not defined.
		/// </summary>
		Ean8 = EAN8,
		/// <summary>
		/// Each alias needs its explicit "= member". A bare name after Undefined would take the
		/// next value, 1, which is Code11.
		/// </summary>
		UPCEAN8 = EAN8,
		Ean13 = EAN13,
		UPCEAN13 = EAN13,
		Ean128 = EAN128,
		/// <summary>
		/// Gs1_128, GS1128 and UCCEAN128 are all EAN128 (7).
		/// </summary>
		Gs1_128 = EAN128,
		GS1128 = EAN128,
		UCCEAN128 = EAN128,
		UPCA = UPC_A,
		/// <summary>
		/// UPCEAN maps to UPC_A (8), not to EAN13.
		/// </summary>
		UPCEAN = UPC_A,
		UPCE = UPC_E,
		/// <summary>
		/// RSS, GS1DataBar, GS1DataBarOmni and the stacked omnidirectional name are all RSS14 (10),
		/// so this enum cannot tell stacked from plain DataBar.
		/// </summary>
		RSS = RSS14,
		GS1DataBar = RSS14,
		GS1DataBarOmni = RSS14,
		GS1DataBar14StackedOmnidirectional = RSS14,
		GS1DataBarLtd = RSSLimited,
		RSS_Limited = RSSLimited,
		GS1DataBarExp = RSSExpanded,
		RSS_Expanded = RSSExpanded,
		/// <summary>
		/// Code2of5 and Industrial2of5 are 16, the same as Standard25 and Industrial25.
		/// </summary>
		Code2of5 = Standard25,
		Industrial2of5 = Standard25,
		Interleaved2of5 = Interleaved25,
		Interleaved2OF5 = Interleaved25,
		Code25InterLeaved = Interleaved25,
		I2of5 = Interleaved25,
		IATA2OF5 = IATA2of5,
		Code25IATA = IATA2of5,
		/// <summary>
		/// MSIPlessey is MSI (19), which is separate from Plessey (20).
		/// </summary>
		MSIPlessey = MSI,
		Bookland = BooklandEAN,
		BooklandEan = BooklandEAN,
		QRCode = QR,
		/// <summary>
		/// C# names are case-sensitive, so Datamatrix and DataMatrix can coexist; both are 101.
		/// </summary>
		DmCode = DataMatrix,
		Datamatrix = DataMatrix,
		/// <summary>
		/// PDF417, Pdf417 and MaximumValue are all 104. A member added after Pdf417 needs
		/// MaximumValue moved as well.
		/// </summary>
		PDF417 = Pdf417
	}
}
