/*
 * Renders a textarea with the "sourceeditor" base class, writing any child controls between its
 * opening and closing tags so that they become the textarea's content.
 */
using System.Web.UI;
using Tridion.Web.UI.Core;
using Tridion.Web.UI.Core.Controls;

namespace Tridion.Web.UI.Controls
{
    [ControlResources("GARLETOR.Web.UI.Core.Controls.SourceEditor")]
    public class SourceEditor : TridionControl
    {
        protected override string BaseClass { get { return baseClass; } }

        protected override string TagName { get { return tagName; } }

        private string baseClass = "sourceeditor";
        private string tagName = "textarea";

        public string Label { get; set; }

        /// <summary>
        /// Writes the tag by hand instead of using the base rendering: opening tag, base
        /// attributes, children, then the closing tag.
        /// </summary>
        protected override void Render(HtmlTextWriter writer)
        {
            writer.WriteBeginTag(TagName);
            RenderAttributes(writer);
            writer.Write(HtmlTextWriter.TagRightChar);
            RenderChildren(writer);
            writer.WriteEndTag(TagName);
        }
    }
}
