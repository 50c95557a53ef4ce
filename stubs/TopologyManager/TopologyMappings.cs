// Stand-in for the Topology Manager client's mappings, CD topologies, web applications and websites
// (Tridion.TopologyManager.Client, the OData client of the Topology Manager, part of the Content Manager, a host
// program); the Microsoft.OData.Client types its interface names are in stubs/OData.
// In-process: one TopologyStore, loaded from the JSON file that the appSetting "TopologyManager.Data" names
// (relative to the application's root). Without it the Topology Manager is unreachable: queries throw
// InvalidOperationException as the OData client does. Added, updated and deleted mappings reach the store on
// SaveChanges, which fills in what the Topology Manager derives (id, purpose, CD environment, primary URL).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using Microsoft.OData.Client;
using Newtonsoft.Json.Linq;

namespace Tridion.TopologyManager.Client
{
    public class ExtensionProperty
    {
        public string Name { get; set; }
    }

    public class CdEnvironmentData
    {
        public string Id { get; set; }
        public string EnvironmentPurpose { get; set; }
    }

    public class MappingData
    {
        public string Id { get; set; }
        public string WebApplicationId { get; set; }
        public string CmEnvironmentId { get; set; }
        public string EnvironmentPurpose { get; set; }
        public string PrimaryMappedUrl { get; set; }
        public string RelativeUrl { get; set; }
        public string PublicationId { get; set; }
        public bool? IsOffline { get; set; }
        public CdEnvironmentData CdEnvironment { get; set; }
        public System.Collections.Generic.KeyedByTypeCollection<ExtensionProperty> ExtensionProperties { get; set; }

        internal MappingData Copy(bool expand)
        {
            var copy = (MappingData)MemberwiseClone();
            if (!expand) copy.CdEnvironment = null;
            return copy;
        }
    }

