using System;
using System.Runtime.Serialization;

namespace BraroLin.IxbeNiaOnline.Dispatcher.DispatcherServiceLibrary.Dtos
{
    /// <summary>
    /// Пользователь терминалов; ActiveSession — его текущая сессия на ТСД или null.
    /// </summary>
    [DataContract]
    public class UserDto
    {
        [DataMember(IsRequired = true)]
        public string Login { get; set; }

        [DataMember]
        public bool Enabled { get; set; }

        [DataMember]
        public SessionDto ActiveSession { get; set; }
    }
}
