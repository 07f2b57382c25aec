/*
 * Attaches an IErrorHandler of a chosen type to a WCF service host and checks at host open that
 * operations can carry its fault. WCF calls Validate first and rejects the service if any
 * non-metadata operation lacks a FaultContract for ExceptionFault. ApplyDispatchBehavior then
 * creates one handler instance and registers it on the host's channel dispatchers. Program also
 * adds this attribute by hand when the runtime did not pick it up from the service class.
 */
using BraroLin.TeldeLin.Server.OneEsInterop.Proxy;
using System;
using System.Collections.ObjectModel;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;
namespace BraroLin.TeldeLin.Server.OneEsInteropProxy.ErrorHandling
{
    /// <summary>
    /// Enables using the IErrorHandler extensibility point.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public class ErrorBehaviorAttribute : Attribute, IServiceBehavior
    {
        /// <summary>
        /// Only stored here; it is instantiated when the host applies dispatch behaviors, not when
        /// the attribute is built.
        /// </summary>
        private Type _errorHandlerType;
        /// <summary>
        /// Constructs an ErrorBehaviorAttribute with the specified IErrorHandler type.
        /// </summary>
        /// <param name="errorHandlerType">
        /// Specifies the type of the IErrorHandler.  A new error handler instance is created for each service host.
        /// The type must implement the System.ServiceModel.Dispatcher.IErrorHandler interface and
        /// have a public default (empty) constructor.
        /// </param>
        public ErrorBehaviorAttribute(Type errorHandlerType) { _errorHandlerType = errorHandlerType; }
        /// <summary>
        /// Runs during host open, so a missing fault contract makes ServiceHost.Open throw instead
        /// of surfacing at the first call.
        /// </summary>
        public void Validate(ServiceDescription description, ServiceHostBase serviceHostBase)
        {
            // Only the standard metadata exchange contract is skipped, and only when both its name
            // and namespace match; every other operation needs at least one fault contract.
            foreach (ServiceEndpoint se in description.Endpoints)
                if (!se.Contract.Name.Equals("IMetadataExchange") || !se.Contract.Namespace.Equals("http://schemas.microsoft.com/2006/04/mex"))
                    foreach (OperationDescription op in se.Contract.Operations)
                        if (op.Faults.Count == 0)
                            throw new InvalidOperationException(string.Format("ErrorBehaviorAttribute requires a FaultContractAttribute(typeof(ExceptionFault)) in each operation contract.  The \"{0}\" operation contains no FaultContractAttribute.", op.Name));
                        else
                        {
                            // Any one ExceptionFault contract among several is enough; an
                            // operation declaring only, say, FaultContract(typeof(string)) still
                            // fails.
                            bool foundFaultDetail = false;
                            foreach (FaultDescription fd in op.Faults)
                                if (fd.DetailType.Equals(typeof(ExceptionFault)))
                                    foundFaultDetail = true;
                            if (!foundFaultDetail) throw new InvalidOperationException("ErrorBehaviorAttribute requires a FaultContractAttribute(typeof(ExceptionFault)) in an operation contract.");
                        }
        }
        /// <summary>
        /// The behavior needs no binding parameters.
        /// </summary>
        void IServiceBehavior.AddBindingParameters(ServiceDescription description, ServiceHostBase serviceHostBase, Collection<ServiceEndpoint> endpoints, BindingParameterCollection parameters) { }
        void IServiceBehavior.ApplyDispatchBehavior(ServiceDescription description, ServiceHostBase serviceHostBase)
        {
            // One handler instance is created per host open, through the type's public
            // parameterless constructor.
            IErrorHandler handler;
            // The two catches turn a missing constructor or a type that is not an IErrorHandler
            // into an ArgumentException naming the cause.
            try { handler = (IErrorHandler)Activator.CreateInstance(_errorHandlerType); }
            catch (MissingMethodException e) { throw new ArgumentException("The errorHandlerType specified in the ErrorBehaviorAttribute constructor must have a public empty constructor.", e); }
            catch (InvalidCastException e) { throw new ArgumentException("The errorHandlerType specified in the ErrorBehaviorAttribute constructor must implement System.ServiceModel.Dispatcher.IErrorHandler.", e); }
            // The same handler instance is added to every dispatcher, so it serves all endpoints
            // and concurrent calls of this host.
            foreach (ChannelDispatcherBase cdb in serviceHostBase.ChannelDispatchers)
                (cdb as ChannelDispatcher).ErrorHandlers.Add(handler);
        }
    }
}
