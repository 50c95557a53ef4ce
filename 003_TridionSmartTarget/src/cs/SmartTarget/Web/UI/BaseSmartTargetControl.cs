/*
 * Walks up from a control's parent and returns its nearest Query ancestor, or null if there is
 * none; Promotions uses this to find its enclosing query.
 */
using System.Web.UI;

namespace Tridion.SmartTarget.Web.UI
{
    public abstract class BaseSmartTargetControl : Control
    {
        internal static Query GetParentQuery(Control control)
        {
            while (control.Parent != null)
            {
                control = control.Parent;
                Query query = control as Query;
                if (query != null)
                {
                    return query;
                }
            }
            return null;
        }
    }
}
