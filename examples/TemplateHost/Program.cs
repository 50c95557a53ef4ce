// TemplateHost.exe: does the Content Manager templating engine's part for one template building block. It builds
// the Content Manager items (publication, schemas, templates, components, keywords, target groups, the page or a
// component presentation, the publication target and the Topology Manager's CM environments) from a JSON input
// file, puts the rendered item and its output into the package as the engine does, runs the building block named
// on the command line (by its TcmTemplateTitle or class name) and prints the package's Output.
//
//   mono TemplateHost.exe "<building block>" <input.json>
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Xml;
using Newtonsoft.Json.Linq;
using Tridion.ContentManager;
using Tridion.ContentManager.AudienceManagement;
using Tridion.ContentManager.CommunicationManagement;
using Tridion.ContentManager.CommunicationManagement.Regions;
using Tridion.ContentManager.ContentManagement;
using Tridion.ContentManager.ContentManagement.Fields;
using Tridion.ContentManager.Publishing;
using Tridion.ContentManager.Templating;
using Tridion.ContentManager.Templating.Assembly;
using Tridion.Extensions.ContextExpressions;
using Tridion.TopologyManager.Client;

namespace TemplateHost
{
    public static class Program
    {
        /// <summary>
        /// The registry of every Content Manager item built from the input, keyed by TCM URI; Get
        /// resolves all JSON references against it, and its values are handed to the Engine. TcmUri
        /// compares by its string form, which leaves out the component type, so "tcm:1-5" and
        /// "tcm:1-5-16" are one key.
        /// </summary>
        private static readonly Dictionary<TcmUri, IdentifiableObject> Items = new Dictionary<TcmUri, IdentifiableObject>();
        /// <summary>
        /// Set before BuildItems runs, because Add makes it the ContextRepository of every item it
        /// registers.
        /// </summary>
        private static Publication _publication;

        public static int Main(string[] args)
        {
            // The building blocks offered are the non-abstract ITemplate types in the assembly
            // that holds TargetGroupExtensions.
            Type[] templates = typeof(TargetGroupExtensions).Assembly.GetTypes().Where(t => typeof(ITemplate).IsAssignableFrom(t) && !t.IsAbstract).ToArray();
            // Exactly two arguments are required; the block is matched by class name or by its
            // title, and the first match in assembly order wins.
            Type templateType = args.Length == 2 ? templates.FirstOrDefault(t => t.Name == args[0] || Title(t) == args[0]) : null;
            if (templateType == null)
            {
                Console.Error.WriteLine("usage: TemplateHost.exe \"<building block>\" <input.json>; building blocks: " + string.Join(", ", templates.Select(t => "\"" + Title(t) + "\" (" + t.Name + ")")));
                return 2;
            }
            // Trace output goes to standard error so that standard output carries only the
            // package's Output.
            Trace.Listeners.Add(new TextWriterTraceListener(Console.Error));
            JObject input = JObject.Parse(File.ReadAllText(args[1]));

            if (input["cmEnvironmentId"] != null)
            {
                // Set before any item is built or any building block runs, so code that reads this
                // variable sees the input's value.
                Environment.SetEnvironmentVariable("TRIDION_CM_ENVIRONMENT_ID", (string)input["cmEnvironmentId"]);
            }
            foreach (JObject environment in Array(input, "cmEnvironments"))
            {
                TopologyManagerClient.CmEnvironmentStore.Add(new CmEnvironmentData { Id = (string)environment["id"], WebsiteRootUrl = (string)environment["websiteRootUrl"] });
            }

            // Without a "publication" URI the publication is tcm:0-1-1; it is registered first so
            // items and pages can refer to it.
            _publication = new Publication(new TcmUri((string)input["publication"] ?? "tcm:0-1-1")) { Title = (string)input["publicationTitle"] };
            Items[_publication.Id] = _publication;
            // Must run before BuildPage, because the page's component presentations and region
            // schemas are looked up in Items.
            BuildItems(input);

            IdentifiableObject renderedItem;
            Template template;
            // A page is built whenever the input has one, even when "render" names a component;
            // without "render" the input must have a "page".
            Page page = input["page"] == null ? null : BuildPage((JObject)input["page"]);
            JObject render = input["render"] as JObject;
            if (render != null)
            {
                renderedItem = Get<Component>(render["component"]);
                template = Get<ComponentTemplate>(render["componentTemplate"]);
            }
            else
            {
                renderedItem = page;
                template = page.PageTemplate;
            }

            // The render context gets the page only when the page itself is rendered; with no
            // "publicationTarget" the target is null.
            PublishingContext publishingContext = new PublishingContext(new ResolvedItem(renderedItem, template), BuildTarget(input["publicationTarget"] as JObject), new RenderContext(render == null ? page : null));
            Engine engine = new Engine(publishingContext, Items.Values) { IsInLimitedPreviewMode = (bool?)input["limitedPreview"] ?? false };
            // The rendered item is pushed as "Page" or "Component", then each "parameters"
            // property is pushed as a Text item under its own name.
            Package package = new Package(engine);
            package.PushItem(renderedItem is Page ? "Page" : "Component", package.CreateTridionItem(renderedItem is Page ? ContentType.Page : ContentType.Component, renderedItem));
            foreach (JProperty parameter in (input["parameters"] as JObject ?? new JObject()).Properties())
            {
                package.PushItem(parameter.Name, package.CreateStringItem(ContentType.Text, (string)parameter.Value));
            }
            // "output" may be a string or an array of lines joined with "\n": ["<div>", "</div>"]
            // becomes "<div>\n</div>"; when it is absent the Output item holds null.
            JToken output = input["output"];
            package.PushItem(Package.OutputName, package.CreateStringItem(ContentType.Html, output is JArray ? string.Join("\n", output.Select(line => (string)line)) : (string)output));

            ((ITemplate)Activator.CreateInstance(templateType)).Transform(engine, package);

            // The building block has run by now, so this prints whatever Output it left in the
            // package.
            Console.WriteLine(package.GetByName(Package.OutputName).GetAsString());
            return 0;
        }

