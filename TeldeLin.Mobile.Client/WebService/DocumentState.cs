/*
 * Discrepancy flags returned by GetDocumentState; combinations such as 6 serialize as
 * space-separated member names, and the value zero has no member.
 */
namespace BraroLin.TeldeLin.Mobile.Client.WebService {
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schemas.datacontract.org/2004/07/BraroLin.CitySoftOnline.Mobile.MobileServiceLi" +
        "brary.Dtos")]
    [System.FlagsAttribute()]
    public enum DocumentState {
        
        NoDiscrepancies = 1,
        
        OverdeliveryLines = 2,
        
        IncompleteLines = 4,
    }
}
