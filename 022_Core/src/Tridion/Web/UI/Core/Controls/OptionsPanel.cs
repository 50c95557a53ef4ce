using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Xml;
using Tridion.Collections;
using Tridion.Web.UI.Core;
using Tridion.Web.UI.Core.Controls;
using Tridion.Web.UI.Core.Extensibility;
using Tridion.Web.UI.Core.Extensibility.Interfaces;
using Tridion.Web.UI.Core.Resources;

namespace Tridion.Web.UI.Controls
{
    //-------------------------------------------------------------
    // Server Control - OptionsPanel
    //-------------------------------------------------------------
    /// <summary>
    /// <para>The OptionsPanel control is a <see cref="Deck"/> control containing a set of options defined by <see cref="Option">Option</see></para>
    /// <para>The client version of this control is OptionsPanel</para>
    /// <para>Use an OptionsPanel control to specify the all the views available in the current Tridion view</para>
    /// <para>An option is a clickable item, e.g. a button, link etc.</para>
    /// <para>When an option is selected, the corresponding view is made visible in the panel.</para>
    /// <para>OptionsPanel can have extension controls, that is a <see cref="Option"/> control, embedded into it.</para>
    /// <para>OptionsPanel extensions defined outside of Option will be ignored</para>
    /// Example Usage:
    /// <code>
    /// &lt;tridion:optionspanel runat=&quot;server&quot;&gt;
    ///   &lt;tridion:option id=&quot;optionA&quot; label=&quot;some label&quot; viewurl=&quot;optionA.ascx&quot;/&gt;
    ///   &lt;tridion:option id=&quot;optionB&quot; label=&quot;some label&quot; viewurl=&quot;optionB.ascx&quot; /&gt;
    ///   &lt;tridion:option id=&quot;optionC&quot; label=&quot;some label&quot; viewurl=&quot;optionC.ascx&quot; /&gt;
    /// &lt;/tridion:optionspanel&gt;
    /// </code>
    /// </summary>
    /// <example>
    /// <code>
    /// &lt;tridion:optionspanel runat=&quot;server&quot;&gt;
    ///   &lt;tridion:option id=&quot;optionA&quot; label=&quot;some label&quot; viewurl=&quot;optionA.ascx&quot;/&gt;
    ///   &lt;tridion:option id=&quot;optionB&quot; label=&quot;some label&quot; viewurl=&quot;optionB.ascx&quot; /&gt;
    ///   &lt;tridion:option id=&quot;optionC&quot; label=&quot;some label&quot; viewurl=&quot;optionC.ascx&quot; /&gt;
    /// &lt;/tridion:optionspanel&gt;
    /// </code>
    /// </example> 

    [ParseChildren(typeof(Option))]
    [ControlResourcesDependency(typeof(Option), typeof(Deck))]
    [ControlResources("GARLETOR.Web.UI.Core.Controls.OptionsPanel")]
    public class OptionsPanel : TridionControl, IExtendableTridionControl
    {
        //-------------------------------------------------------------
        // Private Data Members
        //-------------------------------------------------------------
        private Set<Option> _options = new Set<Option>();
        /// <summary>
        /// Collects the options in Controls order for rendering the menu.
        /// </summary>
        private Deck _deck;

        #region Public Properties
        /// <summary>
        /// <para>Set the visible view in the options panel</para>
        /// </summary>
        public string SelectedOption
        {
            get;
            set;
        }

        /// <summary>
        /// Client class
        /// </summary>
        protected override string BaseClass { get { return "optionspanel"; } }
        #endregion

        //-------------------------------------------------------------
        // Create Controls
        //-------------------------------------------------------------

