/*
 * Adapts one symbology of the PM owner to the ISymbology interface without caching anything.
 * Supported and Enabled forward each call to the owner's IsSymbologySupported, IsSymbologyEnabled
 * and EnableSymbology with the stored symbology. Options always reports None and ignores
 * assignments.
 */
namespace BraroLin.Barcode.PointMobile
{
    class PointMobileSymbology : ISymbology
    {
        private PM _owner;
        private Symbology _symbology;

        internal PointMobileSymbology(PM owner, Symbology symbology)
        {
            _owner = owner;
            _symbology = symbology;
        }

        public bool Supported
        {
            get
            {
                return _owner.IsSymbologySupported(_symbology);
            }
        }

        public bool Enabled
        {
            get
            {
                return _owner.IsSymbologyEnabled(_symbology);
            }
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
