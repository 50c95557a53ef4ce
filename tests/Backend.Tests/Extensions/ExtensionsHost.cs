// Test-side host for the extensibility tests: an ASP.NET application (System.Web's ApplicationHost, as the IIS
// stand-in makes one) over a folder built beside the test assembly from Extensions/WebUI: web.config naming the Web
// UI configuration (the CME editor, whose configuration names CMEExtender and EchoExtender), the editor's theme and
// upload folders, and bin. CmeModel lives in that application's domain and makes each call as one request of a
// signed-in CM user over the CM stand-in.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Principal;
using System.Web;
using System.Web.Hosting;
using System.Xml;
using Tridion.ContentManager.CoreService.Client;
using Tridion.Web.UI.Core.Extensibility;

namespace Backend.Tests.Extensions
{
    public static class ExtensionsHost
    {
        private static readonly object Lock = new object();
        private static CmeModel _model;

        /// <summary>The application folder (built once per test run).</summary>
        public static string Dir
        {
            get { return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "extweb"); }
        }

        /// <summary>The model in the application's domain, reset to a new CM and the given user.</summary>
        public static CmeModel Model(string userName = "DOMAIN\\editor")
        {
            lock (Lock)
            {
                if (_model == null)
                {
                    string source = Path.Combine(Path.GetDirectoryName(Servers.WebServer.FindWebDir(AppDomain.CurrentDomain.BaseDirectory)), "tests", "Backend.Tests", "Extensions", "WebUI");
                    foreach (string file in Directory.GetFiles(source, "*", SearchOption.AllDirectories))
                    {
                        string target = Path.Combine(Dir, file.Substring(source.Length + 1));
                        Directory.CreateDirectory(Path.GetDirectoryName(target));
                        File.WriteAllText(target, File.ReadAllText(file).Replace("{root}", Dir + Path.DirectorySeparatorChar));
                    }
                    foreach (string folder in new[] { "bin", "Uploads", "Thumbnails", Path.Combine("Editors", "CME", "Themes", "Default", "Images", "MMIcons") })
                    {
                        Directory.CreateDirectory(Path.Combine(Dir, folder));
                    }
                    foreach (string file in Directory.GetFiles(AppDomain.CurrentDomain.BaseDirectory).Where(f => f.EndsWith(".dll") || f.EndsWith(".exe")))
                    {
                        File.Copy(file, Path.Combine(Dir, "bin", Path.GetFileName(file)), true);
                    }
                    _model = (CmeModel)ApplicationHost.CreateApplicationHost(typeof(CmeModel), "/", Dir);
                }
                _model.Reset(userName);
                return _model;
            }
        }

        public static XmlTextReader Reader(string xml)
        {
            var reader = new XmlTextReader(new StringReader(xml));
            reader.MoveToContent();
            return reader;
        }

