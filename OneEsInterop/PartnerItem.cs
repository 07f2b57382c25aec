using System.Xml.Serialization;

namespace BraroLin.TeldeLin.Server.OneEsInterop {
  [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.33440")]
  [System.SerializableAttribute()]
  [System.Diagnostics.DebuggerStepThroughAttribute()]
  [System.ComponentModel.DesignerCategoryAttribute("code")]
  [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://vendor.example/citysoft/schemas/online")]
  [System.Xml.Serialization.XmlRootAttribute(Namespace="http://vendor.example/citysoft/schemas/online", IsNullable=false)]
  public class PartnerItem {
    
    private string referenceField;
    private string codeField;
    private string nameField;
    
    public string Reference {
      get { return this.referenceField; }
      set { this.referenceField = value; }
    }
    
    [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
    public string Code {
      get { return this.codeField; }
      set { this.codeField = value; }
    }
    
    public string Name {
      get { return this.nameField; }
      set { this.nameField = value; }
    }

    public override string ToString() {
      return "{PartnerItem: Name=\"" + Name + "\"}";
    }
  }
}
