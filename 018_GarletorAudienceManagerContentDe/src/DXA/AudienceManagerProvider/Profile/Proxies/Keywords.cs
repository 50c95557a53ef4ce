/*
 * A list of keyword strings, built either empty or copied from an existing sequence.
 */
using System.Collections.Generic;

namespace Garletor.AudienceManager.ContentDelivery.OData.Proxies.Profile
{
    internal class Keywords : List<string>
    {
        public Keywords(IEnumerable<string> keywords)
            : base(keywords)
        { }

        public Keywords() : base(new List<string>())
        { }
    }
}
