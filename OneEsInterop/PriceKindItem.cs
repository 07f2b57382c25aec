using System.Xml.Serialization;

namespace BraroLin.TeldeLin.Server.OneEsInterop {
  [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.33440")]
  [System.SerializableAttribute()]
  [System.Diagnostics.DebuggerStepThroughAttribute()]
  [System.ComponentModel.DesignerCategoryAttribute("code")]
  [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://vendor.example/citysoft/schemas/online")]
  [System.Xml.Serialization.XmlRootAttribute(Namespace="http://vendor.example/citysoft/schemas/online", IsNullable=false)]
  public class PriceKindItem {
    
    private string referenceField;
    private string nameField;
    
    public string Reference {
      get { return this.referenceField; }
      set { this.referenceField = value; }
    }
    
    public string Name {
      get { return this.nameField; }
      set { this.nameField = value; }
    }

    public override string ToString() {
      return "{PriceKindItem: Name=\"" + Name + "\"}";
    }
  }
}
