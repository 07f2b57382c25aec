namespace BraroLin.Barcode.Honeywell
{
    internal class ScanPalSymbologies : ISymbologies
    {
        private ScanPal _owner;

        internal ScanPalSymbologies(ScanPal owner)
        {
            _owner = owner;
        }

        #region ISymbologies Members
        /// <summary>
        /// A fresh wrapper is built on every lookup, and nothing is cached per symbology.
        /// </summary>
        public ISymbology this[Symbology index]
        {
            get
            {
                return new ScanPalSymbology(_owner, index);
            }
        }
        #endregion
    }
}
