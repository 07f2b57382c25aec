/*
 * Installs logging and fault translation on a WCF service operation. Applied to a contract method,
 * it replaces the operation's invoker with an ErrorHandlingInvoker that wraps the original one,
 * and it adds a FaultErrorHandler to the channel dispatcher.
 */
using System;
using System.Linq;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;

namespace BraroLin.IxbeNiaOnline.Server.WebService.ErrorHandling
{
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = false)]
    internal class ErrorHandlingAttribute : Attribute, IOperationBehavior
    {
        public ErrorHandlingAttribute()
        {
        }

        public void AddBindingParameters(OperationDescription operationDescription, BindingParameterCollection bindingParameters)
        {
        }

        public void ApplyClientBehavior(OperationDescription operationDescription, ClientOperation clientOperation)
        {
        }

        public void ApplyDispatchBehavior(OperationDescription operationDescription, DispatchOperation dispatchOperation)
        {
            var operation = new ErrorHandlingOperationInfo(operationDescription);
            dispatchOperation.Invoker = new ErrorHandlingInvoker(operation, dispatchOperation.Invoker);
            var errorHandlers = dispatchOperation.Parent.ChannelDispatcher.ErrorHandlers;
            // Every decorated operation on the same channel dispatcher runs this step, so the
            // check stops a second FaultErrorHandler from being added to the shared list.
            if (!errorHandlers.OfType<FaultErrorHandler>().Any())
            {
                errorHandlers.Add(new FaultErrorHandler());
            }
        }

        public void Validate(OperationDescription operationDescription)
        {
        }
    }
}
