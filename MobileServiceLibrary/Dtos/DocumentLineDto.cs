using System;
using System.Runtime.Serialization;

namespace BraroLin.IxbeNiaOnline.Mobile.MobileServiceLibrary.Dtos
{
	/// <summary>
	/// Строка документа. Сравнивается по значению: отслеживание изменений строки сравнивает свежую строку с присланной.
	/// </summary>
	[DataContract]
	public class DocumentLineDto : WatchableObject, IEquatable<DocumentLineDto>
	{
		[DataMember]
		public int LineNumber { get; set; }

		[DataMember]
		public decimal GivenQty { get; set; }

		[DataMember]
		public decimal FactQty { get; set; }

		[DataMember]
		public NomenclatureDto Nomenclature { get; set; }

		[DataMember]
		public CharacteristicDto Characteristic { get; set; }

		[DataMember]
		public PackageDto Package { get; set; }

		/// <summary>
		/// Related objects match by Id only and their names are ignored. A missing reference equals
		/// only another missing reference.
		/// </summary>
		public bool Equals(DocumentLineDto other)
		{
			return other != null
				&& Id == other.Id
				&& LineNumber == other.LineNumber
				&& GivenQty == other.GivenQty
				&& FactQty == other.FactQty
				&& Nomenclature?.Id == other.Nomenclature?.Id
				&& Characteristic?.Id == other.Characteristic?.Id
				&& Package?.Id == other.Package?.Id;
		}

		public override bool Equals(object obj)
		{
			return Equals(obj as DocumentLineDto);
		}

		/// <summary>
		/// The hash uses a subset of the equality fields, so equal lines hash alike. Do not change
		/// Id or FactQty while a line is held in a hash set.
		/// </summary>
		public override int GetHashCode()
		{
			return Id.GetHashCode() ^ FactQty.GetHashCode();
		}

		public override string ToString()
		{
			return string.Format("Id={0}, №{1}, {2}, план={3}, факт={4}",
				Id, LineNumber, Nomenclature != null ? Nomenclature.Name : "null", GivenQty, FactQty);
		}
	}
}
