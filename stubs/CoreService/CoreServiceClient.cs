// Stand-in for the Content Manager's Core Service clients (part of the Content Manager, a host program):
// Tridion.ContentManager.CoreService.Client (ISessionAwareCoreService, SessionAwareCoreServiceClient,
// StreamDownloadClient) and the Core Service 2010 proxy www.dorlelia.com.ContentManager.R6
// (SessionAwareCoreService2010Client, ApplicationData). In-process: every client works on one ContentManagerStore,
// loaded from the JSON file that the appSetting "ContentManager.Data" names (relative to the application's root),
// which holds the CM's users, items, binaries, application data, items' versions and processes' activities; what the
// calls save is kept in the store.
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using System.ServiceModel;
using System.ServiceModel.Description;
using System.Text;
using System.Xml.Linq;
using Newtonsoft.Json.Linq;

namespace Tridion.ContentManager.CoreService.Client
{
    /// <summary>The CM's data as the stand-in clients see it.</summary>
    public class ContentManagerStore
    {
        private static ContentManagerStore _current;
        private static readonly object Lock = new object();

        public readonly List<ContentManagerUser> Users = new List<ContentManagerUser>();
        public readonly Dictionary<string, IdentifiableObjectData> Items = new Dictionary<string, IdentifiableObjectData>();
        public readonly Dictionary<string, byte[]> Binaries = new Dictionary<string, byte[]>();
        public readonly List<string> PublishedItems = new List<string>();
        public readonly Dictionary<string, Dictionary<string, byte[]>> ApplicationData = new Dictionary<string, Dictionary<string, byte[]>>();
        public readonly Dictionary<string, string> VirtualFolderTypeSchemas = new Dictionary<string, string>();
        public readonly Dictionary<string, string> ProcessDefinitions = new Dictionary<string, string>();
        public readonly Dictionary<string, List<JObject>> Bundles = new Dictionary<string, List<JObject>>();
        public readonly Dictionary<string, List<JObject>> Versions = new Dictionary<string, List<JObject>>();
        public readonly Dictionary<string, List<JObject>> Activities = new Dictionary<string, List<JObject>>();
        public readonly List<string> DirectoryServiceNames = new List<string>();
        public readonly List<TridionLanguageInfo> Languages = new List<TridionLanguageInfo>();
        public string ApiVersion = "8.1.0";

        /// <summary>The store of this application: loaded on first use from the appSetting "ContentManager.Data".</summary>
        public static ContentManagerStore Current
        {
            get
            {
                lock (Lock)
                {
                    if (_current == null)
                    {
                        string file = ConfigurationManager.AppSettings["ContentManager.Data"];
                        _current = string.IsNullOrEmpty(file) ? new ContentManagerStore() : Load(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, file));
                    }
                    return _current;
                }
            }
            set
            {
                lock (Lock) _current = value;
            }
        }

        public static ContentManagerStore Load(string file)
        {
            var store = new ContentManagerStore();
            var json = JObject.Parse(File.ReadAllText(file));
            string dir = Path.GetDirectoryName(Path.GetFullPath(file));
            foreach (JObject user in (json["Users"] as JArray ?? new JArray()))
            {
                store.Users.Add(user.ToObject<ContentManagerUser>());
            }
            foreach (JObject item in (json["Items"] as JArray ?? new JArray()))
            {
                Type type = typeof(IdentifiableObjectData).Assembly.GetType(typeof(IdentifiableObjectData).Namespace + "." + (string)item["Type"] + "Data", true);
                var data = (IdentifiableObjectData)item.ToObject(type);
                store.Items[data.Id] = data;
            }
            foreach (var binary in (json["Binaries"] as JObject ?? new JObject()).Properties())
            {
                store.Binaries[binary.Name] = File.ReadAllBytes(Path.Combine(dir, (string)binary.Value));
            }
            store.PublishedItems.AddRange((json["Published"] ?? new JArray()).Values<string>());
            store.DirectoryServiceNames.AddRange((json["DirectoryServices"] ?? new JArray()).Values<string>());
            store.Languages.AddRange((json["Languages"] ?? new JArray()).ToObject<List<TridionLanguageInfo>>());
            foreach (var schema in (json["VirtualFolderTypeSchemas"] as JObject ?? new JObject()).Properties())
            {
                store.VirtualFolderTypeSchemas[schema.Name] = (string)schema.Value;
            }
            foreach (var process in (json["ProcessDefinitions"] as JObject ?? new JObject()).Properties())
            {
                store.ProcessDefinitions[process.Name] = (string)process.Value;
            }
            LoadLists(json["Bundles"], store.Bundles);
            LoadLists(json["Versions"], store.Versions);
            LoadLists(json["Activities"], store.Activities);
            return store;
        }

