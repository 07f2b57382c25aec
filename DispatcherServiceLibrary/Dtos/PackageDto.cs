using System;
using System.Runtime.Serialization;

namespace BraroLin.IxbeNiaOnline.Dispatcher.DispatcherServiceLibrary.Dtos
{
    [DataContract]
    public class PackageDto
    {
        [DataMember(IsRequired = true)]
        public Guid Id { get; set; }

        [DataMember]
        public string Name { get; set; }
    }
}
