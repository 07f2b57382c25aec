/*
 * Per-symbology view of support, on/off state and option flags.
 */
namespace BraroLin.Barcode
{
	public interface ISymbology
	{
		bool Supported { get; }
		bool Enabled { get; set; }
		SymbologyFlags Options { get; set; }
	}
}
