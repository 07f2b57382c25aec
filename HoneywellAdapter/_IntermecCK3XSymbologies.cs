/*
 * Gives out per-symbology views of the CK3X reader. A new view bound to the owner is created for
 * each index.
 */
namespace BraroLin.Barcode.HoneywellAdapter
{
    internal class IntermecCk3XSymbologies : ISymbologies
    {
        private readonly IntermecCk3X _owner;
        internal IntermecCk3XSymbologies(IntermecCk3X pOwner)
        {
            _owner = pOwner;
        }

        public ISymbology this[Symbology symbology]
        {
            get
            {
                return new IntermecCk3XSymbology(_owner, symbology);
            }
        }
    }
}