        protected override void CreateChildControls()
        {
            // Extensions are applied before the loop so added options get deck pages and removed
            // ones get none.
            base.CreateChildControls();

            ApplyExtensions();

            // Create Deck for storing content pages
            _deck = new Deck();
            _deck.Page = this.Page;
            _deck.ID = ID + "_deck";

            // Create pages to be displayed in the Deck
            foreach (Option op in Controls)
            {
                // Only entries of type Option get a deck page and the ID and URL checks. Other
                // types still go into _options and appear in the menu.
                if (op.Type == Option.OptionType.Option)
                {
                    if (String.IsNullOrEmpty(op.ID))
                    {
                        throw new HttpException("Missing ID attribute or it's empty for one of the Options in OptionsPanel control.");
                    }

                    if (String.IsNullOrEmpty(op.PageUrl))
                    {
                        throw new HttpException("Missing ViewUrl attribute or it's empty for one of the Options in OptionsPanel control.");
                    }

                    DeckPage page = new DeckPage();
                    // For example, option "optionA" gets page ID "optionA_page", which is also its
                    // client id.
                    page.ID = op.ID + "_page";
                    page.ExternalControl = op.PageUrl;
                    page.PageType = op.PageType;

                    if (!string.IsNullOrEmpty(op.SourceEditor))
                    {
                        page.SourceEditor = op.SourceEditor;
                    }

                    _deck.Controls.Add(page);

                    // Without a preset value, the first Option-typed entry becomes selected. A
                    // SelectedOption matching no ID leaves every option unselected.
                    if (string.IsNullOrEmpty(SelectedOption))
                    {
                        SelectedOption = op.ID;
                    }

                    op.IsSelected = string.Compare(SelectedOption, op.ID) == 0;                    
                }

                _options.Add(op);
            }

            // Add the Deck control as child control
            Controls.Add(_deck);
        }

        /// <param name="writer">Html writer</param>
        protected override void RenderChildren(HtmlTextWriter writer)
        {
            // ----- Menu Panel -----
            writer.WriteBeginTag("div");
            writer.WriteAttribute("class", "menupanel");
            writer.Write('>');
            RenderOptions(writer);
            writer.WriteEndTag("div");
            writer.WriteLine();

            // ----- Views Panel -----
            writer.WriteBeginTag("div");
            writer.WriteAttribute("class", "viewspanel");
            writer.Write('>');
            RenderViews(writer);
            writer.WriteEndTag("div");
            writer.WriteLine();
        }

        /// <param name="obj">extension object</param>
        protected override void AddParsedSubObject(object obj)
        {                        
            // Parse only Option extension controls
            if (obj is Option)
            {
                Controls.Add((Option)obj);
            }
            else if(!(obj is LiteralControl))
            {
                throw new HttpException(String.Format("Unexpected child element '{0}', 'Option' expected", obj.GetType().Name));
            }
        }

        /// <summary>
        /// Finds all available OptionPanel extensions and creates their instances
        /// </summary>
        protected virtual void ApplyExtensions()
        {
            // Skipped in design mode, where no extension lookup runs.
            if (!DesignMode)
            {
                ExtensionContext context = new ExtensionContext(this, new Dictionary<string, object>());
                context.UserData.Add("forControl", this.ID);
                // Extensions are matched by this control's ID and the page class name.
                context.UserData.Add("forView", Page.GetType().Name);

                ExtensionInfo info = ExtensionManager.GetOptionsPanelExtensions(context);
                // Add all extension controls
                info.ControlsToAdd.ForEach(extensionInfo =>
                {
                    // Each extension control is expected to be an Option; a different type makes
                    // option null on the next line.
                    Option option = extensionInfo.ExtensionControl as Option;

                    // prepend editor value to an extension view
                    if (option.PageUrl.StartsWith("~/"))
                    {
                        string editorName = Utils.GetEditorNameFromControl(extensionInfo.ExtensionControl);
                        string editorUrl = ConfigurationManager.GetEditorUrl(editorName);
                        option.PageUrl = option.PageUrl.Replace("~/", editorUrl);
                    }

                    // Add control before specified control
                    bool isAdded = false;
                    // Inserts before the first child whose ID equals InsertBeforeControlID. A null
                    // or unmatched target appends to the end, and extensions are placed in list
                    // order.
                    for (int i = 0; i < Controls.Count; i++)
                    {
                        if (Controls[i].ID != null && Controls[i].ID.CompareTo(extensionInfo.InsertBeforeControlID) == 0)
                        {
                            Controls.AddAt(i, option);
                            isAdded = true;
                            break;
                        }
                    }
                    // Otherwise add to the end of the panel
                    if (!isAdded)
                    {
                        Controls.Add(option);
                    }
                });

                // A snapshot array lets Remove run without altering the collection being iterated.
                // The copy requires every child to be a TridionControl. Removal applies to markup
                // options and extension options alike.
                TridionControl[] childControls = new TridionControl[Controls.Count];
                Controls.CopyTo(childControls, 0);
                Array.ForEach(childControls, control =>
                {
                    if (info.ControlsToRemove.Contains(control.ID))
                    {
                        Controls.Remove(control);
                    }
                });
            }
        }
        //-------------------------------------------------------------
        // Private Functions
        //-------------------------------------------------------------

