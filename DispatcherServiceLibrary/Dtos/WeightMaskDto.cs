using System;
using System.Runtime.Serialization;

namespace BraroLin.IxbeNiaOnline.Dispatcher.DispatcherServiceLibrary.Dtos
{
    [DataContract]
    public class WeightMaskDto
    {
        [DataMember(IsRequired = true)]
        public Guid Id { get; set; }

        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public WeightMaskTypeDto Type { get; set; }

        [DataMember]
        public string MaskText { get; set; }
    }
}
