using System.ServiceModel.Description;
using System.ServiceModel.Channels;
using Tridion.ContentManager.CoreService.Client;

namespace Tridion.Web.CMUtils
{
	using System.ServiceModel;

	/// <summary>
	/// The Tridion Core Service will usually need authentication. To find out what protocol it expects see the userInterfaces element in the config.xml file
	/// If you see a loginCredentialsSecurityModel element with a clientCredentials element inside, 
	/// you must passa UsernamePasswordCoreServiceClient or HttpCoreServiceClient client.
	/// If you see a securityIntegration element without a domainSpecificLogin element, 
	/// you must pass a WindowsCoreServiceClient or HttpCoreServiceClient. 
	/// </summary>
	public interface ICoreServiceWrapper : ISessionAwareCoreService, System.IDisposable { 
		/// <summary>
		/// These mirror the WCF client members, so a wrapper in the Faulted State can be aborted;
		/// in WCF, Close on a faulted channel throws.
		/// </summary>
		ClientCredentials ClientCredentials { get; }
		ServiceEndpoint Endpoint { get; }
		CommunicationState State { get; }
		void Abort();
		void Close();
	}

	/// <summary>
	/// this factory interface is a convenience to allow other core service clients to be
	/// configured on-the-fly using appSetting names, instead of hard-compiled core service
	/// string values. 
	/// </summary>
	public interface ICoreServiceWrapperFactory
	{
		/// <summary>
		/// The argument is an endpoint configuration name, so the binding is chosen from
		/// configuration rather than compiled in.
		/// </summary>
		ICoreServiceWrapper Create(string netTcpBindingEndPointName);
	}
}
