/*
 * Fill mode passed to StartDocument and held in DocumentDto.FillMode, serialized by member name.
 */
namespace BraroLin.TeldeLin.Mobile.Client.WebService {
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schemas.datacontract.org/2004/07/BraroLin.CitySoftOnline.Common")]
    public enum DocumentFillMode {
        
        FillIn,
        
        Correction,
    }
}
