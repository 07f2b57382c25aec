using System.Xml.Serialization;

namespace BraroLin.TeldeLin.Server.OneEsInterop {
  [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.33440")]
  [System.SerializableAttribute()]
  [System.Diagnostics.DebuggerStepThroughAttribute()]
  [System.ComponentModel.DesignerCategoryAttribute("code")]
  [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://vendor.example/citysoft/schemas/online")]
  [System.Xml.Serialization.XmlRootAttribute(Namespace="http://vendor.example/citysoft/schemas/online", IsNullable=false)]
  public class ContractItem {
    
    private string referenceField;
    private string codeField;
    private string nameField;
    private string numberField;
    private System.DateTime dateField;
    private string companyRefField;
    private string contragentRefField;
    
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
    
    [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
    public string Number {
      get { return this.numberField; }
      set { this.numberField = value; }
    }
    
    public System.DateTime Date {
      get { return this.dateField; }
      set { this.dateField = value; }
    }
    
    [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
    public string CompanyRef {
      get { return this.companyRefField; }
      set { this.companyRefField = value; }
    }
    
    [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
    public string ContragentRef {
      get { return this.contragentRefField; }
      set { this.contragentRefField = value; }
    }

    public override string ToString() {
      return "{ContractItem: Name=\"" + Name + "\"}";
    }
  }
}
