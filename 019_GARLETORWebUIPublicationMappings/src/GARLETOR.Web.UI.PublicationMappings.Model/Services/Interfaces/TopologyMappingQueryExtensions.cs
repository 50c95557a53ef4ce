/*
 * Lets Expand be called on the sequence-typed entity sets of ITopologyManagerClient by casting
 * them back to DataServiceQuery and requesting the related path, so linked entities load with the
 * query.
 */
using System;
using System.Collections.Generic;
using Microsoft.OData.Client;
using Tridion.TopologyManager.Client;

namespace GARLETOR.Web.UI.PublicationMappings.Model.Services.Interfaces
{
    public static class TopologyMappingQueryExtensions
    {
        /// <summary>
        /// Replaceable delegates; a source that is not a DataServiceQuery throws
        /// InvalidCastException.
        /// </summary>
        internal static Func<IEnumerable<MappingData>, string, IEnumerable<MappingData>> MappingsExpander =
            (data, path) => ((DataServiceQuery<MappingData>)data).Expand(path);

        internal static Func<IEnumerable<WebApplicationData>, string, IEnumerable<WebApplicationData>> WebApplicationExpander =
            (data, path) => ((DataServiceQuery<WebApplicationData>)data).Expand(path);

        public static IEnumerable<MappingData> Expand(this IEnumerable<MappingData> data, string path)
        {
            return MappingsExpander(data, path);

        }
        public static IEnumerable<WebApplicationData> Expand(this IEnumerable<WebApplicationData> data, string path)
        {
            return WebApplicationExpander(data, path);
        }
    }
}
