namespace BraroLin.Barcode
{
	/// <summary>
	/// Specifies the sound to be played after a barcode is read.
	/// </summary>
	public enum GoodReadSoundMode
	{
		/// <summary>
		/// No sound will played.
		/// </summary>
		Mute,
		/// <summary>
		/// The scanner's driver will play the default sound.
		/// </summary>
		/// <remarks>Some drivers (notably, Symbol's) do not respect the custom sound preference, and always play the default sound. For this reason, it's preferrable to use InternalWinBarcodeLibSound.</remarks>
		StandardTerminalSound,
		/// <summary>
		/// The scanner will play the custom sound.
		/// </summary>
		/// <remarks>If the scanner reports a read, but the sound doesn't play, the Custom Good Read Sound feature may not be available for this scanner.</remarks>
		InternalWinBarcodeLibSound,

		// Имена, под которыми тот же режим известен в адаптерах.
		On = StandardTerminalSound,
		/// <summary>
		/// These share the value of StandardTerminalSound, so a switch cannot list them as separate
		/// cases, and ToString on that value may return any of these names.
		/// </summary>
		Enabled = StandardTerminalSound,
		Normal = StandardTerminalSound,
		Default = StandardTerminalSound,
		Automatic = StandardTerminalSound
	}
}
