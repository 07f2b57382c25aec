using System;

namespace BraroLin.Barcode
{
	/// <include file='Documentation.xml' path='//member[@name="T:BraroLin.Barcode.IBarcodeProcessor"]/summary'/>
	public interface IBarcodeProcessor
	{
		/// <include file='Documentation.xml' path='//member[@name="M:BraroLin.Barcode.IBarcodeProcessor.BeginProcessBarcode(System.String,BraroLin.Barcode.Symbology)"]/summary'/>
		IAsyncResult BeginProcessBarcode(string barcode, Symbology symbology);
		/// <include file='Documentation.xml' path='//member[@name="M:BraroLin.Barcode.IBarcodeProcessor.BeginProcessBarcode(BraroLin.Barcode.BarcodeData)"]/summary'/>
		IAsyncResult BeginProcessBarcode(BarcodeData data);
		/// <include file='Documentation.xml' path='//member[@name="M:BraroLin.Barcode.IBarcodeProcessor.BeginProcessBarcode(System.String,BraroLin.Barcode.Symbology,System.Object,System.AsyncCallback)"]/summary'/>
		IAsyncResult BeginProcessBarcode(string barcode, Symbology symbology, object state, AsyncCallback callback);
		/// <include file='Documentation.xml' path='//member[@name="M:BraroLin.Barcode.IBarcodeProcessor.BeginProcessBarcode(BraroLin.Barcode.BarcodeData,System.Object,System.AsyncCallback)"]/summary'/>
		IAsyncResult BeginProcessBarcode(BarcodeData data, object state, AsyncCallback callback);
		/// <include file='Documentation.xml' path='//member[@name="M:BraroLin.Barcode.IBarcodeProcessor.EndProcessBarcode(System.IAsyncResult)"]/summary'/>
		void EndProcessBarcode(IAsyncResult ar);
		/// <include file='Documentation.xml' path='//member[@name="M:BraroLin.Barcode.IBarcodeProcessor.IsAutoResumeRequired"]/summary'/>
		bool IsAutoResumeRequired();
	}
}
