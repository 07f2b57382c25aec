using System;
using System.Diagnostics.CodeAnalysis;

namespace BraroLin.Barcode
{
    /// <summary>
    /// If Symbology is EAN-128, RSS Expanded, QR, DataMatrix or unknown, try to parse GS1 barcode and transform it to HRI format.
    /// </summary>
    public class GS1HriTransformation : IBarcodeTransformation
    {
        /// <summary>
        /// Gets the name.
        /// </summary>
        /// <value>The name.</value>
        [SuppressMessage("Microsoft.Globalization", "CA1303:Do not pass literals as localized parameters", 
            MessageId = "BraroLin.Licensing.State.#System.String")]
        public string Name
        {
            get { return "GS1 HRI"; }
        }

        /// <summary>
        /// Transforms the barcode.
        /// </summary>
        /// <param name="data">Original barcode data and symbology.</param>
        /// <returns>Transformed barcode data and symbology.</returns>
        public BarcodeData TransformBarcode(BarcodeData data)
        {
            string barcodeText = data.Barcode;
            Symbology barcodeSymbology = data.Symbology;
            // "]C1" is the GS1-128 symbology identifier. It is removed for every symbology before
            // parsing.
            const string prefix = "]C1";
            if (barcodeText.StartsWith(prefix))
            {
                barcodeText = barcodeText.Substring(prefix.Length);
            }
            GS1 barcode = null;
            bool parsed = false;
            switch (barcodeSymbology)
            {
                case Symbology.EAN128:
                case Symbology.RSSExpanded:
                    parsed = GS1.TryParse(barcodeText, out barcode);
                    break;
                case Symbology.Unknown:
                case Symbology.QR:
                case Symbology.DataMatrix:
                    // These symbologies may hold plain text, so GS1 parsing is tried only when a
                    // group separator marks element strings.
                    if (barcodeText.IndexOf("\x1D", StringComparison.Ordinal) >= 0) // GS - group separator
                    {
                        parsed = GS1.TryParse(barcodeText, out barcode);
                    }
                    break;
            }
            if (parsed)
            {
                // The symbology is kept; only the text is replaced by its HRI form.
                barcodeText = barcode.ToString();
                BarcodeData res = new BarcodeData(barcodeText, barcodeSymbology);
                return res;
            }
            // Unparsed input returns the original object, so any "]C1" prefix is still present.
            return data;
        }
    }
}
