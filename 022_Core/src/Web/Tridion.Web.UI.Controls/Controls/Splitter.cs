/*
 * Renders a div for a splitter between two sections whose IDs are set from outside. Its
 * orientation appears twice in the markup: in the CSS class and in a c:orientation attribute.
 */
using System;
using System.Web.UI;
using Tridion.Web.UI.Core;
using Tridion.Web.UI.Core.Controls;

namespace Tridion.Web.UI.Controls
{
    [ControlResources("GARLETOR.Web.UI.Core.Controls.Splitter")]
    public class Splitter : TridionControl
    {
        public string SectionAID;
        public string SectionBID;

        public enum Orientation
        {
            Horizontal,
            Vertical
        }

        /// <summary>
        /// Vertical is the default, so a splitter with no orientation set renders as "vertical".
        /// </summary>
        public Splitter()
        {
            this.SplitOrientation = Orientation.Vertical;
        }

        protected override string TagName { get { return "div"; } }

        /// <summary>
        /// For example, Horizontal gives "stack-calc splitter horizontal".
        /// </summary>
        internal override string ClassName { get { return string.Format("stack-calc splitter {0}", Enum.GetName(typeof(Orientation), SplitOrientation).ToString().ToLower()); } }

        public Orientation SplitOrientation { get; set; }

        protected override void RenderAttributes(HtmlTextWriter writer)
        {
            base.RenderAttributes(writer);
            // The section IDs are written as given, with no check that they are set.
            writer.WriteAttribute("c:orientation", Enum.GetName(typeof(Orientation), SplitOrientation).ToString().ToLower());
            writer.WriteAttribute("c:sectionAid", SectionAID);
            writer.WriteAttribute("c:sectionBid", SectionBID);
        }
    }
}
