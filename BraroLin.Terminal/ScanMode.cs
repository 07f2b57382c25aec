/*
 * Scan modes stored as bytes; Flash combines 0x0f and 0x10 into 0x1F, and SingleScan and
 * TriggerScan share AutoOff's 0.
 */
namespace BraroLin.Barcode
{
	public enum ScanMode : byte
	{
		AutoOff = 0x00, Continuous = 0x01, AutoPower = 0x02, Alternate = 0x03, Memory = 0x04, Repeat = 0x05, Laser = 0x06, Test = 0x07, Aiming = 0x08, Flash = 0x0f | 0x10,
		Async = 0x09, Raster = 0x0a, Dynamic = 0x0b, EnterAndRelease = 0x0c, AlwaysPeriodic = 0x0d,
		SingleScan = AutoOff, TriggerScan = AutoOff, ContinuousScan = Continuous
	}
}
