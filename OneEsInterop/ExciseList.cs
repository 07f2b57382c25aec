using System.Xml.Serialization;

namespace BraroLin.TeldeLin.Server.OneEsInterop {
  [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.33440")]
  [System.SerializableAttribute()]
  [System.Diagnostics.DebuggerStepThroughAttribute()]
  [System.ComponentModel.DesignerCategoryAttribute("code")]
  [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://vendor.example/citysoft/schemas/online")]
  public class ExciseList {
    
    private ExciseStamp[] exciseStampField;
    
    [System.Xml.Serialization.XmlElementAttribute("ExciseStamp")]
    public ExciseStamp[] ExciseStamp {
      get { return this.exciseStampField; }
      set { this.exciseStampField = value; }
    }
  }
}
