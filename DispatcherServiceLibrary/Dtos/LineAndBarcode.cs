using System.Runtime.Serialization;

namespace BraroLin.IxbeNiaOnline.Dispatcher.DispatcherServiceLibrary.Dtos
{
    /// <summary>
    /// Строка документа (одна упаковка) и любой её штрихкод; Barcode равен null, если штрихкода нет.
    /// </summary>
    [DataContract]
    public class LineAndBarcode
    {
        [DataMember]
        public DocumentLineDto Line { get; set; }

        [DataMember]
        public BarcodeDto Barcode { get; set; }
    }
}
