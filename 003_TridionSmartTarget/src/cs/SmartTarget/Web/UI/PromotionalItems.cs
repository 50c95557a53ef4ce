/*
 * Nested repeater that lists the items of one promotion. When data binding begins inside a parent
 * RepeaterItem whose data item is a Promotion, it takes that promotion's Items as its data source;
 * otherwise it leaves its data source unchanged.
 */
using System;
using System.Web.UI.WebControls;
using Tridion.SmartTarget.Query;

namespace Tridion.SmartTarget.Web.UI
{
    public class PromotionalItems : Repeater
    {
        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            DataBinding +=new EventHandler(OnDataBinding);
        }

        private void OnDataBinding(Object sender, EventArgs e)
        {
            RepeaterItem item = Parent as RepeaterItem;
            if (item == null)
            {
                return;
            }
            Promotion promotion = item.DataItem as Promotion;
            if (promotion != null)
            {
                DataSource = promotion.Items;
            }
        }
    }
}
