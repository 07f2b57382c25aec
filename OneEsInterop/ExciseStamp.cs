using System.Xml.Serialization;

namespace BraroLin.TeldeLin.Server.OneEsInterop {
  [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.33440")]
  [System.SerializableAttribute()]
  [System.Diagnostics.DebuggerStepThroughAttribute()]
  [System.ComponentModel.DesignerCategoryAttribute("code")]
  [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://vendor.example/citysoft/schemas/online")]
  public class ExciseStamp {
    
    private string markField;
    private System.Nullable<bool> readByPackageField;
    private string boxNumbersField;
    
    public string Mark {
      get { return this.markField; }
      set { this.markField = value; }
    }
    
    [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
    public System.Nullable<bool> ReadByPackage {
      get { return this.readByPackageField; }
      set { this.readByPackageField = value; }
    }
    
    [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
    public string BoxNumbers {
      get { return this.boxNumbersField; }
      set { this.boxNumbersField = value; }
    }

    public override string ToString() {
      return "{ExciseStamp: Mark=\"" + Mark + "\"}";
    }
  }
}
