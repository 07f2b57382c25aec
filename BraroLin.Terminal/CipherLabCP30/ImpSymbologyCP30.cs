/*
 * Wraps one symbology for a CP30 device. Support comes from a fixed list in this class, while
 * reading and setting the enabled state go straight to the parent object. The wrapper keeps only
 * the parent and symbology it was built with, so separate instances for the same symbology share
 * state through the parent.
 */
namespace BraroLin.Barcode.CipherLabCP30
{
	internal class ImpSymbologyCP30 : ISymbology
	{
		CP30 mobjParent = null;
		Symbology mSymbology;
		internal ImpSymbologyCP30(CP30 Parent, Symbology Sym)
		{
			mobjParent = Parent;
			mSymbology = Sym;
		}
		#region ISymbology Members

		public bool Supported
		{
			get
			{
				// Any symbology not named below falls to the default case and reports unsupported,
				// and the parent is not consulted.
				switch (mSymbology)
				{
					case Symbology.Code39: return true;
					case Symbology.Code93: return true;
					case Symbology.Code128: return true;
					case Symbology.EAN8: return true;
					case Symbology.EAN13: return true;
					case Symbology.EAN128: return true;
					case Symbology.UPC_A: return true;
					case Symbology.UPC_E: return true;
					case Symbology.RSS14: return true;
					case Symbology.RSSLimited: return true;
					case Symbology.RSSExpanded: return true;
					case Symbology.Standard25: return true;
					case Symbology.Interleaved25: return true;
					case Symbology.Codabar: return true;
					case Symbology.MSI: return true;
					default: return false;
				}
			}
		}

		public bool Enabled
		{
			get
			{
				return mobjParent.IsSymbologyEnabled(mSymbology);
			}
			set
			{
				mobjParent.EnableSymbology(mSymbology, value);
			}
		}

		public SymbologyFlags Options
		{
			get
			{
				return SymbologyFlags.None;
			}
			set
			{ }
		}

		#endregion
	}
}
