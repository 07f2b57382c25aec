/*
 * Maps each ISymbologies lookup to a new LXESymbology for the owning LXE reader and the requested
 * symbology, keeping no other state.
 */
namespace BraroLin.Barcode.Honeywell
{
    internal class LXESymbologies : ISymbologies
    {
        private LXE _owner;

        internal LXESymbologies(LXE owner)
        {
            _owner = owner;
        }

        #region ISymbologies Members
        public ISymbology this[Symbology index]
        {
            get
            {
                return new LXESymbology(_owner, index);
            }
        }
        #endregion
    }
}
