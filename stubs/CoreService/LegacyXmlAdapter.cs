// Stand-in for the Core Service's R5 legacy XML adapter, Tridion.ContentManager.CoreService.Legacy
// (LegacyXmlAdapter, R5XmlConversionSettings, XmlSections; part of the Content Manager, a host program):
// writes Core Service data objects, schemas, publishable items and exceptions as R5 (tcm: namespace) XML and
// reads such XML back into a data object. Each public property of the data object becomes a tcm: element of
// the Data section (a list's values: elements named for one of the list, FileExtensions/FileExtension); links become
// xlink references; an item's permissions are Info/AllowedActions/Actions.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Xml;
using Tridion.ContentManager.CoreService.Client;

namespace Tridion.ContentManager.CoreService.Legacy
{
    [Flags]
    public enum XmlSections
    {
        None = 0,
        Context = 1,
        Data = 2,
        Info = 4,
        Permissions = 8
    }

    public class R5XmlConversionSettings
    {
        public XmlSections XmlSections { get; set; }
        public IEnumerable<PublishInfoData> DetailedPublishInfo { get; set; }
        public bool IsDirectoryGroupMappingEnabled { get; set; }
        public int LanguageId { get; set; }
    }

    public static class LegacyXmlAdapter
    {
        public const string TcmNamespace = "http://www.tridion.com/ContentManager/5.0";
        public const string XlinkNamespace = "http://www.w3.org/1999/xlink";
        private static readonly string[] InfoProperties = { "AllowedActions", "VersionInfo", "LocationInfo" };

        private static XmlElement Root(string name)
        {
            var document = new XmlDocument();
            var root = document.CreateElement("tcm", name, TcmNamespace);
            root.SetAttribute("xmlns:xlink", XlinkNamespace);
            document.AppendChild(root);
            return root;
        }

        private static XmlElement Add(XmlElement parent, string name, string text = null)
        {
            var element = parent.OwnerDocument.CreateElement("tcm", name, TcmNamespace);
            if (text != null) element.InnerText = text;
            parent.AppendChild(element);
            return element;
        }

        private static void AddLink(XmlElement parent, string name, Link link)
        {
            if (link == null) return;
            var element = Add(parent, name);
            element.SetAttribute("type", XlinkNamespace, "simple");
            element.SetAttribute("href", XlinkNamespace, link.IdRef);
            if (link.Title != null) element.SetAttribute("title", XlinkNamespace, link.Title);
        }

        private static string Text(object value)
        {
            return value is DateTime ? ((DateTime)value).ToString("s", CultureInfo.InvariantCulture) : Convert.ToString(value, CultureInfo.InvariantCulture);
        }

        private static void AddValue(XmlElement parent, string name, object value)
        {
            if (value == null) return;
            if (value is Link) { AddLink(parent, name, (Link)value); return; }
            if (value is string || value.GetType().IsValueType) { Add(parent, name, Text(value)); return; }
            var element = Add(parent, name);
            if (value is IEnumerable)
            {
                foreach (var item in (IEnumerable)value) AddValue(element, name.EndsWith("s") ? name.Substring(0, name.Length - 1) : "Value", item);
                return;
            }
            foreach (var property in value.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                AddValue(element, property.Name, property.GetValue(value, null));
            }
        }

        public static XmlElement ConvertToR5Xml(IdentifiableObjectData objectData, R5XmlConversionSettings settings)
        {
            string type = objectData.GetType().Name;
            var root = Root(type.EndsWith("Data") ? type.Substring(0, type.Length - 4) : type);
            root.SetAttribute("ID", objectData.Id);
            root.SetAttribute("IsEditable", "false");
            var local = objectData as RepositoryLocalObjectData;
            if ((settings.XmlSections & XmlSections.Context) != 0 && local != null && local.LocationInfo != null)
            {
                var context = Add(root, "Context");
                AddLink(context, "Publication", local.LocationInfo.ContextRepository);
                AddLink(context, "OrganizationalItem", local.LocationInfo.OrganizationalItem);
            }
            if ((settings.XmlSections & XmlSections.Data) != 0)
            {
                var data = Add(root, "Data");
                foreach (var property in objectData.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance).Where(p => p.Name != "Id" && !InfoProperties.Contains(p.Name)))
                {
                    AddValue(data, property.Name, property.GetValue(objectData, null));
                }
            }
            XmlElement info = null;
            if ((settings.XmlSections & XmlSections.Info) != 0)
            {
                info = Add(root, "Info");
                if (local != null) AddValue(info, "VersionInfo", local.VersionInfo);
                if (settings.DetailedPublishInfo != null)
                {
                    var publishInfo = Add(info, "PublishInfo");
                    foreach (var entry in settings.DetailedPublishInfo)
                    {
                        var published = Add(publishInfo, "PublishedTo");
                        published.SetAttribute("Publication", entry.Publication == null ? "" : entry.Publication.IdRef);
                        published.SetAttribute("TargetType", entry.TargetTypeId ?? "");
                        published.SetAttribute("PublishedAt", Text(entry.PublishedAt));
                        published.SetAttribute("User", entry.User ?? "");
                    }
                }
            }
            if ((settings.XmlSections & XmlSections.Permissions) != 0 && objectData.AllowedActions != null)
            {
                var actions = Add(Add(info ?? Add(root, "Info"), "AllowedActions"), "Actions");
                actions.SetAttribute("Allow", Text(objectData.AllowedActions.Allow));
                actions.SetAttribute("Deny", Text(objectData.AllowedActions.Deny));
                actions.SetAttribute("Managed", Text(objectData.AllowedActions.Managed));
            }
            return root;
        }

