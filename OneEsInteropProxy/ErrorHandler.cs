/*
 * Turns any exception escaping a service operation into a logged error plus an ExceptionFault SOAP
 * fault whose reason is the exception message. ErrorBehaviorAttribute adds one instance to the
 * host's channel dispatchers, and WCF then calls ProvideFault to build the reply and HandleError
 * to log.
 */
using BraroLin.TeldeLin.Server.OneEsInterop.Proxy;
using BraroLin.TeldeLin.Server.OneEsInteropProxy.ErrorHandling;
using System;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Dispatcher;
namespace BraroLin.TeldeLin.Server.OneEsInteropProxy
{
    internal class ErrorHandler : IErrorHandler
    {
        private log4net.ILog _log = log4net.LogManager.GetLogger("OneEsInteropProxy.ErrorHandler");
        public bool HandleError(Exception error)
        {
            _log.Error("Ошибка при вызове метода", error);
            // Returning true tells WCF the error is handled, so it does not abort the session and
            // its ProxyService instance.
            return true;
        }
        public void ProvideFault(Exception error, MessageVersion version, ref Message fault)
        {
            var faultException = new FaultException<ExceptionFault>(new ExceptionFault(error), new FaultReason(error.Message));
            fault = Message.CreateMessage(version, faultException.CreateMessageFault(), faultException.Action);
        }
    }
}