        /// <summary>
        /// Falls back to the class name when the type has no TcmTemplateTitle attribute, so the
        /// usage text and the match still have a title.
        /// </summary>
        private static string Title(Type type)
        {
            TcmTemplateTitleAttribute title = type.GetCustomAttribute<TcmTemplateTitleAttribute>();
            return title == null ? type.Name : title.Title;
        }

        private static IEnumerable<JObject> Array(JToken parent, string name)
        {
            // An absent or non-array property gives an empty sequence, and entries that are not
            // objects are skipped, so every list in the input is optional.
            return (parent[name] as JArray ?? new JArray()).OfType<JObject>();
        }

        /// <summary>
        /// Resolves a URI token to a registered item of type T. An absent or JSON null token gives
        /// null, so optional references such as "metadataSchema" stay unset. A URI that is unknown
        /// or names an item of another type throws ArgumentException, and a malformed URI throws
        /// from TcmUri.
        /// </summary>
        private static T Get<T>(JToken uri) where T : IdentifiableObject
        {
            IdentifiableObject item;
            if (uri == null || uri.Type == JTokenType.Null)
            {
                return null;
            }
            if (!Items.TryGetValue(new TcmUri((string)uri), out item) || !(item is T))
            {
                throw new ArgumentException("The input has no " + typeof(T).Name + " " + uri);
            }
            return (T)item;
        }

        /// <summary>
        /// Sets the fields shared by all repository items and registers the item, replacing any
        /// earlier item with the same URI. Returns the item so callers can keep configuring it.
        /// </summary>
        private static T Add<T>(T item, JObject data) where T : RepositoryLocalObject
        {
            item.Title = (string)data["title"];
            item.ContextRepository = _publication;
            // Only an explicit "revisionDate" replaces the date the constructor set.
            if (data["revisionDate"] != null)
            {
                item.RevisionDate = (DateTime)data["revisionDate"];
            }
            Items[item.Id] = item;
            return item;
        }

