/*
 * Gives out per-symbology views of one Dolphin reader. Each index builds a new view tied to the
 * owning reader, so a view keeps no state of its own.
 */
using HandHeldProducts.Embedded.Decoding;

namespace BraroLin.Barcode.HoneywellAdapter
{
   using HandHeldProducts.Embedded.Decoding;

   internal class HoneywellDolphin7600Symbologies : ISymbologies
   {

      private HoneywellDolphin7600 mOwner;

      internal HoneywellDolphin7600Symbologies(HoneywellDolphin7600 Owner)
      {
         this.mOwner = Owner;
      }

      public ISymbology this[Symbology symbology]
      {
         get
         {
            return new HoneywellDolphin7600Symbology(this.mOwner, symbology);
         }
      }
   }
}
