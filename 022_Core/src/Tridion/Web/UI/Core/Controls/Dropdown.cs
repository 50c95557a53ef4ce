using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Web.UI;
using Tridion.Web.UI.Core;
using Tridion.Web.UI.Core.Controls;
using Tridion.Web.UI.Core.Resources;

namespace Tridion.Web.UI.Controls
{
    /// <summary>
    /// An input field where the user can select a value from a list.
    /// <para>This control is a composite control that utilizes the <see cref="List"/> control to display the list.</para>
    /// <para>On the client side this control uses the client-side Dropdown control.</para>
    /// </summary>
    /// <example>
	/// Only allow certain users to see a certain option:
	/// <code>
	/// &lt;tridion:dropdown ID="DropDown1" runat="server" AutoPostBack="False"  BodyXml='
	///    &lt;list&gt;
	///			&lt;item value="audit"&gt;Audit Trail&lt;/item&gt;
	///			&lt;item value="sitemap"&gt;Visual Sitemap&lt;/item&gt;
	///		&lt;/list&gt;
	///	'/&gt;
	///
	///	&lt;tridion:rule runat="server"&gt;
	///		&lt;condition type="RuleTypes.UserInGroup" negate="True" value="Administrators"/&gt;
	///		&lt;action type="ActionTypes.RemoveItem" value="audit"/&gt;
	///	&lt;/tridion:rule&gt;
	///
	///	&lt;tridion:rule runat="server"&gt;
	///		&lt;condition type="RuleTypes.UserIsPowerUser" negate="True" /&gt;
	///		&lt;action type="ActionTypes.RemoveItem" value="sitemap"/&gt;
	///	&lt;/tridion:rule&gt;
	///	&lt;tridion:ruleset id="PublicationActionsRuleSet" runat="server"&gt;
	///	&lt;/tridion:ruleset&gt;
	///&lt;/tridion:dropdown&gt;
	///</code>
    /// </example>
    [ControlResources("GARLETOR.Web.UI.Core.Controls.Dropdown")]
    [ControlResourcesDependency(typeof(List))]
    public class Dropdown : TridionControl
    {
        //-------------------------------------------------------------
        // Private Data Members
        //-------------------------------------------------------------
        private string value;
        /// <summary>
        /// Read from the localized resources when the control is constructed.
        /// </summary>
        private string nullText = Tridion_Web_Core_Strings.None;        
        private string nullValue = String.Empty;        
        private bool isNullable = true;
        private string bodyXml;
        private bool _textLookup = true;
       
        //-------------------------------------------------------------
        // Public Properties
        //-------------------------------------------------------------

        /// <summary>
        /// Client class
        /// </summary>
        protected override string BaseClass
        {
            get { return "dropdown"; }
        }

        /// <summary>
        /// Selected value in the dropdown
        /// </summary>
        public string Value
        {
            // An unset Value falls back to NullValue, so Value is null only if NullValue was set
            // to null. Assigning null restores the fallback.
            get
            {
                if (value == null)
                {
                    return NullValue;
                }
                
                return value;
            }
            set 
            { 
                this.value = value; 
            }
        }

        /// <summary>
        /// Flag that tells whether the Dropdown can have an empty value
        /// </summary>
        public bool Nullable 
        {
            get { return isNullable; }
            set { isNullable = value; }
        }

        /// <summary>
        /// Displayed text in the Dropdown when value is empty
        /// If set, then Nullable should be set to "true"
        /// Default value for localized text is em-dash (-)
        /// </summary>
        public string NullText 
        {
            get { return nullText; }
            set { nullText = value; }
        }

        /// <summary>
        /// Value that will be assigned to Dropdown's Value property 
        /// when there is no selection. Default value is empty
        /// </summary>
        public string NullValue 
        {
            get { return nullValue; }
            set { nullValue = value; }
        }

        /// <summary>
        /// An XML file that contains the header-part of the list.
        /// </summary>
        public string HeadPath 
        {
            get;
            set;
        }

        /// <summary>
        /// An XML file that contains the body-part of the list
        /// </summary>
        public string BodyPath
        {
            get;
            set;
        }
        /// <summary>
        /// If true, then the dropdown value lookup is based on the text
        /// Otherwise, it's based on value
        /// </summary>
        public bool TextLookup
        {
            get { return _textLookup; }
            set { _textLookup = value; }
        }

        /// <summary>
        /// The inline body is taken only when the first child is a LiteralControl; any other first
        /// child gives an empty body. The result, including an empty string, is cached after the
        /// first read, so later child changes are ignored.
        /// </summary>
        private string BodyXml 
        {
            get 
            {
                if (bodyXml != null)
                {
                    return bodyXml;
                }

                if (this.Controls.Count == 0)
                {
                    bodyXml = String.Empty;
                }
                else
                {
                    LiteralControl c = this.Controls[0] as LiteralControl; 
                    bodyXml = (c != null ? c.Text : String.Empty).Trim ();                      
                    // Collapses whitespace between tags, e.g. "<list>\n  <item" becomes
                    // "<list><item". Text inside elements is kept.
                    bodyXml = Regex.Replace(bodyXml, ">\\s+<", "><");                                        
                }
                return bodyXml;                                                       
            }
        }

        //-------------------------------------------------------------
        // Protected Functions
        //-------------------------------------------------------------

        /// <summary>
        /// Renders the client attributes
        /// </summary>
        protected override void RenderAttributes(HtmlTextWriter writer)
        {
            base.RenderAttributes(writer);

            writer.WriteAttribute("c:nullText", NullText);
            writer.WriteAttribute("c:nullValue", NullValue);
            writer.WriteAttribute("c:nullable", Nullable ? "true" : "false");
            // Guards against a NullValue set to null.
            writer.WriteAttribute("c:value", Value ?? string.Empty);
            writer.WriteAttribute("c:textLookup", TextLookup.ToString().ToLower());

            // An inline body takes precedence; BodyPath is written only when no inline body
            // exists.
            if (!string.IsNullOrEmpty(BodyXml))
            {
                // Escaped so the XML fits inside an attribute value.
                writer.WriteAttribute("c:bodyXml", Utils.XmlEscape(BodyXml));
            }
            else
            {
                if (!string.IsNullOrEmpty(BodyPath))
                {
                    writer.WriteAttribute("c:bodyPath", BodyPath);
                }
            }
        }
        
        protected override void RenderChildren(HtmlTextWriter writer)
        {
            /*This is what the list will looks like.*/
            writer.WriteBeginTag("div");
            writer.WriteAttribute("class", "textwrap");
            writer.WriteLine('>');

            writer.WriteBeginTag("input");
            writer.WriteAttribute("type", "text");
            writer.WriteAttribute("class", "text");
            writer.WriteAttribute("readonly", "readonly");
            writer.WriteLine(" />");

            writer.WriteEndTag("div");       
            writer.WriteLine();


            writer.WriteBeginTag("div");
            writer.WriteAttribute("class", "arrow");
            writer.Write('>');

            writer.WriteBeginTag("div");
            writer.WriteAttribute("class", "image");
            writer.Write('>');
            writer.WriteEndTag("div");

            writer.WriteEndTag("div");
            writer.WriteLine();            
        }                
    }
}
