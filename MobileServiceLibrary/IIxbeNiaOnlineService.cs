/*
 * Declares the WCF operations a mobile client calls on the server. Noop, GetServerInfo,
 * GetTimeSettings and GetUsers need no session; Authorize returns a SessionDto, and every other
 * operation takes its SessionId as the first argument. Documents are opened through StartDocument
 * or CreateAndStartDocument, and lines change through AddQtyToLine and AddSerialNumber. For price
 * tags, a PriceTagResult becomes a PriceTagFieldsDto that RenderPriceTagTemplate combines with a
 * template from GetPrintingTemplates.
 */
using System;
using System.ServiceModel;
using BraroLin.IxbeNiaOnline.Common;
using BraroLin.TeldeLin.Common.MobilePrinting.Templates;
using BraroLin.IxbeNiaOnline.Mobile.MobileServiceLibrary.Dtos;
using BraroLin.IxbeNiaOnline.Mobile.MobileServiceLibrary.Results;

namespace BraroLin.IxbeNiaOnline.Mobile.MobileServiceLibrary
{
	[ServiceContract]
	public interface IIxbeNiaOnlineService
	{
		#region Сервисные методы

		[OperationContract]
		void Noop();

		[OperationContract]
		ServerInfoResult GetServerInfo();

		[OperationContract]
		TimeSettings GetTimeSettings();

		[OperationContract]
		UserDto[] GetUsers();
		#endregion

		#region Инициализация сессии

		[OperationContract]
		SessionDto Authorize(string deviceId, string login, string password, byte[] license, string version = null);

		[OperationContract]
		void FinishSession(Guid sessionId);
		#endregion

		#region Документы

		[OperationContract]
		DocumentsResult GetDocuments(Guid sessionId, DocumentType type, DateTime dateFrom, DateTime dateTo, string textToSearchByDocumentNumber, string textToSearchByCargoSenderNameOrCode, DocumentTypeNameDto typeName = null);

		[OperationContract]
		DocumentTypeNameDto[] GetDocumentTypeNames(Guid sessionId, DocumentType type);

		[OperationContract]
		DocumentDto StartDocument(Guid sessionId, DocumentDto document, DocumentFillMode? fillMode, string tableName=null);

		[OperationContract]
		FinishResult FinishDocument(Guid sessionId, DocumentDto document, FinishType? finishType);
		#endregion

		#region Сканирование штрихкодов
		[OperationContract]
		BarcodesOrSingleLine GetBarcodesOrLine(Guid sessionId, string barcodeText);
		#endregion

		[OperationContract]
		WatchableObject GetObjectChange(Guid sessionId, WatchableObject obj, double maxWaitTime);

		[OperationContract]
		void AddQtyToLine(Guid sessionId, DocumentLineDto line, decimal qty, PackageDto package, Guid operationId);

		[OperationContract]
		DocumentLineDto AddSerialNumber(Guid sessionId, DocumentLineDto line, string serialNumber, Guid operationId);

		[OperationContract]
		GetSerialNumberNomenclatureResult GetSerialNumberNomenclature(Guid sessionId, string serialNumber);

		[OperationContract]
		void CancelObjectChangeWatch(Guid sessionId, WatchableObject obj);

		#region Навигация по номенклатуре
		[OperationContract]
		NomenclatureAndBarcode[] FindNomenclature(Guid sessionId, NomenclatureGroupDto parent, string text, bool withPreviewPicture);

		[OperationContract]
		LineInformation GetLine(Guid sessionId, NomenclatureDto nomenclature, CharacteristicDto characteristic, PackageDto package);

		[OperationContract]
		NomenclatureOptions GetNomenclatureOptions(Guid sessionId, NomenclatureDto nomenclature);

		[OperationContract]
		NomenclatureGroups GetNomenclatureGroupContent(Guid sessionId, NomenclatureGroupDto parent, bool withPreviewPicture);

		[OperationContract]
		byte[] GetNomenclaturePicture(Guid sessionId, NomenclatureDto nomenclature, PictureSize size);
		#endregion

		#region Навигация по строкам документа
		[OperationContract]
		DiscrepancyLines GetDiscrepancyLines(Guid sessionId, int offset, int limit);

		[OperationContract]
		LineInformation GetNextLine(Guid sessionId, DocumentLineDto currentLine, Direction direction, FilterMode filter);

		[OperationContract]
		DocumentState GetDocumentState(Guid sessionId);
		#endregion

		#region Выбор Контрагента
		[OperationContract]
		CompanyDto[] GetCompanies(Guid sessionId);

		[OperationContract]
		PartnersResult GetPartners(Guid sessionId);

		[OperationContract]
		PartnerDto[] FindPartners(Guid sessionId, string text);

		[OperationContract]
		ContractorGroupDto[] GetContractorGroups(Guid sessionId, ContractorGroupDto parent);

		[OperationContract]
		ContractorDto[] GetContractors(Guid sessionId, ContractorGroupDto parent, PartnerDto partner);

		[OperationContract]
		ContractorGroups GetContractorGroupContent(Guid sessionId, ContractorGroupDto parent, PartnerDto partner);

		[OperationContract]
		ContractorDto[] FindContractors(Guid sessionId, ContractorGroupDto parent, PartnerDto partner, string text);
		#endregion

		[OperationContract]
		ContractsResult GetContracts(Guid sessionId, CompanyDto company, ContractorDto contractor);

		[OperationContract]
		ShopsResult GetShops(Guid sessionId);

		[OperationContract]
		StorageDto[] GetStorages(Guid sessionId, CompanyDto company, ShopDto shop);

		[OperationContract]
		DocumentDto CreateAndStartDocument(Guid sessionId, DocumentHeaderDto document);

		#region Печать
		[OperationContract]
		PrintingTemplateDto[] GetPrintingTemplates(Guid sessionId, PrinterType printerType);

		#region Ценники
		[OperationContract]
		PriceKindDto[] GetPriceKinds(Guid sessionId);

		[OperationContract]
		PriceTagResult GetPriceTagInfoByBarcode(Guid sessionId, string barcodeText, PriceKindDto priceKind, PriceKindDto secondPriceKind);

		[OperationContract]
		PriceTagResult GetPriceTagInfo(Guid sessionId, NomenclatureDto nomenclature, CharacteristicDto characteristic, PackageDto package, PriceKindDto priceKind, PriceKindDto secondPriceKind);

		[OperationContract]
		byte[] RenderPriceTagTemplate(Guid sessionId, PrintingTemplateDto description, PriceTagFieldsDto fields);
		#endregion Ценники

		[OperationContract]
		BarcodeDto GetAnyBarcode(Guid sessionId, NomenclatureDto nomenclature, CharacteristicDto characteristic, PackageDto package);

		[OperationContract]
		BarcodeDto AddBarcode(Guid sessionId, string barcode, NomenclatureDto nomenclature, CharacteristicDto characteristic, PackageDto package);
		#endregion Печать

		#region Коробки
		[OperationContract]
		DocumentBoxDto GetBoxInfo(Guid sessionId, string barcode);

		[OperationContract]
		void ProcessBox(Guid sessionId, DocumentBoxDto box);
		#endregion Коробки
	}
}