    public class CdTopologyData
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string CdTopologyTypeId { get; set; }
        public List<string> CdEnvironmentIds { get; set; }
    }

    public class WebApplicationData
    {
        public string Id { get; set; }
        public string WebsiteId { get; set; }
        public string ContextUrl { get; set; }
        public string EnvironmentPurpose { get; set; }
        public CdEnvironmentData CdEnvironment { get; set; }

        internal WebApplicationData Copy(bool expand)
        {
            var copy = (WebApplicationData)MemberwiseClone();
            if (!expand) copy.CdEnvironment = null;
            return copy;
        }
    }

    public class WebsiteData
    {
        public string Id { get; set; }
        public List<string> BaseUrls { get; set; }
    }

    /// <summary>What the Topology Manager holds.</summary>
    public class TopologyStore
    {
        private static TopologyStore _current;
        private static bool _loaded;
        private static readonly object Lock = new object();

        public string ContentManagerEnvironmentId = "CmEnvironment";
        public List<MappingData> Mappings = new List<MappingData>();
        public List<CdTopologyData> CdTopologies = new List<CdTopologyData>();
        public List<WebApplicationData> WebApplications = new List<WebApplicationData>();
        public List<WebsiteData> Websites = new List<WebsiteData>();
        public int NextId = 1;

        /// <summary>The store of this application (null: no Topology Manager configured).</summary>
        public static TopologyStore Current
        {
            get
            {
                lock (Lock)
                {
                    if (!_loaded)
                    {
                        string file = ConfigurationManager.AppSettings["TopologyManager.Data"];
                        _current = string.IsNullOrEmpty(file) ? null : Load(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, file));
                        _loaded = true;
                    }
                    return _current;
                }
            }
            set
            {
                lock (Lock)
                {
                    _current = value;
                    _loaded = true;
                }
            }
        }

        public static TopologyStore Load(string file)
        {
            var store = JObject.Parse(File.ReadAllText(file)).ToObject<TopologyStore>();
            store.NextId = store.Mappings.Count + 1;
            return store;
        }
    }

    public partial class TopologyManagerClient
    {
        private readonly List<KeyValuePair<string, MappingData>> _changes = new List<KeyValuePair<string, MappingData>>();

        public static string ContentManagerEnvironmentId
        {
            get { var store = TopologyStore.Current; return store == null ? null : store.ContentManagerEnvironmentId; }
        }

        private static TopologyStore Store
        {
            get
            {
                var store = TopologyStore.Current;
                if (store == null) throw new InvalidOperationException("An error occurred while processing this request: the Topology Manager is not reachable.");
                return store;
            }
        }

        public DataServiceQuery<MappingData> Mappings
        {
            get { return new DataServiceQuery<MappingData>(expand => { var s = Store; lock (s) return s.Mappings.Select(m => m.Copy(expand.Contains("CdEnvironment"))).ToList(); }); }
        }

        public DataServiceQuery<CdTopologyData> CdTopologies
        {
            get { return new DataServiceQuery<CdTopologyData>(expand => { var s = Store; lock (s) return s.CdTopologies.ToList(); }); }
        }

        public DataServiceQuery<WebApplicationData> WebApplications
        {
            get { return new DataServiceQuery<WebApplicationData>(expand => { var s = Store; lock (s) return s.WebApplications.Select(w => w.Copy(expand.Contains("CdEnvironment"))).ToList(); }); }
        }

        public DataServiceQuery<WebsiteData> Websites
        {
            get { return new DataServiceQuery<WebsiteData>(expand => { var s = Store; lock (s) return s.Websites.ToList(); }); }
        }

        public void AddToMappings(MappingData data)
        {
            _changes.Add(new KeyValuePair<string, MappingData>("Add", data));
        }

        public void UpdateObject(object entity)
        {
            // Only mappings can be updated here: any other entity type throws
            // InvalidCastException. An entity that never came from a query is also accepted,
            // whereas the OData client's UpdateObject throws InvalidOperationException for an
            // entity its context does not track.
            _changes.Add(new KeyValuePair<string, MappingData>("Update", (MappingData)entity));
        }

        public void DeleteObject(object entity)
        {
            // As with UpdateObject, a non-mapping entity throws InvalidCastException and an
            // untracked one is accepted. The OData client's DeleteObject throws
            // InvalidOperationException for an entity its context does not track.
            _changes.Add(new KeyValuePair<string, MappingData>("Delete", (MappingData)entity));
        }

        public DataServiceResponse SaveChanges()
        {
            return SaveChanges(SaveChangesOptions.None);
        }

        /// <summary>Applies the tracked changes to the Topology Manager (all or none).</summary>
        public DataServiceResponse SaveChanges(SaveChangesOptions options)
        {
            // The options argument is ignored and every save is all or none: changes are applied
            // to a copy of the mappings, which replaces the store only if all of them succeed. The
            // OData client with SaveChangesOptions.None sends each change as its own request, so
            // changes before a failing one stay saved.
            var store = Store;
            lock (store)
            {
                var mappings = store.Mappings.Select(m => m.Copy(true)).ToList();
                foreach (var change in _changes)
                {
                    var data = change.Value;
                    int index = mappings.FindIndex(m => m.Id == data.Id);
                    if (change.Key == "Delete")
                    {
                        if (index < 0) throw new InvalidOperationException("Resource not found for the segment 'Mappings'.");
                        mappings.RemoveAt(index);
                        continue;
                    }
                    var webApplication = store.WebApplications.FirstOrDefault(w => w.Id == data.WebApplicationId);
                    var website = webApplication == null ? null : store.Websites.FirstOrDefault(w => w.Id == webApplication.WebsiteId);
                    if (website == null) throw new InvalidOperationException("Web application " + data.WebApplicationId + " does not exist.");
                    var mapping = data.Copy(true);
                    mapping.EnvironmentPurpose = webApplication.EnvironmentPurpose;
                    mapping.CdEnvironment = webApplication.CdEnvironment;
                    string context = (webApplication.ContextUrl ?? "").Trim('/'), relative = mapping.RelativeUrl ?? "";
                    mapping.PrimaryMappedUrl = website.BaseUrls[0].TrimEnd('/') + (context.Length > 0 ? "/" + context : "") + (relative.StartsWith("/") ? relative : "/" + relative);
                    if (mappings.Any(m => m.Id != mapping.Id && m.PrimaryMappedUrl == mapping.PrimaryMappedUrl)) throw new InvalidOperationException("The mapped URL " + mapping.PrimaryMappedUrl + " is already in use.");
                    if (change.Key == "Add")
                    {
                        mapping.Id = "Mapping" + store.NextId++;
                        mappings.Add(mapping);
                    }
                    else if (index < 0) throw new InvalidOperationException("Resource not found for the segment 'Mappings'.");
                    else mappings[index] = mapping;
                }
                store.Mappings = mappings;
                var response = new DataServiceResponse(_changes.Select(c => (object)c.Value));
                _changes.Clear();
                return response;
            }
        }

        /// <summary>Turns a failed request into the exception the Topology Manager's message describes.</summary>
        public static class DataServiceException
        {
            public static Exception CreateParsedException(InvalidOperationException exception)
            {
                return new InvalidOperationException(exception.Message, exception);
            }
        }
    }
}
