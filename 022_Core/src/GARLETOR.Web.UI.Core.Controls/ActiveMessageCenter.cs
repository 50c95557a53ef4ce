/*
 * Renders a fixed, empty HTML skeleton for the message-center control: a CounterMessage div that
 * wraps an empty CounterWrapper div, followed by an empty Messages div. Because RenderChildren is
 * overridden, child controls added to this control are not written out.
 */
using System;
using System.Web.UI;
using Tridion.Web.UI.Core.Controls;

namespace Tridion.Web.UI.Controls
{
    /// <summary>
    /// MessageCenter for urgent messages. 
    /// Shows all urgent messages at once.
    /// Keeps track of the timeout.
    /// </summary>

    [Obsolete("This controls will be removed in the next release.\n\nUserInfoBar control should be used instead")]
    [ControlResources("GARLETOR.Web.UI.Core.Controls.ActiveMessageCenter")]
    public class ActiveMessageCenter:MessageCenter
    {
        /// <summary>
        /// Returns "activemessagecenter" in place of the inherited "messagecenter" value.
        /// </summary>
        protected override string BaseClass { get { return "activemessagecenter"; } }

        protected override void RenderChildren(HtmlTextWriter writer)
        {
            writer.WriteBeginTag("div");
            writer.WriteAttribute("id", "CounterMessage");
            // WriteBeginTag leaves the opening tag unclosed so attributes can follow, so the '>'
            // must be written by hand.
            writer.Write('>');
            writer.WriteLine();
            writer.Indent++;
            writer.WriteBeginTag("div");
            writer.WriteAttribute("id", "CounterWrapper");
            writer.Write('>');
            writer.WriteEndTag("div");
            writer.WriteLine();
            writer.Indent--;
            writer.WriteEndTag("div");
            writer.WriteBeginTag("div");
            writer.WriteAttribute("id", "Messages");
            writer.Write('>');
            writer.WriteEndTag("div");
            writer.WriteLine();
        }
    }
}
