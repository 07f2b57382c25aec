/*
 * Passes each question about one symbology to the CK3X reader. Supported and Enabled are looked up
 * through the owner every time they are used, and Options always reads as none. Reading or writing
 * Enabled needs the owner to have been initialized, because it goes through the owner's reader by
 * reflection.
 */
using BraroLin.Barcode.HoneywellAdapter;

namespace BraroLin.Barcode.HoneywellAdapter
{
    internal class IntermecCk3XSymbology : ISymbology
    {
        private readonly IntermecCk3X _owner;
        private readonly Symbology _symbology;

        internal IntermecCk3XSymbology(IntermecCk3X pOwner, Symbology pSymbology)
        {
            _owner = pOwner;
            _symbology = pSymbology;
        }

        public bool Supported
        {
            get { return _owner.SupportsSymbology(_symbology); }
        }

        public bool Enabled
        {
            get { return _owner.IsSymbologyEnabled(_symbology); }
            set
            {
                _owner.EnableSymbology(_symbology, value);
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

    }
}
