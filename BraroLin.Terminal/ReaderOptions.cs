/*
 * Reader capabilities checked through Supports. Values count up from SerialNumber = 1, so ScanMode
 * is 2 and Backlight 7, and the last line adds aliases.
 */
namespace BraroLin.Barcode
{
	public enum ReaderOptions
	{
		SerialNumber = 1, ScanMode, Vibrate, Symbologies, TimeOut, Led, Backlight, Config, ManualScanningResuming, BuzzerOnly, AlternateSerialNumber, SameBarcodeTimeout, Accelerometer,
		DefaultReader, USBFrIDConnection, USBFrIWRITEDataConnection, USBFrIDLIKEKeyboardEmulationAllMembers,
		LED = Led, PlayBuzzer = BuzzerOnly, SameBarcodeTimeOut = SameBarcodeTimeout, AccelerometerPresent = Accelerometer
	}
}
