/*
 * Renders a deck: an outer div that wraps an inner "_pages" div, which holds one div per DeckPage
 * child. Markup parsing accepts only DeckPage children. Literal text between tags is dropped, and
 * any other element throws. After the declared pages are built, extension configuration looked up
 * by the deck's ID and the page's type name can insert extra pages before a named page or at the
 * end, and can remove pages by ID. CreateInstanceFromDefinition builds such extension pages from
 * configuration XML. The JS/CSS hooks register their resources under the "deckpages" category.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Xml;
using Tridion.Web.UI.Core.Extensibility;
using Tridion.Web.UI.Core.Extensibility.Interfaces;
using Tridion.Web.UI.Extensions;
using System.Web;
using System.Web.UI;

namespace Tridion.Web.UI.Controls
{
    /// <summary>
    /// Deck Control
    /// </summary>
    [Description("Tridion CME Deck")]
    [ToolboxData("<{0}:Deck runat='server' ActivePage=''></{0}:Deck>")]
    [ParseChildren(typeof(DeckPage))]
    [Tridion.Web.UI.Core.Controls.ControlResources("GARLETOR.Web.UI.Core.Controls.Deck")]
    [Tridion.Web.UI.Core.Controls.ControlResourcesDependency(typeof(DeckPage))]
    public class Deck : TridionControl, IExtendableTridionControl
    {
        #region Private variables

        /// <summary>
        /// Returned as BaseClass, so "deck" is the base CSS class of the outer element.
        /// </summary>
        private const string baseName = "deck";
        private bool _enabled = true;
        /// <summary>
        /// An empty value means "no explicit choice", which makes the ActivePage getter fall back
        /// to the first page's ID.
        /// </summary>
        protected string _activePage = "";

        #endregion Private variables

        #region Overrides

        protected override string BaseClass
        {
            get { return baseName; }
        }

        protected override string TagName
        {
            get { return "div"; }
        }

        /// <summary>
        /// Only the getter is overridden and it always returns false, so the deck never reports
        /// view state as enabled.
        /// </summary>
        public override bool EnableViewState
        {
            get
            {
                return false;
            }
        }

        public bool Enabled
        {
            get
            {
                return this._enabled;
            }
            set
            {
                this._enabled = value;
            }
        }

        /// <summary>
        /// Returns the plain server ID, so the rendered ids (including "&lt;ID&gt;_pages") carry no
        /// naming-container prefix.
        /// </summary>
        public override string ClientID
        {
            get { return this.ID; }
        }

        [Browsable(true), Editor(typeof(DeckActivePageEditor), typeof(UITypeEditor)), PersistenceMode(PersistenceMode.Attribute)]
        public virtual string ActivePage
        {
            get
            {
                // Builds the children first, including pages added or removed by extensions, so
                // the fallback below sees the final page list.
                EnsureChildControls();
                // Example: ActivePage unset and the first child is a DeckPage with ID "general"
                // gives "general". If it was set to "x", "x" is returned whether or not such a
                // page exists.
                if (string.IsNullOrEmpty(_activePage) && Controls.Count > 0 && Controls[0] is DeckPage)
                {
                    return Controls[0].ID;
                }
                return _activePage;
            }
            set
            {
                _activePage = value;
            }
        }

        protected override void CreateChildControls()
        {
            // Runs first so that the declared pages exist before extensions insert pages relative
            // to them or remove them.
            base.CreateChildControls();
            ApplyExtensions();
        }

        protected virtual void ApplyExtensions()
        {
            // At design time no extension lookup is done, so only the declared pages appear.
            if (!DesignMode)
            {
                ExtensionContext context = new ExtensionContext(this, new System.Collections.Generic.Dictionary<string, object>());
                // The deck's ID and the runtime type name of the hosting page are passed in
                // UserData to the extension query.
                context.UserData.Add("forControl", ID);
                context.UserData.Add("forView", Page.GetType().Name);

                // Virtual, so a subclass can supply extensions from a different source.
                ExtensionInfo tabInfo = GetExtensionInfo(context);

                // Each extension control goes before the first child whose ID equals
                // InsertBeforeControlID, and otherwise at the end. Example: children [a, b], with
                // X before "b" and then Y before "z", gives [a, X, b, Y].
                tabInfo.ControlsToAdd.ForEach(extensionInfo =>
                {
                    bool added = false;

                    for (int i = 0; i < Controls.Count; i++)
                    {
                        // Every child needs a non-null ID here, because the comparison is called
                        // on it.
                        if (Controls[i].ID.CompareTo(extensionInfo.InsertBeforeControlID) == 0)
                        {
                            Controls.AddAt(i, extensionInfo.ExtensionControl);
                            added = true;
                            break;
                        }
                    }
                    if (!added)
                    {
                        Controls.Add(extensionInfo.ExtensionControl);
                    }
                }
                );

                // Takes a snapshot, because removing from Controls while enumerating it directly
                // would break the enumeration. The copy requires every child to be a
                // TridionControl.
                TridionControl[] controls = new TridionControl[Controls.Count];
                Controls.CopyTo(controls, 0);
                // Removal runs after insertion, so a control added by an extension whose ID is
                // also listed in ControlsToRemove ends up removed.
                Array.ForEach(controls, control =>
                    {
                        if (tabInfo.ControlsToRemove.Contains(control.ID))
                        {
                            Controls.Remove(control);
                        }
                    }
                );
            }
        }

        protected virtual ExtensionInfo GetExtensionInfo(ExtensionContext context)
        {
            return ExtensionManager.GetDeckExtensions(context);
        }

        #endregion Overrides

        #region Render methods

        protected override void Render(HtmlTextWriter writer)
        {
            writer.WriteBeginTag(TagName);
            RenderAttributes(writer);
            writer.Write(HtmlTextWriter.TagRightChar);
            writer.WriteLine();
            writer.Indent++;

            RenderChildren(writer);

            writer.Indent--;
            writer.WriteEndTag(TagName);
            writer.WriteLine();
        }

        /// <summary>
        /// Replaces the default child rendering with the wrapped pages container. DeckNavigator
        /// overrides this to write content before it.
        /// </summary>
        protected override void RenderChildren(HtmlTextWriter writer)
        {
            RenderPages(writer);
        }

        protected void RenderPages(HtmlTextWriter writer)
        {
            writer.WriteBeginTag(TagName);
            writer.WriteAttribute("id", this.ID + "_pages");
            // Example: ClassName "deck stack" gives class "body stack-calc". The check is a plain
            // substring match, so any class containing "stack" qualifies.
            writer.WriteAttribute("class", "body" + (this.ClassName.Contains("stack") ? " stack-calc" : string.Empty));
            writer.Write(HtmlTextWriter.TagRightChar);
            writer.WriteLine();
            writer.Indent++;

            RenderPagesCollection(writer);

            writer.Indent--;
            writer.WriteEndTag(TagName);
            writer.WriteLine();
        }

        protected virtual void RenderPagesCollection(HtmlTextWriter writer)
        {
            // Every child is treated as a page, in the same order that the insertions and removals
            // left.
            foreach (TridionControl control in Controls)
            {
                RenderPage(writer, control);
            }
        }

        protected virtual void RenderPage(HtmlTextWriter writer, TridionControl control)
        {
            DeckPage dp = control as DeckPage;
            writer.WriteBeginTag(TagName);
            writer.WriteAttribute("id", dp.ClientID);
            // Example: ClassName "page", active and not hidden, gives "page selected". Hidden and
            // active gives "page selected hidden".
            writer.WriteAttribute("class", string.Format("{0}{1}{2}", dp.ClassName, dp.IsActive ? " selected" : string.Empty, dp.IsHidden ? " hidden" : string.Empty));
            // The custom c: attributes are written only when non-empty. An extension page built
            // without ext:width therefore gets no c:width.
            if (!string.IsNullOrEmpty(dp.PageType))
            {
                writer.WriteAttribute("c:pageType", dp.PageType);
            }
            if (!string.IsNullOrEmpty(dp.Width))
            {
                writer.WriteAttribute("c:width", dp.Width);
            }
            if (!string.IsNullOrEmpty(dp.Label))
            {
                writer.WriteAttribute("c:label", dp.Label);
            }
            writer.Write(HtmlTextWriter.TagRightChar);
            writer.WriteLine();
            writer.Indent++;

            // The page's own content is written through a new HtmlTextWriter layered over the
            // current writer, inside the page div.
            dp.RenderControl(new HtmlTextWriter(writer));

            writer.Indent--;
            writer.WriteLine();
            writer.WriteEndTag(TagName);
            writer.WriteLine();
        }

        #endregion Render methods

        protected override void AddParsedSubObject(object obj)
        {
            // Only DeckPage elements become children. LiteralControls (whitespace and text between
            // tags) are ignored, and any other parsed object raises an HttpException naming its
            // type.
            if (obj is DeckPage)
            {
                Controls.Add((DeckPage)obj);
            }
            else if (!(obj is LiteralControl))
            {
                throw new HttpException(string.Format("Unexpected child element '{0}', 'Page' expected", obj.GetType().Name));
            }
        }

        /// <summary>
        /// Creates a new instance of the <see cref="Deck"/> class using the provided extensibility configuration XmlNode. 
        /// </summary>
        /// <param name="definition">An existing configuration node.</param>
        /// <returns>A new instance of the <see cref="Deck"/> class based on the parameterd provided.</returns>
        public IExtendedTridionControl CreateInstanceFromDefinition(XmlNode definition)
        {
            // The "name" attribute is passed through ResourceString to become the page Label, and
            // "assignid" becomes the page ID. The ext:control and ext:pagetype nodes must be
            // present, because their InnerText is read directly.
            string name = Tridion.Web.UI.Core.Utils.ResourceString(((XmlElement)definition).GetAttribute("name"));
            string assignid = ((XmlElement)definition).GetAttribute("assignid");
            string control = definition.SelectSingleNode("ext:control", Core.ConfigurationManager.NamespaceManager).InnerText.Trim();
            string pagetype = definition.SelectSingleNode("ext:pagetype", Core.ConfigurationManager.NamespaceManager).InnerText.Trim();
            // The width is optional and stays empty when ext:width is absent.
            string width = "";
            XmlNode pagewidth = definition.SelectSingleNode("ext:width", Core.ConfigurationManager.NamespaceManager);
            if (pagewidth != null)
            {
                width = pagewidth.InnerText.Trim();
            }
            return new DeckPage()
            {
                ID = assignid,
                Label = name,
                ExternalControl = control,
                PageType = pagetype,
                Width = width
            };
        }

        public virtual void AddJsResources(string editor, string view, System.Collections.Generic.Dictionary<string, Core.ICachedResource> resources)
        {
            // Resources are keyed by editor, view and this deck's ID, under the "deckpages"
            // category.
            Core.ExtensibilityUtils.AddJsResources(editor, view, ID, "deckpages", resources);
        }

        public virtual void AddCssResources(string editor, string view, System.Collections.Generic.Dictionary<string, Core.ICachedResource> resources)
        {
            Core.ExtensibilityUtils.AddCssResources(editor, view, ID, "deckpages", resources);
        }
    }
}
