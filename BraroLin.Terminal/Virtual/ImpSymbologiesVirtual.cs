/*
 * Indexes the virtual scanner's symbologies, returning a fresh wrapper per lookup while the
 * enabled flags stay in the scanner.
 */
namespace BraroLin.Barcode.Virtual
{
	internal class ImpSymbologiesVirtual : ISymbologies
	{
		private VirtualScanner mobjParent;

		internal ImpSymbologiesVirtual(VirtualScanner Parent)
		{
			mobjParent = Parent;
		}

		public ISymbology this[Symbology index]
		{
			get { return new ImpSymbologyVirtual(mobjParent, index); }
		}
	}
}
