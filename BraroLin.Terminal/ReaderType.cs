namespace BraroLin.Barcode
{
	/// <summary>
	/// Greatly defines the communication technique of barcode data from barcode scanner to the barcode library.
	/// </summary>
	public enum ReaderType
	{
		/// <summary>
		/// The barcode driver is unknwon.
		/// </summary>
		Unknown			= 0,
		/// <summary>
		/// The implementation depends on the terminal's manufacturer, and can be HIDScanner, SSIScanner, or CustomCEScanner.
		/// </summary>
		Default			= 1,
		/// <summary>
		/// Data read from the motorola scanner is received via RS232.
		/// </summary>
		Motorola_SSI_Scanner = 2,
		/// <summary>
		/// Data read from the bluetooth motorola scanner is received via RS232.
		/// </summary>
		Motorola_Bluetooth_SSI_Scanner = 3,
		/// <summary>
		/// The user selects the reader among those the terminal has.
		/// </summary>
		Auto = 4,
		/// <summary>
		/// The laser reader of the terminal.
		/// </summary>
		PDA_LASER = 5,
		/// <summary>
		/// The imager of the terminal.
		/// </summary>
		PDA_IMAGE = 6,
		/// <summary>
		/// Laser equals PDA_LASER (5). A switch cannot list both as separate cases, and ToString of
		/// 5 may return either name.
		/// </summary>
		Laser = PDA_LASER
	}
}