        /// <summary>A CM holding two publications, an editor and an administrator.</summary>
        public static ContentManagerStore NewStore()
        {
            var store = new ContentManagerStore();
            store.Users.Add(new ContentManagerUser { Id = "tcm:0-11-65552", Title = "DOMAIN\\editor", Privileges = 0, LanguageId = 1043, LocaleId = 1043 });
            store.Users.Add(new ContentManagerUser { Id = "tcm:0-12-65552", Title = "DOMAIN\\admin", Privileges = 1, LanguageId = 1033, LocaleId = 1033 });
            store.Items["tcm:0-1-1"] = new PublicationData { Id = "tcm:0-1-1", Title = "Site", RootFolder = new LinkToFolderData { IdRef = "tcm:1-2-2" }, RootStructureGroup = new LinkToStructureGroupData { IdRef = "tcm:1-3-4" } };
            store.Items["tcm:0-5-1"] = new PublicationData { Id = "tcm:0-5-1", Title = "Other", RootFolder = new LinkToFolderData { IdRef = "tcm:5-2-2" }, RootStructureGroup = new LinkToStructureGroupData { IdRef = "tcm:5-3-4" } };
            return store;
        }
    }

    /// <summary>
    /// The CME model calls of the tests, made in the web application's domain. Each call is one request; the private
    /// operations carry the CME services' operation names and parameters, which the Pipeline's entry points take over.
    /// </summary>
    public class CmeModel : MarshalByRefObject
    {
        private string _user;

        public override object InitializeLifetimeService()
        {
            return null;
        }

        public void Reset(string userName)
        {
            ContentManagerStore.Current = ExtensionsHost.NewStore();
            _user = userName;
        }

        public void SignIn(string userName)
        {
            _user = userName;
        }

        /// <summary>Runs one request of the signed-in user; the result is what the call gives and the parameters the operation received.</summary>
        private string[] Request(Func<Dictionary<string, object>, string> call)
        {
            var context = new HttpContext(new SimpleWorkerRequest("default.aspx", "", TextWriter.Null));
            context.User = new GenericPrincipal(new GenericIdentity(_user), new string[0]);
            HttpContext.Current = context;
            try
            {
                var request = new Dictionary<string, object>();
                string result = call(request);
                return new[] { result }.Concat(request.Where(p => p.Key != "reader" && p.Key != "command:reader").Select(p => p.Key + "=" + Format(p.Value))).ToArray();
            }
            finally
            {
                HttpContext.Current = null;
            }
        }

        private static string Format(object value)
        {
            if (value is Tridion.Web.UI.Models.Interfaces.DTO.Filter)
            {
                var types = ((Tridion.Web.UI.Models.Interfaces.DTO.Filter)value).ItemTypes;
                return types == null ? "" : string.Join(",", types);
            }
            return Convert.ToString(value);
        }

        private static string Text(object reader)
        {
            var r = (XmlTextReader)reader;
            if (r == null) return null;
            r.MoveToContent();
            var document = new XmlDocument();
            document.Load(r);
            return document.OuterXml;
        }

        public void SetAllowedActions(string publicationId, int allowed)
        {
            ContentManagerStore.Current.Users.ForEach(u => u.PublicationActions = new Dictionary<string, int> { { publicationId, allowed } });
        }

        public void WriteFile(string path, byte[] content)
        {
            File.WriteAllBytes(Path.Combine(HttpRuntime.AppDomainAppPath, path), content);
        }

        public byte[] ReadFile(string path)
        {
            string file = Path.Combine(HttpRuntime.AppDomainAppPath, path);
            return File.Exists(file) ? File.ReadAllBytes(file) : null;
        }

        public string[] GetList(string id, string[] itemTypes, string answer)
        {
            return Request(request => GetList(id, new Tridion.Web.UI.Models.Interfaces.DTO.Filter { ItemTypes = itemTypes }, 0, answer, request));
        }

        public string[] FindItem(string id, string fromId, string answer)
        {
            return Request(request => FindItem(id, fromId, answer, request));
        }

        public string[] GetItem(string id, string answer)
        {
            return Request(request => GetItem(id, 0, answer, request));
        }

        public string[] SaveItem(string id, string xml, string answer)
        {
            return Request(request => SaveItem(id, xml, true, answer, request));
        }

        public string[] GetUserSettings()
        {
            return Request(request => GetUserSettings(request));
        }

        public string[] SaveUserSettings(string xml)
        {
            return Request(request => SaveUserSettings(xml, request));
        }

        private static readonly Dictionary<Type, System.ServiceModel.ServiceHost> EchoHosts = new Dictionary<Type, System.ServiceModel.ServiceHost>();

        /// <summary>Hosts an echo service (its contract on the interface or on the class) in this application on a free 127.0.0.1 port; gives its address.</summary>
        public string StartEchoService(bool classContract = false)
        {
            Type service = classContract ? typeof(EchoClassService) : typeof(EchoService);
            System.ServiceModel.ServiceHost host;
            if (!EchoHosts.TryGetValue(service, out host))
            {
                var listener = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
                listener.Start();
                int port = ((System.Net.IPEndPoint)listener.LocalEndpoint).Port;
                listener.Stop();
                var address = new Uri("http://127.0.0.1:" + port + "/echo/");
                // a class contract is hosted as web/ hosts 019's service: through the class-contract host stand-in
                EchoHosts[service] = host = classContract ? new Stubs.Wcf.ClassContractServiceHost(service, new[] { address }) : new System.ServiceModel.ServiceHost(service, address);
                host.AddServiceEndpoint(classContract ? service : typeof(IEchoService), new System.ServiceModel.WebHttpBinding(), "").Behaviors.Add(new System.ServiceModel.Description.WebHttpBehavior());
                host.Open();
            }
            return host.BaseAddresses[0].ToString();
        }

        public object[] Pipelines()
        {
            return new object[] { new Pipeline().Extensions[0].GetHashCode(), new Pipeline().Extensions[0].GetHashCode(), string.Join(",", new Pipeline().Extensions.Select(e => e.GetType().Name)) };
        }

        public string[] Rights(string userName)
        {
            _user = userName;
            return Request(request =>
            {
                var session = Tridion.Web.CMUtils.CMSession.GetInstance();
                return string.Join(",", session.UserId, session.IsAdministrator, session.IsPublicationManager, session.IsWorkflowManager, session.IsPermissionManager, session.HasPublishRights);
            });
        }

        public string[] BundleRequirements()
        {
            var store = ContentManagerStore.Current;
            store.VirtualFolderTypeSchemas[Tridion.Web.CMUtils.Constants.BundleSchemaNs] = "tcm:1-30-8";
            store.ProcessDefinitions["tcm:1-10"] = "tcm:1-40-131076";
            store.ProcessDefinitions["tcm:1-11"] = "tcm:1-41-131076";
            store.Bundles["tcm:1-10"] = new List<Newtonsoft.Json.Linq.JObject> { Newtonsoft.Json.Linq.JObject.Parse("{\"ID\":\"tcm:1-50-8192\",\"BundleProcessId\":\"tcm:1-40-131076\"}") };
            return Request(request =>
            {
                var session = Tridion.Web.CMUtils.CMSession.GetInstance();
                return session.GetBundleSystemSchemaId() + ";" + string.Join(";", session.IsBundleRequired(new[] { "tcm:1-10", "tcm:1-11", "tcm:1-12" }).Select(r => r.Id + "," + r.Required + "," + r.AlreadyAdded));
            });
        }

        public string[] UpdateLanguageInNewSession(int language, int locale)
        {
            Request(request => Tridion.Web.CMUtils.CMSession.GetInstance().LanguageId.ToString());
            return Request(request =>
            {
                var session = Tridion.Web.CMUtils.CMSession.GetInstance();
                session.UpdateUserLanguageCacheEntry(language, locale);
                return session.LanguageId + "," + session.LocaleId + "," + session.UserData.LanguageId;
            });
        }

        // The operations, named and shaped as the CME services' operations (IWSLists, IWSGeneral).

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private string GetList(string id, Tridion.Web.UI.Models.Interfaces.DTO.Filter filter, int columns, string answer, Dictionary<string, object> request)
        {
            var pipeline = new Pipeline();
            foreach (var p in pipeline.ProcessRequest(null, id, filter, columns, answer, request)) request[p.Key] = p.Value;
            return Text(pipeline.ProcessResponse(ExtensionsHost.Reader(answer), request["id"], request["filter"], columns, answer, request)["reader"]);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private string FindItem(string id, string fromId, string answer, Dictionary<string, object> request)
        {
            var pipeline = new Pipeline();
            foreach (var p in pipeline.ProcessRequest(null, id, fromId, answer, request)) request[p.Key] = p.Value;
            return Text(pipeline.ProcessResponse(ExtensionsHost.Reader(answer), request["id"], request["fromId"], answer, request)["reader"]);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private string GetItem(string id, int openMode, string answer, Dictionary<string, object> request)
        {
            var pipeline = new Pipeline();
            foreach (var p in pipeline.ProcessRequest(null, id, openMode, answer, request)) request[p.Key] = p.Value;
            return Text(pipeline.ProcessResponse(ExtensionsHost.Reader(answer), id, openMode, answer, request)["reader"]);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private string SaveItem(string id, string xml, bool doneEditing, string answer, Dictionary<string, object> request)
        {
            var pipeline = new Pipeline();
            foreach (var p in pipeline.ProcessRequest(ExtensionsHost.Reader(xml), id, xml, doneEditing, answer, request)) request[p.Key] = p.Value;
            return Text(pipeline.ProcessResponse(ExtensionsHost.Reader(answer), id, xml, doneEditing, answer, request)["reader"]);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private string GetUserSettings(Dictionary<string, object> request)
        {
            var pipeline = new Pipeline();
            pipeline.ProcessRequest(null, request);
            return Text(pipeline.ProcessResponse(ExtensionsHost.Reader("<Settings/>"), request)["reader"]);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private string SaveUserSettings(string xml, Dictionary<string, object> request)
        {
            var pipeline = new Pipeline();
            return Text(pipeline.ProcessRequest(ExtensionsHost.Reader(xml), xml, request)["reader"]);
        }
    }

    [System.ServiceModel.ServiceContract]
    public interface IEchoService
    {
        [System.ServiceModel.OperationContract]
        [System.ServiceModel.Web.WebInvoke(Method = "POST", RequestFormat = System.ServiceModel.Web.WebMessageFormat.Json, ResponseFormat = System.ServiceModel.Web.WebMessageFormat.Json)]
        [DataExtenderBehavior(XmlReaderRequestParameter = "xml")]
        string Echo(string xml);
    }

    /// <summary>A WCF service of the tests: answers the request XML it received inside an echo element.</summary>
    public class EchoService : IEchoService
    {
        public string Echo(string xml)
        {
            return "<echo>" + xml + "</echo>";
        }
    }

    /// <summary>The echo service as its own contract, with the behaviour on the class (as 019's service has it).</summary>
    [System.ServiceModel.ServiceContract]
    [DataExtenderBehavior(XmlReaderRequestParameter = "xml")]
    public class EchoClassService
    {
        [System.ServiceModel.OperationContract]
        [System.ServiceModel.Web.WebInvoke(Method = "POST", RequestFormat = System.ServiceModel.Web.WebMessageFormat.Json, ResponseFormat = System.ServiceModel.Web.WebMessageFormat.Json)]
        public string Echo(string xml)
        {
            return "<echo>" + xml + "</echo>";
        }
    }

    /// <summary>A data extender of the tests: on "Echo" it marks the request XML and the response XML.</summary>
    public class EchoExtender : DataExtender
    {
        private static XmlTextReader Mark(XmlTextReader reader, string value)
        {
            var document = new XmlDocument();
            document.Load(reader);
            document.DocumentElement.SetAttribute("extended", value);
            return ExtensionsHost.Reader(document.OuterXml);
        }

        public override XmlTextReader ProcessRequest(XmlTextReader reader, PipelineContext context)
        {
            return (string)context.Parameters["command"] == "Echo" ? Mark(reader, "request") : reader;
        }

        public override XmlTextReader ProcessResponse(XmlTextReader reader, PipelineContext context)
        {
            return (string)context.Parameters["command"] == "Echo" ? Mark(reader, "response") : reader;
        }

        public override string Name
        {
            get { return "Echo"; }
        }
    }
}
