/*
 * Builds a session-aware Core Service client for the named endpoint configuration and exposes it
 * as ICoreServiceWrapper through ImpromptuInterface duck typing.
 */
using System.ServiceModel;
using Tridion.ContentManager.CoreService.Client;

namespace Tridion.Web.CMUtils
{
	internal class CoreServiceWrapperFactory : ICoreServiceWrapperFactory
	{
		public ICoreServiceWrapper Create(string netTcpBindingEndPointName)
		{
			var client = new SessionAwareCoreServiceClient(netTcpBindingEndPointName);
			return ImpromptuInterface.Impromptu.ActLike<ICoreServiceWrapper>(client);
		}

	}
}
