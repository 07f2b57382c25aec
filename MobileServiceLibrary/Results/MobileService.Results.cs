/*
 * Declares the WCF data contracts that the mobile service returns as operation results, each
 * bundling DTOs from the Dtos namespace with flags, counts or quantities. The grouping classes
 * ContractorGroups, NomenclatureGroups and NomenclatureOptions expose public fields, which
 * DataContractSerializer handles like the properties used elsewhere. Several results override
 * ToString to give a one-line summary. These summaries print "null" for missing members, wrap
 * nested objects in braces and join arrays with semicolons, so a caller can format them without
 * null checks of its own.
 */
using System;
using System.Linq;
using System.Runtime.Serialization;
using System.ServiceModel;
using BraroLin.IxbeNiaOnline.Common;

using BraroLin.IxbeNiaOnline.Mobile.MobileServiceLibrary.Dtos;

namespace BraroLin.IxbeNiaOnline.Mobile.MobileServiceLibrary.Results
{
    [DataContract]
	public class BarcodesOrSingleLine
	{
		[DataMember]
		public DocumentLineDto Line { get; set; }

		[DataMember]
		public decimal? Qty { get; set; }

		[DataMember]
		public PackageDto[] Packages { get; set; }

		[DataMember]
		public BarcodeAndQty[] BarcodeDetails { get; set; }

		/// <summary>
		/// Each barcode detail appears as text-qty, so details ("A", 2) and ("B", null) give
		/// "A-2;B-", with a null Qty formatting as empty. Each entry's Barcode must be non-null
		/// here. The triple braces in "{{{0}}}" emit literal braces around the line's own ToString.
		/// </summary>
		public override string ToString()
		{
			return string.Format("BarcodeDetails={0}, Line={1}, Packages={2}",
				BarcodeDetails != null ? string.Join(";", BarcodeDetails.Select(b => string.Format("{0}-{1}", b.Barcode.BarcodeText, b.Qty)))
					: "null",
				Line != null ? string.Format("{{{0}}}", Line) : "null",
				Packages != null ? string.Join(";", Packages.Select(p => p.Name)) : "null");
		}
	}

	[DataContract]
	public class BarcodeAndQty
	{
		[DataMember]
		public BarcodeDto Barcode { get; set; }

		[DataMember]
		public decimal? Qty { get; set; }
	}

	[DataContract]
	public class ContractorGroups
	{
		[DataMember]
		public ContractorGroupDto[] Groups;

		[DataMember]
		public ContractorDto[] Contractors;

		/// <summary>
		/// Prints only array lengths, e.g. "Groups=ContractorGroupDto[3], Contractors=null", never
		/// the elements.
		/// </summary>
		public override string ToString()
		{
			return string.Format("Groups={0}, Contractors={1}",
				Groups != null ? string.Format("ContractorGroupDto[{0}]", Groups.Length) : "null",
				Contractors != null ? string.Format("ContractorDto[{0}]", Contractors.Length) : "null");
		}
	}

	[DataContract]
	public class ContractsResult
	{
		[DataMember]
		public bool UseContracts { get; set; }

		[DataMember]
		public ContractDto[] Contracts { get; set; }
	}

	[DataContract]
	public class DiscrepancyLines : WatchableObject
	{
		[DataMember]
		public DocumentLineDto[] Lines { get; set; }

		[DataMember]
		public Guid? LastOperationId { get; set; }

		/// <summary>
		/// Offset, Limit, Reset and TotalDiscrepancyLineCount are IsRequired, so a message missing
		/// any of them fails to deserialize, while Lines and LastOperationId may be absent.
		/// </summary>
		[DataMember(IsRequired = true)]
		public int Offset { get; set; }

		[DataMember(IsRequired = true)]
		public int Limit { get; set; }

		[DataMember(IsRequired = true)]
		public bool Reset { get; set; }

		[DataMember(IsRequired = true)]
		public int TotalDiscrepancyLineCount { get; set; }
	}

	[DataContract]
    public class DocumentsResult
    {
        [DataMember]
        public int TotalDocumentCount { get; set; }

        [DataMember]
        public DocumentDto[] TopDocuments { get; set; }
    }

    [DataContract]
	public class FinishResult
	{
		[DataMember]
		public DocumentUserDto[] OtherUsers { get; set; }
	}

