using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Schema;
using Newtonsoft.Json.Schema.Generation;
using Garletor.Connectors.Common.Contract;
using Garletor.Connectors.Common.Contract.Exception;
using Garletor.Connectors.Core.Content;
using System;
using System.Linq;

namespace Garletor.Connectors.Common.Extension.Identity
{
    [Serializable]
    public static class ConnectedSystemIdentityHelper
    {
        /// <summary>
        /// Validates a json string and try to return it as a ConnectedSystemIdentity. The
        /// result contains a bool property to indicate whether the provided json value is valid
        /// </summary>
        /// <returns>ConnectedSystemIdentityResponse</returns>
        public static ConnectedSystemIdentityResponse DecodeWithValidation(string connectedIdentityJsonValue)
        {
            // Blank input throws here; only later failures are reported through IsValid.
            if (string.IsNullOrWhiteSpace(connectedIdentityJsonValue))
                throw new ConnectorException("Decode failed. Value is empty or null");

            var decodeResponse = new ConnectedSystemIdentityResponse();

            try
            {
                var systemIdentity = connectedIdentityJsonValue.Deserialize<ConnectedSystemIdentity>();

                decodeResponse.SystemIdentity = systemIdentity;
                // IsValid is an extension method, so a null deserialization result gives false
                // rather than an exception.
                decodeResponse.IsValid = systemIdentity.IsValid();
            }
            catch (Exception)
            {
                // Every exception is swallowed, so callers see only IsValid false and a null
                // SystemIdentity.
                decodeResponse.IsValid = false;
                decodeResponse.SystemIdentity = null;
            }

            return decodeResponse;            
        }

        /// <summary>
        /// Validates a json string against the schema of ConnectedSystemIdentity and tries to
        /// return it as a ConnectedSystemIdentity. Returns whether the provided json value is valid
        /// </summary>
        public static bool TryDecode(string connectedIdentityJsonValue, out ConnectedSystemIdentity identity)
        {
            var schemaGeneration = new JSchemaGenerator();

            // The schema is generated again on every call.
            var schema = schemaGeneration.Generate(typeof(ConnectedSystemIdentity));

            JObject jsonObject;
            try
            {
                // Malformed text, or a root that is not a JSON object such as an array, ends up as
                // false.
                jsonObject = JObject.Parse(connectedIdentityJsonValue);
            }
            catch (Exception)
            {
                identity = null;
                return false;
            }

            var schemaValidation = jsonObject.IsValid(schema);

            if (schemaValidation)
            {
                // Passing the schema does not run IsValid, so the returned identity may still have
                // a blank Context.
                identity = connectedIdentityJsonValue.Deserialize<ConnectedSystemIdentity>();
                return true;
            }            

            identity = null;
            return false;
        }

        /// <summary>
        /// Decodes a json string into a ConnectedSystemIdentity. The provided value is not validated
        /// therefore a json exception is thrown in case the value has an invalid format
        /// </summary>
        public static ConnectedSystemIdentity Decode(string connectedIdentityJsonValue)
        {
            if (string.IsNullOrWhiteSpace(connectedIdentityJsonValue))
            {
                throw new ConnectorException("Decode failed. Value is empty or null");
            }

            // No validity check: the result may lack Context, and malformed JSON throws from the
            // deserializer.
            return connectedIdentityJsonValue.Deserialize<ConnectedSystemIdentity>();
        }

        /// <summary>
        /// Encodes a ConnectedSystemIdentity into a json string
        /// </summary>
        public static string Encode(
            string id,
            string context,
            string name = null,
            string parentId = null,
            string status = null)
        {
            // Rejects only when both are blank; a blank context with an id passes here, but
            // Encode(identity) then throws because IsValid needs Context.
            if (string.IsNullOrWhiteSpace(id) && string.IsNullOrWhiteSpace(context))
            {
                throw new ConnectorException("Encode failed id=" + id + " context=" + context + " name=" + name + " parentId=" + parentId + " status=" + status);
            }
            
            var connectedIdentity = new ConnectedSystemIdentity
            {
                Id = id,
                Context = context,
                Status = status,
                ParentId = parentId,
                Name = name
            };

            return Encode(connectedIdentity);
        }

        public static string Encode(ConnectedSystemIdentity connectedIdentity)
        {
            if (connectedIdentity == null || !connectedIdentity.IsValid())
            {
                // Also thrown for a non-null identity whose Context is blank.
                throw new ConnectorException("Encode connectedIdentity is null ");
            }

            return connectedIdentity.Serialize();            
        }

        /// <summary>
        /// Clears the last part of the path
        /// </summary>
        public static string GetParentFolder(string path)
        {
            if (string.IsNullOrWhiteSpace(path))
                throw new ConnectorException("GetParentFolder path=" + path);

            var pathSplit = path.Split('/');

            if (pathSplit.Length > 1)
            {
                // Keeps the trailing slash: "a/b/c.txt" gives "a/b/". "a/b/" has an empty last
                // part and comes back unchanged, and a path with no slash is returned as is.
                return path.Substring(0, path.Length - pathSplit.Last().Length);
            }

            return path;
        }
    }
}
