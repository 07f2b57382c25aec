/*
 * Converts model entities into DTOs from the mobile service library, and converts incoming
 * document-header DTOs back into model header entities. The ToDto extension methods build on each
 * other: a barcode, contractor, document, document line, search item or session converts the
 * entities it references by calling the matching ToDto overload. Where a reference may be absent,
 * the call is null-conditional. Conversions that need server context take Settings (document type
 * info, server version) or OnlineModel (pictures, entity lookups by id). ToTimeTransitionDate
 * separately turns a SystemTime transition into a recurring or an absolute date.
 */
namespace BraroLin.IxbeNiaOnline.Server.WebService.Mobile;

using System;
using System.Linq;
using BraroLin.IxbeNiaOnline.Server.Model.Exceptions;
using BraroLin.IxbeNiaOnline.Common;
using BraroLin.IxbeNiaOnline.Common.Tools;
using BraroLin.IxbeNiaOnline.Mobile.MobileServiceLibrary.Dtos;
using BraroLin.IxbeNiaOnline.Mobile.MobileServiceLibrary.Results;
using BraroLin.IxbeNiaOnline.Server.Model;
using BraroLin.IxbeNiaOnline.Server.Model.Entities;
using BraroLin.IxbeNiaOnline.Server.Utilities;
using OnlineModel = BraroLin.IxbeNiaOnline.Server.Model.OnlineModel;

internal static class DtoConverter
{
    /// <summary>
    /// Each nested reference (nomenclature, characteristic, package) may be null and then stays
    /// null in the DTO. Otherwise it is converted with the default ToDto overload, so the
    /// nomenclature carries no preview picture and the package carries its unit.
    /// </summary>
    public static BarcodeDto ToDto(this Barcode barcode)
    {
        return new BarcodeDto
        {
            BarcodeText = barcode.BarcodeText,
            Nomenclature = barcode.Nomenclature?.ToDto(),
            Characteristic = barcode.Characteristic?.ToDto(),
            Package = barcode.Package?.ToDto(),
        };
    }

    public static CharacteristicDto ToDto(this Characteristic characteristic)
    {
        return new CharacteristicDto
        {
            Id = characteristic.Id,
            Name = characteristic.Name,
        };
    }

    public static CompanyDto ToDto(this Company company)
    {
        return new CompanyDto
        {
            Id = company.Id,
            Code = company.Code,
            Name = company.Name,
            INN = company.INN,
        };
    }

    public static EgaisCompanyDto ToDto(this EgaisCompany egaisCompany)
    {
        return new EgaisCompanyDto
        {
            Code = egaisCompany.Code,
            Name = egaisCompany.Name,
            FullName = egaisCompany.FullName,
            Version = egaisCompany.Version,
        };
    }
    
    public static ContractDto ToDto(this Contract contract)
    {
        return new ContractDto
        {
            Id = contract.Id,
            Code = contract.Code,
            Name = contract.Name,
            Number = contract.Number,
            Date = contract.Date,
        };
    }

    public static PartnerDto ToDto(this Partner partner)
    {
        return new PartnerDto
        {
            Id = partner.Id,
            Code = partner.Code,
            Name = partner.Name,
        };
    }

    /// <summary>
    /// The partner is optional and is converted only when present. The other fields are copied as
    /// they are.
    /// </summary>
    public static ContractorDto ToDto(this Contractor contractor)
    {
        return new ContractorDto
        {
            Id = contractor.Id,
            Code = contractor.Code,
            Name = contractor.Name,
            INN = contractor.INN,
            Partner = contractor.Partner?.ToDto(),
        };
    }

    public static ContractorGroupDto ToDto(this ContractorGroup group)
    {
        return new ContractorGroupDto
        {
            Id = group.Id,
            Code = group.Code,
            Name = group.Name,
        };
    }

