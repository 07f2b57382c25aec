/*
 * Single-property contract exposing whether authorization has been granted; implementations decide
 * how it is determined.
 */
using System.Net.Security;
using System.Runtime.Remoting.Messaging;
using System.ServiceModel;
using System.ServiceModel.Dispatcher;
using BraroLin.IxbeNiaOnline.Dispatcher.DispatcherServiceLibrary;

namespace BraroLin.IxbeNiaOnline.Server.WebService.Authorization
{
	internal interface IAuthorizationContext
	{
		bool IsAuthorized { get; }
	}
}
