// The HTTP plumbing every stand-in server of Servers.exe shares (no stand-in itself): an HttpListener on 127.0.0.1
// (port 0: a free one) that hands each request to the server's handler on the thread pool and closes the response
// after it, and the writing of an answer.
using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Servers
{
    internal sealed class HttpStandIn
    {
        private readonly HttpListener _listener = new HttpListener();
        private readonly Action<HttpListenerContext> _handle;

        public int Port { get; }

        /// <summary>http://127.0.0.1:port/</summary>
        public string BaseUrl => "http://127.0.0.1:" + Port + "/";

        private HttpStandIn(int port, Action<HttpListenerContext> handle)
        {
            Port = port == 0 ? FreePort() : port;
            _handle = handle;
        }

        /// <summary>Listens on 127.0.0.1:port (0: a free one) until Stop, handing each request to handle.</summary>
        public static HttpStandIn Start(int port, Action<HttpListenerContext> handle)
        {
            var server = new HttpStandIn(port, handle);
            server._listener.Prefixes.Add(server.BaseUrl);
            server._listener.Start();
            new Thread(server.Serve) { IsBackground = true }.Start();
            return server;
        }

        public void Stop() => _listener.Close();

        private static int FreePort()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        private void Serve()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                try { context = _listener.GetContext(); }
                catch (Exception) { return; }
                ThreadPool.QueueUserWorkItem(_ =>
                {
                    try { _handle(context); }
                    finally { try { context.Response.Close(); } catch (Exception) { } }
                });
            }
        }

        /// <summary>Answers status with the body (content type left as it is when null).</summary>
        public static void Write(HttpListenerResponse response, int status, string contentType, byte[] body)
        {
            response.StatusCode = status;
            if (contentType != null) response.ContentType = contentType;
            response.ContentLength64 = body.Length;
            response.OutputStream.Write(body, 0, body.Length);
        }

        public static void Write(HttpListenerResponse response, int status, string text) =>
            Write(response, status, null, Encoding.UTF8.GetBytes(text));

        public static void Json(HttpListenerResponse response, int status, JToken body, string contentType = "application/json") =>
            Write(response, status, contentType, Encoding.UTF8.GetBytes(body.ToString(Formatting.None)));
    }
}
