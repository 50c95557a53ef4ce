using System;
using System.ComponentModel;
using System.Web.UI;
using Tridion.Web.UI.Core.Controls;
using Tridion.Web.UI.Core.Extensibility;
using Tridion.Web.UI.Core.Extensibility.Interfaces;
using Tridion.Web.UI.Core.Resources;

namespace Tridion.Web.UI.Controls
{
    //-------------------------------------------------------------
    // Server Control - DeckPage
    //-------------------------------------------------------------
    /// <summary>
    /// <para>DeckPage represents a visual page within a <see cref="Deck"/> control</para>
    /// <para>DeckPage represents an isolated, self contained content of the Deck control.</para>
    /// <para>Add this control to <see cref="Deck"/> control Controls collection.</para>
    /// </summary>
    /// <example>
    /// Example Usage:
    /// <code>
    /// &lt;tridion:deck runat=&quot;server&quot;&gt;
    ///  &lt;tridion:deckpage runat=&quot;server&quot; ID=&quot;FirstPane&quot;&gt;
    ///    &lt;h1&gt;
    ///      Welcome to the first deck page!&lt;/h1&gt;
    ///  &lt;/tridion:deckpage&gt;
    ///
    ///  &lt;tridion:deckpage runat=&quot;server&quot; ID=&quot;SecondPane&quot;&gt;
    ///    &lt;h1&gt;
    ///      The second deck page!&lt;/h1&gt;
    ///  &lt;/tridion:deckpage&gt;
    ///&lt;/tridion:deck&gt;
    /// </code>
    /// </example>
    [ControlResources("GARLETOR.Web.UI.Core.Controls.DeckPage")]
    [Description("Tridion CME Deck Page Control")]
    public class DeckPage : ExternalUserControl, IExtendedTridionControl
    {
        //-------------------------------------------------------------
        // Private Data Members
        //-------------------------------------------------------------
        private string _label = string.Empty;
        private bool _hidden = false;
        private ExtensionInfo _extensionInfo;

        /// <summary>
        /// Client class
        /// </summary>
        protected override string BaseClass 
        { 
            // Client class for the page element.
            get { return "page"; } 
        }

        /// <summary>
        /// OptionsPanel copies this from Option.PageType when it builds a page for an option.
        /// </summary>
        public string PageType
        {
            get;
            set;
        }
        /// <param name="writer">Html writer</param>
        protected override void Render(HtmlTextWriter writer)
        {
            // Builds children before output, so the content exists even when rendering is the
            // first thing to touch them. Only the children are written; this override never calls
            // the base Render.
            EnsureChildControls();

            RenderChildren(writer);
        }

        //-------------------------------------------------------------
        // Public Properties
        //-------------------------------------------------------------

        public bool IsActive
        {
            // True only when the direct parent is a Deck whose ActivePage equals this ID. A page
            // nested deeper, or a null ID, is never active.
            get
            {
                bool isActive = false;
                Deck parent = Parent as Deck;
                if (parent != null &&
                    !string.IsNullOrEmpty(parent.ActivePage) &&
                    parent.ActivePage.CompareTo(ID) == 0)
                {
                    isActive = true;
                }
                return isActive;
            }

        }
        /// <summary>
        /// Scripts of the page
        /// </summary>
        public string Scripts
        {
            get;
            set;
        }

        /// <summary>
        /// Is painted visible ?
        /// </summary>
        public bool IsHidden
        {
            get
            {
                return _hidden;
            }
            set
            {
                _hidden = value;
            }
        }

        /// <summary>
        /// Client ID
        /// </summary>
        public override string ClientID
        {
            // Returns the bare ID, not a naming-container-prefixed id. Deck ActivePage values and
            // client lookups therefore use the plain ID, which must be unique on the page.
            get
            {
                return this.ID;
            }
        }

        /// <summary>
        /// Width of the page in em or px
        /// </summary>
        public string Width
        {
            get;
            set;
        }

        /// <summary>
        /// Label of the Page
        /// </summary>
        [DefaultValue("Page0"), PersistenceMode(PersistenceMode.Attribute), Description("Label of the Page")]
        public string Label
        {
            // The DefaultValue of "Page0" only informs the designer; an unset label is an empty
            // string.
            get
            {
                return _label;
            }
            set
            {
                _label = value;
            }
        }
        #region IExtendedTridionControl Members

        /// <summary>
        /// Sets <see cref="ExtensionInfo"/> for the extension control
        /// </summary>
        /// <param name="extensionInfo">new extension control's <see cref="ExtensionInfo"/></param>
        public void SetExtensionInfo(ExtensionInfo extensionInfo)
        {
            // ExternalUserControlProcessor reads this back to choose the extension owner's virtual
            // directory. While it is null, the editor's virtual directory is used instead.
            _extensionInfo = extensionInfo;
        }

        /// <summary>
        /// Retrieves <see cref="ExtensionInfo"/> of the control
        /// </summary>
        /// <returns>associated <see cref="ExtensionInfo"/></returns>
        public ExtensionInfo GetExtensionInfo()
        {
            return _extensionInfo;
        }

        #endregion
    } 
}
