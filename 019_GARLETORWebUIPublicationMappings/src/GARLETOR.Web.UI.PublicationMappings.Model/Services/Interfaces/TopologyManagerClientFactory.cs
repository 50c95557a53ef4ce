/*
 * Creates the topology manager client with the process's default credentials and wraps it in a
 * runtime proxy usable as ITopologyManagerClient.
 */
using System.Net;
using Tridion.TopologyManager.Client;

namespace GARLETOR.Web.UI.PublicationMappings.Model.Services.Interfaces
{
    public class TopologyManagerClientFactory
    {
        public ITopologyManagerClient Create()
        {
            var tmClient = new TopologyManagerClient { Credentials = CredentialCache.DefaultCredentials };
            return ImpromptuInterface.Impromptu.ActLike<ITopologyManagerClient>(tmClient);
        }
    }
}
