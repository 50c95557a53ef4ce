/*
 * Reads and updates publication mappings, CD topologies and web applications through the topology
 * manager client and returns them as XML in the publication-mappings namespace. Read methods keep
 * only mappings of the current CM environment, turn each entity into an element and wrap the list
 * with ConvertListToXml. UpdateMappings passes each pm:Mapping node to UpdateMapping, which queues
 * adds, updates or deletes on the client, and then sends them all in one SaveChanges call.
 * Topology manager failures arrive as InvalidOperationException and, except in GetMappingsXml, are
 * rethrown through CreateParsedException.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml;
using System.Xml.Linq;
using GARLETOR.Web.UI.PublicationMappings.Model.Services.DTOs;
using GARLETOR.Web.UI.PublicationMappings.Model.Services.Interfaces;
using Microsoft.OData.Client;
using Tridion.ContentManager.CoreService.Client;
using Tridion.TopologyManager.Client;
using Tridion.Web.CMUtils;

namespace GARLETOR.Web.UI.PublicationMappings.Model.Services.Implementation
{
    public class TopologyMappings : ITopologyMappingsService, ITopologyMappings
    {
        private readonly ITopologyManagerClient _tmClient;
        private readonly ISessionAwareCoreService _coreService;
        private XmlNamespaceManager _xmlNamespaceManager;

        internal TopologyMappings(ITopologyManagerClient tmClient, ISessionAwareCoreService coreService)
        {
            _tmClient = tmClient;
            _coreService = coreService;
        }

        /// <summary>
        /// Builds the topology manager client with the factory and takes the core service client of
        /// the current CM session, so a session must exist when this runs.
        /// </summary>
        public TopologyMappings()
        {
            _tmClient = new TopologyManagerClientFactory().Create();
            _coreService = CMSession.GetInstance().CoreServiceClient;
        }

        public XmlNamespaceManager XmlNamespaceManager
        {
            get
            {
                // Registers the tcm, xlink and pm prefixes once; the pm prefix lets UpdateMappings
                // resolve its pm:Mappings/pm:Mapping XPath.
                if (_xmlNamespaceManager == null)
                {
                    var defaultNamespace = Constants.PublicationMappingsNamespace;
                    _xmlNamespaceManager = new XmlNamespaceManager(new NameTable());
                    _xmlNamespaceManager.AddNamespace("tcm", "http://www.tridion.com/ContentManager/5.0");
                    _xmlNamespaceManager.AddNamespace("xlink", "http://www.w3.org/1999/xlink");
                    _xmlNamespaceManager.AddNamespace(Constants.PublicationMappingsPrefix, defaultNamespace.NamespaceName);
                }
                return _xmlNamespaceManager;
            }
        }

        public string GetMappings(string publicationId)
        {
            return GetMappingsXml(publicationId).ToString();
        }

        public XElement GetMappingsXml(string publicationId)
        {
            // Replaced only after ToArray succeeds, so in the catch below it is always empty and
            // the result is an empty Mappings root with areMappingsAccessible false.
            MappingData[] mappings = new MappingData[0];
            try
            {
                // Expanding CdEnvironment loads each mapping's environment so ConvertMappingToXml
                // can read its Id; ToArray runs the query inside the try so failures are caught
                // here.
                mappings = _tmClient.Mappings
                    .Expand(@"CdEnvironment")
                    .Where(
                        mapping =>
                            mapping.CmEnvironmentId == TopologyManagerClient.ContentManagerEnvironmentId &&
                            mapping.PublicationId == publicationId)
                    .ToArray();
            }
            catch (InvalidOperationException)
            {
                // can't access the topology manager - return the mappings that we have.
                return ConvertMappingsToXml(mappings, false);
            }

            return ConvertMappingsToXml(mappings);
        }

        public IEnumerable<TopologyMapping> GetMappings()
        {
            try
            {
                // ToList forces the query inside the try; returning the lazy sequence would let a
                // failure escape this handler.
                return _tmClient.Mappings
                    .Where(mapping => mapping.CmEnvironmentId == TopologyManagerClient.ContentManagerEnvironmentId)
                    .Select(data => new TopologyMapping
                    {
                        Id = data.Id,
                        WebApplicationId = data.WebApplicationId,
                        CmEnvironmentId = data.CmEnvironmentId,
                        EnvironmentPurpose = data.EnvironmentPurpose,
                        PrimaryMappedUrl = data.PrimaryMappedUrl,
                        RelativeUrl = data.RelativeUrl,
                        PublicationId = data.PublicationId,
                        IsOffline = data.IsOffline,
                    }).ToList();
            }
            catch (InvalidOperationException ex)
            {
                throw TopologyManagerClient.DataServiceException.CreateParsedException(ex);
            }
        }

        /// <summary>
        /// areMappingsAccessible is written on the root as true or false, so callers can tell an
        /// empty list from an unreachable service.
        /// </summary>
        private XElement ConvertMappingsToXml(IEnumerable<MappingData> mappings, bool areMappingsAccessible = true)
        {
            var root = ConvertListToXml("Mappings", mappings.Select(ConvertMappingToXml));
            root.SetAttributeValue("areMappingsAccessible", areMappingsAccessible);
            return root;
        }

        private XElement ConvertMappingToXml(MappingData mapping)
        {
            // BaseMappedUrl strips RelativeUrl from the end of PrimaryMappedUrl, with Escape
            // making it literal and $ anchoring it: base/en with relative /en gives base, and a
            // non-suffix leaves the URL unchanged. A null CdEnvironment yields null content, which
            // XElement ignores, so CdEnvironmentId is omitted.
            return new XElement(Constants.PublicationMappingsNamespace + "Mapping",
                // ReSharper disable PossibleNullReferenceException
                new XAttribute("Id", mapping.Id),
                new XAttribute("WebApplicationId", mapping.WebApplicationId),
                new XAttribute("EnvironmentPurpose", mapping.EnvironmentPurpose),
                new XAttribute("BaseMappedUrl", Regex.Replace(mapping.PrimaryMappedUrl, Regex.Escape(mapping.RelativeUrl) + "$", string.Empty)),
                new XAttribute("RelativeUrl", mapping.RelativeUrl),
                new XAttribute("PublicationId", mapping.PublicationId),
                new XAttribute("HasPublishedItems", HasPublishedItems(mapping)),
                mapping.CdEnvironment == null ? null : new XAttribute("CdEnvironmentId", mapping.CdEnvironment.Id)
                // ReSharper restore PossibleNullReferenceException
                );
        }

        /// <summary>
        /// True when the core service lists at least one published item for the publication;
        /// ResultLimit 1 and the Id column keep each per-mapping query to one row.
        /// </summary>
        private bool HasPublishedItems(MappingData mapping)
        {
            var filter = new PublishedItemsFilterData
            {
                BaseColumns = ListBaseColumns.Id,
                ForPublication = new LinkToPublicationData { IdRef = mapping.PublicationId },
                ResultLimit = 1
            };

            return _coreService.GetSystemWideList(filter).Any();
        }

        public void UpdateMappings(XmlDocument mappingsXml)
        {
            // A null document, or one with no pm:Mapping nodes, returns without calling
            // SaveChanges.
            if (mappingsXml == null)
            {
                return;
            }

            try
            {
                var mappingNodes = mappingsXml.SelectNodes(
                    string.Format("/{0}:Mappings/{0}:Mapping", Constants.PublicationMappingsPrefix),
                    XmlNamespaceManager);
                if (mappingNodes.Count == 0)
                {
                    return;
                }

                foreach (XmlNode mappingNode in mappingNodes)
                {
                    UpdateMapping(mappingNode);
                }

                // Sends all queued changes in one batch with a single changeset, so they are
                // applied together as one unit.
                _tmClient.SaveChanges(SaveChangesOptions.BatchWithSingleChangeset);
            }
            catch (InvalidOperationException ex)
            {
                throw TopologyManagerClient.DataServiceException.CreateParsedException(ex);
            }
        }

        /// <summary>
        /// A missing or empty Id creates a new mapping for the current CM environment. Otherwise
        /// the existing mapping is deleted when any ToRemove attribute is present, or has
        /// RelativeUrl and WebApplicationId overwritten; an Id matching no mapping is skipped.
        /// </summary>
        private void UpdateMapping(XmlNode mappingNode)
        {
            string id = mappingNode.Attributes["Id"] != null ? mappingNode.Attributes["Id"].Value : string.Empty;
            if (string.IsNullOrEmpty(id))
            {
                MappingData data = new MappingData
                {
                    Id = id,
                    RelativeUrl = mappingNode.Attributes["RelativeUrl"].Value,
                    WebApplicationId = mappingNode.Attributes["WebApplicationId"].Value,
                    PublicationId = mappingNode.Attributes["PublicationId"].Value,
                    CmEnvironmentId = TopologyManagerClient.ContentManagerEnvironmentId,
                    ExtensionProperties = new KeyedByTypeCollection<ExtensionProperty>()
                };
                _tmClient.AddToMappings(data);
            }
            else
            {
                // SingleOrDefault gives null for no match but throws InvalidOperationException for
                // several, which UpdateMappings rethrows as a parsed exception.
                MappingData mapping = _tmClient.Mappings.SingleOrDefault(x => x.Id == id);
                if (mapping == null) return;

                if (mappingNode.Attributes["ToRemove"] != null)
                {
                    _tmClient.DeleteObject(mapping);
                }
                else
                {
                    mapping.RelativeUrl = mappingNode.Attributes["RelativeUrl"].Value;
                    mapping.WebApplicationId = mappingNode.Attributes["WebApplicationId"].Value;
                    _tmClient.UpdateObject(mapping);
                }
            }
        }

        /// <summary>
        /// The lazy topology query is only run by ToString, which keeps it inside the try.
        /// </summary>
        public string GetTopologies(string topologyTypeId, string[] webApplicationIds = null)
        {
            try
            {
                var topologies = FindTopologies(topologyTypeId, webApplicationIds);

                var cmTopologiesXml = topologies.Select(ConvertTopologyToXml);

                return ConvertListToXml("CdTopologies", cmTopologiesXml).ToString();
            }
            catch (InvalidOperationException ex)
            {
                throw TopologyManagerClient.DataServiceException.CreateParsedException(ex);
            }
        }

        /// <summary>
        /// Null webApplicationIds returns every topology of the type; otherwise a topology is kept
        /// if any of its environment ids belongs to a given web application, so an empty array
        /// returns none.
        /// </summary>
        private IEnumerable<CdTopologyData> FindTopologies(string topologyTypeId, string[] webApplicationIds = null)
        {
            var topologies = _tmClient.CdTopologies.Where(x => x.CdTopologyTypeId == topologyTypeId);

            if (webApplicationIds == null)
            {
                return topologies;
            }

            var cdEnvironmentIds = _tmClient.WebApplications.Expand(@"CdEnvironment").Where(x => webApplicationIds.Contains(x.Id)).Select(x => x.CdEnvironment.Id);

            return topologies.Where(x => x.CdEnvironmentIds.Intersect(cdEnvironmentIds).Any()) ;
        }

        private static XElement ConvertTopologyToXml(CdTopologyData topology)
        {
            var result = new XElement(Constants.PublicationMappingsNamespace + "CdTopology",
                new XAttribute("Id", topology.Id),
                new XAttribute("Name", topology.Name));

            foreach (var environmentId in topology.CdEnvironmentIds)
            {
                var environmentXml = new XElement(Constants.PublicationMappingsNamespace + "CdEnvironment", new XAttribute("Id", environmentId));
                result.Add(environmentXml);
            }

            return result;
        }

        /// <summary>
        /// Maps each web application in the given environments, matching purpose unless it is null,
        /// to its site's first base URL plus its context URL: base a and context /b give a/b.
        /// </summary>
        public string GetWebApplications(string[] environmentIds, string purpose = null)
        {
            try
            {
                var webApps = new Dictionary<string, string>();
                var applications = _tmClient.WebApplications.Expand(@"CdEnvironment")
                    .Where(
                        x => environmentIds.Contains(x.CdEnvironment.Id) && (purpose == null || purpose == x.EnvironmentPurpose));
                var webSites = _tmClient.Websites;
                foreach (var webApp in applications)
                {
                    // Single throws InvalidOperationException for no matching website or several,
                    // and the catch converts it like other failures.
                    var webSite = webSites.Single(x => x.Id == webApp.WebsiteId);
                    // Add throws if a web application id appears twice; BaseUrls needs at least
                    // one entry.
                    webApps.Add(webApp.Id, webSite.BaseUrls[0] + webApp.ContextUrl);
                }
                var webApplicationsXml = webApps.Select(x => ConvertWebApplicationToXml(x.Key, x.Value));

                return ConvertListToXml("WebApplications", webApplicationsXml).ToString();
            }
            catch (InvalidOperationException ex)
            {
                throw TopologyManagerClient.DataServiceException.CreateParsedException(ex);
            }
        }

        private static XElement ConvertWebApplicationToXml(string id, string url)
        {
            return new XElement(Constants.PublicationMappingsNamespace + "WebApplication", new XAttribute("Id", id))
            {
                Value = url
            };
        }

        /// <summary>
        /// Declaring xmlns:pm on the root makes serialized children use the pm: prefix instead of
        /// repeating the namespace on each element.
        /// </summary>
        private static XElement ConvertListToXml(string nodeName, IEnumerable<XElement> items)
        {
            var result = new XElement(Constants.PublicationMappingsNamespace + nodeName, new XAttribute(XNamespace.Xmlns + Constants.PublicationMappingsPrefix, Constants.PublicationMappingsNamespace.NamespaceName));
            result.Add(items);
            return result;
        }
    }
}
