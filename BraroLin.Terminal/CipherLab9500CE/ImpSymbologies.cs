/*
 * The indexer builds a new ImpSymbology9500CE on each lookup, bound to the shared reader; nothing
 * is cached between calls.
 */
namespace BraroLin.Barcode.CipherLab9500CE
{
	internal class ImpSymbologies9500CE : ISymbologies
	{
		private CPT9500CE mobjParent;

		internal ImpSymbologies9500CE( CPT9500CE Parent )
		{
			mobjParent = Parent;
		}

		#region ISymbologies Members

		public ISymbology this[Symbology index]
		{
			get
			{
				return new ImpSymbology9500CE( mobjParent, index );
			}
		}

		#endregion
	}
}