        private static void LoadLists(JToken json, Dictionary<string, List<JObject>> lists)
        {
            foreach (var list in (json as JObject ?? new JObject()).Properties())
            {
                lists[list.Name] = ((JArray)list.Value).Cast<JObject>().ToList();
            }
        }

        /// <summary>The user of this name; an empty name (nobody signed in in front of the stand-in) gets the first user.</summary>
        public ContentManagerUser FindUser(string name)
        {
            lock (this)
            {
                var user = string.IsNullOrEmpty(name) ? Users.FirstOrDefault() : Users.FirstOrDefault(u => string.Equals(u.Title, name, StringComparison.OrdinalIgnoreCase));
                if (user == null)
                {
                    throw new FaultException("Access is denied for the user " + name + ".");
                }
                return user;
            }
        }
    }

    /// <summary>A CM user with the publications' allowed actions and the subjects' rights the CM gives it.</summary>
    public class ContentManagerUser : UserData
    {
        public Dictionary<string, int> PublicationActions { get; set; }
        public Dictionary<string, Rights> Rights { get; set; }

        public AccessTokenData ToAccessToken()
        {
            return new AccessTokenData { Id = Id, Title = Title, Description = Description, Privileges = Privileges, LanguageId = LanguageId, LocaleId = LocaleId, ExpiresAt = DateTime.UtcNow.AddHours(1) };
        }
    }

    public interface ISessionAwareCoreService
    {
        IdentifiableObjectData Read(string id, ReadOptions readOptions);
        IdentifiableObjectData[] GetSystemWideList(SystemWideListFilterData filter);
        XElement GetListXml(string id, SubjectRelatedListFilterData filter);
        IdentifiableObjectData Save(IdentifiableObjectData data, ReadOptions readBackOptions);
        SchemaData GetVirtualFolderTypeSchema(string namespaceUri);
        AccessTokenData GetCurrentUser();
        AccessTokenData Impersonate(string userName);
        void ImpersonateWithToken(AccessTokenData accessToken);
        string GetApiVersion();
        Dictionary<string, LinkToProcessDefinitionData> GetProcessDefinitionsForItems(string[] itemIds, ProcessDefinitionType processDefinitionType);
        string[] GetListDirectoryServiceNames();
        Dictionary<string, SecurityDescriptorData> GetSecurityDescriptorsForSubjectsIds(string[] subjectIds);
        TridionLanguageInfo[] GetTridionLanguages();
    }

    /// <summary>The session-aware Core Service client; the endpoint name picks nothing here (one in-process CM).</summary>
    public class SessionAwareCoreServiceClient : ISessionAwareCoreService, IDisposable
    {
        private readonly ContentManagerStore _store = ContentManagerStore.Current;
        private ContentManagerUser _user;
        private readonly ClientCredentials _credentials = new ClientCredentials();

        public SessionAwareCoreServiceClient()
        {
            // The client starts in the Opened state here; a WCF ClientBase starts in Created and
            // only opens on Open or on its first call.
            State = CommunicationState.Opened;
        }

        public SessionAwareCoreServiceClient(string endpointConfigurationName) : this()
        {
        }

        public CommunicationState State { get; private set; }

        public ClientCredentials ClientCredentials
        {
            get { return _credentials; }
        }

        public ServiceEndpoint Endpoint
        {
            // Each get builds a new endpoint with a fixed local address, so changes made to it
            // (binding quotas, behaviors) are lost. The WCF client instead returns the one
            // endpoint it took from configuration.
            get { return new ServiceEndpoint(new ContractDescription("ISessionAwareCoreService"), new BasicHttpBinding(), new EndpointAddress("http://127.0.0.1/CoreService")); }
        }

        public void Abort()
        {
            State = CommunicationState.Closed;
        }

        public void Close()
        {
            State = CommunicationState.Closed;
        }

        public void Dispose()
        {
            Close();
        }

        private ContentManagerUser User
        {
            get
            {
                if (_user == null) throw new FaultException("The session is not impersonated.");
                return _user;
            }
        }

        public AccessTokenData Impersonate(string userName)
        {
            _user = _store.FindUser(userName);
            return _user.ToAccessToken();
        }

        public void ImpersonateWithToken(AccessTokenData accessToken)
        {
            if (accessToken.ExpiresAt < DateTime.UtcNow) throw new FaultException("The access token has expired.");
            _user = _store.FindUser(accessToken.Title);
        }

        public AccessTokenData GetCurrentUser()
        {
            if (_user == null)
            {
                _user = _store.FindUser(System.Threading.Thread.CurrentPrincipal.Identity.Name);
            }
            return _user.ToAccessToken();
        }

        public IdentifiableObjectData Read(string id, ReadOptions readOptions)
        {
            var user = User;
            IdentifiableObjectData item;
            lock (_store)
            {
                if (!_store.Items.TryGetValue(id, out item)) throw new FaultException("Item " + id + " does not exist.");
                // a copy with the user's allowed actions in the item's publication and, as Managed, the types of the items it holds
                var copy = (IdentifiableObjectData)JObject.FromObject(item).ToObject(item.GetType());
                copy.AllowedActions = new AllowedActionsData { Allow = Allowed(user, item is PublicationData ? id : new TcmUri(PublicationOf(id), ItemType.Publication, 0).ToString()), Managed = Managed(_store.Items.Values.Where(i => Parent(i) == id)) };
                return copy;
            }
        }

        public IdentifiableObjectData[] GetSystemWideList(SystemWideListFilterData filter)
        {
            var user = User;
            lock (_store)
            {
                var published = filter as PublishedItemsFilterData;
                if (published != null)
                {
                    string publicationId = published.ForPublication == null ? null : published.ForPublication.IdRef;
                    var items = _store.PublishedItems.Where(id => publicationId == null || PublicationOf(id) == PublicationOf(publicationId, true))
                        .Select(id => new IdentifiableObjectData { Id = id });
                    // The published-items filter is matched only on its publication and result
                    // limit here. Any other settings the filter carries play no part in which
                    // items come back.
                    return (published.ResultLimit.HasValue ? items.Take(published.ResultLimit.Value) : items).ToArray();
                }
                if (filter is PublicationsFilterData)
                {
                    return _store.Items.Values.OfType<PublicationData>().Select(p => new PublicationData
                    {
                        Id = p.Id,
                        Title = p.Title,
                        AllowedActions = new AllowedActionsData { Allow = Allowed(user, p.Id) }
                    }).ToArray();
                }
                // Any filter other than published items or publications gets an empty array here.
                // The real service answers every filter kind it supports.
                return new IdentifiableObjectData[0];
            }
        }

        private static int Allowed(ContentManagerUser user, string publicationId)
        {
            return user.Privileges == 1 ? -1 : user.PublicationActions != null && user.PublicationActions.ContainsKey(publicationId) ? user.PublicationActions[publicationId] : 0;
        }

        private static int PublicationOf(string id, bool isPublication = false)
        {
            var uri = new TcmUri(id);
            return isPublication ? uri.ItemId : uri.PublicationId;
        }

        public XElement GetListXml(string id, SubjectRelatedListFilterData filter)
        {
            var user = User;
            XNamespace tcm = "http://www.tridion.com/ContentManager/5.0";
            lock (_store)
            {
                var items = filter as OrganizationalItemItemsFilterData;
                if (items != null)
                {
                    // an item's organizational item holds it; an item that none holds (publication, multimedia type) is under "tcm:0"
                    var children = _store.Items.Values.Where(i => Parent(i) == id).ToList();
                    var list = new XElement(tcm + "ListItems", new XAttribute(XNamespace.Xmlns + "tcm", tcm), new XAttribute("ID", id), new XAttribute("Managed", Managed(children)));
                    foreach (var item in children.Where(i => items.ItemTypes == null || items.ItemTypes.Contains((ItemType)Type(i))))
                    {
                        list.Add(new XElement(tcm + "Item", new XAttribute("ID", item.Id), new XAttribute("Title", item.Title ?? ""), new XAttribute("Type", Type(item))));
                    }
                    return list;
                }
                // Only the bundles and versions filters are told apart. Every other filter type is
                // answered as an activities list here, unlike the real Core Service, which lists
                // by the filter's own kind.
                string name = filter is ContainingBundlesFilterData ? "Bundles" : filter is VersionsFilterData ? "Versions" : "Activities";
                var lists = name == "Bundles" ? _store.Bundles : name == "Versions" ? _store.Versions : _store.Activities;
                var named = new XElement(tcm + ("List" + name), new XAttribute(XNamespace.Xmlns + "tcm", tcm), new XAttribute("ID", id));
                List<JObject> entries;
                if (lists.TryGetValue(id, out entries))
                {
                    foreach (var entry in entries)
                    {
                        named.Add(new XElement(tcm + "Item", entry.Properties().Select(p => new XAttribute(p.Name, (string)p.Value))));
                    }
                }
                return named;
            }
        }

        private static string Parent(IdentifiableObjectData item)
        {
            var local = item as RepositoryLocalObjectData;
            return local == null ? "tcm:0" : local.LocationInfo == null || local.LocationInfo.OrganizationalItem == null ? null : local.LocationInfo.OrganizationalItem.IdRef;
        }

        private static int Type(IdentifiableObjectData item)
        {
            return (int)new TcmUri(item.Id).ItemType;
        }

        private static int Managed(IEnumerable<IdentifiableObjectData> children)
        {
            return children.Aggregate(0, (managed, i) => managed | Type(i));
        }

        /// <summary>Stores the item (a new one, whose ID has item ID 0, or a changed one) and gives it back as stored.</summary>
        public IdentifiableObjectData Save(IdentifiableObjectData data, ReadOptions readBackOptions)
        {
            var user = User;
            lock (_store)
            {
                var uri = new TcmUri(data.Id);
                if (uri.ItemId == 0)
                {
                    // the next free item ID of its type in its publication
                    int last = _store.Items.Keys.Select(k => new TcmUri(k)).Where(k => k.PublicationId == uri.PublicationId && k.ItemType == uri.ItemType).Select(k => k.ItemId).DefaultIfEmpty(0).Max();
                    data.Id = new TcmUri(last + 1, uri.ItemType, uri.PublicationId).ToString();
                }
                // readBackOptions is ignored, and the very object passed in is stored and
                // returned, with its Id set when new. So later changes by the caller also change
                // the stored item. The real client returns a separate copy deserialized from the
                // service's answer.
                _store.Items[data.Id] = data;
            }
            return data;
        }

        public SchemaData GetVirtualFolderTypeSchema(string namespaceUri)
        {
            var user = User;
            string id;
            lock (_store)
            {
                return _store.VirtualFolderTypeSchemas.TryGetValue(namespaceUri, out id) ? new SchemaData { Id = id, NamespaceUri = namespaceUri } : null;
            }
        }

        public string GetApiVersion()
        {
            return _store.ApiVersion;
        }

        public Dictionary<string, LinkToProcessDefinitionData> GetProcessDefinitionsForItems(string[] itemIds, ProcessDefinitionType processDefinitionType)
        {
            var user = User;
            lock (_store)
            {
                string process;
                return itemIds.ToDictionary(id => id, id => _store.ProcessDefinitions.TryGetValue(id, out process) ? new LinkToProcessDefinitionData { IdRef = process } : null);
            }
        }

        public string[] GetListDirectoryServiceNames()
        {
            return _store.DirectoryServiceNames.ToArray();
        }

        public Dictionary<string, SecurityDescriptorData> GetSecurityDescriptorsForSubjectsIds(string[] subjectIds)
        {
            var user = User;
            Rights rights;
            return subjectIds.ToDictionary(id => id, id => new SecurityDescriptorData
            {
                Rights = user.Privileges == 1 ? Rights.All : user.Rights != null && user.Rights.TryGetValue(id, out rights) ? rights : Rights.None
            });
        }

        public TridionLanguageInfo[] GetTridionLanguages()
        {
            return _store.Languages.ToArray();
        }
    }

    /// <summary>Streams an item's binary content from the store.</summary>
    public class StreamDownloadClient : IDisposable
    {
        private readonly ContentManagerStore _store = ContentManagerStore.Current;

        /// <summary>
        /// The endpoint configuration name is ignored; the real client reads its endpoint from that
        /// configuration.
        /// </summary>
        public StreamDownloadClient(string endpointConfigurationName)
        {
        }

        public Stream DownloadBinaryContentByUser(string id, AccessTokenData user)
        {
            _store.FindUser(user.Title);
            byte[] content;
            lock (_store)
            {
                if (!_store.Binaries.TryGetValue(id, out content)) throw new FaultException("Item " + id + " has no binary content.");
            }
            return new MemoryStream(content, false);
        }

        public void Dispose()
        {
        }
    }
}

