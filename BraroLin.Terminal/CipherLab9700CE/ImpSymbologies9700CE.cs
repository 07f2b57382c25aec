/*
 * Exposes per-symbology settings of a CPT9700CE reader through the ISymbologies indexer. Each
 * lookup builds a small ImpSymbology9700CE that holds only the parent and the symbology. Nothing
 * is cached here, so every Enabled read or write goes straight to the parent reader.
 */
namespace BraroLin.Barcode.CipherLab9700CE
{
    internal class ImpSymbologies9700CE : ISymbologies
    {
        private readonly CPT9700CE _parent;

        internal ImpSymbologies9700CE(CPT9700CE pParent)
        {
            _parent = pParent;
        }

        #region ISymbologies Members

        public ISymbology this[Symbology index]
        {
            // A new wrapper is created on each indexer access, so two lookups of the same
            // symbology give distinct objects.
            get { return new ImpSymbology9700CE(_parent, index); }
        }

        #endregion

        #region Nested type: ImpSymbology9700CE

        private class ImpSymbology9700CE : ISymbology
        {
            private readonly CPT9700CE _parent;
            private readonly Symbology _symbology;

            internal ImpSymbology9700CE(CPT9700CE pParent, Symbology pSym)
            {
                _parent = pParent;
                _symbology = pSym;
            }

            #region ISymbology Members

            public bool Supported
            {
                get
                {
                    // Support is decided from a fixed list of 15 symbologies without asking the
                    // device; any other value reports false.
                    switch (_symbology)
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
                get { return _parent.IsSymbologyEnabled(_symbology); }
                set { _parent.EnableSymbology(_symbology, value); }
            }

            public SymbologyFlags Options
            {
                // Per-symbology options are not exposed: the getter always reports None and
                // assignments are discarded.
                get { return SymbologyFlags.None; }
                set { }
            }

            #endregion

        }

        #endregion

    }
}
