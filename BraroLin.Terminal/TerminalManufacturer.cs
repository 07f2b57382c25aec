/*
 * Terminal vendors with fixed numeric codes; the 9300CE reader reports CipherLab, value 2.
 */
namespace BraroLin.Barcode
{
	public enum TerminalManufacturer
	{
		Unknown				= 0,
		VirtualScanner		= 1,
		CipherLab			= 2,
		Unitech				= 3,
		Velrara			= 4,
		Metrologic			= 5,
		Symbol				= 6,
		Honeywell			= 7,
		Bluebird			= 8,
		Casio				= 9,
		PointMobile			= 10,
		M3Mobile			= 11,
		MobileBase			= 12
	}
}