        /// <param name="writer">Html Writer</param>
        private void RenderOptions(HtmlTextWriter writer)
        {
            // Render Options
            foreach (Option option in _options)
            {
                // Renders from _options rather than Controls, so the deck added later never
                // appears in the menu.
                option.RenderControl(writer);
            }
        }

        /// <param name="writer">Html Writer</param>
        private void RenderViews(HtmlTextWriter writer)
        {
            // Render Deck
            _deck.RenderControl(writer);
        }

        #region IExtendableTridionControl Members

        /// <param name="definition">Definition of the extension option</param>
        /// <returns>New option that is instance of the definition node</returns>
        public IExtendedTridionControl CreateInstanceFromDefinition(XmlNode definition)
        {
            // The definition must be an XmlElement. "name" is resolved as a resource string, and
            // "assignid" becomes the option ID.
            string label = Utils.ResourceString(((XmlElement)definition).GetAttribute("name"));
            string id = ((XmlElement)definition).GetAttribute("assignid");
            // ext:pageurl is required; without it SelectSingleNode returns null and reading
            // InnerText throws.
            string pageUrl = definition.SelectSingleNode("ext:pageurl", ConfigurationManager.NamespaceManager).InnerText.Trim();
            string pageType = string.Empty;
            {
                XmlNode node = definition.SelectSingleNode("ext:pagetype", ConfigurationManager.NamespaceManager);
                if (node != null)
                {
                    pageType = node.InnerText.Trim();
                }
            }
            string title = string.Empty;
            {
                XmlNode node = definition.SelectSingleNode("ext:title", ConfigurationManager.NamespaceManager);
                if (node != null)
                {
                    title = node.InnerText.Trim();
                }
            }
            // ext:type is optional and defaults to Option. It is parsed case-insensitively, and an
            // unknown name makes Enum.Parse throw.
            Option.OptionType type = Option.OptionType.Option;
            {
                XmlNode node = definition.SelectSingleNode("ext:type", ConfigurationManager.NamespaceManager);
                if (node != null)
                {
                    type = (Option.OptionType)Enum.Parse(typeof(Option.OptionType), node.InnerText.Trim(), true);
                }
            }
            
            return new Option { ID = id, Label = label, PageUrl = pageUrl, Title = title, PageType = pageType , Type = type };
        }

        /// <summary>
        /// Adds related JavaScript files to Page Resources
        /// </summary>
        /// <param name="editor">Name of the editor that provides the extension.
        ///					     Can be null, to handle all extensions.</param>
        /// <param name="view">Name of the view that provides the extension.
        ///					     Can be null, to handle all extensions.</param>		  
        /// <param name="resources">Key/value pairs of resources needed to be added to the Page Resources.
        ///							Key is an extension resource identifier, value is an array 
        ///							containing resource url and its original path, e.g.							
        ///							{info.js, {"Editors/MyEditor/Controls/OptionsPanels/Item0/Views/MyView/Scripts/info.js", "/nl/Editors/MyEditor/Controls/OptionsPanels/Item0/Views/MyView/Scripts/info.js"}}</param>
        public void AddJsResources(string editor, string view, Dictionary<string, ICachedResource> resources)
        {
            // Resources are looked up under the "optionspanels" category for this control's ID.
            ExtensibilityUtils.AddJsResources(editor, view, ID, "optionspanels", resources);
        }

        /// <summary>
        /// Adds related CSS files to Page Resources
        /// </summary>
        /// <param name="editor">Name of the editor that provides the extension.
        ///					     Can be null, to handle all extensions.</param>
        /// <param name="view">Name of the view that provides the extension.
        ///					     Can be null, to handle all extensions.</param>		  
        /// <param name="resources">Key/value pairs of resources needed to be added to the Page Resources.
        ///							Key is an extension resource identifier, value is an array 
        ///							containing resource url and its original path, e.g.							
        ///							{info.css, {"Editors/MyEditor/Controls/OptionsPanels/Item0/Views/MyView/Styles/info.css", "/nl/Editors/MyEditor/Controls/OptionsPanels/Item0/Views/MyView/Styles/info.css"}}</param>
        public void AddCssResources(string editor, string view, Dictionary<string, ICachedResource> resources)
        {
            ExtensibilityUtils.AddCssResources(editor, view, ID, "optionspanels", resources);
        }

        #endregion
    }
}
