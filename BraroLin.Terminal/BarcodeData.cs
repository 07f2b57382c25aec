/*
 * Holds a fixed pair of barcode text and its symbology; the setters are private, and the symbology
 * defaults to Unknown when the reader does not report one.
 */
namespace BraroLin.Barcode
{
    /// <summary>
    /// Штриход и его тип
    /// </summary>
    public sealed class BarcodeData
    {
        public string Barcode { get; private set; }

        /// <summary>
        /// Тип
        /// </summary>
        public Symbology Symbology { get; private set; }

        public BarcodeData(string barcode)
            : this(barcode, Symbology.Unknown)
        {
        }

        public BarcodeData(string barcode, Symbology symbology)
        {
            Barcode = barcode;
            Symbology = symbology;
        }
    }
}
