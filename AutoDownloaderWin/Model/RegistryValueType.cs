namespace BraroLin.Installation.AutoDownloaderWin.Model
{
	/// <summary>
	/// Тип значения реестра в элементе registrySet.
	/// </summary>
	internal enum RegistryValueType
	{
		String,
		/// <summary>
		/// The value text is parsed with int.Parse, so it must fit a signed 32-bit integer.
		/// </summary>
		DWord
	}
}
