using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Tridion.ContentManager;
using Tridion.ContentManager.CommunicationManagement;
using Tridion.ContentManager.ContentManagement;
using Tridion.ContentManager.ContentManagement.Fields;
using Tridion.ContentManager.Templating.Assembly;
using Tridion.ContentManager.Templating;
using Tridion.ContentManager.Publishing;
using Tridion.Logging;

namespace Tridion.SiteEdit.Templating
{
    /// <summary>
    /// Tridion Sites Template Building Block Assembly for automagically
    /// enabling the required UI markup for in-line editing.
    /// </summary>
    [TcmTemplateTitle("Enable inline editing for content")]
    [TcmTemplateParameterSchema("resource:Tridion.SiteEdit.Templating.ParameterSchemas.EnableInlineEditingUI.xsd",
                                "EnableInlineEditingUI.html")]
    public class EnableInlineEditingUI : ITemplate
    {
        private Engine _engine;
        private Package _package;
        private string _htmlTag;

        private static readonly TemplatingLogger _log = TemplatingLogger.GetLogger(typeof(EnableInlineEditingUI));

        /// <summary>
        /// Default Constructor
        /// </summary>
        public EnableInlineEditingUI()
        {
        }

        /// <summary>
        /// The parser only calls TagHandler for these names, so each name here needs a matching
        /// case in TagHandler.
        /// </summary>
        private static readonly string[] RelevantTcdlTags = new string[]
        {
            "Field",
            "FieldValue",
            "ComponentField",
            "SiteEditComponentTitle"
        };

        /// <summary>
        /// Call this template building block to initialise the in-line editing components.
        /// </summary>
        public void Transform(Engine engine, Package package)
        {
            using (Tracer.GetTracer().StartTrace(engine, package))
            {
                PublishingContext publishContext = engine.PublishingContext;

                // Nothing is changed unless the publishing target has XPM enabled.
                if (Utils.IsPublishTargetXPMEnabled(publishContext))
                {
                    // This building block rewrites the Output item, so it must run after the item
                    // has been created and fails otherwise.
                    Item output = package.GetByName(ContentManager.Templating.Package.OutputName);
                    if (output == null)
                    {
                        throw new Exception(string.Format("\"{0}\" item is not found in the package. Make sure this " +
                                                          "Template Building Block is executed after \"{0}\" has been created.",
                                                          ContentManager.Templating.Package.OutputName));
                    }

                    // These fields are set on each Transform call and read by the tag handler
                    // callbacks during parser.Process.
                    _engine = engine;
                    _package = package;
                    _htmlTag = Utils.GetFieldHtmlTag(package);

                    TcdlParser parser = new TcdlParser(RelevantTcdlTags);
                    parser.Process(output, TagHandler);

                    // For anything that the parser does not catch, wrap the output up in a tag.
                    if (publishContext.ResolvedItem.IsComponentPresentation)
                    {
                        // This runs after the parser, so the Component Presentation wrapper
                        // encloses field markup that was already inserted.
                        ActivateSiteEditOnComponentPresentation(output);
                    }
                }
            }
        }
        /// <summary>
        /// Wrap the component presentation output up in a tag containing information about
        /// the component and its template.
        /// </summary>
        private void ActivateSiteEditOnComponentPresentation(Item item)
        {
            using (Tracer.GetTracer().StartTrace(item))
            {
                string htmlTag = Utils.GetComponentPresentationHtmlTag(_package);
                string fieldText = item.GetAsString();

                string componentMarkup = "";
                bool tridionComponent = false;
                Component component = _engine.PublishingContext.ResolvedItem.Item as Component;

                if (component != null)
                {
                    ComponentTemplate componentTemplate = _engine.PublishingContext.ResolvedItem.Template as ComponentTemplate;

                    if (componentTemplate != null)
                    {
                        string componentMarkup_Extra = "";
                        tridionComponent = true;

                        // Dynamic templates that are not allowed on a page and are rendered outside a Page are query based
                        IdentifiableObject page = _engine.PublishingContext.RenderContext.ContextItem as Page;
                        // Only a Component Template that is repository-publishable, not allowed on
                        // a page and rendered without a Page context is flagged as query based.
                        if (page == null && componentTemplate.IsRepositoryPublishable && !componentTemplate.AllowOnPage)
                        {
                            componentMarkup_Extra = ", \"IsQueryBased\": true";

                            _log.Debug(string.Format("ComponentTemplate \"{0}\" is a dynamic template not allowed on a page, setting IsQueryBased='true'.",
                                                     componentTemplate.Id));
                        }

                        // Doubled braces emit literal JSON braces. The dates are written without a
                        // time zone, for example "2020-01-31T14:05:00", and {5} is either empty or
                        // the IsQueryBased pair.
                        componentMarkup = string.Format("<!-- Start Component Presentation: {{\"ComponentID\" : \"{0}\", " +
                                                        "\"ComponentModified\" : \"{1}\", \"ComponentTemplateID\" : \"{2}\", " +
                                                        "\"ComponentTemplateModified\" : \"{3}\", \"IsRepositoryPublished\" : " +
                                                        "{4}{5} }} -->",
                                                        component.Id.GetVersionlessUri(),
                                                        component.RevisionDate.ToString("yyyy-MM-ddTHH:mm:ss"),
                                                        componentTemplate.Id.GetVersionlessUri(),
                                                        componentTemplate.RevisionDate.ToString("yyyy-MM-ddTHH:mm:ss"),
                                                        componentTemplate.IsRepositoryPublishable ? "true" : "false",
                                                        componentMarkup_Extra);

                        _log.Debug(string.Format("Generated SiteEdit markup for Component \"{0}\" and ComponentTemplate \"{1}\".",
                                                 component.Id, componentTemplate.Id));
                    }
                    else
                    {
                        _log.Warning("Unable to access Component Template.");
                    }
                }
                else
                {
                    _log.Warning("Unable to access Component.");
                }

                if (tridionComponent)
                {
                    // The output is wrapped only when both the Component and its Component
                    // Template were resolved. Otherwise it is left unchanged apart from any field
                    // markup.
                    item.SetAsString(String.Format("<{0}>{1}{2}</{0}>", htmlTag, componentMarkup, fieldText));
                }
            }
        }

