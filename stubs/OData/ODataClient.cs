// Stands in for the few Microsoft.OData.Client types (not served here) that the code names: the OriginalName
// attribute on generated enums and the BuildingRequest event's arguments (the Audience Manager OData client), and
// the query, response and save options of the Topology Manager client's interface.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Microsoft.OData.Client
{
    public enum SaveChangesOptions { None = 0, BatchWithSingleChangeset = 1 }

    public class DataServiceResponse : IEnumerable<object>
    {
        private readonly List<object> _changes;

        public DataServiceResponse(IEnumerable<object> changes)
        {
            _changes = changes.ToList();
        }

        public IEnumerator<object> GetEnumerator()
        {
            return _changes.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    /// <summary>A deferred query: runs (and may fail) when enumerated.</summary>
    public class DataServiceQuery<TElement> : IEnumerable<TElement>
    {
        private readonly Func<ISet<string>, IEnumerable<TElement>> _run;
        private readonly HashSet<string> _expand;

        public DataServiceQuery(Func<ISet<string>, IEnumerable<TElement>> run, IEnumerable<string> expand = null)
        {
            _run = run;
            _expand = new HashSet<string>(expand ?? new string[0]);
        }

        public DataServiceQuery<TElement> Expand(string path)
        {
            return new DataServiceQuery<TElement>(_run, _expand.Concat(new[] { path }));
        }

        public IEnumerator<TElement> GetEnumerator()
        {
            return _run(_expand).GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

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
        public BuildingRequestEventArgs(Uri requestUri, IDictionary<string, string> headers)
        {
            RequestUri = requestUri;
            Headers = headers;
        }

        public Uri RequestUri { get; }

        public IDictionary<string, string> Headers { get; }
    }
}
