using System;
using System.Runtime.Serialization;

namespace BraroLin.IxbeNiaOnline.Mobile.MobileServiceLibrary.Dtos
{
	[DataContract]
	public class ContractDto
	{
		[DataMember(IsRequired = true)]
		public Guid Id { get; set; }

		[DataMember]
		public string Code { get; set; }

		[DataMember]
		public string Name { get; set; }

		[DataMember]
		public string Number { get; set; }

		/// <summary>
		/// Date is nullable, so a contract may arrive without one.
		/// </summary>
		[DataMember]
		public DateTime? Date { get; set; }
	}
}
