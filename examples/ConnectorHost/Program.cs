// The Connector Framework host's part, and no more: reads a connector configuration file, creates and initialises
// the connector it names, calls one capability given on the command line and prints the result as JSON.
//
//   ConnectorHost.exe <config.json> root
//   ConnectorHost.exe <config.json> list [<EntityType> <Id>]          (no type/id: the root's list)
//   ConnectorHost.exe <config.json> get <EntityType> <Id>
//   ConnectorHost.exe <config.json> update <EntityType> <Id> <Field>=<text or JSON list> ...
//   ConnectorHost.exe <config.json> search <text> [<EntityType> <Id>] (the search context; default the root)
//   ConnectorHost.exe <config.json> download <BinaryType> <BinaryId> [<maxWidth> <maxHeight>] [<outFile>]
//   ConnectorHost.exe <config.json> template <EntityType> <Id>
//
// config.json: { "connector": "<class name>", "namespace": "<namespace id>", "locale": null,
//                "configuration": { "<field>": <value>, ... } }   ("--connector <class name>" overrides "connector")
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Tridion.ConnectorFramework.Connector.SDK;
using Tridion.ConnectorFramework.Connector.SDK.Content;
using Tridion.ConnectorFramework.Contracts;
using Tridion.ConnectorFramework.Contracts.Capabilities;
using Tridion.ConnectorFramework.Contracts.Connector;
using Tridion.ConnectorFramework.Contracts.ContentManager.Capabilities;

