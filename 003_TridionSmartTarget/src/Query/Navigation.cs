/*
 * Builds the query-layer navigation from its client proxy, converting each proxy section with
 * Section.FromProxy in the proxy's order; a null proxy or a null section list gives an empty
 * Sections list rather than null.
 */
using System.Collections.Generic;
using Garletor.Web.Experience.Logging;

namespace Tridion.SmartTarget.Query
{
    public class Navigation
    {
        internal Navigation()
        {
            Sections = new List<Section>();
        }

        public List<Section> Sections { get; protected set; }

        internal static Navigation FromProxy(Garletor.Web.Experience.Client.Proxies.Navigation navigation)
        {
            var output = new Navigation();
            if (navigation != null && navigation.Sections != null)
            {
                foreach (var section in navigation.Sections)
                {
                    output.Sections.Add(Section.FromProxy(section));
                }
            }
            return output;
        }
    }
}
