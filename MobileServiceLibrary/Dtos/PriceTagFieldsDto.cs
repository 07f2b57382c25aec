/*
 * Carries the values printed on a price tag: nomenclature, characteristic, package, barcode, a
 * price and an optional second price. It can be built from a PriceTagResult by copying that
 * result's six matching values, and it goes to RenderPriceTagTemplate together with a template.
 */
using System.Runtime.Serialization;
using BraroLin.IxbeNiaOnline.Mobile.MobileServiceLibrary.Results;

namespace BraroLin.IxbeNiaOnline.Mobile.MobileServiceLibrary.Dtos
{
	[DataContract]
	public class PriceTagFieldsDto
	{
		[DataMember]
		public NomenclatureDto Nomenclature { get; set; }
		[DataMember]
		public CharacteristicDto Characteristic { get; set; }
		[DataMember]
		public PackageDto Package { get; set; }
		[DataMember]
		public BarcodeDto Barcode { get; set; }
		[DataMember(IsRequired = true)]
		public decimal Price { get; set; }
		/// <summary>
		/// IsRequired on a nullable member means the element must be present in the serialized
		/// data, but it may carry null when there is no second price.
		/// </summary>
		[DataMember(IsRequired = true)]
		public decimal? SecondPrice { get; set; }

		public PriceTagFieldsDto() {}

		/// <summary>
		/// Reads every value straight from priceTag, so a null priceTag throws a
		/// NullReferenceException before any property is set.
		/// </summary>
		public PriceTagFieldsDto(PriceTagResult priceTag) : this(priceTag.Nomenclature, priceTag.Characteristic, priceTag.Package, priceTag.Barcode, priceTag.Price, priceTag.SecondPrice) {}

		public PriceTagFieldsDto(NomenclatureDto nomenclature, CharacteristicDto characteristic, PackageDto package, BarcodeDto barcode, decimal price, decimal? secondPrice)
		{
			Barcode = barcode;
			Nomenclature = nomenclature;
			Characteristic = characteristic;
			Package = package;
			Price = price;
			SecondPrice = secondPrice;
		}
	}
}
