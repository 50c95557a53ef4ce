// Stands in for the Content Manager Explorer's model services (part of the CME, a host program), which implement 023's
// contracts: only the operations that the CME data extender (001) extends, named, shaped and attributed as IWSLists
// (GetList, FindItem, GetVersionList), IWSWorkflow (GetListActivities) and IWSGeneral (GetItem, SaveItem, SaveNewItem,
// GetUserSettings, SaveUserSettings) declare them, so that DataExtenderBehavior runs the configured data extenders
// through the Pipeline on each call. Served by web/ (Models/CME/Services/CmeModelService.svc). Each answers from the CM
// stand-in through the request's CMSession: lists as the Core Service's list XML, items as R5 XML through 024's
// XMLConverter, user settings from and to the user's application data.
using System.Linq;
using System.ServiceModel;
using System.ServiceModel.Activation;
using System.ServiceModel.Web;
using System.Text;
using System.Xml.Linq;
using Tridion.ContentManager;
using Tridion.ContentManager.CoreService.Client;
using Tridion.Web.CMUtils;
using Tridion.Web.UI.Core.Extensibility;
using Tridion.Web.UI.Models.Interfaces.DTO;
using Tridion.Web.UI.Models.R5LegacyConverter;
using www.dorlelia.com.ContentManager.R6;
using ApplicationData = www.dorlelia.com.ContentManager.R6.ApplicationData;

namespace Servers
{
    [ServiceContract(Namespace = "http://Tridion/Web/UI/Models/TCM", Name = "CmeModel")]
    [AspNetCompatibilityRequirements(RequirementsMode = AspNetCompatibilityRequirementsMode.Required)]
    public class CmeModelService
    {
        private const string SettingsApplicationId = "cme:UserSettings";

        private static CMSession Session
        {
            get { return CMSession.GetInstance(); }
        }

        private static XMLConverter Converter
        {
            get { return XMLConverter.GetInstance(Session.CoreServiceClient, Session.LanguageId); }
        }

        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        [DataExtenderBehavior]
        public string FindItem(string id, string fromId)
        {
            // the path from fromId (or the top) down to the item, through the items' organizational items
            var path = new XElement("ListItems");
            for (string item = id; item != null; )
            {
                path.AddFirst(new XElement("Item", new XAttribute("ID", item)));
                var local = item == fromId ? null : Session.CoreServiceClient.Read(item, new ReadOptions()) as RepositoryLocalObjectData;
                item = local == null || local.LocationInfo == null || local.LocationInfo.OrganizationalItem == null ? null : local.LocationInfo.OrganizationalItem.IdRef;
            }
            return path.ToString(SaveOptions.DisableFormatting);
        }

        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        [DataExtenderBehavior]
        public string GetList(string id, Filter filter, int columns)
        {
            var types = filter.ItemTypes == null ? null : filter.ItemTypes.Where(t => t.StartsWith("tcm:")).Select(t => (ItemType)int.Parse(t.Substring(4))).ToArray();
            return Session.CoreServiceClient.GetListXml(id, new OrganizationalItemItemsFilterData { ItemTypes = types }).ToString(SaveOptions.DisableFormatting);
        }

        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        [DataExtenderBehavior]
        public string GetVersionList(string id, Filter filter, int columns)
        {
            return Session.CoreServiceClient.GetListXml(id, new VersionsFilterData()).ToString(SaveOptions.DisableFormatting);
        }

        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        [DataExtenderBehavior]
        public string GetListActivities(string processId, Filter filter, int columns)
        {
            return Session.CoreServiceClient.GetListXml(processId, new ActivitiesFilterData()).ToString(SaveOptions.DisableFormatting);
        }

        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        [DataExtenderBehavior]
        public string GetItem(string id, int openMode)
        {
            return Converter.GetR5ItemXMLString(new TcmUri(id), XMLSections.All);
        }

        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        [DataExtenderBehavior(XmlReaderRequestParameter = "xml")]
        public string SaveItem(string id, string xml, bool doneEditing)
        {
            XMLConverter converter = Converter;
            var item = (IdentifiableObjectData)converter.GetObjectFromR5XML(xml);
            return converter.ConvertR5ItemXMLString(Session.CoreServiceClient.Save(item, new ReadOptions()), XMLSections.All);
        }

        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        [DataExtenderBehavior(XmlReaderRequestParameter = "xml")]
        public string SaveNewItem(string itemType, string orgItemId, string pubId, string xml, bool doneEditing)
        {
            XMLConverter converter = Converter;
            var item = (IdentifiableObjectData)converter.GetObjectFromR5XML(xml);
            var local = item as RepositoryLocalObjectData;
            if (local != null) local.LocationInfo = new LocationInfo { ContextRepository = new LinkToPublicationData { IdRef = pubId }, OrganizationalItem = new LinkToOrganizationalItemData { IdRef = orgItemId } };
            // a new item of its type in pubId's publication (an item outside publications, such as a multimedia type, in tcm:0)
            item.Id = new TcmUri(0, (ItemType)int.Parse(itemType.Replace("tcm:", "")), local == null ? 0 : new TcmUri(pubId).ItemId).ToString();
            return converter.ConvertR5ItemXMLString(Session.CoreServiceClient.Save(item, new ReadOptions()), XMLSections.All);
        }

        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        [DataExtenderBehavior]
        public string GetUserSettings()
        {
            using (var client = new SessionAwareCoreService2010Client())
            {
                client.Impersonate(Session.UserName);
                ApplicationData data = client.ReadApplicationData(Session.UserId, SettingsApplicationId);
                return data == null ? "<Settings/>" : Encoding.Unicode.GetString(data.Data);
            }
        }

        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        [DataExtenderBehavior(XmlReaderRequestParameter = "xml")]
        public string SaveUserSettings(string xml)
        {
            using (var client = new SessionAwareCoreService2010Client())
            {
                client.Impersonate(Session.UserName);
                client.SaveApplicationData(Session.UserId, new[] { new ApplicationData { ApplicationId = SettingsApplicationId, Data = Encoding.Unicode.GetBytes(xml) } });
            }
            return GetUserSettings();
        }
    }
}
