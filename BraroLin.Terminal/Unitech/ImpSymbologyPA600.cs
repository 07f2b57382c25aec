/*
 * Exposes one symbology of the PA600 scanner through ISymbology. Whether it is supported comes
 * from a fixed list in this class. Its enabled state is read and written through the parent
 * Unitech object, and its options always read as None.
 */
namespace BraroLin.Barcode.Unitech
{
    internal class ImpSymbologyPA600 : ISymbology
    {
        private Unitech mobjParent;
        private Symbology mSymbology;

        internal ImpSymbologyPA600(Unitech Parent, Symbology Sym)
        {
            mobjParent = Parent;
            mSymbology = Sym;
        }

        /// <summary>
        /// Nineteen symbologies report true and all others false; this check does not call the
        /// parent.
        /// </summary>
        public bool Supported
        {
            get
            {
                switch (mSymbology)
                {
                    case Symbology.Code11:
                    case Symbology.Code39:
                    case Symbology.Code93:
                    case Symbology.Code128:
                    case Symbology.EAN8:
                    case Symbology.EAN13:
                    case Symbology.EAN128:
                    case Symbology.UPC_A:
                    case Symbology.UPC_E:
                    case Symbology.Code32:
                    case Symbology.Telepen:
                    case Symbology.Standard25:
                    case Symbology.Interleaved25:
                    case Symbology.Codabar:
                    case Symbology.MSI:
                    case Symbology.Plessey:
                    case Symbology.LabelCode:
                    case Symbology.DeltaCode:
                    case Symbology.BooklandEAN:
                        return true;
                    default:
                        return false;
                }
            }
        }

        /// <summary>
        /// Enabled goes to the parent even for a symbology that Supported reports as false.
        /// </summary>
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
                // The setter below discards its value, so this getter always reports None.
                return SymbologyFlags.None;
            }
            set
            {
                // эта функция для сканеров не работает, состояние флага выставляется командой AM для соответствующей функции
            }
        }
    }
}
