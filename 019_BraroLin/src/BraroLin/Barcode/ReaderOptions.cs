namespace BraroLin.Barcode
{
	public enum ReaderOptions
	{
		SerialNumber = 1, ScanMode, Vibrate, Symbologies, TimeOut, Led, Backlight, Config, ManualScanningResuming, BuzzerOnly, AlternateSerialNumber, SameBarcodeTimeout, Accelerometer
	}
}
