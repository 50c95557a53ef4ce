// The template building blocks of 014 and 017, each run through Transform on a package built as the templating
// engine builds it, against the Content Manager stand-ins in stubs/ContentManager.
using System;
using System.Collections.Generic;
using System.Text;
using System.Xml;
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
using Tridion.Extensions.ContextExpressions.Templates;
using Tridion.SiteEdit.Templating;
using Tridion.TopologyManager.Client;
using Xunit;

namespace Backend.Tests.Templating
{
    /// <summary>
    /// Runs the targeting and Experience Manager building blocks through Transform, on a package
    /// shaped like the templating engine's: the rendered item plus an Output string. The
    /// constructor builds one publication's items (schemas, an article, a teaser and a page with
    /// two presentations) and records each one through Add. Run hands all of them to a new Engine,
    /// runs one template and returns the rewritten Output. xUnit creates a new instance for every
    /// test, so conditions and flags that a test adds do not carry over to the next test.
    /// </summary>
    public class TemplateBuildingBlockTests
    {
        /// <summary>
        /// Written to TRIDION_CM_ENVIRONMENT_ID by the static constructor; the EnableUI test uses
        /// it to pick the matching entry out of the topology environment store.
        /// </summary>
        private const string CmEnvironmentId = "CM-Test";
        /// <summary>
        /// Revision date of every item; it appears in the markers as 2024-01-02T03:04:05.
        /// </summary>
        private static readonly DateTime Modified = new DateTime(2024, 1, 2, 3, 4, 5);

        private readonly Publication _publication = new Publication(new TcmUri("tcm:0-1-1"));
        private readonly ComponentTemplate _componentTemplate;
        private readonly Schema _schema, _metadataSchema;
        private readonly Component _article, _teaser;
        private readonly Page _page;
        /// <summary>
        /// Every item made through Add, passed to each Engine that Run creates.
        /// </summary>
        private readonly List<IdentifiableObject> _objects = new List<IdentifiableObject>();

        /// <summary>
        /// Runs once, before the first test of the class. The variable applies to the whole
        /// process, so the building blocks see it when they run.
        /// </summary>
        static TemplateBuildingBlockTests()
        {
            // The CM sets the environment id of the machine for the templating process.
            Environment.SetEnvironmentVariable("TRIDION_CM_ENVIRONMENT_ID", CmEnvironmentId);
        }

        public TemplateBuildingBlockTests()
        {
            // Both presentations use this component template; the inline editing test switches on
            // its repository publishing.
            _componentTemplate = Add(new ComponentTemplate(new TcmUri("tcm:1-30-32")) { RevisionDate = Modified });
            Schema address = Add(new Schema(new TcmUri("tcm:1-22-8")));
            address.Fields.Add(new ItemFieldDefinition("street"));
            _schema = Add(new Schema(new TcmUri("tcm:1-20-8")));
            _schema.Fields.Add(new ItemFieldDefinition("title"));
            // The embedded schema field is what gives the address.street field its nested XPath
            // custom:address/custom:street.
            _schema.Fields.Add(new EmbeddedSchemaFieldDefinition("address", address));
            _metadataSchema = Add(new Schema(new TcmUri("tcm:1-21-8")));
            _metadataSchema.Fields.Add(new ItemFieldDefinition("author"));
            _article = Add(new Component(new TcmUri("tcm:1-40")) { Schema = _schema, MetadataSchema = _metadataSchema, RevisionDate = Modified,
                Content = Xml("<Article xmlns='uuid:a'><title>Hello</title><address><street>Main St</street></address></Article>"),
                Metadata = Xml("<Metadata xmlns='uuid:a'><author>Ann</author></Metadata>") });
            // The teaser has no content or metadata; it only fills the second presentation on the
            // page.
            _teaser = Add(new Component(new TcmUri("tcm:1-41")) { Schema = _schema, RevisionDate = Modified });
            // The page template also goes through Add, so it gets the context repository and is in
            // the engine's list as well.
            _page = Add(new Page(new TcmUri("tcm:1-10-64")) { RevisionDate = Modified, PageTemplate = Add(new PageTemplate(new TcmUri("tcm:1-11-128")) { RevisionDate = Modified }) });
            // The order matters: presentation 0 is the article (A) and presentation 1 is the
            // teaser (B), as in TwoPresentations.
            _page.ComponentPresentations.Add(new ComponentPresentation(_article, _componentTemplate));
            _page.ComponentPresentations.Add(new ComponentPresentation(_teaser, _componentTemplate));
        }

