/*
 * Printer kind used to filter GetPrintingTemplates and stored on each PrintingTemplateDto; it is
 * sent by member name.
 */
namespace BraroLin.TeldeLin.Mobile.Client.WebService {
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schemas.datacontract.org/2004/07/BraroLin.CitySoftOnline.Common.MobilePrinting" +
        ".Templates")]
    public enum PrinterType {
        
        Zebra,
        
        Tsc,
    }
}
