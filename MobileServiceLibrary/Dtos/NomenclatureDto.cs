using System;
using System.Runtime.Serialization;

namespace BraroLin.IxbeNiaOnline.Mobile.MobileServiceLibrary.Dtos
{
	[DataContract]
	public class NomenclatureDto
	{
		/// <summary>
		/// Id is required on the wire. Any other member that is missing keeps its default value.
		/// </summary>
		[DataMember(IsRequired = true)]
		public Guid Id { get; set; }

		[DataMember]
		public string Code { get; set; }

		[DataMember]
		public string VendorCode { get; set; }

		[DataMember]
		public string Name { get; set; }

		[DataMember]
		public bool UsePackages { get; set; }

		[DataMember]
		public bool UseCharacteristics { get; set; }

		/// <summary>
		/// Whenever this is set, the image travels inline as bytes in every message that carries
		/// this nomenclature.
		/// </summary>
		[DataMember]
		public byte[] PreviewPicture { get; set; }

		[DataMember]
		public bool IsAlcohol { get; set; }

		[DataMember]
		public bool IsExcise { get; set; }

		[DataMember]
		public string AlcoholVendor { get; set; }

		[DataMember]
		public string[] AlcoholCodes { get; set; }

		[DataMember]
		public string AlcoholProof { get; set; }

		[DataMember]
		public decimal AlcoholVolume { get; set; }

		[DataMember]
		public string AlcoholType { get; set; }
	}
}