        /// <summary>
        /// Sets the context repository and records the item. Every item passed in must be a
        /// RepositoryLocalObject; for any other, the as cast yields null and the assignment throws.
        /// </summary>
        private T Add<T>(T item) where T : IdentifiableObject
        {
            (item as RepositoryLocalObject).ContextRepository = _publication;
            _objects.Add(item);
            return item;
        }

        /// <summary>
        /// Returns only the root element of a newly parsed document.
        /// </summary>
        private static XmlElement Xml(string xml)
        {
            XmlDocument document = new XmlDocument();
            document.LoadXml(xml);
            return document.DocumentElement;
        }

        /// <summary>
        /// A target with one preview-capable target type that has a business process type; the
        /// Experience Manager tests that expect markup run against it.
        /// </summary>
        private static PublicationTarget XpmTarget()
        {
            PublicationTarget target = new PublicationTarget(new TcmUri("tcm:0-3-65537"));
            target.TargetTypes.Add(new TargetType(new TcmUri("tcm:0-4-65538")) { BusinessProcessType = new BusinessProcessType(), PreviewCapable = true });
            return target;
        }

        /// <summary>Runs the building block the way the engine does: the rendered item and the output in the package.</summary>
        private string Run(ITemplate template, string output, PublicationTarget target, ResolvedItem resolvedItem = null, Action<Engine, Package> setUp = null)
        {
            // With no item given, the page is rendered with its own page template, and "Page" is
            // pushed as the item's name. A component pushes "Component", and then RenderContext
            // gets null because the cast to Page fails.
            resolvedItem = resolvedItem ?? new ResolvedItem(_page, _page.PageTemplate);
            Engine engine = new Engine(new PublishingContext(resolvedItem, target, new RenderContext(resolvedItem.Item as Page)), _objects);
            Package package = new Package(engine);
            package.PushItem(resolvedItem.Item is Page ? "Page" : "Component", package.CreateTridionItem(resolvedItem.Item is Page ? ContentType.Page : ContentType.Component, resolvedItem.Item));
            package.PushItem(Package.OutputName, package.CreateStringItem(ContentType.Html, output));
            // Runs after the item and Output are in the package but before Transform, so a test
            // can set engine flags such as limited preview, or push extra items such as
            // SiteEditURL.
            if (setUp != null)
            {
                setUp(engine, package);
            }
            // The template rewrites the Output item in place, so the result is read back from the
            // package by name.
            template.Transform(engine, package);
            return package.GetByName(Package.OutputName).GetAsString();
        }

        /// <summary>
        /// One static presentation for each of the page's presentations, in the same order, with
        /// the component and template URIs of the page.
        /// </summary>
        private const string TwoPresentations =
            "<body><tcdl:ComponentPresentation type=\"Static\" componentURI=\"tcm:1-40\" templateURI=\"tcm:1-30-32\">A</tcdl:ComponentPresentation>" +
            "<tcdl:ComponentPresentation type=\"Static\" componentURI=\"tcm:1-41\" templateURI=\"tcm:1-30-32\">B</tcdl:ComponentPresentation></body>";

        /// <summary>
        /// With contextExpression set, the group stores the extension application data that makes
        /// it a context-expression group. Without it, the group stays classic, and its own
        /// conditions are written out as tcdl:Conditions.
        /// </summary>
        private TargetGroup TargetGroup(string uri, string title, bool contextExpression)
        {
            TargetGroup targetGroup = Add(new TargetGroup(new TcmUri(uri)) { Title = title });
            if (contextExpression)
            {
                targetGroup.SaveApplicationData(new ApplicationData(TargetGroupExtensions.TargetGroupExtensionApplicationId, Encoding.UTF8.GetBytes("<TargetGroupExtension/>")));
            }
            return targetGroup;
        }

