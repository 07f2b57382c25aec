using System;

namespace BraroLin.TeldeLin.Server.OneEsInterop
{
    /// <summary>
    /// Соединение с 1С приостановлено диспетчером (клиенту сервера — ошибка с кодом FaultCodes.ComConnectionIsPaused).
    /// </summary>
    public class ComConnectionIsPausedException : InvalidOperationException
    {
        /// <summary>
        /// innerException is optional. Without it, only the message is carried.
        /// </summary>
        public ComConnectionIsPausedException(string message, Exception innerException = null)
            : base(message, innerException)
        {
        }
    }
}