        public static XmlElement ConvertToR5ErrorXml(Exception exception)
        {
            var root = Root("Error");
            root.SetAttribute("ErrorCode", exception.HResult.ToString("X8"));
            root.SetAttribute("Category", "19");
            root.SetAttribute("Source", exception.Source ?? "Kernel");
            root.SetAttribute("Severity", "2");
            bool cause = false;
            for (var e = exception; e != null; e = e.InnerException, cause = true)
            {
                var line = Add(root, "Line");
                line.SetAttribute("ErrorCode", e.HResult.ToString("X8"));
                line.SetAttribute("Cause", cause ? "true" : "false");
                line.SetAttribute("MessageType", "error");
                line.AppendChild(root.OwnerDocument.CreateCDataSection(e.Message));
            }
            var details = Add(root, "Details");
            Add(Add(details, "CallStack"), "Location", exception.GetType().FullName);
            return root;
        }

        public static XmlElement ConvertToR5TridionWebSchemaXml(SchemaData schemaData, SchemaFieldsData schemaFieldsData, R5XmlConversionSettings settings)
        {
            var root = Root("TridionWebSchema");
            root.SetAttribute("ID", schemaData.Id);
            var data = Add(root, "Data");
            Add(data, "Title", schemaData.Title);
            Add(data, "NamespaceURI", schemaFieldsData.NamespaceUri ?? schemaData.NamespaceUri);
            Add(data, "RootElementName", schemaFieldsData.RootElementName);
            return root;
        }

        public static XmlElement ConvertToR5ListPublishItemsXml(IEnumerable<PublishContextData> publishableItems)
        {
            var root = Root("ListPublishItems");
            foreach (var context in publishableItems)
            {
                foreach (var id in context.ProcessedItemIds ?? new string[0])
                {
                    var item = Add(root, "Item");
                    item.SetAttribute("ID", id);
                    item.SetAttribute("Publication", context.Publication == null ? "" : context.Publication.IdRef);
                }
            }
            return root;
        }

        public static object ConvertToDataObject(string r5Xml)
        {
            using (var reader = XmlReader.Create(new System.IO.StringReader(r5Xml)))
            {
                return ConvertToDataObject(reader);
            }
        }

        public static object ConvertToDataObject(XmlReader r5Xml)
        {
            var document = new XmlDocument();
            document.Load(r5Xml);
            var root = document.DocumentElement;
            if (root.NamespaceURI != TcmNamespace) throw new ArgumentException("Not R5 XML: " + root.Name);
            Type type = typeof(IdentifiableObjectData).Assembly.GetType(typeof(IdentifiableObjectData).Namespace + "." + root.LocalName + "Data");
            if (type == null) throw new ArgumentException("Unknown R5 item type " + root.LocalName);
            var data = (IdentifiableObjectData)Activator.CreateInstance(type);
            data.Id = root.GetAttribute("ID");
            foreach (XmlElement section in root.ChildNodes.OfType<XmlElement>())
            {
                if (section.LocalName == "Data") ReadProperties(data, section);
                else if (section.LocalName == "Context" && data is RepositoryLocalObjectData)
                {
                    var location = new LocationInfo();
                    ReadProperties(location, section, new Dictionary<string, string> { { "Publication", "ContextRepository" } });
                    ((RepositoryLocalObjectData)data).LocationInfo = location;
                }
            }
            return data;
        }

        private static void ReadProperties(object target, XmlElement parent, Dictionary<string, string> names = null)
        {
            foreach (XmlElement element in parent.ChildNodes.OfType<XmlElement>())
            {
                string name = names != null && names.ContainsKey(element.LocalName) ? names[element.LocalName] : element.LocalName;
                var property = target.GetType().GetProperty(name);
                if (property != null) property.SetValue(target, ReadValue(property.PropertyType, element), null);
            }
        }

        private static object ReadValue(Type type, XmlElement element)
        {
            Type plain = Nullable.GetUnderlyingType(type) ?? type;
            if (typeof(Link).IsAssignableFrom(plain))
            {
                var link = (Link)Activator.CreateInstance(plain);
                link.IdRef = element.GetAttribute("href", XlinkNamespace);
                if (element.HasAttribute("title", XlinkNamespace)) link.Title = element.GetAttribute("title", XlinkNamespace);
                return link;
            }
            if (plain == typeof(string)) return element.InnerText;
            if (plain.IsEnum) return Enum.Parse(plain, element.InnerText);
            if (plain.IsValueType) return Convert.ChangeType(element.InnerText, plain, CultureInfo.InvariantCulture);
            if (plain.IsGenericType && plain.GetGenericTypeDefinition() == typeof(List<>))
            {
                var list = (IList)Activator.CreateInstance(plain);
                foreach (XmlElement value in element.ChildNodes.OfType<XmlElement>()) list.Add(ReadValue(plain.GetGenericArguments()[0], value));
                return list;
            }
            var instance = Activator.CreateInstance(plain);
            ReadProperties(instance, element);
            return instance;
        }
    }
}