        [Fact]
        public void TargetGroupPersonalization_WrapsOnlyTheConditionedPresentationInAContextExpression()
        {
            _page.ComponentPresentations[0].Conditions.Add(new TargetGroupCondition(TargetGroup("tcm:1-50-256", "Adults", true)));
            _page.ComponentPresentations[0].Conditions.Add(new TargetGroupCondition(TargetGroup("tcm:1-51-256", "Kids", true)) { Negate = true });

            // A null target is enough here; the personalization output does not depend on the
            // target.
            string output = Run(new TargetGroupPersonalizationTemplate(), TwoPresentations, null);

            // Only presentation A has conditions, so only A is wrapped. Adults is plain and Kids
            // is negated, which gives "(Adults) and not (Kids)".
            Assert.Equal("<body><tcdl:if expression=\"(Adults) and not (Kids)\"><tcdl:ComponentPresentation type=\"Static\" componentURI=\"tcm:1-40\" templateURI=\"tcm:1-30-32\">A</tcdl:ComponentPresentation></tcdl:if>" +
                "<tcdl:ComponentPresentation type=\"Static\" componentURI=\"tcm:1-41\" templateURI=\"tcm:1-30-32\">B</tcdl:ComponentPresentation></body>", output);
        }

        [Fact]
        public void TargetGroupPersonalization_WritesTheConditionsOfAClassicTargetGroup()
        {
            TargetGroup sporty = TargetGroup("tcm:1-52-256", "Sporty & young", false);
            // Greater-than is written as the encoded "&gt;", and the keyword's title Sports
            // becomes the condition name.
            sporty.Conditions.Add(new TrackingKeyCondition { Keyword = Add(new Keyword(new TcmUri("tcm:1-60-1024")) { Title = "Sports" }), Operator = NumericalConditionOperator.GreaterThan, Value = 2 });
            sporty.Conditions.Add(new CustomerCharacteristicCondition { Name = "Country", Operator = ConditionOperator.Equals, Value = "NL", Negate = true });
            // A nested classic group becomes a nested AND Conditions with negate="true"; it has no
            // children because Young has no conditions.
            sporty.Conditions.Add(new TargetGroupCondition(TargetGroup("tcm:1-53-256", "Young", false)) { Negate = true });
            _page.ComponentPresentations[1].Conditions.Add(new TargetGroupCondition(sporty));

            string output = Run(new TargetGroupPersonalizationTemplate(), TwoPresentations, null);

            // The classic group leaves A untouched and wraps B in tcdl:TargetGroup. An outer OR
            // holds one AND per group. The & in the title is encoded, and the expected text
            // includes the \r\n line breaks.
            Assert.StartsWith("<body><tcdl:ComponentPresentation type=\"Static\" componentURI=\"tcm:1-40\" templateURI=\"tcm:1-30-32\">A</tcdl:ComponentPresentation><tcdl:TargetGroup>" +
                "<tcdl:Conditions operator=\"OR\" negate=\"false\">\r\n<tcdl:Conditions operator=\"AND\" negate=\"false\" targetGroupUri=\"tcm:1-52-256\" targetGroupTitle=\"Sporty &amp; young\">" +
                "<tcdl:Condition type=\"TrackingKey\" operator=\"&gt;\" negate=\"false\">\r\n<tcdl:Name>Sports</tcdl:Name>\r\n<tcdl:Value>2</tcdl:Value>\r\n</tcdl:Condition>" +
                "<tcdl:Condition type=\"CustomerCharacteristic\" operator=\"equals\" negate=\"true\">\r\n<tcdl:Name>Country</tcdl:Name>\r\n<tcdl:Value>NL</tcdl:Value>\r\n</tcdl:Condition>" +
                "<tcdl:Conditions operator=\"AND\" negate=\"true\" targetGroupUri=\"tcm:1-53-256\" targetGroupTitle=\"Young\"></tcdl:Conditions></tcdl:Conditions></tcdl:Conditions>" +
                "<tcdl:ComponentPresentation type=\"Static\" componentURI=\"tcm:1-41\"", output);
            Assert.EndsWith(">B</tcdl:ComponentPresentation></tcdl:TargetGroup></body>", output);
        }

