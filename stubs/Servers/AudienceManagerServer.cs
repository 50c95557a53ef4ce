// Stands in for the Audience Manager OData service on 127.0.0.1 (the functions and action imports the
// content delivery client calls; values travel as the client's serialized JSON strings).
// Works on a JSON data file given at start:
//   "ExtendedDetailStructure": { "extendedDetails": [ {id, fieldName, email, identificationField, type, nullable...} ], "uniqueIndexName" }
//   "Contacts": [ contacts as the client serializes them ], "Segments": [ segments, each with "members": [internal ids] ]
//   "Mailings": [ { "id": "tcm:p-i-196609", "links": [ { "id", "linkUrl" or "linkItemId" } ] } ]
// It creates, updates and finds contacts (by internal id, by identification keys = the values of the identification
// fields in ordinal order, or by a tracking parameter "contactId.mailingItemId[.linkId]"), refuses a create whose
// identification keys are taken, lists segments and a contact's segments, digests passwords (salted PBKDF2) and checks
// them, and records the tracked actions (TrackedActions). A contact is sent with every field of the structure.
// Usage: Servers.exe audiencemanager <data.json> [port]
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using Newtonsoft.Json.Linq;

namespace Servers
{
    public class AudienceManagerServer
    {
        public class TrackedAction
        {
            public int Action { get; set; }
            public int ContactId { get; set; }
            public int MailingId { get; set; }
            public int? LinkId { get; set; }
        }

        private class Failure : Exception
        {
            public Failure(string code, string message) : base(code + ": " + message) { Code = code; }
            public string Code { get; }
        }

        private HttpStandIn _http;
        private JObject _structure;
        private readonly List<JObject> _contacts = new List<JObject>();
        private JArray _segments, _mailings;
        private int _nextId;

        public List<TrackedAction> TrackedActions { get; } = new List<TrackedAction>();

        /// <summary>The OData service root, e.g. http://127.0.0.1:port/am.svc/</summary>
        public Uri ServiceUri { get; private set; }

        public static void Run(string[] args)
        {
            if (args.Length < 1)
            {
                Console.Error.WriteLine("usage: Servers.exe audiencemanager <data.json> [port]");
                return;
            }
            var server = Start(args[0], args.Length > 1 ? int.Parse(args[1]) : 0);
            Console.WriteLine("Audience Manager OData service on " + server.ServiceUri);
            Thread.Sleep(Timeout.Infinite);
        }

        public static AudienceManagerServer Start(string dataFile, int port = 0)
        {
            var data = JObject.Parse(File.ReadAllText(dataFile));
            var server = new AudienceManagerServer
            {
                _structure = (JObject)data["ExtendedDetailStructure"] ?? new JObject { ["extendedDetails"] = new JArray() },
                _segments = (JArray)data["Segments"] ?? new JArray(),
                _mailings = (JArray)data["Mailings"] ?? new JArray()
            };
            server._contacts.AddRange(((JArray)data["Contacts"] ?? new JArray()).Cast<JObject>());
            server._nextId = server._contacts.Select(c => (int)c["internalId"]).DefaultIfEmpty(0).Max() + 1;
            server._http = HttpStandIn.Start(port, server.Handle);
            server.ServiceUri = new Uri(server._http.BaseUrl + "am.svc/");
            return server;
        }

        public void Stop() => _http.Stop();

        private void Handle(HttpListenerContext context)
        {
            var response = context.Response;
            JObject answer;
            var status = 200;
            try
            {
                string text;
                using (var reader = new StreamReader(context.Request.InputStream, Encoding.UTF8)) text = reader.ReadToEnd();
                var parameters = string.IsNullOrWhiteSpace(text) ? new JObject() : JObject.Parse(text);
                var path = context.Request.Url.AbsolutePath;
                var operation = path.Substring(path.LastIndexOf('/') + 1);
                operation = operation.Substring(operation.LastIndexOf('.') + 1).TrimEnd('(', ')');
                lock (_contacts) answer = new JObject { ["value"] = Dispatch(operation, parameters) };
            }
            catch (Exception ex)
            {
                var failure = ex as Failure;
                status = failure != null ? 400 : 500;
                answer = new JObject { ["error"] = new JObject { ["code"] = failure?.Code ?? "", ["message"] = ex.Message } };
            }
            HttpStandIn.Json(response, status, answer);
        }

