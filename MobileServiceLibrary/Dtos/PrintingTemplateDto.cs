/*
 * Describes one printing template: its id and name, its size in the given MeasureUnit, and the
 * printer type and language it targets. GetPrintingTemplates returns these, and
 * RenderPriceTagTemplate takes one back as its description.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using BraroLin.TeldeLin.Common.MobilePrinting.Templates;

namespace BraroLin.IxbeNiaOnline.Mobile.MobileServiceLibrary.Dtos
{
	[DataContract]
	public class PrintingTemplateDto
	{
		[DataMember]
		public string Id { get; set; }
		[DataMember]
		public string Name { get; set; }
		[DataMember]
		public double Width { get; set; }
		[DataMember]
		public double Height { get; set; }
		[DataMember]
		public MeasureUnit Unit { get; set; }
		[DataMember]
		public PrinterType PrinterType { get; set; }
		[DataMember]
		public PrinterLanguage PrinterLanguage { get; set; }
		/// <summary>
		/// Not required, so it stays null when the sender omits it.
		/// </summary>
		[DataMember]
		public Dictionary<string, string> Properties { get; set; }

		public PrintingTemplateDto() {}
	}
}
