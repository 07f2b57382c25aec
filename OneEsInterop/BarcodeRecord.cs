using System.Xml.Serialization;

namespace BraroLin.TeldeLin.Server.OneEsInterop {
  [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.33440")]
  [System.SerializableAttribute()]
  [System.Diagnostics.DebuggerStepThroughAttribute()]
  [System.ComponentModel.DesignerCategoryAttribute("code")]
  [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://vendor.example/citysoft/schemas/online")]
  [System.Xml.Serialization.XmlRootAttribute(Namespace="http://vendor.example/citysoft/schemas/online", IsNullable=false)]
  public class BarcodeRecord {
    
    private string barcodeField;
    private string nomenclatureRefField;
    private string characteristicRefField;
    private string packageRefField;
    
    public string Barcode {
      get { return this.barcodeField; }
      set { this.barcodeField = value; }
    }
    
    public string NomenclatureRef {
      get { return this.nomenclatureRefField; }
      set { this.nomenclatureRefField = value; }
    }
    
    [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
    public string CharacteristicRef {
      get { return this.characteristicRefField; }
      set { this.characteristicRefField = value; }
    }
    
    [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
    public string PackageRef {
      get { return this.packageRefField; }
      set { this.packageRefField = value; }
    }

    public override string ToString() {
      return "{BarcodeRecord: Barcode=\"" + Barcode + "\"}";
    }
  }
}