        /// <summary>
        /// A condition of neither known type, used to reach the unknown-condition error.
        /// </summary>
        private class UnknownCondition : Condition
        {
        }

        [Fact]
        public void TargetGroupPersonalization_RejectsMixedOrUnknownConditionsAndSkipsLimitedPreviews()
        {
            _page.ComponentPresentations[0].Conditions.Add(new TargetGroupCondition(TargetGroup("tcm:1-50-256", "Adults", true)));
            // In limited preview the output stays as it was, even though A carries a
            // context-expression condition.
            Assert.Equal(TwoPresentations, Run(new TargetGroupPersonalizationTemplate(), TwoPresentations, null, setUp: (engine, package) => engine.IsInLimitedPreviewMode = true));

            TargetGroup classic = TargetGroup("tcm:1-52-256", "Classic", false);
            // A classic group next to the context-expression group on the same presentation must
            // be rejected.
            _page.ComponentPresentations[0].Conditions.Add(new TargetGroupCondition(classic));
            Assert.Equal(ErrorCode.CECannotHaveBothCETargetGroupAndNonCETargetGroupOnComponentPresentationError,
                Assert.Throws<ContextExpressionException>(() => Run(new TargetGroupPersonalizationTemplate(), TwoPresentations, null)).ErrorCode);

            // Removing the context-expression group leaves only the classic one, so the next error
            // comes from its unknown condition and not from the mix. The conditions added above
            // stay on the same objects through all three steps.
            _page.ComponentPresentations[0].Conditions.RemoveAt(0);
            classic.Conditions.Add(new UnknownCondition());
            Assert.Equal(ErrorCode.CEUnknownTargetGroupConditionTypeError,
                Assert.Throws<ContextExpressionException>(() => Run(new TargetGroupPersonalizationTemplate(), TwoPresentations, null)).ErrorCode);
        }

        /// <summary>
        /// A schema whose region definition allows one schema and bounds the number of
        /// presentations; these bounds show up as allowedComponentTypes, minOccurs and maxOccurs in
        /// the markers.
        /// </summary>
        private Schema RegionSchema(string uri, Schema allowedSchema, int minOccurs, int maxOccurs)
        {
            Schema schema = Add(new Schema(new TcmUri(uri)) { RegionDefinition = new RegionDefinition() });
            schema.RegionDefinition.ComponentPresentationConstraints.Add(new TypeConstraint { BasedOnSchema = allowedSchema });
            schema.RegionDefinition.ComponentPresentationConstraints.Add(new OccurrenceConstraint { MinOccurs = minOccurs, MaxOccurs = maxOccurs });
            return schema;
        }

