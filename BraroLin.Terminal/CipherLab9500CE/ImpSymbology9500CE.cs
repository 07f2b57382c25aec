/*
 * Represents one symbology of the 9500CE reader through the ISymbology interface. Supported
 * answers from a fixed list without touching the reader. Enabled reads and writes the native
 * settings through the parent's IsSymbologyEnabled and EnableSymbology, which throw
 * ArgumentException for any symbology outside that same list. Options always reports None and
 * ignores assignments.
 */
namespace BraroLin.Barcode.CipherLab9500CE
{
	internal class ImpSymbology9500CE : ISymbology
	{
		private CPT9500CE mobjParent;
		private Symbology mSymbology;

		internal ImpSymbology9500CE( CPT9500CE Parent, Symbology Sym )
		{
			mobjParent = Parent;
			mSymbology = Sym;
		}

		#region ISymbology Members

		public bool Supported
		{
			get
			{
				switch( mSymbology )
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
					case Symbology.Code32:
					case Symbology.FrenchPharmacode:
					case Symbology.Telepen:
					case Symbology.Standard25:
					case Symbology.Interleaved25:
					case Symbology.Codabar:
					case Symbology.MSI:
					case Symbology.Plessey:
						return true;
					default:
						return false;
				}
			}
		}

		public bool Enabled
		{
			get
			{
				return mobjParent.IsSymbologyEnabled( mSymbology );
			}
			set
			{
				mobjParent.EnableSymbology( mSymbology, value );
			}
		}

		public SymbologyFlags Options
		{
			get
			{
                return SymbologyFlags.None;
			}
			set
			{
			}
		}

		#endregion

	}
}
