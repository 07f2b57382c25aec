using System;
using BraroLin.TeldeLin.Server.OneEsInterop;

namespace BraroLin.IxbeNiaOnline.Server.Model.Entities
{
    /// <summary>
    /// Штрихкод номенклатуры (с характеристикой и упаковкой).
    /// </summary>
    internal class Barcode
    {
        public String BarcodeText { get; set; }
        public Nomenclature Nomenclature { get; set; }
        public Characteristic Characteristic { get; set; }
        public Package Package { get; set; }

        /// <summary>
        /// Only the barcode text is copied; Nomenclature, Characteristic and Package stay null
        /// until set by the caller.
        /// </summary>
        public Barcode(BarcodeRecord oneEsBarcode)
        {
            this.BarcodeText = oneEsBarcode.Barcode;
        }

        public override String ToString()
        {
            // Null references format as empty parts.
            return String.Format("{0}: {1}, {2}, {3}", this.BarcodeText, this.Nomenclature, this.Characteristic, this.Package);
        }
    }
}