namespace www.dorlelia.com.ContentManager.R6
{
    using Tridion.ContentManager.CoreService.Client;

    public class ApplicationData
    {
        public string ApplicationId { get; set; }
        public string TypeId { get; set; }
        public byte[] Data { get; set; }
    }

    /// <summary>The Core Service 2010 client: application data of the store's subjects.</summary>
    public class SessionAwareCoreService2010Client : IDisposable
    {
        private readonly ContentManagerStore _store = ContentManagerStore.Current;
        private ContentManagerUser _user;

        public void Impersonate(string userName)
        {
            _user = _store.FindUser(userName);
        }

        public ApplicationData ReadApplicationData(string subjectId, string applicationId)
        {
            if (_user == null) throw new FaultException("The session is not impersonated.");
            lock (_store)
            {
                Dictionary<string, byte[]> all;
                byte[] data;
                if (_store.ApplicationData.TryGetValue(subjectId, out all) && all.TryGetValue(applicationId, out data))
                {
                    return new ApplicationData { ApplicationId = applicationId, Data = data };
                }
                return null;
            }
        }

        public void SaveApplicationData(string subjectId, ApplicationData[] applicationData)
        {
            if (_user == null) throw new FaultException("The session is not impersonated.");
            lock (_store)
            {
                Dictionary<string, byte[]> all;
                if (!_store.ApplicationData.TryGetValue(subjectId, out all)) _store.ApplicationData[subjectId] = all = new Dictionary<string, byte[]>();
                foreach (var data in applicationData) all[data.ApplicationId] = data.Data;
            }
        }

        public void Dispose()
        {
        }
    }
}
