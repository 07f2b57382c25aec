/*
 * Document kinds exchanged with the service: a GetDocuments filter, DocumentDto.DocumentType and
 * the items of SessionDto.AvailableModes. Members travel by name, and Unknown is zero, so an unset
 * field reads as Unknown.
 */
namespace BraroLin.TeldeLin.Mobile.Client.WebService {
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schemas.datacontract.org/2004/07/BraroLin.CitySoftOnline.Common")]
    public enum DocumentType {
        
        Unknown,
        
        Inventory,
        
        Realization,
        
        Acceptance,
        
        BarcodeCollection,
        
        VirtualDocument,
        
        AlcoholAcceptance,
        
        AlcoholWriteOff,
        
        AlcoholInventory,
        
        AlcoholRealization,
        
        AlcoholRegistration,
    }
}
