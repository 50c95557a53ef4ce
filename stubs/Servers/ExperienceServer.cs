// Stands in for the Experience Optimization (SmartTarget) query service on 127.0.0.1.
// Data-driven: a JSON file given at start holds "Promotions" (PromotionId, Name, Title, Slogan, InstanceId, Publication,
// Pages, Regions, Triggers {name: [values]}, StartDate/EndDate for an Experiment, Items) and "Items"; an item has
// Id, ComponentUri, TemplateUri and Attributes {name: [values]}.
// POST /v1/query evaluates the posted criteria: publication, page, regions, triggers (custom parameters), the experiment
// date, attributes and search terms on the items, maxSize; it answers the matching promotions (experiments with their
// dates) and items. POST /v1/analytics records the view/conversion events it is sent; GET /v1/analytics lists them.
// Usage: Servers.exe experience <data.json> [port]
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Servers
{
    public class ExperienceServer
    {
        private HttpStandIn _http;
        private JObject _data;

        /// <summary>The service address, e.g. http://127.0.0.1:port/ (the client adds /v1/query).</summary>
        public Uri ServiceUri { get; private set; }

        /// <summary>The analytics events received, in order.</summary>
        public List<JObject> Events { get; } = new List<JObject>();

        public static void Run(string[] args)
        {
            if (args.Length < 1)
            {
                Console.Error.WriteLine("usage: Servers.exe experience <data.json> [port]");
                return;
            }
            var server = Start(args[0], args.Length > 1 ? int.Parse(args[1]) : 0);
            Console.WriteLine("Experience Optimization service on " + server.ServiceUri);
            Thread.Sleep(Timeout.Infinite);
        }

        public static ExperienceServer Start(string dataFile, int port = 0)
        {
            var server = new ExperienceServer { _data = JObject.Parse(File.ReadAllText(dataFile)) };
            server._http = HttpStandIn.Start(port, server.Handle);
            server.ServiceUri = new Uri(server._http.BaseUrl);
            return server;
        }

        public void Stop() => _http.Stop();

        private void Handle(HttpListenerContext context)
        {
            var response = context.Response;
            try
            {
                string path = context.Request.Url.AbsolutePath.TrimEnd('/');
                string method = context.Request.HttpMethod;
                JToken posted = null;
                if (method == "POST")
                {
                    using (var reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
                        posted = JToken.Parse(reader.ReadToEnd());
                }
                JToken body;
                int status = 200;
                if (path.EndsWith("/v1/query") && posted is JObject query)
                    body = Query(query);
                else if (path.EndsWith("/v1/analytics") && posted is JObject analyticsEvent)
                {
                    lock (Events) Events.Add(analyticsEvent);
                    body = new JObject { ["recorded"] = true };
                }
                else if (path.EndsWith("/v1/analytics") && method == "GET")
                    lock (Events) body = new JArray(Events);
                else
                {
                    status = 404;
                    body = new JObject { ["error"] = "not found: " + method + " " + path };
                }
                HttpStandIn.Json(response, status, body);
            }
            catch (Exception ex)
            {
                HttpStandIn.Write(response, 400, ex.Message);
            }
        }

        private class Criteria
        {
            public string Key, Operation, Type;
            public bool Negated;
            public List<string> Values;
        }

        private JObject Query(JObject query)
        {
            var criteria = ((query["criteriaList"] as JArray) ?? new JArray()).Select(c => new Criteria
            {
                Key = (string)c["key"],
                Operation = (string)c["operation"],
                Type = (string)c["type"],
                Negated = (bool?)c["negated"] ?? false,
                Values = ((c["values"] as JArray) ?? new JArray()).Select(v => ValueText(v)).ToList()
            }).ToList();
            List<string> Values(string type) => criteria.Where(c => c.Type == type).SelectMany(c => c.Values).ToList();

            var publications = Values("PUBLICATION");
            var pages = Values("PAGE");
            var regions = Values("REGION");
            var experimentDate = Values("EXPERIMENT_DATE").Select(v => DateTimeOffset.Parse(v, CultureInfo.InvariantCulture)).Cast<DateTimeOffset?>().FirstOrDefault();
            var parameters = criteria.Where(c => c.Type == "CUSTOM_PARAMETER").ToList();

            var promotions = new JArray();
            foreach (JObject promotion in (_data["Promotions"] as JArray ?? new JArray()).Cast<JObject>())
            {
                if (publications.Count > 0 && !publications.Contains((string)promotion["Publication"])) continue;
                var promotionPages = Strings(promotion["Pages"]);
                if (promotionPages.Count > 0 && !promotionPages.Intersect(pages).Any()) continue;
                var promotionRegions = Strings(promotion["Regions"]);
                if (regions.Count > 0 && !promotionRegions.Intersect(regions, StringComparer.OrdinalIgnoreCase).Any()) continue;
                var triggers = promotion["Triggers"] as JObject ?? new JObject();
                if (!triggers.Properties().All(t => parameters.Any(p => p.Key == t.Name && p.Values.Intersect(Strings(t.Value)).Any()))) continue;
                bool isExperiment = promotion["StartDate"] != null && promotion["EndDate"] != null;
                if (isExperiment && experimentDate.HasValue &&
                    (experimentDate < (DateTimeOffset)promotion["StartDate"] || experimentDate > (DateTimeOffset)promotion["EndDate"])) continue;

                var result = new JObject
                {
                    ["promotionId"] = promotion["PromotionId"],
                    ["instanceId"] = promotion["InstanceId"],
                    ["name"] = promotion["Name"],
                    ["title"] = promotion["Title"],
                    ["slogan"] = promotion["Slogan"],
                    ["type"] = isExperiment ? "Experiment" : "Promotion",
                    ["regions"] = new JArray(promotionRegions),
                    ["items"] = new JArray((promotion["Items"] as JArray ?? new JArray()).Select(i => ItemJson((JObject)i, (string)promotion["PromotionId"])))
                };
                if (isExperiment)
                {
                    result["startDate"] = promotion["StartDate"];
                    result["endDate"] = promotion["EndDate"];
                }
                promotions.Add(result);
            }

            var items = (_data["Items"] as JArray ?? new JArray()).Cast<JObject>()
                .Where(item => criteria.All(c => Matches(c, item))).ToList();
            int maxSize = (int?)query["queryAttributes"]?["maxSize"] ?? 0;
            return new JObject
            {
                ["promotions"] = promotions,
                ["items"] = new JArray((maxSize > 0 ? items.Take(maxSize) : items).Select(i => ItemJson(i, null))),
                ["itemsTotalCount"] = items.Count
            };
        }

        /// <summary>Whether an item passes an attribute or search criteria (other criteria do not concern items).</summary>
        private static bool Matches(Criteria criteria, JObject item)
        {
            var attributes = item["Attributes"] as JObject ?? new JObject();
            bool match;
            if (criteria.Type == "SEARCH_TERM")
            {
                match = criteria.Values.All(term => attributes.Properties().SelectMany(a => Strings(a.Value))
                    .Any(v => v.IndexOf(term, StringComparison.OrdinalIgnoreCase) >= 0));
            }
            else if (criteria.Type == "ATTRIBUTE")
            {
                var values = Strings(attributes[criteria.Key]);
                switch (criteria.Operation)
                {
                    case "EQUALS":
                    case "ANY":
                    case "ANY_EXCLUSIVE":
                        match = criteria.Values.Any(v => values.Any(a => Same(a, v)));
                        break;
                    case "ALL":
                    case "ALL_EXCLUSIVE":
                        match = criteria.Values.All(v => values.Any(a => Same(a, v)));
                        break;
                    case "LOWER_THAN":
                        match = values.Any(a => Compare(a, criteria.Values[0]) < 0);
                        break;
                    case "GREATER_THAN_OR_EQUALS":
                        match = values.Any(a => Compare(a, criteria.Values[0]) >= 0);
                        break;
                    case "BETWEEN":
                        match = values.Any(a => Compare(a, criteria.Values[0]) >= 0 && Compare(a, criteria.Values[1]) <= 0);
                        break;
                    default:
                        throw new InvalidOperationException("Unknown attribute operation '" + criteria.Operation + "'.");
                }
            }
            else
            {
                return true;
            }
            return match != criteria.Negated;
        }

        private static JObject ItemJson(JObject item, string promotionId)
        {
            var attributes = new JObject();
            foreach (var attribute in (item["Attributes"] as JObject ?? new JObject()).Properties())
            {
                attributes[attribute.Name] = new JObject
                {
                    ["name"] = attribute.Name,
                    ["values"] = new JArray(Strings(attribute.Value).Select(v => new JObject { ["content"] = v }))
                };
            }
            return new JObject
            {
                ["id"] = item["Id"],
                ["componentUriAsString"] = item["ComponentUri"],
                ["templateUriAsString"] = item["TemplateUri"],
                ["promotionID"] = promotionId,
                ["attributes"] = attributes
            };
        }

        private static List<string> Strings(JToken token)
        {
            if (token == null) return new List<string>();
            return token is JArray array ? array.Select(ValueText).ToList() : new List<string> { ValueText(token) };
        }

        private static string ValueText(JToken value)
        {
            return value.Type == JTokenType.Date ? ((DateTime)value).ToString("o", CultureInfo.InvariantCulture)
                : Convert.ToString(((JValue)value).Value, CultureInfo.InvariantCulture);
        }

        private static bool Same(string a, string b) => Compare(a, b) == 0;

        /// <summary>Compares as numbers when both are numbers, else as text (ignoring case).</summary>
        private static int Compare(string a, string b)
        {
            if (double.TryParse(a, NumberStyles.Float, CultureInfo.InvariantCulture, out double x) &&
                double.TryParse(b, NumberStyles.Float, CultureInfo.InvariantCulture, out double y))
                return x.CompareTo(y);
            return string.Compare(a, b, StringComparison.OrdinalIgnoreCase);
        }
    }
}
