using System;
using System.Runtime.Serialization;

namespace BraroLin.TeldeLin.Server.OneEsInterop.Proxy
{
    /// <summary>
    /// Описание исключения, возникшего в прокси, для передачи вызывающей стороне
    /// </summary>
    [DataContract]
    public class ExceptionFault
    {
        [DataMember]
        public string ExceptionType { get; set; }
        [DataMember]
        public string Message { get; set; }
        /// <summary>
        /// Сообщение 1С, если ошибку вернула 1С
        /// </summary>
        [DataMember]
        public string OriginalMessage { get; set; }
        [DataMember]
        public string Method { get; set; }
        [DataMember]
        public string StackTrace { get; set; }

        /// <summary>
        /// Only OneEsException supplies OriginalMessage and Method; for any other exception both
        /// stay null, and ProxyClient.Call reads a null OriginalMessage as an error that did not
        /// come from 1C.
        /// </summary>
        public ExceptionFault(Exception error)
        {
            ExceptionType = error.GetType().FullName;
            Message = error.Message;
            StackTrace = error.StackTrace;
            var oneEsError = error as OneEsException;
            if (oneEsError != null)
            {
                OriginalMessage = oneEsError.OriginalMessage;
                Method = oneEsError.Method;
            }
        }
    }
}
