using System.Xml.Serialization;

namespace BraroLin.TeldeLin.Server.OneEsInterop {
  [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.33440")]
  [System.SerializableAttribute()]
  [System.Diagnostics.DebuggerStepThroughAttribute()]
  [System.ComponentModel.DesignerCategoryAttribute("code")]
  [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://vendor.example/citysoft/schemas/online")]
  [System.Xml.Serialization.XmlRootAttribute(Namespace="http://vendor.example/citysoft/schemas/online", IsNullable=false)]
  public class UserItem {
    
    private string nameField;
    private string fullNameField;
    private bool canAppendBarcodeField;
    
    public string Name {
      get { return this.nameField; }
      set { this.nameField = value; }
    }
    
    [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
    public string FullName {
      get { return this.fullNameField; }
      set { this.fullNameField = value; }
    }
    
    public bool CanAppendBarcode {
      get { return this.canAppendBarcodeField; }
      set { this.canAppendBarcodeField = value; }
    }

    public override string ToString() {
      return "{UserItem: Name=\"" + Name + "\"}";
    }
  }
}
