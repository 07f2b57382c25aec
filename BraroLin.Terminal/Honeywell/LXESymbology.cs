namespace BraroLin.Barcode.Honeywell
{
    /// <summary>
    /// Supported and Enabled cache nothing. Each access goes through the owner, so the result is
    /// the owner's answer at the moment of the call.
    /// </summary>
    internal class LXESymbology : ISymbology
    {
        private LXE _owner;
        private Symbology _symbology;

        internal LXESymbology(LXE owner, Symbology symbology)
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
