namespace BraroLin.Barcode
{
	/// <summary>
	/// Hri is 0, so an unset GS1Mode field defaults to HRI conversion.
	/// </summary>
	public enum GS1Mode
	{
		/// <summary>
		/// Converts ]C1 data to the Human Readable Interpretation (HRI). HRIs indicate autoid numbers by following the "(AI)" with the data. These numbers are ASCII capable only.
		/// For the following examples, "]C1091234512345123450307" serves as the input AIM symbology identifier "]C1" followed by 23 ASCII 1D printable characters. The default of "(GS)"
		/// represents the NUL character and is displayed when using the RESULT command.<br />
		/// <br />
		/// 1.	Output cannot use the 8 bit ISO character set, use TwinByte or UNICODE output instead.
		/// </summary>
		Hri = 0,
		GS = 1
	}
}
