using System;
using System.IO;
using Servers;

namespace Backend.Tests.Delivery
{
    /// <summary>
    /// The Audience Manager stand-in for this test run, found through the Discovery stand-in: publication 5 maps to
    /// the synchronization target "Default", whose capability target is this server. Published items for linking.
    /// </summary>
    public static class AudienceManagerHost
    {
        /// <summary>
        /// The Lazy starts the server once per run, on first use, and adds the Discovery data
        /// before any caller gets the server.
        /// </summary>
        private static readonly Lazy<AudienceManagerServer> Instance = new Lazy<AudienceManagerServer>(() =>
        {
            var server = AudienceManagerServer.Start(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Delivery", "audiencemanager.json"));
            // The server's address is spliced into the JSON, so this data can only be written once
            // the server has started. tcm:6-40-64 publishes a page in publication 6, which has no
            // mapping.
            DiscoveryHost.Use("audiencemanager", @"{
  ""PublicationMapping"": [ { ""Id"": ""5"", ""ExtensionProperties"": [ { ""Key"": ""AudienceManager-SynchronizationTarget"", ""Value"": ""Default"" } ] } ],
  ""AudienceManagerCapability"": [ { ""AudienceManagerTargets"": [ { ""Name"": ""Default"", ""URI"": """ + server.ServiceUri + @""" } ] } ],
  ""PublishedItem"": [ { ""Id"": ""tcm:5-30-64"", ""Url"": ""/offers/index.html"" }, { ""Id"": ""tcm:5-20"", ""Url"": ""/offers/index.html"" },
                         { ""Id"": ""tcm:6-40-64"", ""Url"": ""/six/index.html"" },
                         { ""Id"": ""tcm:5-50"", ""Url"": ""/media/brochure.pdf"" } ]
}");
            return server;
        });

        public static AudienceManagerServer Server => Instance.Value;
    }
}