    /// <summary>
    /// LineCount is computed by the document's GetLineCount when the DTO is built, not copied from
    /// a field. TypeInfo is looked up in settings by both the document type and its type name, and
    /// it is null when that lookup returns null. The cargo sender is optional.
    /// </summary>
    public static DocumentDto ToDto(this Document document, Settings settings)
    {
        var documentDto = new DocumentDto
        {
            Id = document.Id,
            Date = document.Date,
            Number = document.Number,
            Version = document.Version,
            TypeName = document.TypeName,
            DocumentType = document.DocumentType,
            AllowOverdelivery = document.AllowOverdelivery,
            FillMode = document.FillMode,
            TableName = document.TableName,
            LineCount = document.GetLineCount(),
            TypeInfo = settings.GetDocumentTypeName(document.DocumentType, document.TypeName)?.ToDto(),
            CargoSender = document.CargoSender?.ToDto(),
        };
        return documentDto;
    }

    /// <summary>
    /// The boolean OnHold flag becomes a two-value status: true gives OnHold and false gives
    /// Normal. The user reference is dereferenced without a null check, so it must be set.
    /// </summary>
    public static DocumentUserDto ToDto(this DocumentUser documentUser)
    {
        return new DocumentUserDto
        {
            User = documentUser.User.ToDto(),
            Status = documentUser.OnHold
                ? DocumentUserStatus.OnHold
                : DocumentUserStatus.Normal,
        };
    }

    /// <summary>
    /// Quantity and QuantityFact are exposed as GivenQty and FactQty. Only the characteristic is
    /// null-checked, so every line passed in must have a nomenclature and a package. The package is
    /// converted with its unit.
    /// </summary>
    public static DocumentLineDto ToDto(this DocumentLine line)
    {
        return new DocumentLineDto()
        {
            Id = line.Id,
            LineNumber = line.LineNumber,
            GivenQty = line.Quantity,
            FactQty = line.QuantityFact,
            Nomenclature = line.Nomenclature.ToDto(),
            Characteristic = line.Characteristic?.ToDto(),
            Package = line.Package.ToDto(),
        };
    }

    /// <summary>
    /// A preview picture is requested from the model only when withPreviewPicture is true and a
    /// model is supplied. For example, ToDto(true, null) and ToDto(false, model) both leave
    /// PreviewPicture null without calling the model. The alcohol-related fields are copied
    /// unchanged.
    /// </summary>
    public static NomenclatureDto ToDto(this Nomenclature nomenclature, bool withPreviewPicture = false, OnlineModel model = null)
    {
        return new NomenclatureDto
        {
            Id = nomenclature.Id,
            Code = nomenclature.Code,
            VendorCode = nomenclature.VendorCode,
            Name = nomenclature.Name,
            UsePackages = nomenclature.UsePackages,
            UseCharacteristics = nomenclature.UseCharacteristics,
            PreviewPicture = withPreviewPicture
                ? model?.GetNomenclaturePicture(nomenclature, PictureSize.Preview)
                : null,
            IsAlcohol = nomenclature.IsAlcohol,
            IsExcise = nomenclature.IsExcise,
            AlcoholVendor = nomenclature.AlcoholVendor,
            AlcoholCodes = nomenclature.AlcoholCodes,
            AlcoholProof = nomenclature.AlcoholProof,
            AlcoholVolume = nomenclature.AlcoholVolume,
            AlcoholType = nomenclature.AlcoholType,
        };
    }

    /// <summary>
    /// The picture flag and model are passed through to the nomenclature conversion. The barcode is
    /// optional, and IsFoundByBarcode records how the search matched the item.
    /// </summary>
    public static NomenclatureAndBarcode ToDto(this NomenclatureSearchItem item, bool withPreviewPicture, OnlineModel model)
    {
        return new NomenclatureAndBarcode
        {
            Nomenclature = item.Nomenclature.ToDto(withPreviewPicture, model),
            Barcode = item.Barcode?.ToDto(),
            IsFoundByBarcode = item.IsFoundByBarcode,
        };
    }

    public static NomenclatureGroupDto ToDto(this NomenclatureGroup group)
    {
        return new NomenclatureGroupDto
        {
            Id = group.Id,
            Name = group.Name,
        };
    }

