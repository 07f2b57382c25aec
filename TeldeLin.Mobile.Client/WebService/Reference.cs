/*
 * CitySoftOnlineService turns each method call into a document/literal, wrapped SOAP request
 * through SoapHttpClientProtocol.Invoke. The serializable classes below are the request and
 * response bodies. The methods from GetDocuments on take a sessionId string, and SessionDto, which
 * Authorize returns, carries a SessionId. A value-type member or parameter paired with an
 * XmlIgnore'd ...Specified flag is written only when that flag is true, and after reading, the
 * flag tells whether the element arrived. The XmlInclude attributes let WatchableObject and
 * DocumentHeaderDto values travel as their derived types. Calls block until the reply, and SOAP
 * faults surface as exceptions.
 */
namespace BraroLin.TeldeLin.Mobile.Client.WebService {
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Web.Services.WebServiceBindingAttribute(Name="BasicHttpBinding_IIxbeNiaOnlineService", Namespace="http://tempuri.org/")]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(WatchableObject))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(DocumentHeaderDto))]
    public partial class CitySoftOnlineService : System.Web.Services.Protocols.SoapHttpClientProtocol {
        
        /// <summary>
        /// Sends an empty request and discards the reply. The string passed to Invoke must equal
        /// this method's own name, because SoapHttpClientProtocol uses that name to find the method
        /// and read the SOAP attribute above it. A normal return shows that a full round trip
        /// succeeded, while a transport failure or a SOAP fault is thrown as an exception.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/IIxbeNiaOnlineService/Noop", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void Noop() {
            // Noop has no parameters, so Invoke gets an empty argument array; a non-empty array
            // would not match the method's signature and would make the call fail.
            this.Invoke("Noop", new object[0]);
        }
        
        /// <summary>
        /// Takes no session and no arguments. The return attribute allows a nil element, so a nil
        /// reply yields null rather than an exception, and the caller must check for null before
        /// reading HostName or InfoBaseType.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/IIxbeNiaOnlineService/GetServerInfo", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public ServerInfoResult GetServerInfo() {
            // Invoke returns one slot per output. A method with a return value and no out
            // parameters gets exactly one slot, so index 0 holds the decoded ServerInfoResult.
            object[] results = this.Invoke("GetServerInfo", new object[0]);
            return ((ServerInfoResult)(results[0]));
        }
        
        /// <summary>
        /// Fetches TimeSettings without a session. Inside the reply only CurrentTime has a
        /// Specified flag; the int bias fields have none, so when they are absent they read as 0,
        /// the same as a real zero.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/IIxbeNiaOnlineService/GetTimeSettings", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public TimeSettings GetTimeSettings() {
            object[] results = this.Invoke("GetTimeSettings", new object[0]);
            return ((TimeSettings)(results[0]));
        }
        
        /// <summary>
        /// Returns the user list without a session. The array attributes map a nil reply to null,
        /// so callers must handle null before iterating. Each item is read as a UserDto element in
        /// the Dtos schema namespace named here, and the serializer skips items in any other
        /// namespace.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/IIxbeNiaOnlineService/GetUsers", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlArrayAttribute(IsNullable=true)]
        [return: System.Xml.Serialization.XmlArrayItemAttribute(Namespace="http://schemas.datacontract.org/2004/07/BraroLin.CitySoftOnline.Mobile.MobileServiceLibrary.Dtos")]
        public UserDto[] GetUsers() {
            object[] results = this.Invoke("GetUsers", new object[0]);
            return ((UserDto[])(results[0]));
        }
        
        /// <summary>
        /// Opens a session from device, login, password, license bytes and version. license is
        /// written as base64 text. Every argument here is marked nillable, so a null value is sent
        /// as an explicit nil element rather than left out. The SessionDto returned carries the
        /// SessionId that the later methods take as their first argument.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/IIxbeNiaOnlineService/Authorize", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public SessionDto Authorize([System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] string deviceId, [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] string login, [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] string password, [System.Xml.Serialization.XmlElementAttribute(DataType="base64Binary", IsNullable=true)] byte[] license, [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] string version) {
            // Argument order is positional: Invoke pairs these array entries with this method's
            // parameters by index, so swapping two strings here without swapping the parameters
            // would send, for example, the login under the deviceId element.
            object[] results = this.Invoke("Authorize", new object[] {
                        deviceId,
                        login,
                        password,
                        license,
                        version});
            // A nil reply element becomes null here rather than an exception, so the result must
            // be checked before its SessionId is read.
            return ((SessionDto)(results[0]));
        }
        
        /// <summary>
        /// Lists documents for a session with optional filters. type, dateFrom and dateTo are value
        /// types, so the only way to leave one out of the request is to pass false in its
        /// ...Specified argument. For example, any dateFrom value with dateFromSpecified false
        /// sends no dateFrom element at all. The two search strings and typeName are nillable and
        /// go as nil when null.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/IIxbeNiaOnlineService/GetDocuments", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public DocumentsResult GetDocuments(string sessionId, DocumentType type, [System.Xml.Serialization.XmlIgnoreAttribute()] bool typeSpecified, System.DateTime dateFrom, [System.Xml.Serialization.XmlIgnoreAttribute()] bool dateFromSpecified, System.DateTime dateTo, [System.Xml.Serialization.XmlIgnoreAttribute()] bool dateToSpecified, [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] string textToSearchByDocumentNumber, [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] string textToSearchByCargoSenderNameOrCode, [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] DocumentTypeNameDto typeName) {
            // The Specified flags sit in the array next to their values. The serializer treats
            // each flag as a member of the request that decides whether its neighbour is written,
            // and because of XmlIgnore the flags themselves never appear in the XML.
            object[] results = this.Invoke("GetDocuments", new object[] {
                        sessionId,
                        type,
                        typeSpecified,
                        dateFrom,
                        dateFromSpecified,
                        dateTo,
                        dateToSpecified,
                        textToSearchByDocumentNumber,
                        textToSearchByCargoSenderNameOrCode,
                        typeName});
            return ((DocumentsResult)(results[0]));
        }
        
        /// <summary>
        /// Returns the DocumentTypeNameDto entries for a session. The type filter is sent only when
        /// typeSpecified is true; otherwise the request holds sessionId alone. The element type
        /// matches the typeName parameter of GetDocuments.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/IIxbeNiaOnlineService/GetDocumentTypeNames", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlArrayAttribute(IsNullable=true)]
        [return: System.Xml.Serialization.XmlArrayItemAttribute(Namespace="http://schemas.datacontract.org/2004/07/BraroLin.CitySoftOnline.Mobile.MobileServiceLibrary.Dtos")]
        public DocumentTypeNameDto[] GetDocumentTypeNames(string sessionId, DocumentType type, [System.Xml.Serialization.XmlIgnoreAttribute()] bool typeSpecified) {
            object[] results = this.Invoke("GetDocumentTypeNames", new object[] {
                        sessionId,
                        type,
                        typeSpecified});
            return ((DocumentTypeNameDto[])(results[0]));
        }
        
        /// <summary>
        /// Starts work on a document and returns the server's DocumentDto. fillMode is a nullable
        /// enum that is also nillable, which gives three outcomes: fillModeSpecified false omits
        /// it, true with null sends nil, and true with a value sends its member name, such as
        /// Correction. document and tableName go as nil when null.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/IIxbeNiaOnlineService/StartDocument", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public DocumentDto StartDocument(string sessionId, [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] DocumentDto document, [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] System.Nullable<DocumentFillMode> fillMode, [System.Xml.Serialization.XmlIgnoreAttribute()] bool fillModeSpecified, [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] string tableName) {
            // Five entries for five non-out parameters, with fillModeSpecified kept directly after
            // fillMode so the array lines up with the signature by position.
            object[] results = this.Invoke("StartDocument", new object[] {
                        sessionId,
                        document,
                        fillMode,
                        fillModeSpecified,
                        tableName});
            return ((DocumentDto)(results[0]));
        }
        
        /// <summary>
        /// Ends a document with a FinishType that follows the same three-way rule as fillMode in
        /// StartDocument: left out when finishTypeSpecified is false, nil when it is true and the
        /// value is null. The reply's OtherUsers array is null when the server sends nil.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/IIxbeNiaOnlineService/FinishDocument", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public FinishResult FinishDocument(string sessionId, [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] DocumentDto document, [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] System.Nullable<FinishType> finishType, [System.Xml.Serialization.XmlIgnoreAttribute()] bool finishTypeSpecified) {
            object[] results = this.Invoke("FinishDocument", new object[] {
                        sessionId,
                        document,
                        finishType,
                        finishTypeSpecified});
            return ((FinishResult)(results[0]));
        }
        
        /// <summary>
        /// Sends scanned text for a session and returns a BarcodesOrSingleLine whose Line and
        /// BarcodeDetails members are each nillable, so both must be checked. barcodeText is
        /// nillable too, so null goes as nil rather than as an empty string.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/IIxbeNiaOnlineService/GetBarcodesOrLine", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public BarcodesOrSingleLine GetBarcodesOrLine(string sessionId, [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] string barcodeText) {
            object[] results = this.Invoke("GetBarcodesOrLine", new object[] {
                        sessionId,
                        barcodeText});
            return ((BarcodesOrSingleLine)(results[0]));
        }
        
        /// <summary>
        /// Sends a WatchableObject and a maximum wait time, then blocks until the reply. obj may be
        /// a DocumentLineDto or a DiscrepancyLines, because WatchableObject's XmlInclude list makes
        /// the serializer tag the element with its derived type. maxWaitTime reaches the server
        /// only when maxWaitTimeSpecified is true. The result is typed as the base class, so test
        /// or cast it to reach derived members.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/IIxbeNiaOnlineService/GetObjectChange", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public WatchableObject GetObjectChange(string sessionId, [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] WatchableObject obj, double maxWaitTime, [System.Xml.Serialization.XmlIgnoreAttribute()] bool maxWaitTimeSpecified) {
            // BeginGetObjectChange builds the same four values in the same order, so any change to
            // this list must be made in both places.
            object[] results = this.Invoke("GetObjectChange", new object[] {
                        sessionId,
                        obj,
                        maxWaitTime,
                        maxWaitTimeSpecified});
            return ((WatchableObject)(results[0]));
        }
        
        /// <summary>
        /// Asynchronous form of GetObjectChange. It needs no SOAP attribute of its own because
        /// BeginInvoke finds GetObjectChange by the name string and uses that method's settings. It
        /// returns at once; callback runs when the call completes and can read asyncState from the
        /// IAsyncResult. EndGetObjectChange must then be called with that same IAsyncResult to get
        /// the value.
        /// </summary>
        public System.IAsyncResult BeginGetObjectChange(string sessionId, WatchableObject obj, double maxWaitTime, bool maxWaitTimeSpecified, System.AsyncCallback callback, object asyncState) {
            // The argument array must match GetObjectChange's parameter list by position, since
            // the request is mapped through that method's signature and not through this one.
            return this.BeginInvoke("GetObjectChange", new object[] {
                        sessionId,
                        obj,
                        maxWaitTime,
                        maxWaitTimeSpecified}, callback, asyncState);
        }
        
        /// <summary>
        /// Waits for the matching asynchronous call to finish, then takes its first result as a
        /// WatchableObject. A SOAP fault or transport error raised during the call is thrown from
        /// here, not from BeginGetObjectChange.
        /// </summary>
        public WatchableObject EndGetObjectChange(System.IAsyncResult asyncResult) {
            // EndInvoke returns the same output array shape as Invoke, so slot 0 is the return
            // value, just as in the synchronous GetObjectChange.
            object[] results = this.EndInvoke(asyncResult);
            return ((WatchableObject)(results[0]));
        }
        
        /// <summary>
        /// Sends a line, a quantity, a package and an operation id, and returns nothing, so success
        /// shows only as the absence of an exception. qty is a decimal and leaves the client only
        /// when qtySpecified is true: passing 2.5 with the flag false sends no quantity.
        /// operationId lacks the nillable attribute, so a null value drops the element instead of
        /// sending nil.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/IIxbeNiaOnlineService/AddQtyToLine", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void AddQtyToLine(string sessionId, [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] DocumentLineDto line, decimal qty, [System.Xml.Serialization.XmlIgnoreAttribute()] bool qtySpecified, [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] PackageDto package, string operationId) {
            // Six entries in signature order, with qtySpecified right after qty; Invoke needs no
            // result here because the method is void.
            this.Invoke("AddQtyToLine", new object[] {
                        sessionId,
                        line,
                        qty,
                        qtySpecified,
                        package,
                        operationId});
        }
        
        /// <summary>
        /// Sends a serial number for a line and returns the DocumentLineDto from the reply, or null
        /// if the server sends nil. As in AddQtyToLine, a null operationId is left out rather than
        /// sent as nil, because it has no nillable attribute.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/IIxbeNiaOnlineService/AddSerialNumber", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public DocumentLineDto AddSerialNumber(string sessionId, [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] DocumentLineDto line, [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] string serialNumber, string operationId) {
            object[] results = this.Invoke("AddSerialNumber", new object[] {
                        sessionId,
                        line,
                        serialNumber,
                        operationId});
            return ((DocumentLineDto)(results[0]));
        }
        
        /// <summary>
        /// Looks up a serial number and returns a GetSerialNumberNomenclatureResult whose
        /// nomenclature, characteristic and package are each nillable, so any of them may be null.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/IIxbeNiaOnlineService/GetSerialNumberNomenclature", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public GetSerialNumberNomenclatureResult GetSerialNumberNomenclature(string sessionId, [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] string serialNumber) {
            object[] results = this.Invoke("GetSerialNumberNomenclature", new object[] {
                        sessionId,
                        serialNumber});
            return ((GetSerialNumberNomenclatureResult)(results[0]));
        }
        
        /// <summary>
        /// Sends a WatchableObject of the kind GetObjectChange takes, as nil when null, and returns
        /// nothing; a failure surfaces only as an exception.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/IIxbeNiaOnlineService/CancelObjectChangeWatch", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void CancelObjectChangeWatch(string sessionId, [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] WatchableObject obj) {
            this.Invoke("CancelObjectChangeWatch", new object[] {
                        sessionId,
                        obj});
        }
        
        /// <summary>
        /// Searches by parent group and text and returns NomenclatureAndBarcode items read in the
        /// Results namespace, unlike most array results here, whose items use the Dtos namespace.
        /// withPreviewPicture is a bool and is sent only when withPreviewPictureSpecified is true,
        /// so passing true without the flag sends nothing.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/IIxbeNiaOnlineService/FindNomenclature", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlArrayAttribute(IsNullable=true)]
        [return: System.Xml.Serialization.XmlArrayItemAttribute(Namespace="http://schemas.datacontract.org/2004/07/BraroLin.CitySoftOnline.Mobile.MobileServiceLibrary.Results")]
        public NomenclatureAndBarcode[] FindNomenclature(string sessionId, [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] NomenclatureGroupDto parent, [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] string text, bool withPreviewPicture, [System.Xml.Serialization.XmlIgnoreAttribute()] bool withPreviewPictureSpecified) {
            object[] results = this.Invoke("FindNomenclature", new object[] {
                        sessionId,
                        parent,
                        text,
                        withPreviewPicture,
                        withPreviewPictureSpecified});
            return ((NomenclatureAndBarcode[])(results[0]));
        }
        
        /// <summary>
        /// Sends a nomenclature, characteristic and package and returns a LineInformation. Each
        /// argument is nillable, so leaving one as null still writes its element, marked nil,
        /// rather than dropping it.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/IIxbeNiaOnlineService/GetLine", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public LineInformation GetLine(string sessionId, [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] NomenclatureDto nomenclature, [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] CharacteristicDto characteristic, [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] PackageDto package) {
            object[] results = this.Invoke("GetLine", new object[] {
                        sessionId,
                        nomenclature,
                        characteristic,
                        package});
            return ((LineInformation)(results[0]));
        }
        
        /// <summary>
        /// Returns NomenclatureOptions for one nomenclature, holding Characteristics and Packages
        /// arrays. Its AllowNoCharacteristic value comes from the reply only when
        /// AllowNoCharacteristicSpecified is true.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/IIxbeNiaOnlineService/GetNomenclatureOptions", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public NomenclatureOptions GetNomenclatureOptions(string sessionId, [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] NomenclatureDto nomenclature) {
            object[] results = this.Invoke("GetNomenclatureOptions", new object[] {
                        sessionId,
                        nomenclature});
            return ((NomenclatureOptions)(results[0]));
        }
        
        /// <summary>
        /// Returns a NomenclatureGroups reply with Groups and Nomenclatures arrays for a parent
        /// group. A null parent is sent as nil. withPreviewPicture follows the same Specified rule
        /// as in FindNomenclature.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/IIxbeNiaOnlineService/GetNomenclatureGroupContent", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public NomenclatureGroups GetNomenclatureGroupContent(string sessionId, [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] NomenclatureGroupDto parent, bool withPreviewPicture, [System.Xml.Serialization.XmlIgnoreAttribute()] bool withPreviewPictureSpecified) {
            object[] results = this.Invoke("GetNomenclatureGroupContent", new object[] {
                        sessionId,
                        parent,
                        withPreviewPicture,
                        withPreviewPictureSpecified});
            return ((NomenclatureGroups)(results[0]));
        }
        
        /// <summary>
        /// Requests a picture for a nomenclature. The reply element is base64 text that the
        /// serializer decodes into the returned byte array, or null when the reply is nil. size is
        /// sent only when sizeSpecified is true; with the flag false the request carries no size,
        /// even though a PictureSize variable defaults to Large.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/IIxbeNiaOnlineService/GetNomenclaturePicture", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute(DataType="base64Binary", IsNullable=true)]
        public byte[] GetNomenclaturePicture(string sessionId, [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] NomenclatureDto nomenclature, PictureSize size, [System.Xml.Serialization.XmlIgnoreAttribute()] bool sizeSpecified) {
            // Four entries in signature order; sizeSpecified must directly follow size for the
            // positional mapping to hold.
            object[] results = this.Invoke("GetNomenclaturePicture", new object[] {
                        sessionId,
                        nomenclature,
                        size,
                        sizeSpecified});
            return ((byte[])(results[0]));
        }
        
        /// <summary>
        /// Reads discrepancy lines by offset and limit, each sent only when its Specified flag is
        /// true. For offset 20 and limit 10 both flags must be true; if only limitSpecified is set,
        /// the offset element is absent and the 20 never leaves the client. The DiscrepancyLines
        /// reply has its own Offset, Limit and TotalDiscrepancyLineCount members.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/IIxbeNiaOnlineService/GetDiscrepancyLines", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public DiscrepancyLines GetDiscrepancyLines(string sessionId, int offset, [System.Xml.Serialization.XmlIgnoreAttribute()] bool offsetSpecified, int limit, [System.Xml.Serialization.XmlIgnoreAttribute()] bool limitSpecified) {
            // Five entries, each int followed by its own flag, matching the signature by position.
            object[] results = this.Invoke("GetDiscrepancyLines", new object[] {
                        sessionId,
                        offset,
                        offsetSpecified,
                        limit,
                        limitSpecified});
            return ((DiscrepancyLines)(results[0]));
        }
        
        /// <summary>
        /// Sends the current line, a Direction and a FilterMode, and returns a LineInformation.
        /// Both enums default to their first members, Forward and All, but neither is sent unless
        /// its Specified argument is true, so an unset flag means the element is absent, not that
        /// the default was chosen.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/IIxbeNiaOnlineService/GetNextLine", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public LineInformation GetNextLine(string sessionId, [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] DocumentLineDto currentLine, Direction direction, [System.Xml.Serialization.XmlIgnoreAttribute()] bool directionSpecified, FilterMode filter, [System.Xml.Serialization.XmlIgnoreAttribute()] bool filterSpecified) {
            object[] results = this.Invoke("GetNextLine", new object[] {
                        sessionId,
                        currentLine,
                        direction,
                        directionSpecified,
                        filter,
                        filterSpecified});
            return ((LineInformation)(results[0]));
        }
        
        /// <summary>
        /// Unlike the other calls, the answer comes back through out parameters: Invoke returns the
        /// state in the first slot and its Specified flag in the second. When
        /// GetDocumentStateResultSpecified is false, the state element did not arrive and the state
        /// value does not come from the server.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/IIxbeNiaOnlineService/GetDocumentState", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void GetDocumentState(string sessionId, out DocumentState GetDocumentStateResult, [System.Xml.Serialization.XmlIgnoreAttribute()] out bool GetDocumentStateResultSpecified) {
            object[] results = this.Invoke("GetDocumentState", new object[] {
                        sessionId});
            // DocumentState is a flags enum, so a reply of OverdeliveryLines plus IncompleteLines
            // arrives as 6; test single bits with a mask rather than comparing the whole value
            // with one member.
            GetDocumentStateResult = ((DocumentState)(results[0]));
            GetDocumentStateResultSpecified = ((bool)(results[1]));
        }
        
        /// <summary>
        /// Returns the contractor groups for a parent group; a null parent is sent as an explicit
        /// nil element. The reply array is null when the server sends nil.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/IIxbeNiaOnlineService/GetContractorGroups", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlArrayAttribute(IsNullable=true)]
        [return: System.Xml.Serialization.XmlArrayItemAttribute(Namespace="http://schemas.datacontract.org/2004/07/BraroLin.CitySoftOnline.Mobile.MobileServiceLibrary.Dtos")]
        public ContractorGroupDto[] GetContractorGroups(string sessionId, [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] ContractorGroupDto parent) {
            object[] results = this.Invoke("GetContractorGroups", new object[] {
                        sessionId,
                        parent});
            return ((ContractorGroupDto[])(results[0]));
        }
        
        /// <summary>
        /// Lists contractors for a group and a partner. Both filters are nillable and go as nil
        /// when null, so the request always contains both elements.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/IIxbeNiaOnlineService/GetContractors", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlArrayAttribute(IsNullable=true)]
        [return: System.Xml.Serialization.XmlArrayItemAttribute(Namespace="http://schemas.datacontract.org/2004/07/BraroLin.CitySoftOnline.Mobile.MobileServiceLibrary.Dtos")]
        public ContractorDto[] GetContractors(string sessionId, [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] ContractorGroupDto parent, [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] PartnerDto partner) {
            object[] results = this.Invoke("GetContractors", new object[] {
                        sessionId,
                        parent,
                        partner});
            return ((ContractorDto[])(results[0]));
        }
        
        /// <summary>
        /// Adds a text argument to the GetContractors filters. The argument array must keep the
        /// order parent, partner, text to match the signature, and a null text is sent as nil.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/IIxbeNiaOnlineService/FindContractors", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlArrayAttribute(IsNullable=true)]
        [return: System.Xml.Serialization.XmlArrayItemAttribute(Namespace="http://schemas.datacontract.org/2004/07/BraroLin.CitySoftOnline.Mobile.MobileServiceLibrary.Dtos")]
        public ContractorDto[] FindContractors(string sessionId, [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] ContractorGroupDto parent, [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] PartnerDto partner, [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] string text) {
            object[] results = this.Invoke("FindContractors", new object[] {
                        sessionId,
                        parent,
                        partner,
                        text});
            return ((ContractorDto[])(results[0]));
        }
        
        /// <summary>
        /// Returns the companies for a session. sessionId is the only argument and, lacking the
        /// nillable attribute, is left out rather than sent as nil when null.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/IIxbeNiaOnlineService/GetCompanies", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlArrayAttribute(IsNullable=true)]
        [return: System.Xml.Serialization.XmlArrayItemAttribute(Namespace="http://schemas.datacontract.org/2004/07/BraroLin.CitySoftOnline.Mobile.MobileServiceLibrary.Dtos")]
        public CompanyDto[] GetCompanies(string sessionId) {
            object[] results = this.Invoke("GetCompanies", new object[] {
                        sessionId});
            return ((CompanyDto[])(results[0]));
        }
        
        /// <summary>
        /// Takes a company and a contractor, both nillable, and returns a ContractsResult whose
        /// UseContracts flag comes from the reply only when UseContractsSpecified is true.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/IIxbeNiaOnlineService/GetContracts", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public ContractsResult GetContracts(string sessionId, [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] CompanyDto company, [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] ContractorDto contractor) {
            object[] results = this.Invoke("GetContracts", new object[] {
                        sessionId,
                        company,
                        contractor});
            return ((ContractsResult)(results[0]));
        }
        
        /// <summary>
        /// Returns a ShopsResult with the Shops array and a UseShops flag paired with
        /// UseShopsSpecified; a nil reply gives null.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/IIxbeNiaOnlineService/GetShops", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public ShopsResult GetShops(string sessionId) {
            object[] results = this.Invoke("GetShops", new object[] {
                        sessionId});
            return ((ShopsResult)(results[0]));
        }
        
        /// <summary>
        /// Lists storages for a company and a shop. Both are nillable and go as nil when null; the
        /// array reply is null on nil.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/IIxbeNiaOnlineService/GetStorages", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlArrayAttribute(IsNullable=true)]
        [return: System.Xml.Serialization.XmlArrayItemAttribute(Namespace="http://schemas.datacontract.org/2004/07/BraroLin.CitySoftOnline.Mobile.MobileServiceLibrary.Dtos")]
        public StorageDto[] GetStorages(string sessionId, [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] CompanyDto company, [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] ShopDto shop) {
            object[] results = this.Invoke("GetStorages", new object[] {
                        sessionId,
                        company,
                        shop});
            return ((StorageDto[])(results[0]));
        }
        
        /// <summary>
        /// Takes a DocumentHeaderDto, which is abstract, so the value passed must be one of its
        /// subclasses. The XmlInclude on the base type makes the serializer write the derived type
        /// name, which tells the receiver which header arrived. Returns the resulting DocumentDto,
        /// the same type StartDocument returns.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/IIxbeNiaOnlineService/CreateAndStartDocument", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public DocumentDto CreateAndStartDocument(string sessionId, [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] DocumentHeaderDto document) {
            // document keeps its runtime type in the request. A DocumentHeaderDto subclass not
            // named in the base type's XmlInclude list makes serialization throw an
            // InvalidOperationException before anything is sent.
            object[] results = this.Invoke("CreateAndStartDocument", new object[] {
                        sessionId,
                        document});
            return ((DocumentDto)(results[0]));
        }
        
        /// <summary>
        /// Returns PrintingTemplateDto entries, filtered by printerType only when
        /// printerTypeSpecified is true. Without the flag, the default first member is not sent
        /// merely because the variable holds it.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/IIxbeNiaOnlineService/GetPrintingTemplates", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlArrayAttribute(IsNullable=true)]
        [return: System.Xml.Serialization.XmlArrayItemAttribute(Namespace="http://schemas.datacontract.org/2004/07/BraroLin.CitySoftOnline.Mobile.MobileServiceLibrary.Dtos")]
        public PrintingTemplateDto[] GetPrintingTemplates(string sessionId, PrinterType printerType, [System.Xml.Serialization.XmlIgnoreAttribute()] bool printerTypeSpecified) {
            object[] results = this.Invoke("GetPrintingTemplates", new object[] {
                        sessionId,
                        printerType,
                        printerTypeSpecified});
            return ((PrintingTemplateDto[])(results[0]));
        }
        
        /// <summary>
        /// Returns the price kinds for a session. The element type matches the priceKind and
        /// secondPriceKind parameters of the two price tag methods.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/IIxbeNiaOnlineService/GetPriceKinds", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlArrayAttribute(IsNullable=true)]
        [return: System.Xml.Serialization.XmlArrayItemAttribute(Namespace="http://schemas.datacontract.org/2004/07/BraroLin.CitySoftOnline.Mobile.MobileServiceLibrary.Dtos")]
        public PriceKindDto[] GetPriceKinds(string sessionId) {
            object[] results = this.Invoke("GetPriceKinds", new object[] {
                        sessionId});
            return ((PriceKindDto[])(results[0]));
        }
        
        /// <summary>
        /// Looks up price tag data from scanned text with one or two price kinds; a null
        /// secondPriceKind goes as nil. The PriceTagResult has Price gated by PriceSpecified and a
        /// nullable SecondPrice gated by SecondPriceSpecified.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/IIxbeNiaOnlineService/GetPriceTagInfoByBarcode", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public PriceTagResult GetPriceTagInfoByBarcode(string sessionId, [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] string barcodeText, [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] PriceKindDto priceKind, [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] PriceKindDto secondPriceKind) {
            object[] results = this.Invoke("GetPriceTagInfoByBarcode", new object[] {
                        sessionId,
                        barcodeText,
                        priceKind,
                        secondPriceKind});
            return ((PriceTagResult)(results[0]));
        }
        
        /// <summary>
        /// Returns the same PriceTagResult as GetPriceTagInfoByBarcode but is keyed by
        /// nomenclature, characteristic and package instead of barcode text. Its six values go in
        /// fixed signature order, each nillable.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/IIxbeNiaOnlineService/GetPriceTagInfo", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public PriceTagResult GetPriceTagInfo(string sessionId, [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] NomenclatureDto nomenclature, [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] CharacteristicDto characteristic, [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] PackageDto package, [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] PriceKindDto priceKind, [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] PriceKindDto secondPriceKind) {
            object[] results = this.Invoke("GetPriceTagInfo", new object[] {
                        sessionId,
                        nomenclature,
                        characteristic,
                        package,
                        priceKind,
                        secondPriceKind});
            return ((PriceTagResult)(results[0]));
        }
        
        /// <summary>
        /// Sends a template description and field values and returns the rendered output, decoded
        /// from base64 into bytes, or null on nil. The bytes are returned exactly as decoded;
        /// nothing in this method interprets them.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/IIxbeNiaOnlineService/RenderPriceTagTemplate", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute(DataType="base64Binary", IsNullable=true)]
        public byte[] RenderPriceTagTemplate(string sessionId, [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] PrintingTemplateDto description, [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] PriceTagFieldsDto fields) {
            // description and fields are each sent as nil when null, so the request always
            // contains both elements.
            object[] results = this.Invoke("RenderPriceTagTemplate", new object[] {
                        sessionId,
                        description,
                        fields});
            return ((byte[])(results[0]));
        }
        
        /// <summary>
        /// Sends barcode text together with a nomenclature, characteristic and package, and returns
        /// the resulting BarcodeDto. barcode is nillable here even though BarcodeDto.BarcodeText is
        /// not.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/IIxbeNiaOnlineService/AddBarcode", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public BarcodeDto AddBarcode(string sessionId, [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] string barcode, [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] NomenclatureDto nomenclature, [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] CharacteristicDto characteristic, [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] PackageDto package) {
            object[] results = this.Invoke("AddBarcode", new object[] {
                        sessionId,
                        barcode,
                        nomenclature,
                        characteristic,
                        package});
            return ((BarcodeDto)(results[0]));
        }
        
        /// <summary>
        /// Looks up a box by barcode and returns a DocumentBoxDto, or null on nil. Its BottlesCount
        /// and BoxesCount come with Specified flags that tell whether each value arrived.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/IIxbeNiaOnlineService/GetBoxInfo", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public DocumentBoxDto GetBoxInfo(string sessionId, [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] string barcode) {
            object[] results = this.Invoke("GetBoxInfo", new object[] {
                        sessionId,
                        barcode});
            return ((DocumentBoxDto)(results[0]));
        }
        
        /// <summary>
        /// Sends a DocumentBoxDto and returns nothing, so only an exception signals failure. A null
        /// box goes as an explicit nil element.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/IIxbeNiaOnlineService/ProcessBox", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void ProcessBox(string sessionId, [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] DocumentBoxDto box) {
            this.Invoke("ProcessBox", new object[] {
                        sessionId,
                        box});
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schemas.datacontract.org/2004/07/BraroLin.CitySoftOnline.Mobile.MobileServiceLi" +
        "brary.Dtos")]
    public partial class DocumentDto {
        
        /// <summary>
        /// Every DocumentDto property below is a plain get/set over a field, with no checks.
        /// allowOverdeliveryField is written only when allowOverdeliveryFieldSpecified is true,
        /// because the serializer pairs AllowOverdelivery with AllowOverdeliverySpecified by name.
        /// </summary>
        private bool allowOverdeliveryField;
        
        private bool allowOverdeliveryFieldSpecified;
        
        /// <summary>
        /// Nillable, so a document without a cargo sender is sent with an explicit nil element
        /// rather than none.
        /// </summary>
        private EgaisCompanyDto cargoSenderField;
        
        /// <summary>
        /// Defaults to DateTime.MinValue. A DocumentDto read from a reply without a Date keeps
        /// MinValue with DateSpecified false, so check the flag before showing the date.
        /// </summary>
        private System.DateTime dateField;
        
        private bool dateFieldSpecified;
        
        /// <summary>
        /// DocumentType defaults to Unknown, the zero member, which is also what an absent element
        /// leaves here; documentTypeFieldSpecified separates the two cases.
        /// </summary>
        private DocumentType documentTypeField;
        
        private bool documentTypeFieldSpecified;
        
        /// <summary>
        /// Nullable and nillable with a Specified flag: false omits the element, true with null
        /// sends nil, and true with a value sends the member name.
        /// </summary>
        private System.Nullable<DocumentFillMode> fillModeField;
        
        private bool fillModeFieldSpecified;
        
        /// <summary>
        /// Id lacks IsNullable, so a null Id leaves the element out instead of sending nil.
        /// </summary>
        private string idField;
        
        /// <summary>
        /// Paired with lineCountFieldSpecified, so a reported count of 0 and a count that was never
        /// sent can be told apart after reading.
        /// </summary>
        private int lineCountField;
        
        private bool lineCountFieldSpecified;
        
        private string numberField;
        
        private string tableNameField;
        
        private DocumentTypeNameDto typeInfoField;
        
        /// <summary>
        /// A plain string type name, whereas TypeInfo holds the DocumentTypeNameDto object form;
        /// BarcodeCollectionDocumentHeaderDto.TypeName uses the object form instead.
        /// </summary>
        private string typeNameField;
        
        private string versionField;
        
        /// <summary>
        /// The Specified pattern depends on names: renaming AllowOverdelivery without renaming
        /// AllowOverdeliverySpecified breaks the pairing, and the value would then be written every
        /// time.
        /// </summary>
        public bool AllowOverdelivery {
            get {
                return this.allowOverdeliveryField;
            }
            set {
                this.allowOverdeliveryField = value;
            }
        }
        
        /// <summary>
        /// XmlIgnore keeps the flag itself off the wire; setting it to true is what makes
        /// AllowOverdelivery appear in outgoing XML.
        /// </summary>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool AllowOverdeliverySpecified {
            get {
                return this.allowOverdeliveryFieldSpecified;
            }
            set {
                this.allowOverdeliveryFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public EgaisCompanyDto CargoSender {
            get {
                return this.cargoSenderField;
            }
            set {
                this.cargoSenderField = value;
            }
        }
        
        /// <summary>
        /// Non-nullable DateTime, so absence is expressed only through DateSpecified, never through
        /// null.
        /// </summary>
        public System.DateTime Date {
            get {
                return this.dateField;
            }
            set {
                this.dateField = value;
            }
        }
        
        /// <summary>
        /// Set this to true after assigning Date on an outgoing document; otherwise the date is
        /// silently left out of the request.
        /// </summary>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool DateSpecified {
            get {
                return this.dateFieldSpecified;
            }
            set {
                this.dateFieldSpecified = value;
            }
        }
        
        public DocumentType DocumentType {
            get {
                return this.documentTypeField;
            }
            set {
                this.documentTypeField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool DocumentTypeSpecified {
            get {
                return this.documentTypeFieldSpecified;
            }
            set {
                this.documentTypeFieldSpecified = value;
            }
        }
        
        /// <summary>
        /// FillMode can hold null while FillModeSpecified is true, which sends an explicit nil
        /// element instead of omitting it.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public System.Nullable<DocumentFillMode> FillMode {
            get {
                return this.fillModeField;
            }
            set {
                this.fillModeField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool FillModeSpecified {
            get {
                return this.fillModeFieldSpecified;
            }
            set {
                this.fillModeFieldSpecified = value;
            }
        }
        
        /// <summary>
        /// Not nillable, unlike Number and Version, so null here simply drops the element from the
        /// request.
        /// </summary>
        public string Id {
            get {
                return this.idField;
            }
            set {
                this.idField = value;
            }
        }
        
        public int LineCount {
            get {
                return this.lineCountField;
            }
            set {
                this.lineCountField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool LineCountSpecified {
            get {
                return this.lineCountFieldSpecified;
            }
            set {
                this.lineCountFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public string Number {
            get {
                return this.numberField;
            }
            set {
                this.numberField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public string TableName {
            get {
                return this.tableNameField;
            }
            set {
                this.tableNameField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public DocumentTypeNameDto TypeInfo {
            get {
                return this.typeInfoField;
            }
            set {
                this.typeInfoField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public string TypeName {
            get {
                return this.typeNameField;
            }
            set {
                this.typeNameField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public string Version {
            get {
                return this.versionField;
            }
            set {
                this.versionField = value;
            }
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schemas.datacontract.org/2004/07/BraroLin.CitySoftOnline.Mobile.MobileServiceLi" +
        "brary.Dtos")]
    public partial class EgaisCompanyDto {
        
        /// <summary>
        /// EgaisCompanyDto holds four nillable strings and is used as DocumentDto.CargoSender.
        /// Every member is a reference type, so none needs a Specified flag and null always goes as
        /// nil.
        /// </summary>
        private string codeField;
        
        private string fullNameField;
        
        private string nameField;
        
        private string versionField;
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public string Code {
            get {
                return this.codeField;
            }
            set {
                this.codeField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public string FullName {
            get {
                return this.fullNameField;
            }
            set {
                this.fullNameField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public string Name {
            get {
                return this.nameField;
            }
            set {
                this.nameField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public string Version {
            get {
                return this.versionField;
            }
            set {
                this.versionField = value;
            }
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schemas.datacontract.org/2004/07/BraroLin.CitySoftOnline.Mobile.MobileServiceLi" +
        "brary.Dtos")]
    public partial class SessionDto {
        
        /// <summary>
        /// SessionDto is the Authorize reply. AvailableModes items are DocumentType values read in
        /// the Common namespace and marked not nillable, so a nil item inside the array cannot be
        /// represented.
        /// </summary>
        private DocumentType[] availableModesField;
        
        /// <summary>
        /// Holds a DocumentDto, or null when the reply sends nil for CurrentDocument.
        /// </summary>
        private DocumentDto currentDocumentField;
        
        /// <summary>
        /// DemoMode reads false both when the server says false and when it sends nothing;
        /// DemoModeSpecified tells the two apart.
        /// </summary>
        private bool demoModeField;
        
        private bool demoModeFieldSpecified;
        
        private string serverVersionField;
        
        /// <summary>
        /// SessionId is not nillable, so a null value is simply omitted when this object is
        /// serialized.
        /// </summary>
        private string sessionIdField;
        
        private UserDto userField;
        
        [System.Xml.Serialization.XmlArrayAttribute(IsNullable=true)]
        [System.Xml.Serialization.XmlArrayItemAttribute(Namespace="http://schemas.datacontract.org/2004/07/BraroLin.CitySoftOnline.Common", IsNullable=false)]
        public DocumentType[] AvailableModes {
            get {
                return this.availableModesField;
            }
            set {
                this.availableModesField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public DocumentDto CurrentDocument {
            get {
                return this.currentDocumentField;
            }
            set {
                this.currentDocumentField = value;
            }
        }
        
        /// <summary>
        /// Read DemoModeSpecified first; a false flag means this value is only the bool default.
        /// </summary>
        public bool DemoMode {
            get {
                return this.demoModeField;
            }
            set {
                this.demoModeField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool DemoModeSpecified {
            get {
                return this.demoModeFieldSpecified;
            }
            set {
                this.demoModeFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public string ServerVersion {
            get {
                return this.serverVersionField;
            }
            set {
                this.serverVersionField = value;
            }
        }
        
        public string SessionId {
            get {
                return this.sessionIdField;
            }
            set {
                this.sessionIdField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public UserDto User {
            get {
                return this.userField;
            }
            set {
                this.userField = value;
            }
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schemas.datacontract.org/2004/07/BraroLin.CitySoftOnline.Mobile.MobileServiceLi" +
        "brary.Dtos")]
    public partial class TimeTransitionDate {
        
        /// <summary>
        /// TimeTransitionDate members have no Specified flags. The short fields are always written,
        /// so zero is sent as 0, and AbsoluteDate is always written too, as nil when null.
        /// </summary>
        private System.Nullable<System.DateTime> absoluteDateField;
        
        /// <summary>
        /// All five short fields default to 0, and the setters accept any short value without range
        /// checks.
        /// </summary>
        private short dayOfWeekField;
        
        private short hourField;
        
        private short minuteField;
        
        private short monthField;
        
        private short weekNumberField;
        
        /// <summary>
        /// Nullable and nillable but with no Specified flag, so this element is never omitted: null
        /// becomes nil and a value is sent as a date and time.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public System.Nullable<System.DateTime> AbsoluteDate {
            get {
                return this.absoluteDateField;
            }
            set {
                this.absoluteDateField = value;
            }
        }
        
        public short DayOfWeek {
            get {
                return this.dayOfWeekField;
            }
            set {
                this.dayOfWeekField = value;
            }
        }
        
        public short Hour {
            get {
                return this.hourField;
            }
            set {
                this.hourField = value;
            }
        }
        
        public short Minute {
            get {
                return this.minuteField;
            }
            set {
                this.minuteField = value;
            }
        }
        
        public short Month {
            get {
                return this.monthField;
            }
            set {
                this.monthField = value;
            }
        }
        
        public short WeekNumber {
            get {
                return this.weekNumberField;
            }
            set {
                this.weekNumberField = value;
            }
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schemas.datacontract.org/2004/07/BraroLin.CitySoftOnline.Mobile.MobileServiceLi" +
        "brary.Dtos")]
    public partial class TimeSettings {
        
        /// <summary>
        /// TimeSettings holds int bias values, two names and two TimeTransitionDate values. The int
        /// biases are always written and stay 0 when absent on read.
        /// </summary>
        private int biasField;
        
        /// <summary>
        /// CurrentTime is the only member here with a Specified flag; when CurrentTimeSpecified is
        /// false it stays DateTime.MinValue.
        /// </summary>
        private System.DateTime currentTimeField;
        
        private bool currentTimeFieldSpecified;
        
        private int daylightBiasField;
        
        private string daylightNameField;
        
        /// <summary>
        /// DaylightTransition and StandardTransition are nillable objects, so either may be null
        /// after reading.
        /// </summary>
        private TimeTransitionDate daylightTransitionField;
        
        private int standardBiasField;
        
        private string standardNameField;
        
        private TimeTransitionDate standardTransitionField;
        
        /// <summary>
        /// No Specified flag, so a Bias of 0 is always sent and cannot be told apart from a missing
        /// element on read.
        /// </summary>
        public int Bias {
            get {
                return this.biasField;
            }
            set {
                this.biasField = value;
            }
        }
        
        public System.DateTime CurrentTime {
            get {
                return this.currentTimeField;
            }
            set {
                this.currentTimeField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool CurrentTimeSpecified {
            get {
                return this.currentTimeFieldSpecified;
            }
            set {
                this.currentTimeFieldSpecified = value;
            }
        }
        
        public int DaylightBias {
            get {
                return this.daylightBiasField;
            }
            set {
                this.daylightBiasField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public string DaylightName {
            get {
                return this.daylightNameField;
            }
            set {
                this.daylightNameField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public TimeTransitionDate DaylightTransition {
            get {
                return this.daylightTransitionField;
            }
            set {
                this.daylightTransitionField = value;
            }
        }
        
        public int StandardBias {
            get {
                return this.standardBiasField;
            }
            set {
                this.standardBiasField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public string StandardName {
            get {
                return this.standardNameField;
            }
            set {
                this.standardNameField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public TimeTransitionDate StandardTransition {
            get {
                return this.standardTransitionField;
            }
            set {
                this.standardTransitionField = value;
            }
        }
    }
    
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(DiscrepancyLines))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(DocumentLineDto))]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schemas.datacontract.org/2004/07/BraroLin.CitySoftOnline.Mobile.MobileServiceLi" +
        "brary.Dtos")]
    public partial class WatchableObject {
        
        /// <summary>
        /// WatchableObject is the base of DocumentLineDto and DiscrepancyLines. Its XmlInclude list
        /// is what lets GetObjectChange and CancelObjectChangeWatch carry those derived objects
        /// through a parameter typed as this base. Id is not nillable and is omitted when null.
        /// </summary>
        private string idField;
        
        /// <summary>
        /// Id is the only member on the base type, so code holding a plain WatchableObject can read
        /// nothing else without a type test.
        /// </summary>
        public string Id {
            get {
                return this.idField;
            }
            set {
                this.idField = value;
            }
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schemas.datacontract.org/2004/07/BraroLin.CitySoftOnline.Mobile.MobileServiceLi" +
        "brary.Dtos")]
    public partial class DocumentLineDto : WatchableObject {
        
        /// <summary>
        /// DocumentLineDto adds line data to WatchableObject's Id, so a line can be passed wherever
        /// a WatchableObject is expected.
        /// </summary>
        private CharacteristicDto characteristicField;
        
        /// <summary>
        /// FactQty and GivenQty are decimals, each with its own Specified flag. For a line read
        /// with GivenQty 10 but no FactQty element, FactQty is 0 and FactQtySpecified is false, not
        /// a reported zero.
        /// </summary>
        private decimal factQtyField;
        
        private bool factQtyFieldSpecified;
        
        private decimal givenQtyField;
        
        private bool givenQtyFieldSpecified;
        
        /// <summary>
        /// LineNumber defaults to 0 and comes from the reply only when LineNumberSpecified is true.
        /// </summary>
        private int lineNumberField;
        
        private bool lineNumberFieldSpecified;
        
        /// <summary>
        /// Nomenclature and Package are nillable references, so either may be null on a line read
        /// from the server.
        /// </summary>
        private NomenclatureDto nomenclatureField;
        
        private PackageDto packageField;
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public CharacteristicDto Characteristic {
            get {
                return this.characteristicField;
            }
            set {
                this.characteristicField = value;
            }
        }
        
        /// <summary>
        /// Set FactQtySpecified to true whenever FactQty is assigned on an outgoing line; otherwise
        /// the new value is dropped from the request.
        /// </summary>
        public decimal FactQty {
            get {
                return this.factQtyField;
            }
            set {
                this.factQtyField = value;
            }
        }
        
        /// <summary>
        /// Flag only; XmlIgnore keeps it out of the XML, and the serializer sets it to true when a
        /// FactQty element is read.
        /// </summary>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool FactQtySpecified {
            get {
                return this.factQtyFieldSpecified;
            }
            set {
                this.factQtyFieldSpecified = value;
            }
        }
        
        public decimal GivenQty {
            get {
                return this.givenQtyField;
            }
            set {
                this.givenQtyField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool GivenQtySpecified {
            get {
                return this.givenQtyFieldSpecified;
            }
            set {
                this.givenQtyFieldSpecified = value;
            }
        }
        
        public int LineNumber {
            get {
                return this.lineNumberField;
            }
            set {
                this.lineNumberField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool LineNumberSpecified {
            get {
                return this.lineNumberFieldSpecified;
            }
            set {
                this.lineNumberFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public NomenclatureDto Nomenclature {
            get {
                return this.nomenclatureField;
            }
            set {
                this.nomenclatureField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public PackageDto Package {
            get {
                return this.packageField;
            }
            set {
                this.packageField = value;
            }
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schemas.datacontract.org/2004/07/BraroLin.CitySoftOnline.Mobile.MobileServiceLi" +
        "brary.Dtos")]
    public partial class NomenclatureDto {
        
        /// <summary>
        /// In NomenclatureDto, AlcoholCodes is a string array whose items use the serialization
        /// arrays namespace, not the Dtos namespace; a nil element reads back as null.
        /// </summary>
        private string[] alcoholCodesField;
        
        private string alcoholProofField;
        
        private string alcoholTypeField;
        
        private string alcoholVendorField;
        
        /// <summary>
        /// AlcoholVolume is a decimal with AlcoholVolumeSpecified; 0 with the flag false means no
        /// value arrived.
        /// </summary>
        private decimal alcoholVolumeField;
        
        private bool alcoholVolumeFieldSpecified;
        
        private string codeField;
        
        /// <summary>
        /// Id lacks IsNullable, as in the other DTOs here, so null is omitted rather than sent as
        /// nil.
        /// </summary>
        private string idField;
        
        /// <summary>
        /// IsAlcohol, IsExcise, UseCharacteristics and UsePackages are bools, each paired with a
        /// Specified flag, so false alone may mean either sent as false or not sent at all.
        /// </summary>
        private bool isAlcoholField;
        
        private bool isAlcoholFieldSpecified;
        
        private bool isExciseField;
        
        private bool isExciseFieldSpecified;
        
        private string nameField;
        
        /// <summary>
        /// Preview picture bytes carried as base64 text; null when the element is nil or absent.
        /// </summary>
        private byte[] previewPictureField;
        
        private bool useCharacteristicsField;
        
        private bool useCharacteristicsFieldSpecified;
        
        private bool usePackagesField;
        
        private bool usePackagesFieldSpecified;
        
        private string vendorCodeField;
        
        /// <summary>
        /// The item namespace here must match the sender's, or the serializer skips the codes and
        /// the array comes back empty or null.
        /// </summary>
        [System.Xml.Serialization.XmlArrayAttribute(IsNullable=true)]
        [System.Xml.Serialization.XmlArrayItemAttribute(Namespace="http://schemas.microsoft.com/2003/10/Serialization/Arrays")]
        public string[] AlcoholCodes {
            get {
                return this.alcoholCodesField;
            }
            set {
                this.alcoholCodesField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public string AlcoholProof {
            get {
                return this.alcoholProofField;
            }
            set {
                this.alcoholProofField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public string AlcoholType {
            get {
                return this.alcoholTypeField;
            }
            set {
                this.alcoholTypeField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public string AlcoholVendor {
            get {
                return this.alcoholVendorField;
            }
            set {
                this.alcoholVendorField = value;
            }
        }
        
        public decimal AlcoholVolume {
            get {
                return this.alcoholVolumeField;
            }
            set {
                this.alcoholVolumeField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool AlcoholVolumeSpecified {
            get {
                return this.alcoholVolumeFieldSpecified;
            }
            set {
                this.alcoholVolumeFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public string Code {
            get {
                return this.codeField;
            }
            set {
                this.codeField = value;
            }
        }
        
        public string Id {
            get {
                return this.idField;
            }
            set {
                this.idField = value;
            }
        }
        
        public bool IsAlcohol {
            get {
                return this.isAlcoholField;
            }
            set {
                this.isAlcoholField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool IsAlcoholSpecified {
            get {
                return this.isAlcoholFieldSpecified;
            }
            set {
                this.isAlcoholFieldSpecified = value;
            }
        }
        
        public bool IsExcise {
            get {
                return this.isExciseField;
            }
            set {
                this.isExciseField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool IsExciseSpecified {
            get {
                return this.isExciseFieldSpecified;
            }
            set {
                this.isExciseFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public string Name {
            get {
                return this.nameField;
            }
            set {
                this.nameField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(DataType="base64Binary", IsNullable=true)]
        public byte[] PreviewPicture {
            get {
                return this.previewPictureField;
            }
            set {
                this.previewPictureField = value;
            }
        }
        
        public bool UseCharacteristics {
            get {
                return this.useCharacteristicsField;
            }
            set {
                this.useCharacteristicsField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool UseCharacteristicsSpecified {
            get {
                return this.useCharacteristicsFieldSpecified;
            }
            set {
                this.useCharacteristicsFieldSpecified = value;
            }
        }
        
        public bool UsePackages {
            get {
                return this.usePackagesField;
            }
            set {
                this.usePackagesField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool UsePackagesSpecified {
            get {
                return this.usePackagesFieldSpecified;
            }
            set {
                this.usePackagesFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public string VendorCode {
            get {
                return this.vendorCodeField;
            }
            set {
                this.vendorCodeField = value;
            }
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schemas.datacontract.org/2004/07/BraroLin.CitySoftOnline.Mobile.MobileServiceLi" +
        "brary.Dtos")]
    public partial class PackageDto {
        
        /// <summary>
        /// In PackageDto, CoefficientInBaseUnits is a decimal with a Specified flag and stays 0
        /// when absent.
        /// </summary>
        private decimal coefficientInBaseUnitsField;
        
        private bool coefficientInBaseUnitsFieldSpecified;
        
        private string idField;
        
        private string nameField;
        
        /// <summary>
        /// Unit is itself a PackageDto, so packages can form a chain. The serializer writes it as
        /// nested elements and throws if a package ends up referring back to itself.
        /// </summary>
        private PackageDto unitField;
        
        public decimal CoefficientInBaseUnits {
            get {
                return this.coefficientInBaseUnitsField;
            }
            set {
                this.coefficientInBaseUnitsField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool CoefficientInBaseUnitsSpecified {
            get {
                return this.coefficientInBaseUnitsFieldSpecified;
            }
            set {
                this.coefficientInBaseUnitsFieldSpecified = value;
            }
        }
        
        public string Id {
            get {
                return this.idField;
            }
            set {
                this.idField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public string Name {
            get {
                return this.nameField;
            }
            set {
                this.nameField = value;
            }
        }
        
        /// <summary>
        /// Nillable, so the last package in a chain is written with a nil Unit element rather than
        /// none.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public PackageDto Unit {
            get {
                return this.unitField;
            }
            set {
                this.unitField = value;
            }
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schemas.datacontract.org/2004/07/BraroLin.CitySoftOnline.Mobile.MobileServiceLi" +
        "brary.Dtos")]
    public partial class CharacteristicDto {
        
        /// <summary>
        /// CharacteristicDto is an Id and a nillable Name; Id is omitted when null.
        /// </summary>
        private string idField;
        
        private string nameField;
        
        public string Id {
            get {
                return this.idField;
            }
            set {
                this.idField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public string Name {
            get {
                return this.nameField;
            }
            set {
                this.nameField = value;
            }
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schemas.datacontract.org/2004/07/BraroLin.CitySoftOnline.Mobile.MobileServiceLi" +
        "brary.Dtos")]
    public partial class NomenclatureGroupDto {
        
        /// <summary>
        /// NomenclatureGroupDto has the same Id and Name shape. It is passed as parent to
        /// FindNomenclature and GetNomenclatureGroupContent, where null is sent as nil.
        /// </summary>
        private string idField;
        
        private string nameField;
        
        public string Id {
            get {
                return this.idField;
            }
            set {
                this.idField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public string Name {
            get {
                return this.nameField;
            }
            set {
                this.nameField = value;
            }
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schemas.datacontract.org/2004/07/BraroLin.CitySoftOnline.Mobile.MobileServiceLi" +
        "brary.Dtos")]
    public partial class BarcodeDto {
        
        /// <summary>
        /// In BarcodeDto, BarcodeText is not nillable, so a null text is omitted rather than sent
        /// as nil; the three object members are nillable.
        /// </summary>
        private string barcodeTextField;
        
        private CharacteristicDto characteristicField;
        
        private NomenclatureDto nomenclatureField;
        
        private PackageDto packageField;
        
        /// <summary>
        /// No IsNullable attribute, unlike the AddBarcode parameter of the same meaning, so the two
        /// null rules differ.
        /// </summary>
        public string BarcodeText {
            get {
                return this.barcodeTextField;
            }
            set {
                this.barcodeTextField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public CharacteristicDto Characteristic {
            get {
                return this.characteristicField;
            }
            set {
                this.characteristicField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public NomenclatureDto Nomenclature {
            get {
                return this.nomenclatureField;
            }
            set {
                this.nomenclatureField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public PackageDto Package {
            get {
                return this.packageField;
            }
            set {
                this.packageField = value;
            }
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schemas.datacontract.org/2004/07/BraroLin.CitySoftOnline.Mobile.MobileServiceLi" +
        "brary.Dtos")]
    public partial class CompanyDto {
        
        /// <summary>
        /// In CompanyDto, Code, INN and Name are nillable strings and Id is not.
        /// </summary>
        private string codeField;
        
        private string idField;
        
        private string iNNField;
        
        private string nameField;
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public string Code {
            get {
                return this.codeField;
            }
            set {
                this.codeField = value;
            }
        }
        
        public string Id {
            get {
                return this.idField;
            }
            set {
                this.idField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public string INN {
            get {
                return this.iNNField;
            }
            set {
                this.iNNField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public string Name {
            get {
                return this.nameField;
            }
            set {
                this.nameField = value;
            }
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schemas.datacontract.org/2004/07/BraroLin.CitySoftOnline.Mobile.MobileServiceLi" +
        "brary.Dtos")]
    public partial class ContractDto {
        
        /// <summary>
        /// In ContractDto, Date is both nullable and paired with DateSpecified, which gives three
        /// states on the wire: omitted, nil, or a value.
        /// </summary>
        private string codeField;
        
        private System.Nullable<System.DateTime> dateField;
        
        private bool dateFieldSpecified;
        
        private string idField;
        
        private string nameField;
        
        private string numberField;
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public string Code {
            get {
                return this.codeField;
            }
            set {
                this.codeField = value;
            }
        }
        
        /// <summary>
        /// With DateSpecified true and Date null the element is sent as nil; with DateSpecified
        /// false nothing is sent, whatever Date holds.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public System.Nullable<System.DateTime> Date {
            get {
                return this.dateField;
            }
            set {
                this.dateField = value;
            }
        }
        
        /// <summary>
        /// The serializer sets this flag to true when a Date element, nil or not, is present in the
        /// reply.
        /// </summary>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool DateSpecified {
            get {
                return this.dateFieldSpecified;
            }
            set {
                this.dateFieldSpecified = value;
            }
        }
        
        public string Id {
            get {
                return this.idField;
            }
            set {
                this.idField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public string Name {
            get {
                return this.nameField;
            }
            set {
                this.nameField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public string Number {
            get {
                return this.numberField;
            }
            set {
                this.numberField = value;
            }
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schemas.datacontract.org/2004/07/BraroLin.CitySoftOnline.Mobile.MobileServiceLi" +
        "brary.Dtos")]
    public partial class PartnerDto {
        
        /// <summary>
        /// PartnerDto has Code, Id and Name. It appears as a filter in GetContractors and
        /// FindContractors and as ContractorDto.Partner.
        /// </summary>
        private string codeField;
        
        private string idField;
        
        private string nameField;
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public string Code {
            get {
                return this.codeField;
            }
            set {
                this.codeField = value;
            }
        }
        
        public string Id {
            get {
                return this.idField;
            }
            set {
                this.idField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public string Name {
            get {
                return this.nameField;
            }
            set {
                this.nameField = value;
            }
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schemas.datacontract.org/2004/07/BraroLin.CitySoftOnline.Mobile.MobileServiceLi" +
        "brary.Dtos")]
    public partial class ContractorDto {
        
        /// <summary>
        /// ContractorDto has the same string members as CompanyDto plus Partner.
        /// </summary>
        private string codeField;
        
        private string idField;
        
        private string iNNField;
        
        private string nameField;
        
        private PartnerDto partnerField;
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public string Code {
            get {
                return this.codeField;
            }
            set {
                this.codeField = value;
            }
        }
        
        public string Id {
            get {
                return this.idField;
            }
            set {
                this.idField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public string INN {
            get {
                return this.iNNField;
            }
            set {
                this.iNNField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public string Name {
            get {
                return this.nameField;
            }
            set {
                this.nameField = value;
            }
        }
        
        /// <summary>
        /// Nillable, so a contractor without a partner is written with an explicit nil element.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public PartnerDto Partner {
            get {
                return this.partnerField;
            }
            set {
                this.partnerField = value;
            }
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schemas.datacontract.org/2004/07/BraroLin.CitySoftOnline.Mobile.MobileServiceLi" +
        "brary.Dtos")]
    public partial class ContractorGroupDto {
        
        /// <summary>
        /// ContractorGroupDto has Code, Id and Name and is used as parent in the contractor calls.
        /// </summary>
        private string codeField;
        
        private string idField;
        
        private string nameField;
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public string Code {
            get {
                return this.codeField;
            }
            set {
                this.codeField = value;
            }
        }
        
        public string Id {
            get {
                return this.idField;
            }
            set {
                this.idField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public string Name {
            get {
                return this.nameField;
            }
            set {
                this.nameField = value;
            }
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schemas.datacontract.org/2004/07/BraroLin.CitySoftOnline.Mobile.MobileServiceLi" +
        "brary.Dtos")]
    public partial class ShopDto {
        
        /// <summary>
        /// ShopDto has Code, Id and Name. It is passed to GetStorages and held by
        /// AcceptanceDocumentHeaderDto.
        /// </summary>
        private string codeField;
        
        private string idField;
        
        private string nameField;
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public string Code {
            get {
                return this.codeField;
            }
            set {
                this.codeField = value;
            }
        }
        
        public string Id {
            get {
                return this.idField;
            }
            set {
                this.idField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public string Name {
            get {
                return this.nameField;
            }
            set {
                this.nameField = value;
            }
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schemas.datacontract.org/2004/07/BraroLin.CitySoftOnline.Mobile.MobileServiceLi" +
        "brary.Dtos")]
    public partial class StorageDto {
        
        /// <summary>
        /// StorageDto has Code, Id and Name and is returned by GetStorages.
        /// </summary>
        private string codeField;
        
        private string idField;
        
        private string nameField;
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public string Code {
            get {
                return this.codeField;
            }
            set {
                this.codeField = value;
            }
        }
        
        public string Id {
            get {
                return this.idField;
            }
            set {
                this.idField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public string Name {
            get {
                return this.nameField;
            }
            set {
                this.nameField = value;
            }
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schemas.datacontract.org/2004/07/BraroLin.CitySoftOnline.Mobile.MobileServiceLi" +
        "brary.Dtos")]
    public partial class PriceKindDto {
        
        /// <summary>
        /// PriceKindDto has Id and a nillable Name. It is returned by GetPriceKinds and appears as
        /// PriceTagResult.PriceKind.
        /// </summary>
        private string idField;
        
        private string nameField;
        
        public string Id {
            get {
                return this.idField;
            }
            set {
                this.idField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public string Name {
            get {
                return this.nameField;
            }
            set {
                this.nameField = value;
            }
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schemas.datacontract.org/2004/07/BraroLin.CitySoftOnline.Mobile.MobileServiceLi" +
        "brary.Dtos")]
    public partial class UserDto {
        
        /// <summary>
        /// In UserDto, CanAppendBarcode is a bool paired with CanAppendBarcodeSpecified; Login and
        /// FullName are nillable.
        /// </summary>
        private bool canAppendBarcodeField;
        
        private bool canAppendBarcodeFieldSpecified;
        
        private string fullNameField;
        
        private string loginField;
        
        public bool CanAppendBarcode {
            get {
                return this.canAppendBarcodeField;
            }
            set {
                this.canAppendBarcodeField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool CanAppendBarcodeSpecified {
            get {
                return this.canAppendBarcodeFieldSpecified;
            }
            set {
                this.canAppendBarcodeFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public string FullName {
            get {
                return this.fullNameField;
            }
            set {
                this.fullNameField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public string Login {
            get {
                return this.loginField;
            }
            set {
                this.loginField = value;
            }
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schemas.datacontract.org/2004/07/BraroLin.CitySoftOnline.Mobile.MobileServiceLi" +
        "brary.Dtos")]
    public partial class DocumentTypeNameDto {
        
        /// <summary>
        /// In DocumentTypeNameDto, CanCreate and CanModify each come with a Specified flag, so a
        /// missing element leaves false with the flag false.
        /// </summary>
        private bool canCreateField;
        
        private bool canCreateFieldSpecified;
        
        private bool canModifyField;
        
        private bool canModifyFieldSpecified;
        
        private string displayNameField;
        
        /// <summary>
        /// TableNames items use the serialization arrays namespace; the array is null when nil.
        /// </summary>
        private string[] tableNamesField;
        
        private string typeNameField;
        
        public bool CanCreate {
            get {
                return this.canCreateField;
            }
            set {
                this.canCreateField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool CanCreateSpecified {
            get {
                return this.canCreateFieldSpecified;
            }
            set {
                this.canCreateFieldSpecified = value;
            }
        }
        
        public bool CanModify {
            get {
                return this.canModifyField;
            }
            set {
                this.canModifyField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool CanModifySpecified {
            get {
                return this.canModifyFieldSpecified;
            }
            set {
                this.canModifyFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public string DisplayName {
            get {
                return this.displayNameField;
            }
            set {
                this.displayNameField = value;
            }
        }
        
        [System.Xml.Serialization.XmlArrayAttribute(IsNullable=true)]
        [System.Xml.Serialization.XmlArrayItemAttribute(Namespace="http://schemas.microsoft.com/2003/10/Serialization/Arrays")]
        public string[] TableNames {
            get {
                return this.tableNamesField;
            }
            set {
                this.tableNamesField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public string TypeName {
            get {
                return this.typeNameField;
            }
            set {
                this.typeNameField = value;
            }
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schemas.datacontract.org/2004/07/BraroLin.CitySoftOnline.Mobile.MobileServiceLi" +
        "brary.Dtos")]
    public partial class DocumentUserDto {
        
        /// <summary>
        /// In DocumentUserDto, Status defaults to Working, the zero member, so check
        /// StatusSpecified before reading it.
        /// </summary>
        private DocumentUserStatus statusField;
        
        private bool statusFieldSpecified;
        
        private UserDto userField;
        
        public DocumentUserStatus Status {
            get {
                return this.statusField;
            }
            set {
                this.statusField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool StatusSpecified {
            get {
                return this.statusFieldSpecified;
            }
            set {
                this.statusFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public UserDto User {
            get {
                return this.userField;
            }
            set {
                this.userField = value;
            }
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schemas.datacontract.org/2004/07/BraroLin.CitySoftOnline.Mobile.MobileServiceLi" +
        "brary.Dtos")]
    public partial class DocumentBoxDto {
        
        /// <summary>
        /// In DocumentBoxDto, BottlesCount is a decimal and BoxesCount an int, each with a
        /// Specified flag; BoxNumber is nillable and Id is not.
        /// </summary>
        private decimal bottlesCountField;
        
        private bool bottlesCountFieldSpecified;
        
        private string boxNumberField;
        
        private int boxesCountField;
        
        private bool boxesCountFieldSpecified;
        
        private string idField;
        
        public decimal BottlesCount {
            get {
                return this.bottlesCountField;
            }
            set {
                this.bottlesCountField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool BottlesCountSpecified {
            get {
                return this.bottlesCountFieldSpecified;
            }
            set {
                this.bottlesCountFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public string BoxNumber {
            get {
                return this.boxNumberField;
            }
            set {
                this.boxNumberField = value;
            }
        }
        
        public int BoxesCount {
            get {
                return this.boxesCountField;
            }
            set {
                this.boxesCountField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool BoxesCountSpecified {
            get {
                return this.boxesCountFieldSpecified;
            }
            set {
                this.boxesCountFieldSpecified = value;
            }
        }
        
        public string Id {
            get {
                return this.idField;
            }
            set {
                this.idField = value;
            }
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schemas.datacontract.org/2004/07/BraroLin.CitySoftOnline.Mobile.MobileServiceLi" +
        "brary.Dtos")]
    public partial class PrintingTemplateDto {
        
        /// <summary>
        /// In PrintingTemplateDto, Height and Width are doubles, each with a Specified flag. Unlike
        /// most DTOs here, its Id is nillable.
        /// </summary>
        private double heightField;
        
        private bool heightFieldSpecified;
        
        private string idField;
        
        private string nameField;
        
        /// <summary>
        /// Properties is a key/value array whose items are written as KeyValueOfstringstring
        /// elements in the serialization arrays namespace and may not be nil.
        /// </summary>
        private ArrayOfKeyValueOfstringstringKeyValueOfstringstring[] propertiesField;
        
        /// <summary>
        /// PrinterLanguage, PrinterType and Unit are enums with Specified flags; their defaults are
        /// the first members, Zpl, the first printer type and Unknown.
        /// </summary>
        private PrinterLanguage printerLanguageField;
        
        private bool printerLanguageFieldSpecified;
        
        private PrinterType printerTypeField;
        
        private bool printerTypeFieldSpecified;
        
        private MeasureUnit unitField;
        
        private bool unitFieldSpecified;
        
        private double widthField;
        
        private bool widthFieldSpecified;
        
        public double Height {
            get {
                return this.heightField;
            }
            set {
                this.heightField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool HeightSpecified {
            get {
                return this.heightFieldSpecified;
            }
            set {
                this.heightFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public string Id {
            get {
                return this.idField;
            }
            set {
                this.idField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public string Name {
            get {
                return this.nameField;
            }
            set {
                this.nameField = value;
            }
        }
        
        /// <summary>
        /// The item element name is set here, not by the item class, because that class is
        /// anonymous in the schema.
        /// </summary>
        [System.Xml.Serialization.XmlArrayAttribute(IsNullable=true)]
        [System.Xml.Serialization.XmlArrayItemAttribute("KeyValueOfstringstring", Namespace="http://schemas.microsoft.com/2003/10/Serialization/Arrays", IsNullable=false)]
        public ArrayOfKeyValueOfstringstringKeyValueOfstringstring[] Properties {
            get {
                return this.propertiesField;
            }
            set {
                this.propertiesField = value;
            }
        }
        
        public PrinterLanguage PrinterLanguage {
            get {
                return this.printerLanguageField;
            }
            set {
                this.printerLanguageField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool PrinterLanguageSpecified {
            get {
                return this.printerLanguageFieldSpecified;
            }
            set {
                this.printerLanguageFieldSpecified = value;
            }
        }
        
        public PrinterType PrinterType {
            get {
                return this.printerTypeField;
            }
            set {
                this.printerTypeField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool PrinterTypeSpecified {
            get {
                return this.printerTypeFieldSpecified;
            }
            set {
                this.printerTypeFieldSpecified = value;
            }
        }
        
        public MeasureUnit Unit {
            get {
                return this.unitField;
            }
            set {
                this.unitField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool UnitSpecified {
            get {
                return this.unitFieldSpecified;
            }
            set {
                this.unitFieldSpecified = value;
            }
        }
        
        public double Width {
            get {
                return this.widthField;
            }
            set {
                this.widthField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool WidthSpecified {
            get {
                return this.widthFieldSpecified;
            }
            set {
                this.widthFieldSpecified = value;
            }
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schemas.datacontract.org/2004/07/BraroLin.CitySoftOnline.Mobile.MobileServiceLi" +
        "brary.Dtos")]
    public partial class PriceTagFieldsDto {
        
        /// <summary>
        /// PriceTagFieldsDto is the input of RenderPriceTagTemplate. Barcode, Characteristic,
        /// Nomenclature and Package are nillable references.
        /// </summary>
        private BarcodeDto barcodeField;
        
        private CharacteristicDto characteristicField;
        
        private NomenclatureDto nomenclatureField;
        
        private PackageDto packageField;
        
        /// <summary>
        /// Price has no Specified flag, so it is always written, 0 included.
        /// </summary>
        private decimal priceField;
        
        /// <summary>
        /// SecondPrice is nullable and nillable without a flag, so it is always written, as nil
        /// when null.
        /// </summary>
        private System.Nullable<decimal> secondPriceField;
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public BarcodeDto Barcode {
            get {
                return this.barcodeField;
            }
            set {
                this.barcodeField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public CharacteristicDto Characteristic {
            get {
                return this.characteristicField;
            }
            set {
                this.characteristicField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public NomenclatureDto Nomenclature {
            get {
                return this.nomenclatureField;
            }
            set {
                this.nomenclatureField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public PackageDto Package {
            get {
                return this.packageField;
            }
            set {
                this.packageField = value;
            }
        }
        
        public decimal Price {
            get {
                return this.priceField;
            }
            set {
                this.priceField = value;
            }
        }
        
        /// <summary>
        /// Leaving this null sends an explicit nil element; the serializer never drops it.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public System.Nullable<decimal> SecondPrice {
            get {
                return this.secondPriceField;
            }
            set {
                this.secondPriceField = value;
            }
        }
    }
    
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(AcceptanceDocumentHeaderDto))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(BarcodeCollectionDocumentHeaderDto))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(VirtualDocumentHeaderDto))]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schemas.datacontract.org/2004/07/BraroLin.CitySoftOnline.Mobile.MobileServiceLi" +
        "brary.Dtos")]
    public abstract partial class DocumentHeaderDto {
        
        /// <summary>
        /// DocumentHeaderDto is abstract. Its XmlInclude list names the only subclasses the
        /// serializer accepts when a header is sent through CreateAndStartDocument. Date is
        /// nullable with DateSpecified, and Number is nillable.
        /// </summary>
        private System.Nullable<System.DateTime> dateField;
        
        private bool dateFieldSpecified;
        
        private string numberField;
        
        /// <summary>
        /// As in ContractDto, DateSpecified false omits this element, while true with null sends
        /// nil.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public System.Nullable<System.DateTime> Date {
            get {
                return this.dateField;
            }
            set {
                this.dateField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool DateSpecified {
            get {
                return this.dateFieldSpecified;
            }
            set {
                this.dateFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public string Number {
            get {
                return this.numberField;
            }
            set {
                this.numberField = value;
            }
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schemas.datacontract.org/2004/07/BraroLin.CitySoftOnline.Mobile.MobileServiceLi" +
        "brary.Dtos")]
    public partial class AcceptanceDocumentHeaderDto : DocumentHeaderDto {
        
        /// <summary>
        /// AcceptanceDocumentHeaderDto adds six nillable references, for company, contract,
        /// contractor, partner, shop and storage, each of a DTO type defined in this namespace.
        /// </summary>
        private CompanyDto companyField;
        
        private ContractDto contractField;
        
        private ContractorDto contractorField;
        
        private PartnerDto partnerField;
        
        private ShopDto shopField;
        
        private StorageDto storageField;
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public CompanyDto Company {
            get {
                return this.companyField;
            }
            set {
                this.companyField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public ContractDto Contract {
            get {
                return this.contractField;
            }
            set {
                this.contractField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public ContractorDto Contractor {
            get {
                return this.contractorField;
            }
            set {
                this.contractorField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public PartnerDto Partner {
            get {
                return this.partnerField;
            }
            set {
                this.partnerField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public ShopDto Shop {
            get {
                return this.shopField;
            }
            set {
                this.shopField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public StorageDto Storage {
            get {
                return this.storageField;
            }
            set {
                this.storageField = value;
            }
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schemas.datacontract.org/2004/07/BraroLin.CitySoftOnline.Mobile.MobileServiceLi" +
        "brary.Dtos")]
    public partial class BarcodeCollectionDocumentHeaderDto : DocumentHeaderDto {
        
        /// <summary>
        /// In BarcodeCollectionDocumentHeaderDto, TableName is a nillable string.
        /// </summary>
        private string tableNameField;
        
        private DocumentTypeNameDto typeNameField;
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public string TableName {
            get {
                return this.tableNameField;
            }
            set {
                this.tableNameField = value;
            }
        }
        
        /// <summary>
        /// An object, of the same type as the entries GetDocumentTypeNames returns, rather than a
        /// plain string as in DocumentDto.TypeName.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public DocumentTypeNameDto TypeName {
            get {
                return this.typeNameField;
            }
            set {
                this.typeNameField = value;
            }
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schemas.datacontract.org/2004/07/BraroLin.CitySoftOnline.Mobile.MobileServiceLi" +
        "brary.Dtos")]
    public partial class VirtualDocumentHeaderDto : DocumentHeaderDto {
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schemas.datacontract.org/2004/07/BraroLin.CitySoftOnline.Mobile.MobileServiceLi" +
        "brary.Results")]
    public partial class BarcodeAndQty {
        
        /// <summary>
        /// In BarcodeAndQty, Qty is nullable and paired with QtySpecified, so omitted, nil and a
        /// value are three distinct states.
        /// </summary>
        private BarcodeDto barcodeField;
        
        private System.Nullable<decimal> qtyField;
        
        private bool qtyFieldSpecified;
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public BarcodeDto Barcode {
            get {
                return this.barcodeField;
            }
            set {
                this.barcodeField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public System.Nullable<decimal> Qty {
            get {
                return this.qtyField;
            }
            set {
                this.qtyField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool QtySpecified {
            get {
                return this.qtyFieldSpecified;
            }
            set {
                this.qtyFieldSpecified = value;
            }
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schemas.datacontract.org/2004/07/BraroLin.CitySoftOnline.Mobile.MobileServiceLi" +
        "brary.Results")]
    public partial class BarcodesOrSingleLine {
        
        /// <summary>
        /// In BarcodesOrSingleLine, BarcodeDetails, Line and Packages are each nillable, so a reply
        /// may fill any of them. Qty follows the same three-state rule as BarcodeAndQty.Qty.
        /// </summary>
        private BarcodeAndQty[] barcodeDetailsField;
        
        private DocumentLineDto lineField;
        
        private PackageDto[] packagesField;
        
        private System.Nullable<decimal> qtyField;
        
        private bool qtyFieldSpecified;
        
        [System.Xml.Serialization.XmlArrayAttribute(IsNullable=true)]
        public BarcodeAndQty[] BarcodeDetails {
            get {
                return this.barcodeDetailsField;
            }
            set {
                this.barcodeDetailsField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public DocumentLineDto Line {
            get {
                return this.lineField;
            }
            set {
                this.lineField = value;
            }
        }
        
        [System.Xml.Serialization.XmlArrayAttribute(IsNullable=true)]
        [System.Xml.Serialization.XmlArrayItemAttribute(Namespace="http://schemas.datacontract.org/2004/07/BraroLin.CitySoftOnline.Mobile.MobileServiceLi" +
        "brary.Dtos")]
        public PackageDto[] Packages {
            get {
                return this.packagesField;
            }
            set {
                this.packagesField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public System.Nullable<decimal> Qty {
            get {
                return this.qtyField;
            }
            set {
                this.qtyField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool QtySpecified {
            get {
                return this.qtyFieldSpecified;
            }
            set {
                this.qtyFieldSpecified = value;
            }
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schemas.datacontract.org/2004/07/BraroLin.CitySoftOnline.Mobile.MobileServiceLi" +
        "brary.Results")]
    public partial class ContractorGroups {
        
        /// <summary>
        /// ContractorGroups holds two arrays, Contractors and Groups, both null when nil, with
        /// items in the Dtos namespace.
        /// </summary>
        private ContractorDto[] contractorsField;
        
        private ContractorGroupDto[] groupsField;
        
        [System.Xml.Serialization.XmlArrayAttribute(IsNullable=true)]
        [System.Xml.Serialization.XmlArrayItemAttribute(Namespace="http://schemas.datacontract.org/2004/07/BraroLin.CitySoftOnline.Mobile.MobileServiceLi" +
        "brary.Dtos")]
        public ContractorDto[] Contractors {
            get {
                return this.contractorsField;
            }
            set {
                this.contractorsField = value;
            }
        }
        
        [System.Xml.Serialization.XmlArrayAttribute(IsNullable=true)]
        [System.Xml.Serialization.XmlArrayItemAttribute(Namespace="http://schemas.datacontract.org/2004/07/BraroLin.CitySoftOnline.Mobile.MobileServiceLi" +
        "brary.Dtos")]
        public ContractorGroupDto[] Groups {
            get {
                return this.groupsField;
            }
            set {
                this.groupsField = value;
            }
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schemas.datacontract.org/2004/07/BraroLin.CitySoftOnline.Mobile.MobileServiceLi" +
        "brary.Results")]
    public partial class ContractsResult {
        
        /// <summary>
        /// In ContractsResult, UseContracts reads false when absent; UseContractsSpecified
        /// separates that case from a real false.
        /// </summary>
        private ContractDto[] contractsField;
        
        private bool useContractsField;
        
        private bool useContractsFieldSpecified;
        
        [System.Xml.Serialization.XmlArrayAttribute(IsNullable=true)]
        [System.Xml.Serialization.XmlArrayItemAttribute(Namespace="http://schemas.datacontract.org/2004/07/BraroLin.CitySoftOnline.Mobile.MobileServiceLi" +
        "brary.Dtos")]
        public ContractDto[] Contracts {
            get {
                return this.contractsField;
            }
            set {
                this.contractsField = value;
            }
        }
        
        public bool UseContracts {
            get {
                return this.useContractsField;
            }
            set {
                this.useContractsField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool UseContractsSpecified {
            get {
                return this.useContractsFieldSpecified;
            }
            set {
                this.useContractsFieldSpecified = value;
            }
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schemas.datacontract.org/2004/07/BraroLin.CitySoftOnline.Mobile.MobileServiceLi" +
        "brary.Results")]
    public partial class DiscrepancyLines : WatchableObject {
        
        /// <summary>
        /// DiscrepancyLines derives from WatchableObject, so it can travel through GetObjectChange.
        /// Limit, Offset, Reset and TotalDiscrepancyLineCount have no Specified flags and are
        /// always written; when absent on read they stay 0 or false.
        /// </summary>
        private string lastOperationIdField;
        
        private int limitField;
        
        /// <summary>
        /// Nothing here ties the length of Lines to Limit or TotalDiscrepancyLineCount, so iterate
        /// by the array's own length and check it for null first.
        /// </summary>
        private DocumentLineDto[] linesField;
        
        private int offsetField;
        
        /// <summary>
        /// Unflagged bool, so a reply without a Reset element is indistinguishable from one that
        /// sent false.
        /// </summary>
        private bool resetField;
        
        private int totalDiscrepancyLineCountField;
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public string LastOperationId {
            get {
                return this.lastOperationIdField;
            }
            set {
                this.lastOperationIdField = value;
            }
        }
        
        public int Limit {
            get {
                return this.limitField;
            }
            set {
                this.limitField = value;
            }
        }
        
        [System.Xml.Serialization.XmlArrayAttribute(IsNullable=true)]
        [System.Xml.Serialization.XmlArrayItemAttribute(Namespace="http://schemas.datacontract.org/2004/07/BraroLin.CitySoftOnline.Mobile.MobileServiceLi" +
        "brary.Dtos")]
        public DocumentLineDto[] Lines {
            get {
                return this.linesField;
            }
            set {
                this.linesField = value;
            }
        }
        
        public int Offset {
            get {
                return this.offsetField;
            }
            set {
                this.offsetField = value;
            }
        }
        
        /// <summary>
        /// Plain accessor over resetField; setting it on an outgoing object always sends the value.
        /// </summary>
        public bool Reset {
            get {
                return this.resetField;
            }
            set {
                this.resetField = value;
            }
        }
        
        public int TotalDiscrepancyLineCount {
            get {
                return this.totalDiscrepancyLineCountField;
            }
            set {
                this.totalDiscrepancyLineCountField = value;
            }
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schemas.datacontract.org/2004/07/BraroLin.CitySoftOnline.Mobile.MobileServiceLi" +
        "brary.Results")]
    public partial class DocumentsResult {
        
        /// <summary>
        /// DocumentsResult pairs TopDocuments with TotalDocumentCount. Nothing here ties the array
        /// length to the count, which is read only when TotalDocumentCountSpecified is true.
        /// </summary>
        private DocumentDto[] topDocumentsField;
        
        private int totalDocumentCountField;
        
        private bool totalDocumentCountFieldSpecified;
        
        [System.Xml.Serialization.XmlArrayAttribute(IsNullable=true)]
        [System.Xml.Serialization.XmlArrayItemAttribute(Namespace="http://schemas.datacontract.org/2004/07/BraroLin.CitySoftOnline.Mobile.MobileServiceLi" +
        "brary.Dtos")]
        public DocumentDto[] TopDocuments {
            get {
                return this.topDocumentsField;
            }
            set {
                this.topDocumentsField = value;
            }
        }
        
        public int TotalDocumentCount {
            get {
                return this.totalDocumentCountField;
            }
            set {
                this.totalDocumentCountField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool TotalDocumentCountSpecified {
            get {
                return this.totalDocumentCountFieldSpecified;
            }
            set {
                this.totalDocumentCountFieldSpecified = value;
            }
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schemas.datacontract.org/2004/07/BraroLin.CitySoftOnline.Mobile.MobileServiceLi" +
        "brary.Results")]
    public partial class FinishResult {
        
        /// <summary>
        /// FinishResult carries only OtherUsers, an array of DocumentUserDto that is null when nil.
        /// </summary>
        private DocumentUserDto[] otherUsersField;
        
        [System.Xml.Serialization.XmlArrayAttribute(IsNullable=true)]
        [System.Xml.Serialization.XmlArrayItemAttribute(Namespace="http://schemas.datacontract.org/2004/07/BraroLin.CitySoftOnline.Mobile.MobileServiceLi" +
        "brary.Dtos")]
        public DocumentUserDto[] OtherUsers {
            get {
                return this.otherUsersField;
            }
            set {
                this.otherUsersField = value;
            }
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schemas.datacontract.org/2004/07/BraroLin.CitySoftOnline.Mobile.MobileServiceLi" +
        "brary.Results")]
    public partial class GetSerialNumberNomenclatureResult {
        
        /// <summary>
        /// GetSerialNumberNomenclatureResult has three nillable references, and any of them can be
        /// null after reading.
        /// </summary>
        private CharacteristicDto characteristicField;
        
        private NomenclatureDto nomenclatureField;
        
        private PackageDto packageField;
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public CharacteristicDto Characteristic {
            get {
                return this.characteristicField;
            }
            set {
                this.characteristicField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public NomenclatureDto Nomenclature {
            get {
                return this.nomenclatureField;
            }
            set {
                this.nomenclatureField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public PackageDto Package {
            get {
                return this.packageField;
            }
            set {
                this.packageField = value;
            }
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schemas.datacontract.org/2004/07/BraroLin.CitySoftOnline.Mobile.MobileServiceLi" +
        "brary.Results")]
    public partial class LineInformation {
        
        /// <summary>
        /// LineInformation is the reply of GetLine and GetNextLine: a barcode, a line and a package
        /// list, each nillable.
        /// </summary>
        private BarcodeDto barcodeField;
        
        private DocumentLineDto lineField;
        
        private PackageDto[] packagesField;
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public BarcodeDto Barcode {
            get {
                return this.barcodeField;
            }
            set {
                this.barcodeField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public DocumentLineDto Line {
            get {
                return this.lineField;
            }
            set {
                this.lineField = value;
            }
        }
        
        [System.Xml.Serialization.XmlArrayAttribute(IsNullable=true)]
        [System.Xml.Serialization.XmlArrayItemAttribute(Namespace="http://schemas.datacontract.org/2004/07/BraroLin.CitySoftOnline.Mobile.MobileServiceLi" +
        "brary.Dtos")]
        public PackageDto[] Packages {
            get {
                return this.packagesField;
            }
            set {
                this.packagesField = value;
            }
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schemas.datacontract.org/2004/07/BraroLin.CitySoftOnline.Mobile.MobileServiceLi" +
        "brary.Results")]
    public partial class NomenclatureAndBarcode {
        
        /// <summary>
        /// In NomenclatureAndBarcode, IsFoundByBarcode comes from the reply only when
        /// IsFoundByBarcodeSpecified is true; Barcode and Nomenclature are nillable.
        /// </summary>
        private BarcodeDto barcodeField;
        
        private bool isFoundByBarcodeField;
        
        private bool isFoundByBarcodeFieldSpecified;
        
        private NomenclatureDto nomenclatureField;
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public BarcodeDto Barcode {
            get {
                return this.barcodeField;
            }
            set {
                this.barcodeField = value;
            }
        }
        
        public bool IsFoundByBarcode {
            get {
                return this.isFoundByBarcodeField;
            }
            set {
                this.isFoundByBarcodeField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool IsFoundByBarcodeSpecified {
            get {
                return this.isFoundByBarcodeFieldSpecified;
            }
            set {
                this.isFoundByBarcodeFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public NomenclatureDto Nomenclature {
            get {
                return this.nomenclatureField;
            }
            set {
                this.nomenclatureField = value;
            }
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schemas.datacontract.org/2004/07/BraroLin.CitySoftOnline.Mobile.MobileServiceLi" +
        "brary.Results")]
    public partial class NomenclatureGroups {
        
        /// <summary>
        /// In NomenclatureGroups, Groups items are read in the Dtos namespace.
        /// </summary>
        private NomenclatureGroupDto[] groupsField;
        
        private NomenclatureAndBarcode[] nomenclaturesField;
        
        [System.Xml.Serialization.XmlArrayAttribute(IsNullable=true)]
        [System.Xml.Serialization.XmlArrayItemAttribute(Namespace="http://schemas.datacontract.org/2004/07/BraroLin.CitySoftOnline.Mobile.MobileServiceLi" +
        "brary.Dtos")]
        public NomenclatureGroupDto[] Groups {
            get {
                return this.groupsField;
            }
            set {
                this.groupsField = value;
            }
        }
        
        /// <summary>
        /// No item namespace is given, so Nomenclatures items are read in this type's Results
        /// namespace, which matches NomenclatureAndBarcode's own.
        /// </summary>
        [System.Xml.Serialization.XmlArrayAttribute(IsNullable=true)]
        public NomenclatureAndBarcode[] Nomenclatures {
            get {
                return this.nomenclaturesField;
            }
            set {
                this.nomenclaturesField = value;
            }
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schemas.datacontract.org/2004/07/BraroLin.CitySoftOnline.Mobile.MobileServiceLi" +
        "brary.Results")]
    public partial class NomenclatureOptions {
        
        /// <summary>
        /// In NomenclatureOptions, AllowNoCharacteristic is a bool with a Specified flag;
        /// Characteristics and Packages are arrays that are null when nil.
        /// </summary>
        private bool allowNoCharacteristicField;
        
        private bool allowNoCharacteristicFieldSpecified;
        
        private CharacteristicDto[] characteristicsField;
        
        private PackageDto[] packagesField;
        
        public bool AllowNoCharacteristic {
            get {
                return this.allowNoCharacteristicField;
            }
            set {
                this.allowNoCharacteristicField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool AllowNoCharacteristicSpecified {
            get {
                return this.allowNoCharacteristicFieldSpecified;
            }
            set {
                this.allowNoCharacteristicFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlArrayAttribute(IsNullable=true)]
        [System.Xml.Serialization.XmlArrayItemAttribute(Namespace="http://schemas.datacontract.org/2004/07/BraroLin.CitySoftOnline.Mobile.MobileServiceLi" +
        "brary.Dtos")]
        public CharacteristicDto[] Characteristics {
            get {
                return this.characteristicsField;
            }
            set {
                this.characteristicsField = value;
            }
        }
        
        [System.Xml.Serialization.XmlArrayAttribute(IsNullable=true)]
        [System.Xml.Serialization.XmlArrayItemAttribute(Namespace="http://schemas.datacontract.org/2004/07/BraroLin.CitySoftOnline.Mobile.MobileServiceLi" +
        "brary.Dtos")]
        public PackageDto[] Packages {
            get {
                return this.packagesField;
            }
            set {
                this.packagesField = value;
            }
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schemas.datacontract.org/2004/07/BraroLin.CitySoftOnline.Mobile.MobileServiceLi" +
        "brary.Results")]
    public partial class PartnersResult {
        
        /// <summary>
        /// PartnersResult holds a Partners array plus UsePartners with its Specified flag, the same
        /// shape as ContractsResult and ShopsResult.
        /// </summary>
        private PartnerDto[] partnersField;
        
        private bool usePartnersField;
        
        private bool usePartnersFieldSpecified;
        
        [System.Xml.Serialization.XmlArrayAttribute(IsNullable=true)]
        [System.Xml.Serialization.XmlArrayItemAttribute(Namespace="http://schemas.datacontract.org/2004/07/BraroLin.CitySoftOnline.Mobile.MobileServiceLi" +
        "brary.Dtos")]
        public PartnerDto[] Partners {
            get {
                return this.partnersField;
            }
            set {
                this.partnersField = value;
            }
        }
        
        public bool UsePartners {
            get {
                return this.usePartnersField;
            }
            set {
                this.usePartnersField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool UsePartnersSpecified {
            get {
                return this.usePartnersFieldSpecified;
            }
            set {
                this.usePartnersFieldSpecified = value;
            }
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schemas.datacontract.org/2004/07/BraroLin.CitySoftOnline.Mobile.MobileServiceLi" +
        "brary.Results")]
    public partial class PriceTagResult {
        
        /// <summary>
        /// PriceTagResult is the reply of the two price tag lookups. Barcode, Characteristic,
        /// Nomenclature, Package and PriceKind are nillable references.
        /// </summary>
        private BarcodeDto barcodeField;
        
        private CharacteristicDto characteristicField;
        
        private NomenclatureDto nomenclatureField;
        
        private PackageDto packageField;
        
        /// <summary>
        /// Unlike PriceTagFieldsDto, Price here has PriceSpecified, so a missing price reads as 0
        /// with the flag false.
        /// </summary>
        private decimal priceField;
        
        private bool priceFieldSpecified;
        
        private PriceKindDto priceKindField;
        
        private System.Nullable<decimal> secondPriceField;
        
        private bool secondPriceFieldSpecified;
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public BarcodeDto Barcode {
            get {
                return this.barcodeField;
            }
            set {
                this.barcodeField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public CharacteristicDto Characteristic {
            get {
                return this.characteristicField;
            }
            set {
                this.characteristicField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public NomenclatureDto Nomenclature {
            get {
                return this.nomenclatureField;
            }
            set {
                this.nomenclatureField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public PackageDto Package {
            get {
                return this.packageField;
            }
            set {
                this.packageField = value;
            }
        }
        
        /// <summary>
        /// Read PriceSpecified first; a plain 0 here may mean no price arrived.
        /// </summary>
        public decimal Price {
            get {
                return this.priceField;
            }
            set {
                this.priceField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool PriceSpecified {
            get {
                return this.priceFieldSpecified;
            }
            set {
                this.priceFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public PriceKindDto PriceKind {
            get {
                return this.priceKindField;
            }
            set {
                this.priceKindField = value;
            }
        }
        
        /// <summary>
        /// Nullable with its own flag: the flag false means the element was absent, while the flag
        /// true with null means the reply sent nil.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public System.Nullable<decimal> SecondPrice {
            get {
                return this.secondPriceField;
            }
            set {
                this.secondPriceField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool SecondPriceSpecified {
            get {
                return this.secondPriceFieldSpecified;
            }
            set {
                this.secondPriceFieldSpecified = value;
            }
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schemas.datacontract.org/2004/07/BraroLin.CitySoftOnline.Mobile.MobileServiceLi" +
        "brary.Results")]
    public partial class ServerInfoResult {
        
        /// <summary>
        /// ServerInfoResult holds two nillable strings returned by GetServerInfo.
        /// </summary>
        private string hostNameField;
        
        private string infoBaseTypeField;
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public string HostName {
            get {
                return this.hostNameField;
            }
            set {
                this.hostNameField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public string InfoBaseType {
            get {
                return this.infoBaseTypeField;
            }
            set {
                this.infoBaseTypeField = value;
            }
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schemas.datacontract.org/2004/07/BraroLin.CitySoftOnline.Mobile.MobileServiceLi" +
        "brary.Results")]
    public partial class ShopsResult {
        
        /// <summary>
        /// ShopsResult holds a Shops array and a UseShops flag with UseShopsSpecified, as in
        /// ContractsResult.
        /// </summary>
        private ShopDto[] shopsField;
        
        private bool useShopsField;
        
        private bool useShopsFieldSpecified;
        
        [System.Xml.Serialization.XmlArrayAttribute(IsNullable=true)]
        [System.Xml.Serialization.XmlArrayItemAttribute(Namespace="http://schemas.datacontract.org/2004/07/BraroLin.CitySoftOnline.Mobile.MobileServiceLi" +
        "brary.Dtos")]
        public ShopDto[] Shops {
            get {
                return this.shopsField;
            }
            set {
                this.shopsField = value;
            }
        }
        
        public bool UseShops {
            get {
                return this.useShopsField;
            }
            set {
                this.useShopsField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool UseShopsSpecified {
            get {
                return this.useShopsFieldSpecified;
            }
            set {
                this.useShopsFieldSpecified = value;
            }
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://schemas.microsoft.com/2003/10/Serialization/Arrays")]
    public partial class ArrayOfKeyValueOfstringstringKeyValueOfstringstring {
        
        /// <summary>
        /// Key/value item of PrintingTemplateDto.Properties. The type is anonymous, so it has no
        /// schema type name and appears only as the item element named there. Key is omitted when
        /// null.
        /// </summary>
        private string keyField;
        
        private string valueField;
        
        public string Key {
            get {
                return this.keyField;
            }
            set {
                this.keyField = value;
            }
        }
        
        /// <summary>
        /// Nillable, so a null Value is sent as nil while its Key element is still written.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public string Value {
            get {
                return this.valueField;
            }
            set {
                this.valueField = value;
            }
        }
    }
}
