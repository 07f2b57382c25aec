using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;
using BraroLin.IxbeNiaOnline.Common.WebService;
using BraroLin.IxbeNiaOnline.Dispatcher.DispatcherServiceLibrary;

namespace BraroLin.IxbeNiaOnline.Server.WebService.Authorization
{
	/// <summary>
	/// Пропускает вызовы операций сервиса только от клиентов, прошедших авторизацию (операция Authorize):
	/// после вызова, в котором экземпляр сервиса (<see cref="IAuthorizationContext"/>) отметил себя авторизованным,
	/// клиент запоминается и его последующие вызовы пропускаются, вызовы прочих клиентов отклоняются.
	/// </summary>
	[AttributeUsage( AttributeTargets.Class, AllowMultiple = false )]
	internal class AuthorizationCheckBehavior : Attribute, IServiceBehavior, IOperationBehavior
	{
		private const string AuthorizeOperationName = "Authorize";

		/// <summary>
		/// Shared by all calls to the host. Keys are only ever added, so a client stays authorized
		/// for the life of this behavior instance.
		/// </summary>
		private readonly HashSet<string> _authorizedClients = new HashSet<string>();

		public void AddBindingParameters( ServiceDescription serviceDescription, ServiceHostBase serviceHostBase, Collection<ServiceEndpoint> endpoints, BindingParameterCollection bindingParameters )
		{
		}

		/// <summary>
		/// Операции получают проверку через поведение операции: их вызывающие объекты (Invoker) создаются после поведений сервиса.
		/// </summary>
		public void ApplyDispatchBehavior( ServiceDescription serviceDescription, ServiceHostBase serviceHostBase )
		{
			foreach( var endpoint in serviceDescription.Endpoints )
			{
				foreach( var operation in endpoint.Contract.Operations )
				{
					// The type check keeps operations that carry their own instance of this
					// behavior from being wrapped twice.
					if( !operation.Behaviors.Contains( typeof( AuthorizationCheckBehavior ) ) )
						operation.Behaviors.Add( this );
				}
			}
		}

		public void AddBindingParameters( OperationDescription operationDescription, BindingParameterCollection bindingParameters )
		{
		}

		public void ApplyClientBehavior( OperationDescription operationDescription, ClientOperation clientOperation )
		{
		}

		public void ApplyDispatchBehavior( OperationDescription operationDescription, DispatchOperation dispatchOperation )
		{
			dispatchOperation.Invoker = new AuthorizationCheckInvoker( this, dispatchOperation.Name, dispatchOperation.Invoker );
		}

		public void Validate( OperationDescription operationDescription )
		{
		}

		public void Validate( ServiceDescription serviceDescription, ServiceHostBase serviceHostBase )
		{
		}

		/// <summary>
		/// Ключ клиента: сессия канала, если она есть, иначе заголовок, которым называет себя DispatcherServiceClient
		/// (https под Mono сеанса не даёт), иначе адрес и порт отправителя.
		/// </summary>
		private static string GetClientKey()
		{
			var context = OperationContext.Current;
			// Session first, then the client id header, then address and port. In the last case a
			// client calling from a new port gets a new key.
			if( !string.IsNullOrEmpty( context.SessionId ) )
				return context.SessionId;

			int header = context.IncomingMessageHeaders.FindHeader( DispatcherServiceClient.ClientIdHeaderName, DispatcherServiceClient.ClientIdHeaderNamespace );
			if( header >= 0 )
				return context.IncomingMessageHeaders.GetHeader<string>( header );

			var endpoint = (RemoteEndpointMessageProperty)context.IncomingMessageProperties[RemoteEndpointMessageProperty.Name];
			return endpoint.Address + ":" + endpoint.Port;
		}

		private class AuthorizationCheckInvoker : IOperationInvoker
		{
			private readonly AuthorizationCheckBehavior _behavior;
			private readonly string _operationName;
			private readonly IOperationInvoker _invoker;

			public AuthorizationCheckInvoker( AuthorizationCheckBehavior behavior, string operationName, IOperationInvoker invoker )
			{
				_behavior = behavior;
				_operationName = operationName;
				_invoker = invoker;
			}

			public object[] AllocateInputs()
			{
				return _invoker.AllocateInputs();
			}

			public object Invoke( object instance, object[] inputs, out object[] outputs )
			{
				var clientKey = GetClientKey();
				// Authorize itself passes unchecked. Every other operation needs a key recorded by
				// an earlier successful call.
				if( _operationName != AuthorizeOperationName )
				{
					lock( _behavior._authorizedClients )
					{
						if( !_behavior._authorizedClients.Contains( clientKey ) )
							throw new FaultException( new FaultReason( FaultCodes.AuthorizationFailedDescription ), new FaultCode( FaultCodes.AuthorizationFailed ) );
					}
				}

				object result;
				try
				{
					// If the operation throws, the code below is skipped, so a rejected Authorize
					// never records the client.
					result = _invoker.Invoke( instance, inputs, out outputs );
				}
				catch( System.Reflection.TargetInvocationException error ) when( error.InnerException is FaultException )
				{
					// Mono отдаёт исключение метода сервиса (отказ Authorize) обёрнутым в TargetInvocationException
					throw error.InnerException;
				}

				// Any operation whose instance reports IsAuthorized records the key, not only
				// Authorize.
				var context = instance as IAuthorizationContext;
				if( context != null && context.IsAuthorized )
				{
					lock( _behavior._authorizedClients )
						_behavior._authorizedClients.Add( clientKey );
				}
				return result;
			}

			/// <summary>
			/// Only synchronous invocation is provided. IsSynchronous returning true makes the
			/// dispatcher call Invoke.
			/// </summary>
			public IAsyncResult InvokeBegin( object instance, object[] inputs, AsyncCallback callback, object state )
			{
				throw new NotSupportedException();
			}

			public object InvokeEnd( object instance, out object[] outputs, IAsyncResult result )
			{
				throw new NotSupportedException();
			}

			public bool IsSynchronous
			{
				get { return true; }
			}
		}
	}
}
