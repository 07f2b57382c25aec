using System.Xml.Serialization;

namespace BraroLin.TeldeLin.Server.OneEsInterop {
  [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.33440")]
  [System.SerializableAttribute()]
  [System.Diagnostics.DebuggerStepThroughAttribute()]
  [System.ComponentModel.DesignerCategoryAttribute("code")]
  [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://vendor.example/citysoft/schemas/online")]
  [System.Xml.Serialization.XmlRootAttribute(Namespace="http://vendor.example/citysoft/schemas/online", IsNullable=false)]
  public class PriceItem {
    
    private string priceKindField;
    
    private string nomenclatureField;
    
    private string characteristicField;
    
    private decimal priceField;
    
    public string PriceKind {
      get {
        return this.priceKindField;
      }
      set {
        this.priceKindField = value;
      }
    }
    
    public string Nomenclature {
      get {
        return this.nomenclatureField;
      }
      set {
        this.nomenclatureField = value;
      }
    }
    
    [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
    public string Characteristic {
      get {
        return this.characteristicField;
      }
      set {
        this.characteristicField = value;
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

    public override string ToString() {
      return string.Format("{{PriceItem: Price={0}}}", Price);
    }
  }
}
