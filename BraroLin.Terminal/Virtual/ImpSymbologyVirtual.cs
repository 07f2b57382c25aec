/*
 * Wraps one symbology of the virtual scanner; it always reports support, keeps no options, and
 * reads and writes its enabled flag in the parent scanner.
 */
namespace BraroLin.Barcode.Virtual
{
	internal class ImpSymbologyVirtual : ISymbology
	{
		#region Конструкторы
		private VirtualScanner mobjParent;
		private Symbology mSymbology;

		internal ImpSymbologyVirtual(VirtualScanner Parent, Symbology Sym)
		{
			mobjParent = Parent;
			mSymbology = Sym;
		}
		#endregion

		#region ISymbology Members

		public bool Supported
		{
			get { return true; }
		}

		public bool Enabled
		{
			get { return mobjParent.IsSymbologyEnabled(mSymbology); }
			set { mobjParent.EnableSymbology(mSymbology, value); }
		}

		public SymbologyFlags Options
		{
			// Options are fixed at None, and the setter discards any value.
			get { return SymbologyFlags.None; }
			set { }
		}

		#endregion
	}
}
