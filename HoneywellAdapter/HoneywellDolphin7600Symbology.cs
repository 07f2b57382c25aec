/*
 * Passes each question about one symbology to the owning Dolphin reader. Supported, Enabled and
 * its setter are worked out by the owner each time they are used. Options always reads as none.
 */
using HandHeldProducts.Embedded.Decoding;

namespace BraroLin.Barcode.HoneywellAdapter
{
   using HandHeldProducts.Embedded.Decoding;

   internal class HoneywellDolphin7600Symbology : ISymbology
   {
      private HoneywellDolphin7600 mOwner;
      private Symbology mSymbology;

      internal HoneywellDolphin7600Symbology(HoneywellDolphin7600 Owner, Symbology Symbology)
      {
         mOwner = Owner;
         mSymbology = Symbology;
      }

      /// <summary>
      /// Support depends on the device model as well as the mapping table, so the answer can differ
      /// from one terminal to another.
      /// </summary>
      public bool Supported
      {
         get { return mOwner.SupportsSymbology(mSymbology); }
      }

      /// <summary>
      /// Reading and writing go straight to the decoder. Both throw if the owner has no mapping for
      /// the symbology or the owner has not been initialized yet.
      /// </summary>
      public bool Enabled
      {
         get
         {
            return mOwner.IsSymbologyEnabled(mSymbology);
         }
         set
         {
            mOwner.EnableSymbology(mSymbology, value);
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
