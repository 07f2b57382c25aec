using System;
using System.Net;
using System.Net.Sockets;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;
using BraroLin.IxbeNiaOnline.Common;
using BraroLin.IxbeNiaOnline.Common.WebService;
using BraroLin.IxbeNiaOnline.Mobile.MobileServiceLibrary;
using BraroLin.IxbeNiaOnline.Mobile.MobileServiceLibrary.Dtos;
using BraroLin.IxbeNiaOnline.Mobile.MobileServiceLibrary.Results;
using BraroLin.TeldeLin.Common.MobilePrinting.Templates;

namespace TeldeLin.Mobile.Client.Tests.Server
{
	/// <summary>
	/// Сервер для проверки провода: контракт терминалов (MobileServiceLibrary) с ответами на несколько операций.
	/// </summary>
	[ServiceBehavior(InstanceContextMode = InstanceContextMode.Single)]
	public class FakeMobileService : IIxbeNiaOnlineService
	{
		public static readonly Guid Session = Guid.NewGuid();
		public static readonly Guid LineId = Guid.NewGuid();
		public NomenclatureDto LastNomenclature;

		/// <summary>Открывает сервис на свободном порту loopback (basicHttp).</summary>
		public static ServiceHost Open(FakeMobileService service, out string url)
		{
			var listener = new TcpListener(IPAddress.Loopback, 0);
			listener.Start();
			int port = ((IPEndPoint)listener.LocalEndpoint).Port;
			listener.Stop();
			url = string.Format("http://127.0.0.1:{0}/CitySoftOnline/", port);
			var host = new ServiceHost(service, new Uri(url));
			host.AddServiceEndpoint(typeof(IIxbeNiaOnlineService), new BasicHttpBinding(), "")
				.Behaviors.Add(new WindowsLikeFaults());
			host.Open();
			return host;
		}

		public void Noop() { throw new NotSupportedException(); }
		public ServerInfoResult GetServerInfo() { throw new NotSupportedException(); }
		public TimeSettings GetTimeSettings() { throw new NotSupportedException(); }
		public UserDto[] GetUsers()
		{
			return new[] { new UserDto { Login = "ivanov", FullName = "Иванов И.И.", CanAppendBarcode = true } };
		}

		public SessionDto Authorize(string deviceId, string login, string password, byte[] license, string version) { throw new NotSupportedException(); }
		public void FinishSession(Guid sessionId) { throw new NotSupportedException(); }
		public object[] LastDocumentsRequest;
		public DocumentsResult GetDocuments(Guid sessionId, DocumentType type, DateTime dateFrom, DateTime dateTo, string textToSearchByDocumentNumber, string textToSearchByCargoSenderNameOrCode, DocumentTypeNameDto typeName)
		{
			LastDocumentsRequest = new object[] { type, dateFrom, dateTo, textToSearchByDocumentNumber, textToSearchByCargoSenderNameOrCode, typeName == null ? null : typeName.TypeName };
			return new DocumentsResult { TotalDocumentCount = 1, TopDocuments = new[] { new DocumentDto { Id = Guid.NewGuid(), Number = "00012", Date = dateTo.Date } } };
		}
		public DocumentTypeNameDto[] GetDocumentTypeNames(Guid sessionId, DocumentType type) { throw new NotSupportedException(); }
		public DocumentDto StartDocument(Guid sessionId, DocumentDto document, DocumentFillMode? fillMode, string tableName) { throw new NotSupportedException(); }
		public FinishResult FinishDocument(Guid sessionId, DocumentDto document, FinishType? finishType) { throw new NotSupportedException(); }
		/// <summary>Один штрихкод товара, которого нет в документе; "char" - товара с характеристиками.</summary>
		public BarcodesOrSingleLine GetBarcodesOrLine(Guid sessionId, string barcodeText)
		{
			var nomenclature = new NomenclatureDto { Id = Guid.NewGuid(), Name = NotInDocument, UseCharacteristics = barcodeText == "char" };
			var barcode = new BarcodeDto { BarcodeText = barcodeText, Nomenclature = nomenclature, Package = new PackageDto { Id = Guid.NewGuid(), Name = "шт" } };
			return new BarcodesOrSingleLine { BarcodeDetails = new[] { new BarcodeAndQty { Barcode = barcode } } };
		}
		public const string NotInDocument = "Нет в документе";
		public WatchableObject GetObjectChange(Guid sessionId, WatchableObject obj, double maxWaitTime)
		{
			return new DiscrepancyLines { Id = obj.Id, Offset = 0, Limit = 50, TotalDiscrepancyLineCount = 7, Lines = new[] { new DocumentLineDto { Id = LineId, FactQty = 1m } } };
		}

