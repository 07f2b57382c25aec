using System;
using System.Runtime.Serialization;
using BraroLin.IxbeNiaOnline.Common;

namespace BraroLin.IxbeNiaOnline.Dispatcher.DispatcherServiceLibrary.Dtos
{
    /// <summary>
    /// Документ в работе на сервере. Progress — доля собранного (0..1), Users — пользователи, у которых документ в работе или отложен.
    /// </summary>
    [DataContract]
    public class DocumentDto
    {
        [DataMember(IsRequired = true)]
        public Guid Id { get; set; }

        [DataMember]
        public string Number { get; set; }

        [DataMember]
        public DateTime Date { get; set; }

        [DataMember]
        public DocumentType DocumentType { get; set; }

        [DataMember]
        public DocumentArchiveStatus ArchiveStatus { get; set; }

        [DataMember]
        public double Progress { get; set; }

        [DataMember]
        public UserDto[] Users { get; set; }
    }
}
