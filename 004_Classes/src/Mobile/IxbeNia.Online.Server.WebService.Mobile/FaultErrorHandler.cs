using System;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Dispatcher;

namespace BraroLin.IxbeNiaOnline.Server.WebService.ErrorHandling
{
    /// <summary>
    ///     Отдаёт клиенту FaultException с его собственным кодом (FaultCodes): Mono без обработчика ошибок
    ///     заменяет код любой ошибки на Receiver.
    /// </summary>
    internal class FaultErrorHandler : IErrorHandler
    {
        public bool HandleError(Exception error)
        {
            return false;
        }

        public void ProvideFault(Exception error, MessageVersion version, ref Message fault)
        {
            var faultException = error as FaultException;
            if (faultException != null)
            {
                fault = Message.CreateMessage(version, faultException.CreateMessageFault(), string.IsNullOrEmpty(faultException.Action) ? null : faultException.Action);
            }
        }
    }
}
