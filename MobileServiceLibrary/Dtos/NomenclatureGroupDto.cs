using System;
using System.Runtime.Serialization;

namespace BraroLin.IxbeNiaOnline.Mobile.MobileServiceLibrary.Dtos
{
	[DataContract]
	public class NomenclatureGroupDto
	{
		/// <summary>
		/// Only Id is required, so a group without a Name still deserializes.
		/// </summary>
		[DataMember(IsRequired = true)]
		public Guid Id { get; set; }

		[DataMember]
		public string Name { get; set; }
	}
}
