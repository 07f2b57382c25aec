/*
 * Defines the WCF data contracts that carry document headers, documents, barcodes, document users,
 * type names and EGAIS companies between the mobile service and its clients. DocumentHeaderDto is
 * the polymorphic root. The serializer asks its GetDerivedTypes method which concrete header
 * classes may appear, and each subclass reports its own DocumentType in code rather than on the
 * wire. DocumentDto adds a readable ToString, and EgaisCompanyDto compares instances by Code
 * alone.
 */
using System;
using System.Linq;
using System.Runtime.Serialization;
using System.ServiceModel;
using System.Reflection;

using BraroLin.IxbeNiaOnline.Common;
using BraroLin.IxbeNiaOnline.Mobile.MobileServiceLibrary.Dtos;
 
namespace BraroLin.IxbeNiaOnline.Mobile.MobileServiceLibrary.Dtos
{
	[DataContract]
	[KnownType("GetDerivedTypes")]
	public abstract class DocumentHeaderDto
	{
		[DataMember]
		public DateTime? Date
		{
			get;
			set;
		}

		[DataMember]
		public string Number
		{
			get;
			set;
		}

		/// <summary>
		/// Not a DataMember, so it is never serialized; the receiving side gets it from whichever
		/// concrete header class was deserialized.
		/// </summary>
		public abstract DocumentType DocumentType
		{
			get;
		}

		/// <summary>
		/// Called by DataContractSerializer through the KnownType attribute. It scans only the
		/// executing assembly for subclasses of DocumentHeaderDto that have DataContractAttribute
		/// declared directly on them, since inherit is false. A new header class must therefore
		/// live in this assembly and carry its own [DataContract], or it cannot be sent where a
		/// DocumentHeaderDto is expected.
		/// </summary>
		private static Type[] GetDerivedTypes()
		{
			return Assembly.GetExecutingAssembly().GetTypes()
				.Where((t) => t.IsSubclassOf(typeof(DocumentHeaderDto)))
				.Where((t) => t.GetCustomAttributes(
					typeof(DataContractAttribute), false).Any())
				.ToArray();
		}
	}
	[DataContract]
	public class AcceptanceDocumentHeaderDto : DocumentHeaderDto
	{
		[DataMember]
		public CompanyDto Company
		{
			get;
			set;
		}

		[DataMember]
		public PartnerDto Partner
		{
			get;
			set;
		}

		[DataMember]
		public ContractorDto Contractor
		{
			get;
			set;
		}

		[DataMember]
		public ContractDto Contract
		{
			get;
			set;
		}

		[DataMember]
		public ShopDto Shop
		{
			get;
			set;
		}

		[DataMember]
		public StorageDto Storage
		{
			get;
			set;
		}

		public override DocumentType DocumentType
		{
			get
			{
				return DocumentType.Acceptance;
			}
		}
	}

	[DataContract]
	public class BarcodeCollectionDocumentHeaderDto : DocumentHeaderDto
	{
		[DataMember]
		public DocumentTypeNameDto TypeName { get; set; }

		[DataMember]
		public string TableName { get; set; }

		public override DocumentType DocumentType
		{
			get
			{
				return DocumentType.BarcodeCollection;
			}
		}
	}

	[DataContract]
	public class BarcodeDto
	{
		/// <summary>
		/// IsRequired makes deserialization throw when this element is absent from the incoming
		/// message.
		/// </summary>
		[DataMember(IsRequired = true)]
		public string BarcodeText
		{
			get;
			set;
		}

		[DataMember]
		public BraroLin.IxbeNiaOnline.Mobile.MobileServiceLibrary.Dtos.NomenclatureDto Nomenclature
		{
			get;
			set;
		}

		[DataMember]
		public BraroLin.IxbeNiaOnline.Mobile.MobileServiceLibrary.Dtos.CharacteristicDto Characteristic
		{
			get;
			set;
		}

		[DataMember]
		public BraroLin.IxbeNiaOnline.Mobile.MobileServiceLibrary.Dtos.PackageDto Package
		{
			get;
			set;
		}
	}

	[DataContract]
	public class DocumentDto
	{
		[DataMember(IsRequired = true)]
		public Guid Id { get; set; }

		[DataMember]
		public DateTime Date { get; set; }

		[DataMember]
		public string Number { get; set; }

		[DataMember]
		public string Version { get; set; }

		[DataMember]
		public string TypeName { get; set; }

		[DataMember]
		public EgaisCompanyDto CargoSender { get; set; }

		[DataMember]
		public DocumentType DocumentType { get; set; }

		[DataMember]
		public bool AllowOverdelivery { get; set; }

		[DataMember]
		public DocumentFillMode? FillMode { get; set; }

		[DataMember]
		public string TableName { get; set; }

		[DataMember]
		public int LineCount { get; set; }

		[DataMember]
		public DocumentTypeNameDto TypeInfo { get; set; }

        /// <summary>
        /// With a TypeName the text gives type, number and date, e.g. TypeName "Order" and Number
        /// "15" give "Order № 15 от &lt;Date&gt;". Without one, the DocumentType enum name takes
        /// its place and Number is left out. Id, Version and LineCount are appended in both cases.
        /// </summary>
        public override string ToString()
        {
            string person;
            if (!String.IsNullOrEmpty(TypeName))
            {
                person = string.Format("{0} № {1} от {2}", TypeName, Number, Date);
            }
            else
            {
                person = string.Format("{0} от {1}", DocumentType, Date);
            }

            person += string.Format("; Id={0}, версия={1}, строк: {2}", Id, Version, LineCount);

            return person;
        }
	}

	[DataContract]
	public class DocumentUserDto
	{
		[DataMember]
		public UserDto User { get; set; }

		[DataMember]
		public DocumentUserStatus Status { get; set; }
	}

	[DataContract]
	public class DocumentTypeNameDto
	{
		[DataMember]
		public string TypeName { get; set; }

		[DataMember]
		public string DisplayName { get; set; }

		[DataMember]
		public bool CanCreate { get; set; }

		[DataMember]
		public bool CanModify { get; set; }

		[DataMember]
		public string[] TableNames { get; set; }
	}

	[DataContract]
	public class EgaisCompanyDto : IEquatable<EgaisCompanyDto>
	{
		[DataMember]
		public string Code { get; set; }

		[DataMember]
		public string Name { get; set; }

		[DataMember]
		public string FullName { get; set; }

		[DataMember]
		public string Version { get; set; }

		/// <summary>
		/// Only Code is compared, so companies with the same Code but different names or versions
		/// are equal, as are two with null Code; a null other gives false.
		/// </summary>
		public bool Equals(EgaisCompanyDto other)
		{
			return other != null &&
				this.Code == other.Code;
		}
	}
}
