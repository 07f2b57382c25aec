using System;
using System.Xml.Serialization;

namespace BraroLin.TeldeLin.Server.OneEsInterop {
  [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.33440")]
  [System.SerializableAttribute()]
  [System.Diagnostics.DebuggerStepThroughAttribute()]
  [System.ComponentModel.DesignerCategoryAttribute("code")]
  [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://vendor.example/citysoft/schemas/online")]
  [System.Xml.Serialization.XmlRootAttribute(Namespace="http://vendor.example/citysoft/schemas/online", IsNullable=false)]
  public class DocumentItem {
    
    private string referenceField;
    
    private System.DateTime dateField;
    
    private string numberField;
    
    private string cargoSenderField;
    private string versionField;
    private string typeNameField;
    
    public string Reference {
      get {
        return this.referenceField;
      }
      set {
        this.referenceField = value;
      }
    }
    
    public System.DateTime Date {
      get {
        return this.dateField;
      }
      set {
        this.dateField = value;
      }
    }
    
    public string Number {
      get {
        return this.numberField;
      }
      set {
        this.numberField = value;
      }
    }
    
    [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
    public string CargoSender {
      get {
        return this.cargoSenderField;
      }
      set {
        this.cargoSenderField = value;
      }
    }

    public string Version {
      get { return versionField; }
      set { versionField = value; }
    }

    public string TypeName {
      get { return typeNameField; }
      set { typeNameField = value; }
    }

    public override string ToString() {
      return string.Format("{{DocumentItem: Number=\"{0}\", Date={1}, TypeName=\"{2}\", CargoSender=\"{3}\"}}",
        Number, Date, TypeName, CargoSender);
    }

    public override bool Equals(object obj) {
      var other = obj as DocumentItem;
      if (other == null)
        return false;

      return Reference == other.Reference
        && Number == other.Number
        && Date == other.Date
        && TypeName == other.TypeName;
    }

    public override int GetHashCode() {
      return Reference != null ? Reference.GetHashCode() : 0;
    }
  }
}
