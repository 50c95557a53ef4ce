/*
 * Holds the literal text written inside a Value element for an enclosing Attribute, which reads
 * Content when the Value is added to it. Non-literal children throw, a later literal replaces
 * Content, and nothing is rendered.
 */
using System.Web.UI;

using Tridion.SmartTarget.Utils;

namespace Tridion.SmartTarget.Web.UI
{
    public class Value : Control
    {
        protected override void AddedControl(Control control, int index)
        {
            LiteralControl lc = control as LiteralControl;
            if (lc != null)
            {
                Content = lc.Text;
                base.AddedControl(lc, index);
            }
            else
            {
                throw new SmartTargetException("Only literal content is allowed within the Value control.");
            }
        }

        protected override void Render(HtmlTextWriter writer)
        {
            // our job is already done (in the AddedControl method), we supplant the base anyway.
        }

        public string Content { get; set; }

        public override string ToString()
        {
            return Content;
        }
    }
}