		public void AddQtyToLine(Guid sessionId, DocumentLineDto line, decimal qty, PackageDto package, Guid operationId) { throw new NotSupportedException(); }
		public DocumentLineDto AddSerialNumber(Guid sessionId, DocumentLineDto line, string serialNumber, Guid operationId) { throw new NotSupportedException(); }
		public GetSerialNumberNomenclatureResult GetSerialNumberNomenclature(Guid sessionId, string serialNumber) { throw new NotSupportedException(); }
		public void CancelObjectChangeWatch(Guid sessionId, WatchableObject obj) { throw new NotSupportedException(); }
		public NomenclatureAndBarcode[] FindNomenclature(Guid sessionId, NomenclatureGroupDto parent, string text, bool withPreviewPicture) { throw new NotSupportedException(); }
		public LineInformation GetLine(Guid sessionId, NomenclatureDto nomenclature, CharacteristicDto characteristic, PackageDto package)
		{
			LastNomenclature = nomenclature;
			if (nomenclature.Name == NotInDocument)
				return new LineInformation();
			if (sessionId != Session)
				throw new FaultException(new FaultReason("сессия"), new FaultCode(FaultCodes.InvalidSession));
			return new LineInformation { Line = new DocumentLineDto { Id = LineId, LineNumber = 3, FactQty = 2.5m, GivenQty = 4m, Nomenclature = nomenclature, Package = package } };
		}

		public NomenclatureOptions GetNomenclatureOptions(Guid sessionId, NomenclatureDto nomenclature)
		{
			return new NomenclatureOptions { Characteristics = new CharacteristicDto[0], AllowNoCharacteristic = true };
		}
		public NomenclatureGroups GetNomenclatureGroupContent(Guid sessionId, NomenclatureGroupDto parent, bool withPreviewPicture) { throw new NotSupportedException(); }
		public byte[] GetNomenclaturePicture(Guid sessionId, NomenclatureDto nomenclature, PictureSize size) { throw new NotSupportedException(); }
		public DiscrepancyLines GetDiscrepancyLines(Guid sessionId, int offset, int limit) { throw new NotSupportedException(); }
		public LineInformation GetNextLine(Guid sessionId, DocumentLineDto currentLine, Direction direction, FilterMode filter) { throw new NotSupportedException(); }
		public DocumentState GetDocumentState(Guid sessionId)
		{
			return DocumentState.OverdeliveryLines;
		}

