using System;
using System.Runtime.Serialization;

namespace BraroLin.IxbeNiaOnline.Mobile.MobileServiceLibrary.Dtos
{
	[DataContract]
	public class DocumentBoxDto
	{
		[DataMember(IsRequired = true)]
		public Guid Id { get; set; }

		[DataMember]
		public string BoxNumber { get; set; }

		/// <summary>
		/// Box count is a whole number, while bottle count is decimal and may be fractional.
		/// </summary>
		[DataMember]
		public int BoxesCount { get; set; }

		[DataMember]
		public decimal BottlesCount { get; set; }
	}
}
