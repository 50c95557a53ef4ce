/*
 * Repeater that shows the plain items of a query result; Query reads its paging settings before
 * running the query and binds its data afterwards.
 */
using System.Collections.Generic;
using System.Web.UI.WebControls;
using Tridion.SmartTarget.Query;
using Tridion.SmartTarget.Utils;

namespace Tridion.SmartTarget.Web.UI
{
    public class Items : Repeater
    {
        private const int DEFAULT_MAX_ITEMS = 10;
        
        public int Start { get; set; }

        public int MaxItems { get; set; }

        public int ItemsTotalCount { get; set; }

        public Items()
        {
            // -1 marks Start as unset; Query copies Start and MaxItems into the query only when
            // they are greater than -1. The default MaxItems is 10.
            Start = -1;
            MaxItems = DEFAULT_MAX_ITEMS;
        }

        internal void SetData(List<Item> items, int totalCount)
        {
            Check.NotNull(items, "items");

            ItemsTotalCount = totalCount;

            var itemsCopy = new List<Item>();
            itemsCopy.AddRange(items);

            DataSource = itemsCopy;
            DataBind();
        }
    }
}
