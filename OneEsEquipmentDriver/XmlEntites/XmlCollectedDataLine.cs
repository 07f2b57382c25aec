using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace BraroLin.TeldeLin.OneEs.OneEsEquipmentDriver.XmlEntites
{
	/// <summary>
	/// Строка ТСД документа.
	/// </summary>
	[Serializable]
	public class XmlCollectedDataLine
	{
		/// <summary>
		/// Штрихкод.
		/// </summary>
		[XmlAttribute("BarCode")]
		public string Barcode { get; set; }

		/// <summary>
		/// Количество.
		/// </summary>
		[XmlAttribute]
		public decimal Quantity { get; set; }
	}

	/// <summary>
	/// Таблица с набранными данными.
	/// </summary>
	[Serializable]
	[XmlRoot(ElementName = "Table")]
	public class XmlCollectedDataTable
	{
		/// <summary>
		/// Строки ТСД документа.
		/// </summary>
		[XmlElement("Record")]
		public List<XmlCollectedDataLine> Records { get; set; }
	}
}