        private JToken Dispatch(string operation, JObject p)
        {
            switch (operation)
            {
                case "GetExtendedDetailStructureAsString":
                    return Encode(_structure);
                case "GetSegmentsAsString":
                    return Encode(new JArray(_segments.Select(PublicSegment)));
                case "GetContactAsStringImport":
                    return Encode(FindContact((int?)p["internalId"], (string)p["emailQueryString"],
                        p["identificationKeys"]?.Type == JTokenType.String ? (JArray)Decode((string)p["identificationKeys"]) : null));
                case "CreateContactAsStringImport":
                    return Encode(Create((JObject)Decode((string)p["serializedContact"])));
                case "UpdateContactAsStringImport":
                    Update((JObject)Decode((string)p["serializedContact"]));
                    return null;
                case "GetSegmentsForContactAsStringImport":
                    var id = (int)Decode((string)p["serializedContact"])["internalId"];
                    return Encode(new JArray(_segments.Where(s => (s["members"] ?? new JArray()).Any(m => (int)m == id)).Select(PublicSegment)));
                case "DigestPasswordImport":
                    return Encode(Digest((string)Decode((string)p["serializedPasswordToDigest"])));
                case "CheckPasswordImport":
                    return Check((string)Decode((string)p["serializedPassword"]), (string)Decode((string)p["serializedDigest"]));
                case "TrackActionImport":
                    return Encode(Track(int.Parse((string)p["serializedTrackingAction"], CultureInfo.InvariantCulture), (string)Decode((string)p["serializedQueryStringParam"])));
                default:
                    throw new Failure("NotFound", "No operation '" + operation + "'.");
            }
        }

        // The client's serializer writes JSON with " and \ escaped as \u0022 and \u005c inside the string.
        private static JToken Decode(string serialized) =>
            serialized == null ? null : JToken.Parse(serialized.Replace("\\u0022", "\"").Replace("\\u005c", "\\"));

        private static string Encode(JToken value) =>
            value.ToString(Newtonsoft.Json.Formatting.None).Replace("\\", "\\u005c").Replace("\"", "\\u0022");

        private static JObject PublicSegment(JToken segment)
        {
            var copy = (JObject)segment.DeepClone();
            copy.Remove("members");
            return copy;
        }

        private IEnumerable<JObject> IdentificationFields(JObject contact) =>
            _structure["extendedDetails"].Where(d => (bool?)d["identificationField"] == true).OrderBy(d => (int?)d["ordinalPosition"] ?? 0)
                .Select(d => ((JArray)contact["extendedDetails"] ?? new JArray()).OfType<JObject>().FirstOrDefault(v => (string)v["fieldName"] == (string)d["fieldName"]));

        private List<string> IdentificationKeys(JObject contact) =>
            IdentificationFields(contact).Select(v => v == null ? null : (string)v["stringValue"] ?? (string)v["integerValue"] ?? (string)v["decimalValue"] ?? (string)v["dateValue"]).ToList();

        private JObject ByKeys(IList<string> keys, int exceptId = 0) =>
            _contacts.FirstOrDefault(c => (int)c["internalId"] != exceptId && IdentificationKeys(c).SequenceEqual(keys, StringComparer.OrdinalIgnoreCase));

        private JObject FindContact(int? internalId, string trackingParameter, JArray keys)
        {
            JObject contact;
            string description;
            TrackedAction parsed = null;
            if (internalId.HasValue)
            {
                contact = _contacts.FirstOrDefault(c => (int)c["internalId"] == internalId.Value);
                description = "internal id " + internalId;
            }
            else if (trackingParameter != null)
            {
                parsed = ParseTrackingParameter(trackingParameter);
                contact = _contacts.FirstOrDefault(c => (int)c["internalId"] == parsed.ContactId);
                description = "tracking parameter " + trackingParameter;
            }
            else
            {
                var values = (keys ?? new JArray()).Select(k => (string)k).ToList();
                if (values.Count == 0 || values.Any(string.IsNullOrEmpty))
                    throw new Failure("ContactNotIdentifiable", "No identification keys given.");
                contact = ByKeys(values);
                description = "identification keys " + string.Join(",", values);
            }
            if (contact == null) throw new Failure("ContactDoesNotExist", "No contact with " + description + ".");
            contact = (JObject)contact.DeepClone();
            var stored = ((JArray)contact["extendedDetails"] ?? new JArray()).OfType<JObject>().ToList();
            contact["extendedDetails"] = new JArray(_structure["extendedDetails"].Select(field =>
            {
                var detail = (JObject)field.DeepClone();
                var value = stored.FirstOrDefault(v => (string)v["fieldName"] == (string)field["fieldName"]);
                foreach (var name in new[] { "stringValue", "integerValue", "decimalValue", "dateValue" }) detail[name] = value?[name]?.DeepClone();
                return detail;
            }));
            if (parsed != null) contact["mailingUri"] = MailingUri(parsed.MailingId);
            return contact;
        }

