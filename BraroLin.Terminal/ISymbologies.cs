namespace BraroLin.Barcode
{
	/// <include file='Documentation.xml' path='//member[@name="T:BraroLin.Barcode.ISymbologies"]/summary' />
	public interface ISymbologies
	{
		/// <include file='Documentation.xml' path='//member[@name="P:BraroLin.Barcode.ISymbology.Item(BraroLin.Barcode.Symbology)"]/summary' />
		ISymbology this[Symbology index] { get; }
	}
}