        [Fact]
        public void EnableUI_AddsThePageSettingsRegionConstraintsAndTheBootstrapScriptOnce()
        {
            // The store is static and shared by all tests, so it is cleared first. The Other entry
            // comes first to show that the entry is chosen by environment id and not by its place
            // in the store.
            TopologyManagerClient.CmEnvironmentStore.Clear();
            TopologyManagerClient.CmEnvironmentStore.Add(new CmEnvironmentData { Id = "Other", WebsiteRootUrl = "http://127.0.0.1:82/" });
            TopologyManagerClient.CmEnvironmentStore.Add(new CmEnvironmentData { Id = CmEnvironmentId, WebsiteRootUrl = "http://127.0.0.1:81" });
            _page.RegionSchema = RegionSchema("tcm:1-70-8", _schema, 0, 3);
            Region main = new Region("Main", RegionSchema("tcm:1-71-8", null, 1, -1));
            main.Regions.Add(new Region("Side", RegionSchema("tcm:1-72-8", _schema, 0, 2)));
            _page.Regions.Add(main);

            // The region comment in the input names the path Main\Side. In the output it gets
            // Side's constraints, and its backslash is escaped.
            string output = Run(new EnableUI(), "<html><body><!-- Start Region: {title: \"Side\", path: \"Main\\Side\"} -->X</body></html>", XpmTarget());

            // The configured root has no trailing slash, and a slash still separates it from
            // WebUI. The page settings, with the page region schema's maxOccurs of 3, and the
            // script go just before </body>.
            Assert.Equal("<html><body><!-- Start Region: {title: \"Side\", path: \"Main\\\\Side\", allowedComponentTypes: [{schema: \"tcm:1-20-8\", template: \"*\"}], minOccurs: 0, maxOccurs: 2} -->X" +
                "<!-- Page Settings: {\"PageID\":\"tcm:1-10-64\",\"PageModified\":\"2024-01-02T03:04:05\",\"PageTemplateID\":\"tcm:1-11-128\",\"PageTemplateModified\":\"2024-01-02T03:04:05\"" +
                ", allowedComponentTypes: [{schema: \"tcm:1-20-8\", template: \"*\"}], minOccurs: 0, maxOccurs: 3} -->\n" +
                "<script type=\"text/javascript\" language=\"javascript\" defer=\"defer\" src=\"http://127.0.0.1:81/WebUI/Editors/SiteEdit/Views/Bootstrap/Bootstrap.aspx?mode=js\" id=\"tridion.siteedit\"></script>" +
                "</body></html>", output);
        }

        [Fact]
        public void EnableUI_FollowsThePublicationTargetsSiteEditSettings()
        {
            PublicationTarget target = new PublicationTarget(new TcmUri("tcm:0-3-65537"));
            // A target without SiteEdit application data or target types leaves the output
            // unchanged, marker included.
            Assert.Equal("<p/><!--SITE_EDIT_INIT-->", Run(new EnableUI(), "<p/><!--SITE_EDIT_INIT-->", target));

            target.SaveApplicationData(new ApplicationData("SiteEdit", Encoding.UTF8.GetBytes(
                "<configuration xmlns='http://www.sdltridion.com/2011/SiteEdit'><PublicationTarget><EnableSiteEdit>true</EnableSiteEdit></PublicationTarget></configuration>")));
            // With EnableSiteEdit set, the marker is replaced. The script URL is the SiteEditURL
            // package item followed by /Views/Bootstrap.
            string output = Run(new EnableUI(), "<p/><!--SITE_EDIT_INIT--><p/>", target, setUp: (engine, package) => package.PushItem("SiteEditURL", package.CreateStringItem(ContentType.Text, "http://127.0.0.1:81/SiteEdit")));

            // The page here has no region schema, so the page settings allow any schema and
            // template, with minOccurs 0 and no maxOccurs.
            Assert.Equal("<p/><!-- Page Settings: {\"PageID\":\"tcm:1-10-64\",\"PageModified\":\"2024-01-02T03:04:05\",\"PageTemplateID\":\"tcm:1-11-128\",\"PageTemplateModified\":\"2024-01-02T03:04:05\"" +
                ", allowedComponentTypes: [{schema: \"*\", template: \"*\"}], minOccurs: 0} -->\n<script type=\"text/javascript\" language=\"javascript\" defer=\"defer\" " +
                "src=\"http://127.0.0.1:81/SiteEdit/Views/Bootstrap/Bootstrap.aspx?mode=js\" id=\"tridion.siteedit\"></script><p/>", output);
        }