		public CompanyDto[] GetCompanies(Guid sessionId) { throw new NotSupportedException(); }
		public PartnersResult GetPartners(Guid sessionId) { throw new NotSupportedException(); }
		public PartnerDto[] FindPartners(Guid sessionId, string text) { throw new NotSupportedException(); }
		public ContractorGroupDto[] GetContractorGroups(Guid sessionId, ContractorGroupDto parent) { throw new NotSupportedException(); }
		public ContractorDto[] GetContractors(Guid sessionId, ContractorGroupDto parent, PartnerDto partner) { throw new NotSupportedException(); }
		public ContractorGroups GetContractorGroupContent(Guid sessionId, ContractorGroupDto parent, PartnerDto partner) { throw new NotSupportedException(); }
		public ContractorDto[] FindContractors(Guid sessionId, ContractorGroupDto parent, PartnerDto partner, string text) { throw new NotSupportedException(); }
		public ContractsResult GetContracts(Guid sessionId, CompanyDto company, ContractorDto contractor) { throw new NotSupportedException(); }
		public ShopsResult GetShops(Guid sessionId) { throw new NotSupportedException(); }
		public StorageDto[] GetStorages(Guid sessionId, CompanyDto company, ShopDto shop) { throw new NotSupportedException(); }
		public DocumentDto CreateAndStartDocument(Guid sessionId, DocumentHeaderDto document) { throw new NotSupportedException(); }
		public PrintingTemplateDto[] GetPrintingTemplates(Guid sessionId, PrinterType printerType) { throw new NotSupportedException(); }
		public PriceKindDto[] GetPriceKinds(Guid sessionId) { throw new NotSupportedException(); }
		public PriceTagResult GetPriceTagInfoByBarcode(Guid sessionId, string barcodeText, PriceKindDto priceKind, PriceKindDto secondPriceKind) { throw new NotSupportedException(); }
		public PriceTagResult GetPriceTagInfo(Guid sessionId, NomenclatureDto nomenclature, CharacteristicDto characteristic, PackageDto package, PriceKindDto priceKind, PriceKindDto secondPriceKind) { throw new NotSupportedException(); }
		public byte[] RenderPriceTagTemplate(Guid sessionId, PrintingTemplateDto description, PriceTagFieldsDto fields) { throw new NotSupportedException(); }
		public BarcodeDto GetAnyBarcode(Guid sessionId, NomenclatureDto nomenclature, CharacteristicDto characteristic, PackageDto package) { throw new NotSupportedException(); }
		public BarcodeDto AddBarcode(Guid sessionId, string barcode, NomenclatureDto nomenclature, CharacteristicDto characteristic, PackageDto package) { throw new NotSupportedException(); }
		public DocumentBoxDto GetBoxInfo(Guid sessionId, string barcode) { throw new NotSupportedException(); }
		public void ProcessBox(Guid sessionId, DocumentBoxDto box) { throw new NotSupportedException(); }
	}

	/// <summary>
	/// Ошибки basicHttp такими, какими их шлёт WCF на Windows: Mono заменяет код FaultException на InternalServiceFault
	/// и добавляет заголовок Action с mustUnderstand, которого ASMX-клиент не понимает.
	/// </summary>
	public class WindowsLikeFaults : IEndpointBehavior, IDispatchMessageInspector, IErrorHandler
	{
		public void AddBindingParameters(ServiceEndpoint endpoint, BindingParameterCollection bindingParameters) { }
		public void ApplyClientBehavior(ServiceEndpoint endpoint, ClientRuntime clientRuntime) { }
		public void ApplyDispatchBehavior(ServiceEndpoint endpoint, EndpointDispatcher endpointDispatcher)
		{
			endpointDispatcher.DispatchRuntime.MessageInspectors.Add(this);
			endpointDispatcher.ChannelDispatcher.ErrorHandlers.Insert(0, this);
		}
		public void Validate(ServiceEndpoint endpoint) { }
		public object AfterReceiveRequest(ref Message request, IClientChannel channel, InstanceContext instanceContext) { return null; }
		public void BeforeSendReply(ref Message reply, object correlationState)
		{
			if (reply.IsFault)
				reply.Headers.Action = null;
		}
		public bool HandleError(Exception error) { return false; }
		public void ProvideFault(Exception error, MessageVersion version, ref Message fault)
		{
			var faultException = error as FaultException;
			if (faultException != null)
				fault = Message.CreateMessage(version, MessageFault.CreateFault(faultException.Code, faultException.Reason), null);
		}
	}
}
