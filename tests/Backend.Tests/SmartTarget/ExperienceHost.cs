using System.IO;
using Backend.Tests.Delivery;
using Backend.Tests.Web;
using Servers;

namespace Backend.Tests.SmartTarget
{
    /// <summary>
    /// One Experience Optimization stand-in per test run over experience.json, made known to the client as the
    /// Discovery Service's SmartTarget query capability.
    /// </summary>
    public static class ExperienceHost
    {
        private static readonly object Lock = new object();
        private static ExperienceServer _server;

        public static ExperienceServer Server
        {
            get
            {
                // The lock lets test classes that run in parallel start one server and register it
                // with discovery only once.
                lock (Lock)
                {
                    if (_server == null)
                    {
                        _server = ExperienceServer.Start(Path.Combine(WebApp.Dir, "..", "tests", "Backend.Tests", "SmartTarget", "experience.json"));
                        DiscoveryHost.Use("smarttarget", "{\"SmartTargetQueryCapability\":[{\"URI\":\"" + _server.ServiceUri + "\"}]}");
                    }
                    return _server;
                }
            }
        }
    }
}