        /// <summary>
        /// Returns the root element of an XML string, or null when the token is absent; malformed
        /// XML throws XmlException.
        /// </summary>
        private static XmlElement Xml(JToken xml)
        {
            if (xml == null)
            {
                return null;
            }
            XmlDocument document = new XmlDocument();
            document.LoadXml((string)xml);
            return document.DocumentElement;
        }

        /// <summary>Schemas, component templates, components, keywords and target groups; items first, then their links.</summary>
        private static void BuildItems(JObject input)
        {
            // Schemas and component templates are all registered before the second pass over
            // schemas. Embedded fields and region constraints can then refer to any schema or
            // template, wherever it appears in the input.
            foreach (JObject data in Array(input, "schemas"))
            {
                Add(new Schema(new TcmUri((string)data["id"])), data);
            }
            foreach (JObject data in Array(input, "componentTemplates"))
            {
                Add(new ComponentTemplate(new TcmUri((string)data["id"])) { IsRepositoryPublishable = (bool?)data["dynamic"] ?? false, AllowOnPage = (bool?)data["allowOnPage"] ?? true }, data);
            }
            foreach (JObject data in Array(input, "schemas"))
            {
                Schema schema = Get<Schema>(data["id"]);
                foreach (JToken field in data["fields"] as JArray ?? new JArray())
                {
                    // A plain string adds a field definition with that name; an object adds an
                    // embedded-schema field with its "name" and "schema".
                    schema.Fields.Add(field is JObject ? new EmbeddedSchemaFieldDefinition((string)field["name"], Get<Schema>(field["schema"])) : new ItemFieldDefinition((string)field));
                }
                // A region definition is created only when "allowed" or "minOccurs" is given;
                // "maxOccurs" alone adds none.
                if (data["allowed"] != null || data["minOccurs"] != null)
                {
                    schema.RegionDefinition = new RegionDefinition();
                    foreach (JObject allowed in Array(data, "allowed"))
                    {
                        schema.RegionDefinition.ComponentPresentationConstraints.Add(new TypeConstraint { BasedOnSchema = Get<Schema>(allowed["schema"]), BasedOnComponentTemplate = Get<ComponentTemplate>(allowed["template"]) });
                    }
                    // The occurrence constraint follows the type constraints, with MinOccurs 0 and
                    // MaxOccurs -1 when they are absent.
                    schema.RegionDefinition.ComponentPresentationConstraints.Add(new OccurrenceConstraint { MinOccurs = (int?)data["minOccurs"] ?? 0, MaxOccurs = (int?)data["maxOccurs"] ?? -1 });
                }
            }
            // Components come after all schemas because their schema references are resolved
            // through Get.
            foreach (JObject data in Array(input, "components"))
            {
                Add(new Component(new TcmUri((string)data["id"])) { Schema = Get<Schema>(data["schema"]), MetadataSchema = Get<Schema>(data["metadataSchema"]), Content = Xml(data["content"]), Metadata = Xml(data["metadata"]) }, data);
            }
            foreach (JObject data in Array(input, "keywords"))
            {
                Add(new Keyword(new TcmUri((string)data["id"])), data);
            }
            foreach (JObject data in Array(input, "targetGroups"))
            {
                TargetGroup targetGroup = Add(new TargetGroup(new TcmUri((string)data["id"])), data);
                // Only a true "contextExpression" marks the group, by saving a bare
                // TargetGroupExtension element under the extension's application ID.
                if ((bool?)data["contextExpression"] == true)
                {
                    targetGroup.SaveApplicationData(new ApplicationData(TargetGroupExtensions.TargetGroupExtensionApplicationId, Encoding.UTF8.GetBytes("<TargetGroupExtension/>")));
                }
            }
            // Conditions are added in a second pass so that a target group condition can name any
            // group in the list, including one listed later.
            foreach (JObject data in Array(input, "targetGroups"))
            {
                TargetGroup targetGroup = Get<TargetGroup>(data["id"]);
                foreach (JObject condition in Array(data, "conditions"))
                {
                    targetGroup.Conditions.Add(BuildCondition(condition));
                }
            }
        }