        /// <summary>
        /// Handle a TCDL tag. This handler will only be executed for tags that we are interested in.
        /// </summary>
        /// <param name="tag">TCDL tag to be processed.</param>
        private void TagHandler(ITcdlTag tag)
        {
            using (Tracer.GetTracer().StartTrace(tag))
            {
                // Names without a case are ignored.
                switch (tag.Name)
                {
                    case "Field":
                        ProcessFieldMarkerTag(tag);
                        break;

                    case "FieldValue":
                        ProcessFieldValueMarkerTag(tag);
                        break;

                    case "ComponentField":
                        ProcessComponentFieldTag(tag);
                        break;

                    case "SiteEditComponentTitle":
                        ProcessComponentTitleTag(tag);
                        break;
                }
            }
        }

        /// <summary>
        /// Process the field marker tag.
        /// </summary>
        /// <remarks>
        /// We can safely ignore this.
        /// </remarks>
        /// <param name="tag">Tag to process.</param>
        private void ProcessFieldMarkerTag(ITcdlTag tag)
        {
            using (Tracer.GetTracer().StartTrace(tag))
            {
                _log.Debug("Processing field marker.");
            }
        }

        /// <summary>
        /// Process the field value marker tag.
        /// </summary>
        /// <param name="tag">Tag to process.</param>
        private void ProcessFieldValueMarkerTag(ITcdlTag tag)
        {
            using (Tracer.GetTracer().StartTrace(tag))
            {
                // This tag needs to be processed only once because subsequent calls to Process() will result in
                // multiple wrapper tags for the field.
                _log.Debug("Processing field value marker.");
                // Marks the tag so that a later Process() pass over the same tag does not wrap the
                // field a second time.
                if (!tag.Attributes.ContainsKey("SiteEditProcessed"))
                {
                    tag.Attributes.Add("SiteEditProcessed", "true");

                    // Retrieve the parent field marker tag. This will have the XPath information that we need
                    // to make the edited field inline-editable.
                    ITcdlTag parentTag = tag.Parent;
                    if (parentTag != null)
                    {
                        // The XPath comes from the enclosing Field tag, which is itself left
                        // untouched by ProcessFieldMarkerTag.
                        string xPath = Utils.GetAttributeValue(parentTag.Attributes, "xPath", null);
                        if (xPath != null)
                        {
                            UpdateTcdlTagWithMarkup(ref tag, xPath);
                        }
                        else
                        {
                            _log.Warning("Could not determine Component for SiteEdit field.");
                        }
                    }
                    else
                    {
                        _log.Warning("Could not determine Field for field value");
                    }
                }
            }
        }

        /// <summary>
        /// Process the component title tag.
        /// </summary>
        /// <param name="tag">Tag to process.</param>
        private void ProcessComponentTitleTag(ITcdlTag tag)
        {
            using (Tracer.GetTracer().StartTrace(tag))
            {
                _log.Debug("Processing component title field.");
                tag.Text = string.Format("<{0}><!-- Start Component Title Field -->{1}</{0}>", _htmlTag, tag.InnerText);
            }
        }

