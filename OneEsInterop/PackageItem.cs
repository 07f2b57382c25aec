using System.Xml.Serialization;

namespace BraroLin.TeldeLin.Server.OneEsInterop {
  [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.33440")]
  [System.SerializableAttribute()]
  [System.Diagnostics.DebuggerStepThroughAttribute()]
  [System.ComponentModel.DesignerCategoryAttribute("code")]
  [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://vendor.example/citysoft/schemas/online")]
  public class PackageItem {
    
    private string referenceField;
    
    private string nameField;

    private string unitRefField;
    
    private decimal coefficientField;
    
    private bool deletionMarkField;
    
    private string parentRefField;
    
    public string Reference {
      get {
        return this.referenceField;
      }
      set {
        this.referenceField = value;
      }
    }
    
    public string Name {
      get {
        return this.nameField;
      }
      set {
        this.nameField = value;
      }
    }
    
    [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
    public string UnitRef {
      get {
        return this.unitRefField;
      }
      set {
        this.unitRefField = value;
      }
    }
    
    public decimal Coefficient {
      get {
        return this.coefficientField;
      }
      set {
        this.coefficientField = value;
      }
    }
    
    public bool DeletionMark {
      get {
        return this.deletionMarkField;
      }
      set {
        this.deletionMarkField = value;
      }
    }
    
    [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
    public string ParentRef {
      get {
        return this.parentRefField;
      }
      set {
        this.parentRefField = value;
      }
    }

    public override string ToString() {
      return "{PackageItem: Name=\"" + Name + "\"}";
    }
  }
}
