using System;
using System.Collections.Generic;
using System.IO;
using Servers;

namespace Backend.Tests.Delivery
{
    /// <summary>
    /// One Discovery Service stand-in per test run, shared by every area that needs it (tests run in parallel):
    /// each caller adds its entity sets, and the client finds it through DISCOVERY_SERVICE_URI.
    /// </summary>
    public static class DiscoveryHost
    {
        private static DiscoveryServer _server;
        private static readonly HashSet<string> Loaded = new HashSet<string>();

        /// <summary>Adds the data (a JSON text of entity sets) once under its key; returns the service address.</summary>
        public static Uri Use(string key, string json)
        {
            lock (Loaded)
            {
                // A key already loaded is skipped, so callers may call Use repeatedly without
                // loading their entity sets twice.
                if (Loaded.Add(key))
                {
                    // The GUID keeps the data files of concurrent runs from overwriting each
                    // other.
                    var file = Path.Combine(Path.GetTempPath(), "discovery-" + key + "-" + Guid.NewGuid().ToString("N") + ".json");
                    File.WriteAllText(file, json);
                    // The first key starts the server and publishes its address through
                    // DISCOVERY_SERVICE_URI. Later keys are loaded into the same server.
                    if (_server == null)
                    {
                        _server = DiscoveryServer.Start(file);
                        Environment.SetEnvironmentVariable("DISCOVERY_SERVICE_URI", _server.ServiceUri.ToString());
                    }
                    else
                    {
                        _server.Load(file);
                    }
                }
                // The address is returned for a key already loaded as well.
                return _server.ServiceUri;
            }
        }
    }
}