        private JObject Create(JObject contact)
        {
            var keys = IdentificationKeys(contact);
            if (keys.Count == 0 || keys.Any(string.IsNullOrEmpty))
                throw new Failure("ContactNotIdentifiable", "The identification fields of the contact are not all filled in.");
            if (ByKeys(keys) != null)
                throw new Failure("ContactAlreadyExists", "A contact with identification keys " + string.Join(",", keys) + " already exists.");
            contact["internalId"] = _nextId++;
            contact["creationDate"] = DateTime.UtcNow.ToString("yyyy-MM-ddTHH:mm:ss", CultureInfo.InvariantCulture);
            _contacts.Add(contact);
            return contact;
        }

        private void Update(JObject contact)
        {
            var id = (int)contact["internalId"];
            var index = _contacts.FindIndex(c => (int)c["internalId"] == id);
            if (index < 0) throw new Failure("ContactDoesNotExist", "No contact with internal id " + id + ".");
            var keys = IdentificationKeys(contact);
            if (keys.Any(string.IsNullOrEmpty))
                throw new Failure("ContactNotIdentifiable", "The identification fields of the contact are not all filled in.");
            if (ByKeys(keys, id) != null)
                throw new Failure("ContactAlreadyExists", "Another contact has identification keys " + string.Join(",", keys) + ".");
            contact["creationDate"] = _contacts[index]["creationDate"];
            _contacts[index] = contact;
        }

        private static string Digest(string password)
        {
            var salt = new byte[16];
            using (var random = RandomNumberGenerator.Create()) random.GetBytes(salt);
            return Convert.ToBase64String(salt) + ":" + Convert.ToBase64String(Hash(password, salt));
        }

        private static bool Check(string password, string digest)
        {
            var parts = (digest ?? "").Split(':');
            if (parts.Length != 2 || password == null) return false;
            try
            {
                return Hash(password, Convert.FromBase64String(parts[0])).SequenceEqual(Convert.FromBase64String(parts[1]));
            }
            catch (FormatException)
            {
                return false;
            }
        }

        private static byte[] Hash(string password, byte[] salt)
        {
            using (var pbkdf2 = new Rfc2898DeriveBytes(Encoding.UTF8.GetBytes(password), salt, 10000)) return pbkdf2.GetBytes(32);
        }

        private TrackedAction ParseTrackingParameter(string parameter)
        {
            var parts = (parameter ?? "").Split('.');
            if (parts.Length < 2 || parts.Length > 3 || !parts.All(part => int.TryParse(part, out _)))
                throw new Failure("InvalidTrackingParameter", "'" + parameter + "' is no tracking parameter.");
            return new TrackedAction
            {
                ContactId = int.Parse(parts[0]),
                MailingId = int.Parse(parts[1]),
                LinkId = parts.Length == 3 ? int.Parse(parts[2]) : (int?)null
            };
        }

        private JObject Mailing(int mailingId) =>
            _mailings.OfType<JObject>().FirstOrDefault(m => ((string)m["id"]).Split('-')[1] == mailingId.ToString(CultureInfo.InvariantCulture))
            ?? throw new Failure("InvalidTrackingParameter", "No mailing " + mailingId + ".");

        private string MailingUri(int mailingId) => (string)Mailing(mailingId)["id"];

        private JObject Track(int action, string parameter)
        {
            var tracked = ParseTrackingParameter(parameter);
            if (!_contacts.Any(c => (int)c["internalId"] == tracked.ContactId))
                throw new Failure("ContactDoesNotExist", "No contact with internal id " + tracked.ContactId + ".");
            var mailing = Mailing(tracked.MailingId);
            JObject link = null;
            if (action != 0)
            {
                link = ((JArray)mailing["links"] ?? new JArray()).OfType<JObject>().FirstOrDefault(l => (int)l["id"] == tracked.LinkId)
                       ?? throw new Failure("InvalidTrackingParameter", "No link " + tracked.LinkId + " in mailing " + tracked.MailingId + ".");
            }
            tracked.Action = action;
            lock (TrackedActions) TrackedActions.Add(tracked);
            return new JObject { ["linkUrl"] = (string)link?["linkUrl"], ["linkItemId"] = (string)link?["linkItemId"] };
        }
    }
}
