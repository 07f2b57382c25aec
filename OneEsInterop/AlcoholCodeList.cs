using System.Xml.Serialization;

namespace BraroLin.TeldeLin.Server.OneEsInterop {
  [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.33440")]
  [System.SerializableAttribute()]
  [System.Diagnostics.DebuggerStepThroughAttribute()]
  [System.ComponentModel.DesignerCategoryAttribute("code")]
  [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://vendor.example/citysoft/schemas/online")]
  public class AlcoholCodeList {
    
    private string[] alcoholCodeField;
    
    [System.Xml.Serialization.XmlElementAttribute("AlcoholCode")]
    public string[] AlcoholCode {
      get { return this.alcoholCodeField; }
      set { this.alcoholCodeField = value; }
    }
  }
}
