using System.Runtime.Serialization;

namespace BraroLin.IxbeNiaOnline.Dispatcher.DispatcherServiceLibrary.Dtos
{
    [DataContract]
    public class DocumentLineDto
    {
        [DataMember]
        public int LineNumber { get; set; }

        [DataMember]
        public decimal GivenQty { get; set; }

        [DataMember]
        public decimal FactQty { get; set; }

        [DataMember]
        public NomenclatureDto Nomenclature { get; set; }

        [DataMember]
        public CharacteristicDto Characteristic { get; set; }

        [DataMember]
        public PackageDto Package { get; set; }
    }
}
