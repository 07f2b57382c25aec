namespace BraroLin.TeldeLin.Mobile.Client.WebService {
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schemas.datacontract.org/2004/07/BraroLin.CitySoftOnline.Mobile.MobileServiceLi" +
        "brary.Dtos")]
    public partial class DocumentDto {
        
        private bool allowOverdeliveryField;
        
        private bool allowOverdeliveryFieldSpecified;
        
        private EgaisCompanyDto cargoSenderField;
        
        private System.DateTime dateField;
        
        private bool dateFieldSpecified;
        
        private DocumentType documentTypeField;
        
        private bool documentTypeFieldSpecified;
        
        private System.Nullable<DocumentFillMode> fillModeField;
        
        private bool fillModeFieldSpecified;
        
        private string idField;
        
        private int lineCountField;
        
        private bool lineCountFieldSpecified;
        
        private string numberField;
        
        private string tableNameField;
        
        private DocumentTypeNameDto typeInfoField;
        
        private string typeNameField;
        
        private string versionField;
        
        public bool AllowOverdelivery {
            get {
                return this.allowOverdeliveryField;
            }
            set {
                this.allowOverdeliveryField = value;
            }
        }
        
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
        
        public System.DateTime Date {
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
        
        private DocumentType[] availableModesField;
        
        private DocumentDto currentDocumentField;
        
        private bool demoModeField;
        
        private bool demoModeFieldSpecified;
        
        private string serverVersionField;
        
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
        
        private System.Nullable<System.DateTime> absoluteDateField;
        
        private short dayOfWeekField;
        
        private short hourField;
        
        private short minuteField;
        
        private short monthField;
        
        private short weekNumberField;
        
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
        
        private int biasField;
        
        private System.DateTime currentTimeField;
        
        private bool currentTimeFieldSpecified;
        
        private int daylightBiasField;
        
        private string daylightNameField;
        
        private TimeTransitionDate daylightTransitionField;
        
        private int standardBiasField;
        
        private string standardNameField;
        
        private TimeTransitionDate standardTransitionField;
        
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
}