        /// <summary>{"targetGroup": uri} or {"trackingKey": keyword uri, "operator", "value"} or {"characteristic": name, "operator", "value"}; each may have "negate".</summary>
        private static Condition BuildCondition(JObject data)
        {
            Condition condition;
            // The keys are tried in order: "trackingKey" wins over "characteristic", and anything
            // else is read as a target group condition.
            if (data["trackingKey"] != null)
            {
                // Enum.Parse is case-sensitive here, so an operator name that does not match
                // exactly throws ArgumentException; the value is read as a double.
                condition = new TrackingKeyCondition { Keyword = Get<Keyword>(data["trackingKey"]), Operator = (NumericalConditionOperator)Enum.Parse(typeof(NumericalConditionOperator), (string)data["operator"]), Value = (double)data["value"] };
            }
            else if (data["characteristic"] != null)
            {
                // The value keeps its JSON type; for example, 30 is stored as a long and "adult"
                // as a string.
                condition = new CustomerCharacteristicCondition { Name = (string)data["characteristic"], Operator = (ConditionOperator)Enum.Parse(typeof(ConditionOperator), (string)data["operator"]), Value = ((JValue)data["value"]).Value };
            }
            else
            {
                // With no "targetGroup" key, Get returns null and the condition refers to no
                // group.
                condition = new TargetGroupCondition(Get<TargetGroup>(data["targetGroup"]));
            }
            condition.Negate = (bool?)data["negate"] ?? false;
            return condition;
        }

        private static Page BuildPage(JObject data)
        {
            Page page = Add(new Page(new TcmUri((string)data["id"])), data);
            JObject pageTemplate = (JObject)data["pageTemplate"];
            // "pageTemplate" is a nested object with its own "id"; the page template is registered
            // as an item like the page.
            page.PageTemplate = Add(new PageTemplate(new TcmUri((string)pageTemplate["id"])), pageTemplate);
            page.RegionSchema = Get<Schema>(data["regionSchema"]);
            foreach (JObject presentation in Array(data, "componentPresentations"))
            {
                ComponentPresentation componentPresentation = new ComponentPresentation(Get<Component>(presentation["component"]), Get<ComponentTemplate>(presentation["componentTemplate"]));
                foreach (JObject condition in Array(presentation, "conditions"))
                {
                    // Presentation conditions accept only the target group form; the other forms
                    // fail this cast with InvalidCastException.
                    componentPresentation.Conditions.Add((TargetGroupCondition)BuildCondition(condition));
                }
                page.ComponentPresentations.Add(componentPresentation);
            }
            AddRegions(page.Regions, data);
            return page;
        }

        /// <summary>
        /// Recurses before adding each region, so nested "regions" arrays become child regions to
        /// any depth.
        /// </summary>
        private static void AddRegions(IList<IRegion> regions, JObject data)
        {
            foreach (JObject regionData in Array(data, "regions"))
            {
                Region region = new Region((string)regionData["name"], Get<Schema>(regionData["schema"]));
                AddRegions(region.Regions, regionData);
                regions.Add(region);
            }
        }

        /// <summary>{"id", "businessProcessType": title (a Topology Manager target type), "previewCapable", "siteEdit": SiteEdit application data XML}; absent: a preview.</summary>
        private static PublicationTarget BuildTarget(JObject data)
        {
            if (data == null)
            {
                return null;
            }
            // The target defaults to tcm:0-1-65537 and always gets a single target type,
            // tcm:0-1-65538.
            PublicationTarget target = new PublicationTarget(new TcmUri((string)data["id"] ?? "tcm:0-1-65537")) { Title = (string)data["title"] };
            target.TargetTypes.Add(new TargetType(new TcmUri("tcm:0-1-65538"))
            {
                BusinessProcessType = data["businessProcessType"] == null ? null : new BusinessProcessType(),
                PreviewCapable = (bool?)data["previewCapable"] ?? false
            });
            // The "siteEdit" string is stored as UTF-8 bytes under the "SiteEdit" application ID.
            if (data["siteEdit"] != null)
            {
                target.SaveApplicationData(new ApplicationData("SiteEdit", Encoding.UTF8.GetBytes((string)data["siteEdit"])));
            }
            return target;
        }
    }
}
