/*
 * Exposes the read operations of TopologyMappings as a WCF service whose three operations take
 * JSON POSTs and return XML strings built by TopologyMappings. Each call is forwarded unchanged to
 * the instance held by the service object.
 */
using System.ServiceModel;
using System.ServiceModel.Activation;
using System.ServiceModel.Web;
using GARLETOR.Web.UI.PublicationMappings.Model.Services.Interfaces;
using GARLETOR.Web.UI.PublicationMappings.Model.Services.Implementation;
using Tridion.Web.UI.Core.Extensibility;

namespace GARLETOR.Web.UI.PublicationMappings.Model.Services
{
    /// <summary>
    /// Hosting must run in ASP.NET compatibility mode, or the service will not activate.
    /// </summary>
    [ServiceContract(Namespace = "http://GARLETOR/Web/UI/PublicationMappings.Model.Services", Name = "TopologyMappingsService")]
    [DataExtenderBehavior(TreatReturnValueAsXml = false)]
    [AspNetCompatibilityRequirements(RequirementsMode = AspNetCompatibilityRequirementsMode.Required)]
    public class TopologyMappingsService : ITopologyMappingsService
    {
        /// <summary>
        /// Created with the default constructor, so a CM session must be available when the service
        /// object is built.
        /// </summary>
        readonly ITopologyMappingsService _implementation = new TopologyMappings();

        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        public string GetMappings(string publicationId)
        {
            return _implementation.GetMappings(publicationId);
        }

        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        public string GetTopologies(string topologyTypeId, string[] webApplicationIds = null)
        {
            return _implementation.GetTopologies(topologyTypeId, webApplicationIds);
        }

        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        public string GetWebApplications(string[] environmentIds, string purpose = null)
        {
            return _implementation.GetWebApplications(environmentIds, purpose);
        }
    }
}
