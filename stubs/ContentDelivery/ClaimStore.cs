// Stands in for the Content Delivery Ambient Data Framework claim store (Garletor.Web.Delivery.ServicesCore.ClaimStore
// and the older Tridion.ContentDelivery.AmbientData API): one store per web request (in HttpContext.Items, with the
// request's full URL claim) or per thread outside a web request; session-scoped claims are kept in the ASP.NET
// session when there is one. Both AmbientDataContext classes hand out the same store.
using System;
using System.Collections.Generic;
using System.Web;

namespace Garletor.Web.Delivery.ServicesCore.ClaimStore
{
    public enum ClaimValueScope
    {
        Request,
        Session
    }

    public interface IClaimStore
    {
        T Get<T>(Uri claimUri);

        void Put(Uri claimUri, object value, ClaimValueScope scope);

        IDictionary<Uri, object> GetAll();
    }

    public static class AmbientDataContext
    {
        public static IClaimStore CurrentClaimStore => global::Tridion.ContentDelivery.AmbientData.AmbientDataContext.CurrentClaimStore;
    }
}

namespace Tridion.ContentDelivery.AmbientData
{
    using Garletor.Web.Delivery.ServicesCore.ClaimStore;

    /// <summary>The web request seen by the framework.</summary>
    public interface IHttpContext
    {
    }

    public class ClaimStore : IClaimStore
    {
        internal static readonly Uri RequestFullUrl = new Uri("taf:request:full_url");

        private readonly Dictionary<Uri, object> _claimStore = new Dictionary<Uri, object>();
        private readonly IDictionary<Uri, object> _session;

        public ClaimStore(IDictionary<Uri, object> sessionClaims = null)
        {
            _session = sessionClaims ?? new Dictionary<Uri, object>();
        }

        public T Get<T>(Uri claimUri)
        {
            lock (_claimStore)
            {
                object value;
                if (!_claimStore.TryGetValue(claimUri, out value) && !_session.TryGetValue(claimUri, out value))
                    return default(T);
                return value is T typed ? typed : (T)Convert.ChangeType(value, typeof(T));
            }
        }

        public void Put(Uri claimUri, object value, ClaimValueScope scope)
        {
            lock (_claimStore)
            {
                _claimStore[claimUri] = value;
                if (scope == ClaimValueScope.Session) _session[claimUri] = value;
            }
        }

        public IDictionary<Uri, object> GetAll()
        {
            lock (_claimStore)
            {
                var all = new Dictionary<Uri, object>(_session);
                foreach (var claim in _claimStore) all[claim.Key] = claim.Value;
                return all;
            }
        }
    }

    public static class AmbientDataContext
    {
        private const string ItemKey = "Tridion.ContentDelivery.AmbientData.ClaimStore";

        [ThreadStatic]
        private static ClaimStore _threadStore;

        public static ClaimStore CurrentClaimStore
        {
            get
            {
                var context = HttpContext.Current;
                if (context == null) return _threadStore ?? (_threadStore = new ClaimStore());
                var store = context.Items[ItemKey] as ClaimStore;
                if (store == null)
                {
                    var session = context.Session;
                    var sessionClaims = session?[ItemKey] as IDictionary<Uri, object>;
                    if (session != null && sessionClaims == null) session[ItemKey] = sessionClaims = new Dictionary<Uri, object>();
                    store = new ClaimStore(sessionClaims);
                    store.Put(ClaimStore.RequestFullUrl, context.Request.Url.ToString(), ClaimValueScope.Request);
                    context.Items[ItemKey] = store;
                }
                return store;
            }
        }
    }
}
