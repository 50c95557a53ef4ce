// Stands in for the few Microsoft.OData.Client types (not served here) that the Audience Manager OData client
// names: the OriginalName attribute on generated enums and the BuildingRequest event's arguments.
using System;
using System.Collections.Generic;
using System.Net.Http;

namespace Microsoft.OData.Client
{
    [AttributeUsage(AttributeTargets.All)]
    public sealed class OriginalNameAttribute : Attribute
    {
        public OriginalNameAttribute(string originalName)
        {
            OriginalName = originalName;
        }

        public string OriginalName { get; }
    }

    /// <summary>A request about to be sent; handlers may add headers.</summary>
    public class BuildingRequestEventArgs : EventArgs
    {
        public BuildingRequestEventArgs(string method, Uri requestUri, IDictionary<string, string> headers)
        {
            Method = method;
            RequestUri = requestUri;
            Headers = headers;
        }

        public string Method { get; }

        public Uri RequestUri { get; set; }

        public IDictionary<string, string> Headers { get; }
    }
}
