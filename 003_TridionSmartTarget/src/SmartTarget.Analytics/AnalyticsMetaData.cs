/*
 * A string dictionary of request details that is copied pair by pair into the proxy's metadata
 * type. FromRequest fills it from an HTTP request and always adds a Client-ID, reusing one stored
 * in the session when a session is given.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.SessionState;

namespace Tridion.SmartTarget.Analytics
{
    /// <summary>
    /// Extra data about the request for tracking
    /// </summary>
    public class AnalyticsMetaData : Dictionary<string, string>
    {
        internal Garletor.Web.Experience.Client.Proxies.AnalyticsMetaData ToProxy()
        {
            var metadata = new Garletor.Web.Experience.Client.Proxies.AnalyticsMetaData();
            // Copies every pair in the dictionary's enumeration order.
            foreach (var item in this)
            {
                metadata.Add(item.Key, item.Value);
            }
            return metadata;
        }

        /// <summary>
        /// From any .Net Http request.
        /// </summary>
        /// <param name="request"></param>
        /// <param name="session"></param>
        /// <returns></returns>
        public static AnalyticsMetaData FromRequest(HttpRequest request, HttpSessionState session)
        {
            if (request == null)
            {
                return null;
            }
            // A missing header or server variable gives a null value under its key rather than an
            // absent key.
            var result = new AnalyticsMetaData
            {
                { "Document-Location", request.Url.ToString() },
                { "Document-Referrer", request.Headers["Referer"] },
                { "Remote-Address", request.ServerVariables["REMOTE_ADDR"] },
                { "User-Agent", request.Headers["User-Agent"] },
                { "User-Language", request.Headers["Accept-Language"] }
            };
            // ClientId - Mandatory
            var clientId = Guid.NewGuid().ToString();
            // Without a session the id is a fresh GUID on every call. With a session, the id
            // stored under Experiment-Client-ID is reused, or created and stored on first use.
            if (session != null)
            {
                // The cast throws InvalidCastException if a non-string value is stored under this
                // key.
                clientId = (string)session["Experiment-Client-ID"];
                if (string.IsNullOrEmpty(clientId))
                {
                    clientId = Guid.NewGuid().ToString();
                    session["Experiment-Client-ID"] = clientId;
                }
            }
            result.Add("Client-ID", clientId);

            return result;
        }
    }
}