    /// <summary>
    /// Default overload: it includes the unit, which lets nested conversions such as barcode and
    /// document line carry unit information.
    /// </summary>
    public static PackageDto ToDto(this Package package)
    {
        return ToDto(package, withUnit: true);
    }

    /// <summary>
    /// The Unit field recurses into the package's own unit. The nested call includes a further unit
    /// only when the unit is a different object from the package, which stops the recursion once a
    /// package is its own unit. For example, a package whose Unit is a base package whose Unit is
    /// itself gives package → base (withUnit true) → base again (withUnit false, Unit null). With
    /// withUnit false, Unit is null at once.
    /// </summary>
    public static PackageDto ToDto(this Package package, bool withUnit)
    {
        return new PackageDto
        {
            Id = package.Id,
            Name = package.Name,
            CoefficientInBaseUnits = package.CoefficientInBaseUnits,
            Unit = withUnit ? package.Unit.ToDto(withUnit: package.Unit != package) : null
        };
    }

    public static PriceKindDto ToDto(this PriceKind priceKind)
    {
        return new PriceKindDto
        {
            Id = priceKind.Id,
            Name = priceKind.Name,
        };
    }

    public static ShopDto ToDto(this Shop shop)
    {
        return new ShopDto
        {
            Id = shop.Id,
            Code = shop.Code,
            Name = shop.Name,
        };
    }

    /// <summary>
    /// CurrentDocument is converted with the same settings and is null when the session has no
    /// current document. The server version is sent as its string form.
    /// </summary>
    public static SessionDto ToDto(this Session session, Settings settings)
    {
        return new SessionDto
        {
            User = session.User.ToDto(),
            SessionId = session.Id,
            CurrentDocument = session.CurrentDocument?.ToDto(settings),
            DemoMode = session.DemoMode,
            AvailableModes = session.AvailableModes,
            ServerVersion = settings.Version.ToString(),
        };
    }

    public static StorageDto ToDto(this Storage storage)
    {
        return new StorageDto()
        {
            Id = storage.Id,
            Code = storage.Code,
            Name = storage.Name,
        };
    }

    public static UserDto ToDto(this User user)
    {
        return new UserDto
        {
            Login = user.Login,
            FullName = user.FullName,
            CanAppendBarcode = user.CanAppendBarcode
        };
    }

    /// <summary>
    /// Reads a SystemTime the way time-zone transition data is encoded: a zero month means no
    /// transition, a zero year means a yearly recurring rule, and any other year means one fixed
    /// moment.
    /// </summary>
    public static TimeTransitionDate ToTimeTransitionDate(SystemTime date)
    {
        if (date.wMonth == 0)
        {
            // Month is not specified, no transition.
            return null;
        }

        // In a recurring rule, wDay holds which occurrence of the weekday in the month is meant,
        // not a day of the month. For example, wMonth 3, wDay 5, wDayOfWeek 0, wHour 2 gives Month
        // 3, WeekNumber 5, DayOfWeek 0, Hour 2. Seconds and milliseconds are not carried over in
        // this branch. In the absolute branch, DateTime throws if the parts do not form a valid
        // date.
        if (date.wYear == 0)
        {
            // Recurring date.
            return new TimeTransitionDate
            {
                AbsoluteDate = null,
                WeekNumber = date.wDay,
                DayOfWeek = date.wDayOfWeek,
                Month = date.wMonth,
                Hour = date.wHour,
                Minute = date.wMinute,
            };
        }
        else
        {
            // Absolute date.
            return new TimeTransitionDate
            {
                AbsoluteDate = new DateTime(date.wYear, date.wMonth, date.wDay, date.wHour, date.wMinute, date.wSecond, date.wMilliseconds),
            };
        }
    }

    /// <summary>
    /// Properties is built as a new instance of the DTO property's type from the template's
    /// properties. The other fields are copied directly.
    /// </summary>
    public static PrintingTemplateDto ToDto(this BraroLin.TeldeLin.Common.MobilePrinting.Templates.TemplateDescriptionBase template)
    {
        return new PrintingTemplateDto
        {
            Id = template.Id,
            Name = template.Name,
            Width = template.Width,
            Height = template.Height,
            Unit = template.Unit,
            PrinterType = template.PrinterType,
            PrinterLanguage = template.PrinterLanguage,
            Properties = new(template.Properties),
        };
    }

