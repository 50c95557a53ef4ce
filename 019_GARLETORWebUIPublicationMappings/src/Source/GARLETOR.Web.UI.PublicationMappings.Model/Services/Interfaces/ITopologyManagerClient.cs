/*
 * Describes the topology manager data service used here: four entity sets read as sequences, plus
 * Add, Update and Delete calls that queue changes for SaveChanges to send.
 */
using System.Collections.Generic;
using Microsoft.OData.Client;
using Tridion.TopologyManager.Client;

namespace GARLETOR.Web.UI.PublicationMappings.Model.Services.Interfaces
{
    public interface ITopologyManagerClient
    {
        IEnumerable<MappingData> Mappings { get; }
        IEnumerable<CdTopologyData> CdTopologies { get; }
        IEnumerable<WebApplicationData> WebApplications { get; }
        IEnumerable<WebsiteData> Websites { get; }
        void AddToMappings(MappingData data);
        DataServiceResponse SaveChanges();
        DataServiceResponse SaveChanges(SaveChangesOptions options);
        void UpdateObject(object entity);
        void DeleteObject(object entity);
    }
}
