/*
 * Exposes a barcode DTO's text and the names of its nomenclature, characteristic and package as
 * flat read-only properties, together with an optional quantity.
 */
using BraroLin.TeldeLin.Mobile.Client.WebService;

namespace BraroLin.TeldeLin.Mobile.Client.Utilities
{
  public class BarcodeWrapper
  {
    public BarcodeDto Barcode { get; private set; }
    public string BarcodeText { get { return Barcode.BarcodeText; } }
    public string NomenclatureName { get { return Barcode.Nomenclature.Name; } }
    /// <summary>
    /// A missing characteristic becomes an empty string, while Nomenclature and Package are read
    /// without a null check.
    /// </summary>
    public string CharacteristicName { get { return Barcode.Characteristic == null ? string.Empty : Barcode.Characteristic.Name; } }
    public string PackageName { get { return Barcode.Package.Name; } }

    public decimal? Qty { get; private set; }


    public BarcodeWrapper(BarcodeAndQty barcodeAndQty)
    {
      Barcode = barcodeAndQty.Barcode;
      Qty = barcodeAndQty.Qty;
    }

    /// <summary>
    /// Qty stays null for a bare barcode.
    /// </summary>
    public BarcodeWrapper(BarcodeDto barcodeAndQty)
    {
      Barcode = barcodeAndQty;
    }
  }
}
