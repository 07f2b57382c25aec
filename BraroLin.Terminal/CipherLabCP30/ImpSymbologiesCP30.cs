/*
 * Each indexer access builds a new wrapper bound to the CP30 parent and the requested symbology;
 * nothing is cached.
 */
namespace BraroLin.Barcode.CipherLabCP30
{
	internal class ImpSymbologiesCP30 : ISymbologies
	{
		CP30 mobjParent = null;

		internal ImpSymbologiesCP30(CP30 Parent)
		{
			mobjParent = Parent;
		}

		public ISymbology this[Symbology index]
		{
			get { return new ImpSymbologyCP30(mobjParent, index); }
		}
	}
}
