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
        /// <summary>
        /// Returning false leaves the error unhandled, so other handlers and the default processing
        /// still run.
        /// </summary>
        public bool HandleError(Exception error)
        {
            return false;
        }

        public void ProvideFault(Exception error, MessageVersion version, ref Message fault)
        {
            // For exceptions that are not FaultException, the fault prepared by the dispatcher is
            // left unchanged.
            var faultException = error as FaultException;
            if (faultException != null)
            {
                // Mono даёт FaultException из одного текста пустой код, который не пишется в ответ; .NET даёт ему код Sender
                var messageFault = string.IsNullOrEmpty(faultException.Code.Name)
                    ? MessageFault.CreateFault(FaultCode.CreateSenderFaultCode(null), faultException.Reason)
                    : faultException.CreateMessageFault();
                // An empty Action is passed as null, so the reply carries no action value.
                fault = Message.CreateMessage(version, messageFault, string.IsNullOrEmpty(faultException.Action) ? null : faultException.Action);
            }
        }
    }
}
