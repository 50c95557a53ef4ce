/*
 * Defines two views of the mapping service: ITopologyMappings returns XML and DTOs and applies XML
 * updates, while ITopologyMappingsService returns serialized XML strings for the web service.
 */
using System.Collections.Generic;
using System.Xml;
using System.Xml.Linq;
using GARLETOR.Web.UI.PublicationMappings.Model.Services.DTOs;

namespace GARLETOR.Web.UI.PublicationMappings.Model.Services.Interfaces
{
    public interface ITopologyMappings
    {
        void UpdateMappings(XmlDocument mappingsXml);
        XElement GetMappingsXml(string publicationId);
        IEnumerable<TopologyMapping> GetMappings();
        XmlNamespaceManager XmlNamespaceManager { get; }
    }

    public interface ITopologyMappingsService
    {
        string GetMappings(string publicationId);
        string GetTopologies(string topologyTypeId, string[] webApplicationIds = null);
        string GetWebApplications(string[] environmentIds, string purpose = null);
    }
}
