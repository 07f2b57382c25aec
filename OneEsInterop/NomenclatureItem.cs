using System.Xml.Serialization;

namespace BraroLin.TeldeLin.Server.OneEsInterop {
  [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.33440")]
  [System.SerializableAttribute()]
  [System.Diagnostics.DebuggerStepThroughAttribute()]
  [System.ComponentModel.DesignerCategoryAttribute("code")]
  [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://vendor.example/citysoft/schemas/online")]
  [System.Xml.Serialization.XmlRootAttribute(Namespace="http://vendor.example/citysoft/schemas/online", IsNullable=false)]
  public class NomenclatureItem {
    
    private string referenceField;
    private string codeField;
    private string vCodeField;
    private string nameField;
    private string versionField;
    private string groupRefField;
    private string unitRefField;
    private bool usePackagesField;
    private bool useCharacteristicsField;
    private bool isExciseField;
    private bool isAlcoField;
    private string alcoholVendorField;
    private AlcoholCodeList alcoholCodesField;
    private string alcoholProofField;
    private decimal alcoVolumeField;
    private string alcoholTypeField;
    private bool deletionMarkField;
    
    public string Reference {
      get { return this.referenceField; }
      set { this.referenceField = value; }
    }
    
    [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
    public string Code {
      get { return this.codeField; }
      set { this.codeField = value; }
    }
    
    [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
    public string VCode {
      get { return this.vCodeField; }
      set { this.vCodeField = value; }
    }
    
    public string Name {
      get { return this.nameField; }
      set { this.nameField = value; }
    }
    
    [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
    public string Version {
      get { return this.versionField; }
      set { this.versionField = value; }
    }
    
    [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
    public string GroupRef {
      get { return this.groupRefField; }
      set { this.groupRefField = value; }
    }
    
    [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
    public string UnitRef {
      get { return this.unitRefField; }
      set { this.unitRefField = value; }
    }
    
    public bool UsePackages {
      get { return this.usePackagesField; }
      set { this.usePackagesField = value; }
    }
    
    public bool UseCharacteristics {
      get { return this.useCharacteristicsField; }
      set { this.useCharacteristicsField = value; }
    }
    
    public bool IsExcise {
      get { return this.isExciseField; }
      set { this.isExciseField = value; }
    }
    
    public bool IsAlco {
      get { return this.isAlcoField; }
      set { this.isAlcoField = value; }
    }
    
    [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
    public string AlcoholVendor {
      get { return this.alcoholVendorField; }
      set { this.alcoholVendorField = value; }
    }
    
    [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
    public AlcoholCodeList AlcoholCodes {
      get { return this.alcoholCodesField; }
      set { this.alcoholCodesField = value; }
    }
    
    [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
    public string AlcoholProof {
      get { return this.alcoholProofField; }
      set { this.alcoholProofField = value; }
    }
    
    public decimal AlcoVolume {
      get { return this.alcoVolumeField; }
      set { this.alcoVolumeField = value; }
    }
    
    [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
    public string AlcoholType {
      get { return this.alcoholTypeField; }
      set { this.alcoholTypeField = value; }
    }
    
    public bool DeletionMark {
      get { return this.deletionMarkField; }
      set { this.deletionMarkField = value; }
    }

    public override string ToString() {
      return "{NomenclatureItem: Name=\"" + Name + "\"}";
    }
  }
}