        [Fact]
        public void EnableInlineEditingUI_MarksUpTheFieldsAndADynamicPresentation()
        {
            // This produces "IsRepositoryPublished": true and "IsQueryBased": true in the
            // presentation marker.
            _componentTemplate.IsRepositoryPublishable = true;

            string output = Run(new EnableInlineEditingUI(),
                "<h1><tcdl:ComponentField name=\"title\" index=\"0\">Hello</tcdl:ComponentField></h1>" +
                "<tcdl:Field xPath=\"tcm:Content/custom:Article/custom:title\"><tcdl:FieldValue index=\"0\">Hello</tcdl:FieldValue></tcdl:Field>" +
                "<tcdl:SiteEditComponentTitle>Article</tcdl:SiteEditComponentTitle>",
                XpmTarget(), new ResolvedItem(_article, _componentTemplate));

            // Because the rendered item is a component, the whole output is wrapped in a component
            // presentation span. The 0-based index 0 becomes the XPath position [1]. Each handled
            // field gets SiteEditProcessed="true", and the title element becomes a title field
            // span.
            Assert.Equal("<span><!-- Start Component Presentation: {\"ComponentID\" : \"tcm:1-40\", \"ComponentModified\" : \"2024-01-02T03:04:05\", " +
                "\"ComponentTemplateID\" : \"tcm:1-30-32\", \"ComponentTemplateModified\" : \"2024-01-02T03:04:05\", \"IsRepositoryPublished\" : true, \"IsQueryBased\": true } -->" +
                "<h1><span><!-- Start Component Field: {\"XPath\":\"tcm:Content/custom:Article/custom:title[1]\"} -->" +
                "<tcdl:ComponentField name=\"title\" index=\"0\" SiteEditProcessed=\"true\">Hello</tcdl:ComponentField></span></h1>" +
                "<tcdl:Field xPath=\"tcm:Content/custom:Article/custom:title\"><span><!-- Start Component Field: {\"XPath\":\"tcm:Content/custom:Article/custom:title[1]\"} -->" +
                "<tcdl:FieldValue index=\"0\" SiteEditProcessed=\"true\">Hello</tcdl:FieldValue></span></tcdl:Field>" +
                "<span><!-- Start Component Title Field -->Article</span></span>", output);
        }

        [Fact]
        public void EnableInlineEditingUI_FindsEmbeddedAndMetadataFieldsOnceAndLeavesUnknownFields()
        {
            string page = "<tcdl:ComponentPresentation componentURI=\"tcm:1-40\" templateURI=\"tcm:1-30-32\">" +
                "<tcdl:ComponentField name=\"address.street\">Main St</tcdl:ComponentField><tcdl:ComponentField name=\"metadata.author\" tag=\"div\">Ann</tcdl:ComponentField>" +
                "<tcdl:ComponentField name=\"subtitle\">-</tcdl:ComponentField></tcdl:ComponentPresentation>";

            // The page itself is rendered, so each field belongs to the presentation whose
            // componentURI encloses it.
            string output = Run(new EnableInlineEditingUI(), page, XpmTarget());
            // Running the block again on its own output changes nothing, so fields that are
            // already marked are not wrapped twice.
            Assert.Equal(output, Run(new EnableInlineEditingUI(), output, XpmTarget()));

            // address.street resolves through the embedded schema. metadata.author resolves
            // through the metadata schema, and its tag attribute names the wrapping element.
            // subtitle is not in the schema, so it is only marked and not wrapped.
            Assert.Equal("<tcdl:ComponentPresentation componentURI=\"tcm:1-40\" templateURI=\"tcm:1-30-32\">" +
                "<span><!-- Start Component Field: {\"XPath\":\"tcm:Content/custom:Article/custom:address/custom:street[1]\"} -->" +
                "<tcdl:ComponentField name=\"address.street\" SiteEditProcessed=\"true\">Main St</tcdl:ComponentField></span>" +
                "<div><!-- Start Component Field: {\"XPath\":\"tcm:M\\etadata/custom:M\\etadata/custom:author[1]\"} -->" +
                "<tcdl:ComponentField name=\"metadata.author\" tag=\"div\" SiteEditProcessed=\"true\">Ann</tcdl:ComponentField></div>" +
                "<tcdl:ComponentField name=\"subtitle\" SiteEditProcessed=\"true\">-</tcdl:ComponentField></tcdl:ComponentPresentation>", output);
        }
    }
}
