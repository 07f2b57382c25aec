using System;
using System.Xml.Serialization;

namespace BraroLin.TeldeLin.Server.OneEsInterop {
  [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.33440")]
  [System.SerializableAttribute()]
  [System.Diagnostics.DebuggerStepThroughAttribute()]
  [System.ComponentModel.DesignerCategoryAttribute("code")]
  [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://vendor.example/citysoft/schemas/online")]
  [System.Xml.Serialization.XmlRootAttribute(Namespace="http://vendor.example/citysoft/schemas/online", IsNullable=false)]
  public class DocIncomeHeader {
    
    private string referenceField;
    
    private Nullable<System.DateTime> dateField;
    
    private string numberField;
    
    private string partnerRefField;
    
    private string companyRefField;
    
    private string contragentRefField;
    
    private string contractRefField;
    
    private string shopRefField;
    
    private string storageRefField;
    
    private string versionField;
    
    private string typeNameField;

    [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
    public string Reference {
      get {
        return this.referenceField;
      }
      set {
        this.referenceField = value;
      }
    }
    
    [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
    public Nullable<System.DateTime> Date {
      get {
        return this.dateField;
      }
      set {
        this.dateField = value;
      }
    }
    
    [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
    public string Number {
      get {
        return this.numberField;
      }
      set {
        this.numberField = value;
      }
    }
    
    [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
    public string PartnerRef {
      get {
        return this.partnerRefField;
      }
      set {
        this.partnerRefField = value;
      }
    }
    
    [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
    public string CompanyRef {
      get {
        return this.companyRefField;
      }
      set {
        this.companyRefField = value;
      }
    }
    
    [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
    public string ContragentRef {
      get {
        return this.contragentRefField;
      }
      set {
        this.contragentRefField = value;
      }
    }
    
    [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
    public string ContractRef {
      get {
        return this.contractRefField;
      }
      set {
        this.contractRefField = value;
      }
    }
    
    [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
    public string ShopRef {
      get {
        return this.shopRefField;
      }
      set {
        this.shopRefField = value;
      }
    }
    
    [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
    public string StorageRef {
      get {
        return this.storageRefField;
      }
      set {
        this.storageRefField = value;
      }
    }
    
    [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
    public string Version {
      get {
        return this.versionField;
      }
      set {
        this.versionField = value;
      }
    }
    
    [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
    public string TypeName {
      get {
        return this.typeNameField;
      }
      set {
        this.typeNameField = value;
      }
    }
  }
}