        /// <summary>
        /// Process a ComponentField tag.
        /// </summary>
        /// <param name="tag">Tag to process</param>
        private void ProcessComponentFieldTag(ITcdlTag tag)
        {
            using (Tracer.GetTracer().StartTrace(tag))
            {
                // This tag needs to be processed only once because subsequent calls to Process() will result in
                // multiple wrapper tags for the field.
                if (!tag.Attributes.ContainsKey("SiteEditProcessed"))
                {
                    // Marked before any lookup, so a tag whose XPath could not be resolved is also
                    // never retried.
                    tag.Attributes.Add("SiteEditProcessed", "true");

                    // Find the component ID
                    TcmUri componentUri = null;
                    ITcdlTag parentTag = tag.Parent;
                    // Walks up to the nearest enclosing ComponentPresentation tag. Its
                    // componentURI identifies the Component whose field is rendered, which may
                    // differ from the item being published.
                    while (parentTag != null)
                    {
                        if ("ComponentPresentation".Equals(parentTag.Name))
                        {
                            componentUri = parentTag.GetAttributeAsTcmUri("componentURI");
                            break;
                        }
                        parentTag = parentTag.Parent;
                    }
                    if (componentUri == null)
                    {
                        // With no enclosing ComponentPresentation, the published item itself is
                        // used. If that item is not a Component, DetermineXPathForField returns
                        // null and only a warning is logged.
                        componentUri = _engine.PublishingContext.ResolvedItem.Item.Id;
                    }

                    if (componentUri != null)
                    {
                        // Find the field for this component field
                        string fieldName = Utils.GetAttributeValue(tag.Attributes, "name", "");

                        _log.Debug("Processing field \"" + fieldName + "\"");
                        string fieldXPath = DetermineXPathForField(componentUri, fieldName);
                        if (fieldXPath != null)
                        {
                            UpdateTcdlTagWithMarkup(ref tag, fieldXPath);
                        }
                        else
                        {
                            _log.Warning("Could not determine xpath for field '" + fieldName + "'");
                        }
                    }
                    else
                    {
                        _log.Warning("Could not determine Component for SiteEdit field.");
                    }
                }
            }
        }
  
        /// <summary>
        /// Wrap the value for a particular field with the relevant markup for in-line editing.
        /// </summary>
        /// <param name="tag">Tag, the value for which is to be marked up.</param>
        /// <param name="fieldXPath">XPath for that tag.</param>
        private void UpdateTcdlTagWithMarkup(ref ITcdlTag tag, string fieldXPath)
        {
            using (Tracer.GetTracer().StartTrace(tag, fieldXPath))
            {
                // The TCDL "index" attribute is zero-based while XPath positions start at 1, so an
                // index of "2" becomes "[3]" and a missing index gives "[1]". A non-numeric value
                // makes Convert.ToInt32 throw.
                int nodeIndex = 1 + Convert.ToInt32(Utils.GetAttributeValue(tag.Attributes, "index", "0"));
                // The XPath is placed inside an HTML comment, so it is escaped for that context.
                string escapedXPath = Utils.EscapeForHtmlComment(fieldXPath + "[" + nodeIndex + "]");

                // A "tag" attribute on the TCDL tag overrides the configured wrapper element.
                string tagName = Utils.GetAttributeValue(tag.Attributes, "tag", _htmlTag);
                tag.Text = string.Format("<{0}><!-- Start Component Field: {{\"XPath\":\"{1}\"}} -->{2}</{0}>", tagName, escapedXPath, tag.Text);
            }
        }

