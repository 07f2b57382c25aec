using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;
using BraroLin.IxbeNiaOnline.Common.WebService;

namespace BraroLin.IxbeNiaOnline.Server.WebService.Authorization
{
	/// <summary>
	/// Пропускает вызовы операций сервиса только от клиентов, прошедших авторизацию (операция Authorize):
	/// после вызова, в котором экземпляр сервиса (<see cref="IAuthorizationContext"/>) отметил себя авторизованным,
	/// клиент запоминается и его последующие вызовы пропускаются, вызовы прочих клиентов отклоняются.
	/// </summary>
	[AttributeUsage( AttributeTargets.Class, AllowMultiple = false )]
	internal class AuthorizationCheckBehavior : Attribute, IServiceBehavior
	{
		private const string AuthorizeOperationName = "Authorize";

		private readonly HashSet<string> _authorizedClients = new HashSet<string>();

		public void AddBindingParameters( ServiceDescription serviceDescription, ServiceHostBase serviceHostBase, Collection<ServiceEndpoint> endpoints, BindingParameterCollection bindingParameters )
		{
		}

		public void ApplyDispatchBehavior( ServiceDescription serviceDescription, ServiceHostBase serviceHostBase )
		{
			foreach( ChannelDispatcher channelDispatcher in serviceHostBase.ChannelDispatchers )
			{
				foreach( var endpointDispatcher in channelDispatcher.Endpoints )
				{
					foreach( var operation in endpointDispatcher.DispatchRuntime.Operations )
					{
						operation.Invoker = new AuthorizationCheckInvoker( this, operation.Name, operation.Invoker );
					}
				}
			}
		}

		public void Validate( ServiceDescription serviceDescription, ServiceHostBase serviceHostBase )
		{
		}

		/// <summary>
		/// Ключ клиента: сессия канала, если она есть, иначе адрес и порт отправителя.
		/// </summary>
		private static string GetClientKey()
		{
			var context = OperationContext.Current;
			if( !string.IsNullOrEmpty( context.SessionId ) )
				return context.SessionId;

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
				if( _operationName != AuthorizeOperationName )
				{
					lock( _behavior._authorizedClients )
					{
						if( !_behavior._authorizedClients.Contains( clientKey ) )
							throw new FaultException( new FaultReason( FaultCodes.AuthorizationFailedDescription ), new FaultCode( FaultCodes.AuthorizationFailed ) );
					}
				}

				var result = _invoker.Invoke( instance, inputs, out outputs );

				var context = instance as IAuthorizationContext;
				if( context != null && context.IsAuthorized )
				{
					lock( _behavior._authorizedClients )
						_behavior._authorizedClients.Add( clientKey );
				}
				return result;
			}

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
