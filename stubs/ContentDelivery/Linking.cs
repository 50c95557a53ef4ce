// Stands in for Content Delivery linking and dynamic page meta (Garletor.Web.Delivery.Linking, ...Model.Meta,
// ...Dynamic): resolves page, component and binary links and finds page meta by URL from the published items
// ("PublishedItem": Id = tcm URI, Url) that the Discovery Service stand-in serves in place of the content service.
using System;
using System.Linq;
using Garletor.Web.Delivery.DiscoveryService;
using Garletor.Web.Delivery.Linking;
using Garletor.Web.Delivery.Model.Meta;
using Garletor.Web.Delivery.Service;

namespace Garletor.Web.Delivery.DiscoveryService.Tridion.WebDelivery.Platform
{
    /// <summary>A published page, component (the URL of the page that shows it) or binary.</summary>
    public class PublishedItem
    {
        public string Id { get; set; }

        public string Url { get; set; }

        internal static PublishedItem Find(Func<PublishedItem, bool> match) =>
            DiscoveryServiceProvider.Instance.ServiceClient.CreateQuery<PublishedItem>(new ODataClientQuery()).FirstOrDefault(match);
    }
}

namespace Garletor.Web.Delivery.Linking
{
    using Garletor.Web.Delivery.DiscoveryService.Tridion.WebDelivery.Platform;

    public interface ILink
    {
        string Url { get; }
    }

    internal class Link : ILink
    {
        public string Url { get; set; }

        internal static ILink Resolve(int publicationId, string itemUri)
        {
            var item = PublishedItem.Find(i => string.Equals(Normal(i.Id), Normal(itemUri), StringComparison.OrdinalIgnoreCase));
            return new Link { Url = item?.Url };
        }

        // tcm:p-i and tcm:p-i-16 name the same component.
        private static string Normal(string uri) => uri != null && uri.EndsWith("-16") && uri.Split('-').Length == 3 ? uri.Substring(0, uri.Length - 3) : uri;
    }

    public class PageLink
    {
        private readonly int _publicationId;

        internal PageLink(int publicationId) { _publicationId = publicationId; }

        public ILink GetLink(string targetPageUri, string anchor, string linkAttributes, string linkText, bool textOnFail) =>
            Link.Resolve(_publicationId, targetPageUri);
    }

    public class ComponentLink
    {
        private readonly int _publicationId;

        internal ComponentLink(int publicationId) { _publicationId = publicationId; }

        public ILink GetLink(string sourcePageUri, string componentUri, string excludeTemplateUri, string linkAttributes, string linkText, bool textOnFail, bool addAnchor) =>
            Link.Resolve(_publicationId, componentUri);
    }

    public class BinaryLink
    {
        private readonly int _publicationId;

        internal BinaryLink(int publicationId) { _publicationId = publicationId; }

        public ILink GetLink(string binaryUri, string variantId, string linkAttributes, string linkText, bool textOnFail) =>
            Link.Resolve(_publicationId, binaryUri);
    }

    public static class LinkFactory
    {
        public static PageLink PageLink(int publicationId) => new PageLink(publicationId);

        public static ComponentLink ComponentLink(int publicationId) => new ComponentLink(publicationId);

        public static BinaryLink BinaryLink(int publicationId) => new BinaryLink(publicationId);
    }
}

namespace Garletor.Web.Delivery.Model.Meta
{
    public interface IPageMeta
    {
        int PublicationId { get; }
    }
}

namespace Garletor.Web.Delivery.Dynamic
{
    using Garletor.Web.Delivery.DiscoveryService.Tridion.WebDelivery.Platform;

    public class DynamicMetaRetriever
    {
        private class PageMeta : IPageMeta
        {
            public int PublicationId { get; set; }
        }

        /// <summary>The meta of the published page (tcm:p-i-64) whose URL is the given URL's path.</summary>
        public IPageMeta GetPageMetaByURL(string url)
        {
            if (string.IsNullOrEmpty(url)) return null;
            var path = Uri.TryCreate(url, UriKind.Absolute, out var absolute) ? absolute.AbsolutePath : url;
            var item = PublishedItem.Find(i => i.Id != null && i.Id.EndsWith("-64") && string.Equals(i.Url, path, StringComparison.OrdinalIgnoreCase));
            if (item == null) return null;
            return new PageMeta { PublicationId = int.Parse(item.Id.Substring(4).Split('-')[0]) };
        }
    }

    public static class DynamicContentFactory
    {
        public static DynamicMetaRetriever DynamicMetaRetriever { get; } = new DynamicMetaRetriever();
    }
}
