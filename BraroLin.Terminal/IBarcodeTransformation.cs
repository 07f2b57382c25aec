namespace BraroLin.Barcode
{
	/// <include file='Documentation.xml' path='//member[@name="T:BraroLin.Barcode.IBarcodeTransformation"]/summary'/>
	public interface IBarcodeTransformation
	{
		/// <include file='Documentation.xml' path='//member[@name="P:BraroLin.Barcode.IBarcodeTransformation.Name"]/summary'/>
		string Name { get; }
		/// <include file='Documentation.xml' path='//member[@name="M:BraroLin.Barcode.IBarcodeTransformation.TransformBarcode(BraroLin.Barcode.BarcodeData)"]/summary'/>
		BarcodeData TransformBarcode(BarcodeData data);
	}
}
