using System.Runtime.Serialization;

namespace BraroLin.IxbeNiaOnline.Dispatcher.DispatcherServiceLibrary.Dtos
{
    [DataContract]
    public class BarcodeDto
    {
        [DataMember(IsRequired = true)]
        public string BarcodeText { get; set; }
    }
}