    [DataContract]
    public class GetSerialNumberNomenclatureResult
    {
		[DataMember]
		public NomenclatureDto Nomenclature { get; set; }

		[DataMember]
		public CharacteristicDto Characteristic { get; set; }

		[DataMember]
		public PackageDto Package { get; set; }

		public override string ToString()
		{
			// Nomenclature is wrapped in braces without a null check, so a missing nomenclature
			// prints as "{}" rather than "null".
			return string.Format("Nomenclature={{{0}}}, Characteristic={1}, Package={2}", 
				Nomenclature, Characteristic != null ? string.Format("{{{0}}}", Characteristic) : "null",
				Package != null ? string.Format("{{{0}}}", Package) : "null");
		}
    }

	[DataContract]
	public class LineInformation
	{
		[DataMember]
		public DocumentLineDto Line { get; set; }

		[DataMember]
		public BarcodeDto Barcode { get; set; }

		[DataMember]
		public PackageDto[] Packages { get; set; }

		public override string ToString()
		{
			// Here the barcode is shown by its quoted text rather than through the object's
			// ToString.
			return string.Format("Line={0}, Barcode={1}, Packages={2}",
				Line != null ? string.Format("{{{0}}}", Line) : "null",
				Barcode != null ? string.Format("\"{0}\"", Barcode.BarcodeText) : "null",
				Packages != null ? string.Join(";", Packages.Select(p => p.Name)) : "null"
			);
		}
	}

	[DataContract]
	public class NomenclatureAndBarcode
	{
		[DataMember]
		public NomenclatureDto Nomenclature { get; set; }

		[DataMember]
		public BarcodeDto Barcode { get; set; }

		[DataMember]
		public bool IsFoundByBarcode { get; set; }

		public override string ToString()
		{
			// The nomenclature is printed under the label Line. Barcode goes through the default
			// object ToString, since BarcodeDto does not override it, and so yields its type name.
			return string.Format("Line={0}, Barcode={1}, IsFoundByBarcode={2}", 
				Nomenclature != null ? string.Format("{{{0}}}", Nomenclature) : "null", 
				Barcode != null ? string.Format("{{{0}}}", Barcode) : "null", 
				IsFoundByBarcode);
		}
	}

	[DataContract]
	public class NomenclatureGroups
	{
		[DataMember]
		public NomenclatureGroupDto[] Groups;

		[DataMember]
		public NomenclatureAndBarcode[] Nomenclatures;

		public override string ToString()
		{
			// As in ContractorGroups, only the counts of each array are reported.
			return string.Format("Groups={0}, Nomenclatures={1}",
				Groups != null ? string.Format("NomenclatureGroupDto[{0}]", Groups.Length) : "null",
				Nomenclatures != null ? string.Format("NomenclatureAndBarcode[{0}]", Nomenclatures.Length) : "null");
		}
	}

	[DataContract]
	public class NomenclatureOptions
	{
		[DataMember]
		public CharacteristicDto[] Characteristics;

		[DataMember]
		public PackageDto[] Packages;

		[DataMember]
		public bool AllowNoCharacteristic;
	}

	[DataContract]
    public class PartnersResult
    {
		[DataMember]
		public bool UsePartners { get; set; }

		[DataMember]
		public PartnerDto[] Partners { get; set; }
    }

	[DataContract]
	public class PriceTagResult
	{
		[DataMember]
		public BarcodeDto Barcode { get; set; }

		[DataMember]
		public NomenclatureDto Nomenclature { get; set; }

		[DataMember]
		public CharacteristicDto Characteristic { get; set; }

		[DataMember]
		public PackageDto Package { get; set; }

		[DataMember]
		public PriceKindDto PriceKind { get; set; }

		/// <summary>
		/// Price is non-nullable, so it is always sent and is 0 when unset, whereas SecondPrice can
		/// be null.
		/// </summary>
		[DataMember]
		public decimal Price { get; set; }

		[DataMember]
		public decimal? SecondPrice { get; set; }
	}

	[DataContract]
	public class ServerInfoResult
	{
		[DataMember]
		public string HostName { get; set; }

		[DataMember]
		public string InfoBaseType { get; set; }
	}

	[DataContract]
    public class ShopsResult
    {
		[DataMember]
		public bool UseShops { get; set; }

		[DataMember]
		public ShopDto[] Shops { get; set; }
    }
}