        private string DetermineXPathForField(TcmUri componentUri, string fieldName)
        {
            using (Tracer.GetTracer().StartTrace(componentUri, fieldName))
            {
                string xPath = null;

                Component component = _engine.GetObject(componentUri) as Component;
                if (component != null)
                {
                    string firstPart = SourceUtilities.GetFirstQualifiedName(fieldName);
                    // Prefer fields over metadata when not qualified
                    // If fieldName is qualified, remove the qualifier
                    bool fieldsSchema, metadataSchema;
                    // The "metadata" qualifier is matched ignoring case, while "Fields" must match
                    // exactly. Any other first part is treated as unqualified and both schemas are
                    // searched.
                    if (firstPart != null && firstPart.Equals("metadata", StringComparison.InvariantCultureIgnoreCase))
                    {
                        // Metadata qualifier was used
                        fieldsSchema = false;
                        metadataSchema = true;

                        // Strips the qualifier, so "metadata.author" becomes "author". Without a
                        // dot, IndexOf returns -1 and the whole name is kept.
                        fieldName = fieldName.Substring(fieldName.IndexOf('.') + 1);
                    }
                    else if (firstPart != null && firstPart.Equals("Fields"))
                    {
                        // Fields qualifier was used
                        fieldsSchema = true;
                        metadataSchema = false;

                        fieldName = fieldName.Substring(fieldName.IndexOf('.') + 1);
                    }
                    else
                    {
                        // Not qualified; search both schemas
                        fieldsSchema = true;
                        metadataSchema = true;
                    }

                    // Each dot-separated part descends one level of embedded schema, so
                    // "address.street" becomes ["address", "street"]. Split always returns at
                    // least one element, so parts[0] exists.
                    string[] parts = fieldName.Split(new char[] {'.'});
                    if (fieldsSchema && component.Content != null)
                    {
                        // Search in Content part
                        xPath = FindItemFieldXPath(parts, 0, new ItemFields(component.Content, component.Schema));
                        if (xPath != null)
                        {
                            // Prefixes the root element of the content XML, giving for example
                            // "tcm:Content/custom:Article/custom:address/custom:street".
                            xPath = "tcm:Content/custom:" + component.Content.LocalName + "/" + xPath;
                        }
                    }
                    // Metadata is only searched when the content lookup found nothing, so a
                    // content field wins over a metadata field of the same name.
                    if (xPath == null && metadataSchema && component.Metadata != null)
                    {
                        // Search in Metadata part
                        xPath = FindItemFieldXPath(parts, 0, new ItemFields(component.Metadata, component.MetadataSchema));
                        if (xPath != null)
                        {
                            xPath = "tcm:Metadata/custom:" + component.Metadata.LocalName + "/" + xPath;
                        }
                    }

                    if (xPath == null)
                    {
                        _log.Warning(String.Format("Unable to determine the definition for field \"{0}\".", fieldName));
                    }
                }

                return xPath;
            }
        }

        /// <summary>
        /// Matches only a name followed by a single trailing "[digits]" suffix. Anything else, such
        /// as "a[1][2]", fails to match and is looked up verbatim as a field name.
        /// </summary>
        private static readonly Regex _partRegex = new Regex(@"^([^\[]+)(\[(\d+)\])$", RegexOptions.Compiled);

        /// <summary>
        /// Find the XPath for a particular (possibly embedded or multi-valued) field.
        /// </summary>
        /// <remarks>Recursive.</remarks>
        /// <param name="parts">List of field names to navigate (one per level of embedded schema).</param>
        /// <param name="currentIndex">Index for the field currently being examined.</param>
        /// <param name="fields">Collection of fields to search in for part[currentIndex].</param>
        /// <returns>XPath, or null if the field could not be found in the fields collection.</returns>
        private static string FindItemFieldXPath(string[] parts, int currentIndex, ItemFields fields)
        {
            using (Tracer.GetTracer().StartTrace(parts, currentIndex, fields))
            {
                string xPath = null;

                string part = parts[currentIndex];
                int nodeIndex = -1;
                // Check to see if this part includes a node index in which case the index and
                // the part name must be stripped out and stored in their own vars.
                Match match = _partRegex.Match(part);
                if (match.Success)
                {
                    part = match.Groups[1].Value;
                    // A part such as "links[0]" is split into the name "links" and XPath position
                    // 1. Without a suffix, nodeIndex stays -1 and no position predicate is
                    // emitted.
                    nodeIndex = 1 + Convert.ToInt32(match.Groups[3].Value);
                }

                // An unknown field name leaves xPath null, and the caller logs a warning.
                if (fields.Contains(part))
                {
                    ItemField field = fields[part];
                    // When possible, we want to make sure to retrieve the same node we retrieved when constructing
                    // our output. Otherwise we might not find any content for the "active" node, and thus no actual
                    // markup to wrap the SiteEdit markup around.
                    xPath = "custom:" + field.Name + (nodeIndex > 0 ? "[" + nodeIndex + "]" : "");

                    // Do another loop iteration if need be
                    if (parts.Length - 1 > currentIndex)
                    {
                        EmbeddedSchemaField esf = field as EmbeddedSchemaField;
                        if (esf != null)
                        {
                            // An embedded field with no value ends the path at this field without
                            // the deeper parts.
                            if (esf.Value != null)
                            {
                                xPath += "/" + FindItemFieldXPath(parts, currentIndex + 1, esf.Value);
                            }
                        }
                        else
                        {
                            _log.Warning(string.Format("Part \"{0}\" in qualified field name was expected to refer to an embedded schema.", part));
                        }
                    }
                }

                return xPath;
            }
        }
    }
}
