/*
 * Sends OData operations through the service context and returns the typed value. A caller creates
 * an operation, fills Parameters and calls Execute. A bound function sends the parameters as
 * aliases in a GET URL, and an unbound action posts them as a JSON body. Both hand the token from
 * Send, the answer's "value", to ToResult.
 */
using System.Collections.Generic;
using System.Net.Http;
using Newtonsoft.Json.Linq;

namespace Garletor.AudienceManager.ContentDelivery.OData.Client.Functions
{
    /// <summary>
    /// An OData operation with its parameters; Execute sends it and returns its result.
    /// </summary>
    internal abstract class ODataOperation<T>
    {
        protected ODataOperation(GARLETORAudienceManagerOData context, string name)
        {
            Context = context;
            Name = name;
            // Defaults to the contacts namespace; the property is settable for operations that
            // live in another one.
            Namespace = AudienceManagerServiceClient.ContactsNamespace;
            Parameters = new Dictionary<string, object>();
        }

        protected GARLETORAudienceManagerOData Context { get; private set; }

        public string Name { get; private set; }

        public string Namespace { get; set; }

        public Dictionary<string, object> Parameters { get; set; }

        public abstract T Execute();

        protected static T ToResult(JToken value)
        {
            // A missing or JSON null value, which Send returns for an empty answer, becomes
            // default(T).
            return value == null || value.Type == JTokenType.Null ? default(T) : value.ToObject<T>();
        }
    }

    /// <summary>
    /// A function bound to an entity set: GET {service}/{EntitySet}/{Namespace}.{Name}(p=@p)?@p=...
    /// </summary>
    internal class BoundFunction<T> : ODataOperation<T>
    {
        public BoundFunction(GARLETORAudienceManagerOData context, string name, string entitySet)
            : base(context, name)
        {
            EntitySet = entitySet;
        }

        public string EntitySet { get; private set; }

        public override T Execute()
        {
            var names = new List<string>();
            var values = new List<string>();
            // Names and values are filled in the same loop, so each alias matches its value
            // whatever the dictionary order.
            foreach (var parameter in Parameters)
            {
                names.Add(parameter.Key + "=@" + parameter.Key);
                // Each value is written as JSON and then escaped, so a string x becomes %22x%22
                // and null becomes null.
                values.Add("@" + parameter.Key + "=" + System.Uri.EscapeDataString(JToken.FromObject(parameter.Value ?? JValue.CreateNull()).ToString(Newtonsoft.Json.Formatting.None)));
            }
            // For EntitySet "Contacts", Name "F" and a parameter id = 5 this gives
            // "Contacts/{Namespace}.F(id=@id)?@id=5".
            var uri = EntitySet + "/" + Namespace + "." + Name + "(" + string.Join(",", names) + ")";
            // Without parameters the URL ends with "()" and has no query string.
            if (values.Count > 0)
            {
                uri += "?" + string.Join("&", values);
            }
            return ToResult(Context.Send(HttpMethod.Get, uri, null));
        }
    }

    /// <summary>
    /// An action import: POST {service}/{Name} with the parameters as a JSON object.
    /// </summary>
    internal class UnboundAction<T> : ODataOperation<T>
    {
        public UnboundAction(GARLETORAudienceManagerOData context, string name)
            : base(context, name)
        {
        }

        public override T Execute()
        {
            var body = new JObject();
            foreach (var parameter in Parameters)
            {
                // Null values are sent as JSON null, so the action still receives the parameter.
                body[parameter.Key] = parameter.Value == null ? JValue.CreateNull() : JToken.FromObject(parameter.Value);
            }
            // The action's Name is the whole path, relative to the service root.
            return ToResult(Context.Send(HttpMethod.Post, Name, body));
        }
    }
}