    public static DocumentTypeNameDto ToDto(this DocumentTypeName docType)
    {
        return new DocumentTypeNameDto
        {
            TypeName = docType.TypeName,
            DisplayName = docType.DisplayName,
            CanCreate = docType.CanCreate,
            CanModify = docType.CanModify,
            TableNames = docType.TableNames,
        };
    }

    /// <summary>
    /// BoxesCount counts the boxes nested below this box, and BottlesCount is the total bottle
    /// quantity reported by the box. Both are computed when the DTO is built.
    /// </summary>
    public static DocumentBoxDto ToDto(this DocumentBox box)
    {
        return new DocumentBoxDto
        {
            Id = box.Id,
            BoxNumber = box.BoxNumber,
            BoxesCount = box.GetDescendantBoxes().Count,
            BottlesCount = box.GetAllBottlesQuantity()
        };
    }

    /// <summary>
    /// The header kind is chosen by pattern matching on the runtime DTO type, checked in order. A
    /// subclass of one of these DTO types matches its base type's branch. For an acceptance header,
    /// each referenced company, partner, contractor, contract, shop and storage is resolved from
    /// the model by the DTO's Id. A reference missing in the DTO stays null without a lookup.
    /// </summary>
    public static DocumentHeader ToEntity(this DocumentHeaderDto documentHeaderDto, OnlineModel model)
    {
        if (documentHeaderDto is AcceptanceDocumentHeaderDto acceptanceDocumentHeaderDto)
        {
            return new AcceptanceDocumentHeader
            {
                Date = documentHeaderDto.Date,
                Number = documentHeaderDto.Number,
                Company = acceptanceDocumentHeaderDto.Company is not null
                    ? model.GetCompany(acceptanceDocumentHeaderDto.Company.Id)
                    : null,
                Partner = acceptanceDocumentHeaderDto.Partner is not null
                    ? model.GetPartner(acceptanceDocumentHeaderDto.Partner.Id)
                    : null,
                Contractor = acceptanceDocumentHeaderDto.Contractor is not null
                    ? model.GetContractor(acceptanceDocumentHeaderDto.Contractor.Id)
                    : null,
                Contract = acceptanceDocumentHeaderDto.Contract is not null
                    ? model.GetContract(acceptanceDocumentHeaderDto.Contract.Id)
                    : null,
                Shop = acceptanceDocumentHeaderDto.Shop is not null
                    ? model.GetShop(acceptanceDocumentHeaderDto.Shop.Id)
                    : null,
                Storage = acceptanceDocumentHeaderDto.Storage is not null
                    ? model.GetStorage(acceptanceDocumentHeaderDto.Storage.Id)
                    : null,
            };
        }

        // The type name is resolved through the model from the document type and the nested
        // TypeName string. That string is passed as null when the DTO has no TypeName. TableName
        // is copied as is.
        if (documentHeaderDto is BarcodeCollectionDocumentHeaderDto barcodeCollectionDocumentHeaderDto)
        {
            return new BarcodeCollectionDocumentHeader
            {
                TypeName = model.GetDocumentTypeName(barcodeCollectionDocumentHeaderDto.DocumentType,
                    barcodeCollectionDocumentHeaderDto.TypeName?.TypeName),
                TableName = barcodeCollectionDocumentHeaderDto.TableName,
            };
        }

        // A virtual header carries no data from the DTO.
        if (documentHeaderDto is VirtualDocumentHeaderDto virtualDocumentHeaderDto)
        {
            return new VirtualDocumentHeader
            {
            };
        }

        // Any other header DTO type is rejected with an exception naming that type and this
        // method.
        throw new Exception($"Тип {documentHeaderDto.GetType().FullName} не определён в {typeof(DtoConverter).Name}.{nameof(ToEntity)}.");
    }
}
