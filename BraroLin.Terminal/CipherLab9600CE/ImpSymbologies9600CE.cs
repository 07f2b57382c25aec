/*
 * Exposes per-symbology settings by creating a new ImpSymbology9600CE, bound to the parent
 * terminal, on each indexer access.
 */
namespace BraroLin.Barcode.CipherLab9600CE
{
	internal class ImpSymbologies9600CE : ISymbologies
	{
		CPT9600CE mobjParent;
		internal ImpSymbologies9600CE(CPT9600CE Parent)
		{
			mobjParent = Parent;
		}

		#region ISymbologies Members

		public ISymbology this[Symbology index]
		{
			get { return new ImpSymbology9600CE(mobjParent, index); }
		}

		#endregion
	}
}
