using System;

namespace BraroLin.IxbeNiaOnline.Server.Model.Exceptions
{
    /// <summary>
    /// Соединение с 1С приостановлено диспетчером (клиенту — ошибка с кодом <see cref="Common.WebService.FaultCodes.ComConnectionIsPaused"/>).
    /// </summary>
    internal class ComConnectionIsPausedException : Exception
    {
        public ComConnectionIsPausedException(string message, Exception innerException = null)
            : base(message, innerException)
        {
        }
    }
}
