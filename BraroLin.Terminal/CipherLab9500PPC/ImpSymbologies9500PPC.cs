/*
 * Each index lookup builds a new wrapper bound to the same parent reader, so no per-symbology
 * state is kept here.
 */
namespace BraroLin.Barcode.CipherLab9500PPC {
  class ImpSymbologies9500PPC : ISymbologies {
    #region Конструктор
    CPT9500PPC mobjParent;
    internal ImpSymbologies9500PPC( CPT9500PPC Parent ) {
      mobjParent = Parent;
    }
    #endregion

    #region ISymbologies Members
    public ISymbology this[Symbology index] {
      get { return new ImpSymbology9500PPC( mobjParent, index );}
    }

    #endregion
  }
}
