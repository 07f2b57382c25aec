using System.Xml.Serialization;

namespace BraroLin.TeldeLin.Server.OneEsInterop {
  [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.33440")]
  [System.SerializableAttribute()]
  [System.Diagnostics.DebuggerStepThroughAttribute()]
  [System.ComponentModel.DesignerCategoryAttribute("code")]
  [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://vendor.example/citysoft/schemas/online")]
  [System.Xml.Serialization.XmlRootAttribute(Namespace="http://vendor.example/citysoft/schemas/online", IsNullable=false)]
  public class DocTypeItem {
    
    private string synonymField;
    private string typeNameField;
    private string displayNameField;
    private bool canCreateField;
    private bool canModifyField;
    private string[] tableNamesField;
    
    public string Synonym {
      get { return this.synonymField; }
      set { this.synonymField = value; }
    }
    
    public string TypeName {
      get { return this.typeNameField; }
      set { this.typeNameField = value; }
    }
    
    [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
    public string DisplayName {
      get { return this.displayNameField; }
      set { this.displayNameField = value; }
    }
    
    public bool CanCreate {
      get { return this.canCreateField; }
      set { this.canCreateField = value; }
    }
    
    public bool CanModify {
      get { return this.canModifyField; }
      set { this.canModifyField = value; }
    }
    
    [System.Xml.Serialization.XmlArrayItemAttribute("TableName", IsNullable=false)]
    public string[] TableNames {
      get { return this.tableNamesField; }
      set { this.tableNamesField = value; }
    }

    public override string ToString() {
      return "{DocTypeItem: TypeName=\"" + TypeName + "\"}";
    }
  }
}