namespace ConnectorHost
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            var list = args.ToList();
            // The --connector option and its value are removed wherever they appear, so list[0] is
            // always the config file; a trailing --connector with no value stays in the list as a
            // positional argument.
            var at = list.IndexOf("--connector");
            string connectorName = null;
            if (at >= 0 && at + 1 < list.Count)
            {
                connectorName = list[at + 1];
                list.RemoveRange(at, 2);
            }
            // Too few positional arguments exits with 2; a failed run exits with 1 and success
            // with 0.
            if (list.Count < 2)
            {
                Console.Error.WriteLine("usage: ConnectorHost.exe <config.json> root|list|get|update|search|download|template [args] [--connector <class>]");
                return 2;
            }
            try
            {
                // GetResult blocks until the run ends and rethrows the original exception rather
                // than an AggregateException, which the catch below prints.
                var result = RunAsync(list[0], connectorName, list[1], list.Skip(2).ToArray()).GetAwaiter().GetResult();
                // Reference loops in the returned objects are skipped instead of failing
                // serialization, and enums are written as their names.
                Console.WriteLine(JsonConvert.SerializeObject(result, Formatting.Indented,
                    new JsonSerializerSettings { ReferenceLoopHandling = ReferenceLoopHandling.Ignore, Converters = { new Newtonsoft.Json.Converters.StringEnumConverter() } }));
                return 0;
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine(ex);
                return 1;
            }
        }

        private static async Task<object> RunAsync(string configFile, string connectorName, string command, string[] a)
        {
            var file = JObject.Parse(File.ReadAllText(configFile));
            // A missing "namespace" defaults to "connector"; a missing "locale" stays null and is
            // passed on to GetRoot and to every identity.
            var namespaceId = (string)file["namespace"] ?? "connector";
            var locale = (string)file["locale"];
            // Values stay JToken objects rather than CLR types; a missing "configuration" section
            // gives an empty dictionary.
            var configuration = ((JObject)file["configuration"] ?? new JObject()).Properties().ToDictionary(p => p.Name, p => (object)p.Value);
            var type = Host.FindConnectorType(connectorName ?? (string)file["connector"]);
            var connector = await Host.StartAsync(type, namespaceId, configuration);
            try
            {
                // The root is read inside the try for every command, so Stop still runs if GetRoot
                // fails.
                var root = await connector.GetRoot(locale);
                // Identity(i) and EntityType(i) read a type and id pair starting at a[i]; when the
                // pair is incomplete they fall back to the root identity and to null. For "list
                // Folder 12", Identity(0) is (Folder, namespace, 12, locale); for "list" alone it
                // is the root's identity.
                IEntityIdentity Identity(int i) => a.Length > i + 1 ? new EntityIdentity(a[i], namespaceId, a[i + 1], locale) : root.Identity;
                string EntityType(int i) => a.Length > i + 1 ? a[i] : null;
                switch (command)
                {
                    case "root":
                        return root;
                    case "list":
                        // The capability is resolved for the entity type, null for the root case,
                        // and called with a default-constructed PaginationData.
                        return await (await connector.GetCapability<IListEntitiesCapability>(EntityType(0))).ListEntities(Identity(0), new PaginationData());
                    case "get":
                        return await (await connector.GetCapability<IGetEntityCapability>(EntityType(0))).GetEntity(Identity(0));
                    case "update":
                        var fields = new NestedObject();
                        // Field arguments start after the type and id and split at the first "=",
                        // so a value may contain "="; an argument with no "=" leaves field[1] out
                        // of range.
                        foreach (var field in a.Skip(2).Select(f => f.Split(new[] { '=' }, 2)))
                        {
                            // A value starting with "[" is parsed as a JSON array, so
                            // Tags=["a","b"] gives a two-item list while Title=News gives the
                            // string "News".
                            fields.SetField(field[0], field[1].StartsWith("[") ? JArray.Parse(field[1]).ToObject<List<object>>() : (object)field[1]);
                        }
                        return await (await connector.GetCapability<IUpdateEntityCapability>(EntityType(0))).UpdateEntity(Identity(0), fields);
                    case "search":
                        // a[0] is the search text, so the context pair starts at a[1]; without it
                        // the search runs in the root.
                        var filter = new EntityFilter { SearchText = a[0], Context = Identity(1) };
                        return await (await connector.GetCapability<IQueryEntitiesCapability>()).QueryEntities(filter, new PaginationData());
                    case "download":
                        var reference = new BinaryReference { NamespaceId = namespaceId, Type = a[0], Id = a[1] };
                        // The size limits are read only when both are given, four or more
                        // arguments, and int.Parse throws on non-numbers.
                        var options = a.Length > 3 ? new MultimediaDownloadOptions { MaxWidth = int.Parse(a[2]), MaxHeight = int.Parse(a[3]) } : null;
                        var binary = await (await connector.GetCapability<IDownloadBinaryCapability>()).DownloadBinary(reference, options);
                        // The output file is a[2] when no size is given or a[4] after a size; with
                        // exactly four arguments none is written. "download Image 7 out.png" and
                        // "download Image 7 100 80 out.png" both write out.png.
                        var outFile = a.Length == 3 ? a[2] : a.Length > 4 ? a[4] : null;
                        if (outFile != null && binary.Stream != null)
                        {
                            using (var output = File.Create(outFile))
                            {
                                binary.Stream.CopyTo(output);
                            }
                        }
                        // Only the content type, length and file name are returned, never the
                        // stream itself.
                        return new { binary.ContentType, binary.ContentLength, File = outFile };
                    case "template":
                        var template = await connector.GetCapability<ITemplateCapability>();
                        // Both template calls receive the same empty attribute dictionary.
                        var attributes = new Dictionary<string, string>();
                        return new
                        {
                            Fragment = await template.GetTemplateFragment(Identity(0), attributes),
                            DirectLinkToPublished = await template.GetDirectLinkToPublished(Identity(0), attributes)
                        };
                    default:
                        // An unknown command still starts the connector and reads the root before
                        // this exception reaches Main.
                        throw new ArgumentException("Unknown command " + command);
                }
            }
            finally
            {
                // Awaited after any outcome of the command, so the connector is stopped before
                // Main prints the result or the error.
                await connector.Stop();
            }
        }
    }
}
