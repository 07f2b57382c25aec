using System;
using System.Runtime.Serialization;

namespace BraroLin.IxbeNiaOnline.Mobile.MobileServiceLibrary.Dtos
{
	[DataContract]
	public class PackageDto
	{
		[DataMember(IsRequired = true)]
		public Guid Id { get; set; }

		[DataMember]
		public string Name { get; set; }

		[DataMember]
		public decimal CoefficientInBaseUnits { get; set; }

		/// <summary>
		/// Unit nests another package. The serializer cannot write a chain that loops back to this
		/// package.
		/// </summary>
		[DataMember]
		public PackageDto Unit { get; set; }
	}
}
