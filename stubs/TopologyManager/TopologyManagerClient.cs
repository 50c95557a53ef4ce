// Stand-in for the Topology Manager client, Tridion.TopologyManager.Client (the OData client of the Topology
// Manager service, part of the Content Manager, a host program): the client's CM environments. A plain
// in-process store that the host (the template host example, the tests) fills; every client sees it.
using System.Collections.Generic;
using System.Net;

namespace Tridion.TopologyManager.Client
{
    /// <summary>The Topology Manager client.</summary>
    public partial class TopologyManagerClient
    {
        /// <summary>The CM environments that the Topology Manager holds.</summary>
        public static readonly List<CmEnvironmentData> CmEnvironmentStore = new List<CmEnvironmentData>();

        public ICredentials Credentials { get; set; }

        public IEnumerable<CmEnvironmentData> CmEnvironments
        {
            get { return CmEnvironmentStore; }
        }
    }

    /// <summary>A Content Manager environment registered in the Topology Manager.</summary>
    public partial class CmEnvironmentData
    {
        public string Id { get; set; }
        public string WebsiteRootUrl { get; set; }
    }
}
