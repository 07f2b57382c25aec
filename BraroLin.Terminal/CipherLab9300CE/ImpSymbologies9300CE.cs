/*
 * Per-symbology views for the 9300CE reader. The indexer builds a new ImpSymbology9300CE on each
 * lookup that holds only the reader and the symbology, so each Enabled access queries or sets the
 * driver through the reader. Options is fixed at None and ignores writes.
 */
namespace BraroLin.Barcode.CipherLab9300CE
{
	internal class ImpSymbologies9300CE : ISymbologies
	{
		internal ImpSymbologies9300CE(CPT9300CE Parent)
		{
			mobjParent = Parent;
		}
		private CPT9300CE mobjParent;

		public ISymbology this[Symbology index]
		{
			get { return new ImpSymbology9300CE(mobjParent, index); }
		}
	}

	internal class ImpSymbology9300CE : ISymbology
	{
		internal ImpSymbology9300CE(CPT9300CE Parent, Symbology Sym)
		{
			mobjParent = Parent;
			mSymbology = Sym;
		}
		private CPT9300CE mobjParent;
		private Symbology mSymbology;

		/// <summary>
		/// Lists the same fifteen symbologies that DoSymbologyEnabling handles; Enabled on any
		/// other value throws ArgumentException.
		/// </summary>
		public bool Supported
		{
			get
			{
				switch (mSymbology)
				{
					case Symbology.Code39:
					case Symbology.Code93:
					case Symbology.Code128:
					case Symbology.EAN8:
					case Symbology.EAN13:
					case Symbology.EAN128:
					case Symbology.UPC_A:
					case Symbology.UPC_E:
					case Symbology.RSS14:
					case Symbology.RSSLimited:
					case Symbology.RSSExpanded:
					case Symbology.Standard25:
					case Symbology.Interleaved25:
					case Symbology.Codabar:
					case Symbology.MSI:
						return true;
					default:
						return false;
				}
			}
		}

		public bool Enabled
		{
			get { return mobjParent.IsSymbologyEnabled(mSymbology); }
			set { mobjParent.EnableSymbology(mSymbology, value); }
		}

		public SymbologyFlags Options
		{
			get { return SymbologyFlags.None; }
			set {}
		}
	}
}
