using System.Xml.Serialization;

namespace BraroLin.TeldeLin.Server.OneEsInterop {
  [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.33440")]
  [System.SerializableAttribute()]
  [System.Diagnostics.DebuggerStepThroughAttribute()]
  [System.ComponentModel.DesignerCategoryAttribute("code")]
  [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://vendor.example/citysoft/schemas/online")]
  public class DocumentRow {
    
    private int lineNumberField;
    
    private string nomenclatureRefField;
    
    private string characteristicRefField;
    
    private string packageRefField;
    
    private decimal quantityField;
    
    private decimal quantityFactField;
    
    private string companyRefField;
    
    private string storageRefField;
    
    private ExciseList excisePlanListField;
    
    private ExciseList exciseFactListField;
    
    public int LineNumber {
      get {
        return this.lineNumberField;
      }
      set {
        this.lineNumberField = value;
      }
    }
    
    public string NomenclatureRef {
      get {
        return this.nomenclatureRefField;
      }
      set {
        this.nomenclatureRefField = value;
      }
    }
    
    [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
    public string CharacteristicRef {
      get {
        return this.characteristicRefField;
      }
      set {
        this.characteristicRefField = value;
      }
    }
    
    [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
    public string PackageRef {
      get {
        return this.packageRefField;
      }
      set {
        this.packageRefField = value;
      }
    }
    
    public decimal Quantity {
      get {
        return this.quantityField;
      }
      set {
        this.quantityField = value;
      }
    }
    
    public decimal QuantityFact {
      get {
        return this.quantityFactField;
      }
      set {
        this.quantityFactField = value;
      }
    }
    
    [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
    public string CompanyRef {
      get {
        return this.companyRefField;
      }
      set {
        this.companyRefField = value;
      }
    }
    
    [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
    public string StorageRef {
      get {
        return this.storageRefField;
      }
      set {
        this.storageRefField = value;
      }
    }

    [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
    public ExciseList ExcisePlanList {
      get {
        return this.excisePlanListField;
      }
      set {
        this.excisePlanListField = value;
      }
    }
    
    [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
    public ExciseList ExciseFactList {
      get {
        return this.exciseFactListField;
      }
      set {
        this.exciseFactListField = value;
      }
    }

    public DocumentRow Clone() {
      return (DocumentRow)MemberwiseClone();
    }

    public override string ToString() {
      return string.Format("{{DocumentRow: LineNumber={0}, Quantity={1}, QuantityFact={2}}}", LineNumber, Quantity, QuantityFact);
    }
  }
}
