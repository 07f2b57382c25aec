using System.Runtime.Serialization;

namespace BraroLin.IxbeNiaOnline.Dispatcher.DispatcherServiceLibrary.Dtos
{
    /// <summary>
    /// Сессия пользователя на терминале.
    /// </summary>
    [DataContract]
    public class SessionDto
    {
        [DataMember]
        public string DeviceId { get; set; }

        [DataMember]
        public bool DemoMode { get; set; }
    }
}
